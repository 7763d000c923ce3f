// Stand-in for the platform SDK's session manager: logs on to the stand-in CMS of this machine.
using System;
using System.Runtime.InteropServices;
using Cms;

namespace CrystalDecisions.Enterprise
{
    public partial class SessionMgr : IDisposable
    {
        /// <summary>logs on with a user name and password; any CMS name reaches the stand-in CMS of this machine</summary>
        public EnterpriseSession Logon( string user, string password, string cmsName, string authentication )
        {
            int userId = CmsServer.Instance.Logon( user, password );
            if ( userId == 0 )
                throw new COMException( "Logon failed: the user name or password is not valid.", unchecked( (int)0x80042a01 ) );
            return new EnterpriseSession( userId, cmsName );
        }

        /// <summary>logs on with a logon token that the CMS issued</summary>
        public EnterpriseSession LogonWithToken( string token )
        {
            int userId = CmsServer.Instance.LogonWithToken( token );
            if ( userId == 0 )
                throw new COMException( "Logon failed: the logon token is not valid.", unchecked( (int)0x80042a02 ) );
            return new EnterpriseSession( userId, token.Substring( 0, Math.Max( 0, token.IndexOf( '@' ) ) ) );
        }

        /// <summary>the session that a SerializedSession string stands for</summary>
        public EnterpriseSession GetSession( string serializedSession )
        {
            return EnterpriseSession.Deserialize( serializedSession );
        }

        public void Dispose() { }
    }
}
