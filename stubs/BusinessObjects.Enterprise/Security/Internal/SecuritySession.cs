// Stand-in for the SDK's security session: who is logged on to which CMS.
namespace BusinessObjects.Enterprise.Security.Internal
{
    public partial interface ISecuritySession
    {
        string APSName { get; }
        string UserUri { get; }
        int UserID { get; }
    }

    public partial class SecuritySession : ISecuritySession
    {
        public SecuritySession( string apsName, int userId )
        {
            APSName = apsName;
            UserID = userId;
        }

        public string APSName { get; private set; }
        public int UserID { get; private set; }
        public string UserUri { get { return "osca://" + APSName + "/user/" + UserID; } }
    }
}
