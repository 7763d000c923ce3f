<%@ Page Language="C#" %>
<%@ Import Namespace="BusinessObjects.Enterprise.Providers" %>
<script runat="server">
    void Page_Load( object sender, EventArgs e )
    {
        ( (SYVOTIXMembershipProvider)Membership.Provider ).ChangePasswordFailed += ( s, args ) => failure.Text = "ChangePasswordFailed event: " + args.Message;
        bool changed = Membership.Provider.ChangePassword( Request.QueryString["user"], Request.QueryString["old"], Request.QueryString["new"] );
        result.Text = changed ? "Password changed" : "Password not changed";
    }
</script>
<html><body>
<p><asp:Label ID="result" runat="server" /></p>
<p><asp:Label ID="failure" runat="server" /></p>
</body></html>
