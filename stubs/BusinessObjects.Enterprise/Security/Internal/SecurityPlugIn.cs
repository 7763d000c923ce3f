// Stand-in for the SDK's authentication plug-in contract.
using System.IO;

namespace BusinessObjects.Enterprise.Security.Internal
{
    public partial interface ISecurityPlugIn
    {
        /// <summary>writes the logon message for the CMS to the stream</summary>
        int startLogin( string userName, string password, string serverName, Stream output );
    }

    public abstract partial class AbstractSecurityPlugIn : ISecurityPlugIn
    {
        public abstract int startLogin( string userName, string password, string serverName, Stream output );
    }

    public static partial class SecurityStatus
    {
        public const int GRANTED = 0;
        public const int DENIED = 1;
    }
}
