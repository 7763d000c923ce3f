<%@ Page Language="C#" %>
<script runat="server">
    void Page_Load( object sender, EventArgs e )
    {
        if ( !IsPostBack && Request.QueryString["page"] != null )
            grid.PageIndex = int.Parse( Request.QueryString["page"] ) - 1;
        if ( Request.QueryString["select"] != null )
            reports.SelectCommand = Request.QueryString["select"];
        grid.AllowPaging = Request.QueryString["paging"] != "off";
    }
</script>
<html><body><form runat="server">
<boe:SYVOTIXDataSource ID="reports" runat="server"
    SelectCommand="SELECT SI_ID, SI_NAME, SI_PROCESSINFO, SI_SCHEDULEINFO FROM CI_INFOOBJECTS WHERE SI_KIND = 'CrystalReport' ORDER BY SI_NAME" />
<asp:GridView ID="grid" runat="server" DataSourceID="reports" AllowPaging="true" PageSize="5" AllowSorting="true" />
</form></body></html>
