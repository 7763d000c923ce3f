<%@ Page Language="C#" %>
<%@ Import Namespace="BusinessObjects.Enterprise.Providers" %>
<script runat="server">
    string Try( Func<object> read )
    {
        try { return Convert.ToString( read() ); }
        catch ( Exception ex ) { return ex.GetType().Name; }
    }

    void Page_Load( object sender, EventArgs e )
    {
        SYVOTIXMembershipProvider p = (SYVOTIXMembershipProvider)Membership.Provider;
        MembershipCreateStatus status;
        int total;
        settings.DataSource = new[]
        {
            new { Name = "Name", Value = p.Name },
            new { Name = "ApplicationName", Value = p.ApplicationName },
            new { Name = "AuthenticationType", Value = p.AuthenticationType.ToString() },
            new { Name = "EnableCookies", Value = p.EnableCookies.ToString() },
            new { Name = "TokenExpiry", Value = p.TokenExpiry.ToString() },
            new { Name = "PasswordFormat", Value = p.PasswordFormat.ToString() },
            new { Name = "EnablePasswordReset", Value = p.EnablePasswordReset.ToString() },
            new { Name = "EnablePasswordRetrieval", Value = p.EnablePasswordRetrieval.ToString() },
            new { Name = "MinRequiredPasswordLength", Value = Try( () => p.MinRequiredPasswordLength ) },
            new { Name = "MaxInvalidPasswordAttempts", Value = Try( () => p.MaxInvalidPasswordAttempts ) },
            new { Name = "CreateUser", Value = Try( () => p.CreateUser( "carol", "pw", "c@example.com", null, null, true, null, out status ) ) },
            new { Name = "DeleteUser", Value = Try( () => p.DeleteUser( "bob", true ) ) },
            new { Name = "GetAllUsers", Value = Try( () => p.GetAllUsers( 0, 10, out total ) ) },
            new { Name = "ResetPassword", Value = Try( () => p.ResetPassword( "bob", null ) ) },
        };
        settings.DataBind();
    }
</script>
<html><body>
<asp:GridView ID="settings" runat="server" />
</body></html>
