<%@ Page Language="C#" %>
<%@ Import Namespace="BusinessObjects.Enterprise.Providers" %>
<script runat="server">
    void Page_Load( object sender, EventArgs e )
    {
        try
        {
            MembershipUser user = Request.QueryString["id"] != null
                ? Membership.GetUser( (object)int.Parse( Request.QueryString["id"] ) ) : Membership.GetUser( Request.QueryString["name"] );
            result.Text = string.Format( "User {0} (id {1}), e-mail {2}, created {3:yyyy-MM-dd}, last logon {4:yyyy-MM-dd}; CMS session {5}",
                user.UserName, user.ProviderUserKey, user.Email, user.CreationDate, user.LastLoginDate,
                ( (SYVOTIXMembershipProvider)Membership.Provider ).SYVOTIXSessionID );
        }
        catch ( TokenLogonFailedException ex )
        {
            result.Text = "Please log on: " + ex.Message;
        }
    }
</script>
<html><body>
<p><asp:Label ID="result" runat="server" /></p>
</body></html>
