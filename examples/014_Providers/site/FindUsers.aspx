<%@ Page Language="C#" %>
<script runat="server">
    void Page_Load( object sender, EventArgs e )
    {
        int total;
        users.DataSource = Membership.FindUsersByName( Request.QueryString["match"], int.Parse( Request.QueryString["page"] ), int.Parse( Request.QueryString["size"] ), out total );
        users.DataBind();
        count.Text = total + " users match";
    }
</script>
<html><body>
<p><asp:Label ID="count" runat="server" /></p>
<asp:GridView ID="users" runat="server" AutoGenerateColumns="false">
  <Columns><asp:BoundField DataField="UserName" HeaderText="Name" /><asp:BoundField DataField="ProviderUserKey" HeaderText="Id" /><asp:BoundField DataField="Email" HeaderText="E-mail" /></Columns>
</asp:GridView>
</body></html>
