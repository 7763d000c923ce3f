<%@ Page Language="C#" %>
<%@ Import Namespace="BusinessObjects.Enterprise.Providers" %>
<script runat="server">
    void Page_Load( object sender, EventArgs e )
    {
        ( (SYVOTIXMembershipProvider)Membership.Provider ).Logoff();
    }
</script>
<html><body><p>Logged off</p></body></html>
