<%@ Page Language="C#" %>
<%@ Import Namespace="BusinessObjects.Enterprise.Providers" %>
<script runat="server">
    void Page_Load( object sender, EventArgs e )
    {
        ( (SYVOTIXMembershipProvider)Membership.Provider ).LogonFailed += ( s, args ) => failure.Text = "LogonFailed event: " + args.Message;
        result.Text = Membership.ValidateUser( Request.QueryString["user"], Request.QueryString["password"] ) ? "Logged on as " + Request.QueryString["user"] : "Not logged on";
    }
</script>
<html><body>
<p><asp:Label ID="result" runat="server" /></p>
<p><asp:Label ID="failure" runat="server" /></p>
</body></html>
