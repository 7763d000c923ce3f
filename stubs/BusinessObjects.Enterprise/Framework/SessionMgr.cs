// Stand-in for the SDK's session manager: logs on to the CMS, with a user name and password (through the
// authentication plug-in's logon message) or with a logon token the CMS issued.
using System;
using System.IO;
using System.Text;
using BusinessObjects.Enterprise.Exception;
using BusinessObjects.Enterprise.Infostore.Internal;
using BusinessObjects.Enterprise.Security.Internal;
using Cms;

namespace BusinessObjects.Enterprise.Framework
{
    public partial interface ISessionMgr
    {
        IEnterpriseSession Logon( string userName, string password, string cmsName, string authentication );
        IEnterpriseSession LogonWithToken( string token );
    }

    public partial interface IEnterpriseSession
    {
        /// <summary>a service of the session: "InfoStore"</summary>
        object GetService( string name );
        ISecuritySession SecuritySession { get; }
        /// <summary>a token that logs on as this session's user</summary>
        string CreateLogonToken( int validMinutes, int validLogons );
    }

    public static partial class Factory
    {
        public static ISessionMgr GetSessionMgr() { return new SessionMgr(); }
    }

    public partial class SessionMgr : ISessionMgr
    {
        public IEnterpriseSession Logon( string userName, string password, string cmsName, string authentication )
        {
            ISecurityPlugIn plugin = (ISecurityPlugIn)new PluginMgr().GetPluginInterface( authentication, "auth" );
            MemoryStream message = new MemoryStream();
            if ( plugin.startLogin( userName, password, cmsName, message ) != SecurityStatus.GRANTED )
                throw new SDKException( "logon refused by " + authentication );
            // the CMS reads the logon message: user, password and server, encrypted, ended by a zero byte
            string text = Encoding.ASCII.GetString( message.ToArray() ).TrimEnd( '\0' );
            string[] fields = Lib.Encryption.EncryptionFactory.DefaultEncryption.decrypt( text ).Split( '\n' );
            // Every logon here goes to the one in-process CmsServer.Instance, and the server name
            // read back from the logon message is only recorded on the connection and the session,
            // whereas the SDK's SessionMgr.Logon connects to the CMS that cmsName names.
            int userId = CmsServer.Instance.Logon( fields[0], fields[1] );
            if ( userId == 0 )
            {
                CountFailedLogon( fields[0] );
                throw new SDKException( "logon failed for " + userName );
            }
            Connect( userId, fields[2], authentication );
            return new EnterpriseSession( new SecuritySession( fields[2], userId ) );
        }

        /// <summary>the CMS counts failed logons on the user's record, until the next logon</summary>
        static void CountFailedLogon( string userName )
        {
            foreach ( CmsBag user in CmsServer.Instance.Query( "SELECT SI_ID, SI_NAME FROM CI_SYSTEMOBJECTS WHERE SI_KIND='User'" ).Rows )
                if ( string.Equals( (string)user["SI_NAME"], userName, StringComparison.OrdinalIgnoreCase ) )
                {
                    CmsBag stored = CmsServer.Instance.Get( (int)user["SI_ID"] );
                    stored["FAILEDLOGONCOUNT"] = ( stored["FAILEDLOGONCOUNT"] as int? ?? 0 ) + 1;
                    CmsServer.Instance.Commit( stored );
                }
        }

        /// <summary>the CMS records each logon as a connection object (folder 41)</summary>
        static void Connect( int userId, string cmsName, string authentication )
        {
            CmsBag user = CmsServer.Instance.Get( userId );
            CmsBag connection = CmsServer.Instance.New( "Connection", CmsServer.ConnectionsFolder );
            connection["SI_NAME"] = user["SI_NAME"];
            connection["SI_SYSTEM_OBJECT"] = true;
            connection["LOGON_ALIAS"] = authentication + ":" + user["SI_NAME"];
            connection["USERID"] = userId;
            connection["SI_APSNAME"] = cmsName;
            connection["SI_AUTHEN_METHOD"] = authentication;
            connection["LASTLOGONTIME"] = connection["LAST_ACCESS"] = DateTime.Now;
            connection["FAILEDLOGONCOUNT"] = user["FAILEDLOGONCOUNT"] as int? ?? 0;
            CmsServer.Instance.Commit( connection, CmsServer.SystemObjects );
            user["FAILEDLOGONCOUNT"] = 0;
            CmsServer.Instance.Commit( user );
        }

        public IEnterpriseSession LogonWithToken( string token )
        {
            int userId = CmsServer.Instance.LogonWithToken( token );
            if ( userId == 0 )
                throw new SDKException( "the logon token is not valid" );
            return new EnterpriseSession( new SecuritySession( CmsServer.Instance.Name, userId ) );
        }
    }

    public partial class EnterpriseSession : IEnterpriseSession
    {
        public EnterpriseSession( ISecuritySession session ) { SecuritySession = session; }

        public ISecuritySession SecuritySession { get; private set; }

        public string CreateLogonToken( int validMinutes, int validLogons )
        {
            return CmsServer.Instance.IssueToken( SecuritySession.UserID, validMinutes, validLogons );
        }

        public object GetService( string name )
        {
            // Only "InfoStore" is offered here and every other name throws, while the SDK's
            // session also hands out further services by name.
            if ( name == "InfoStore" )
                return new InfoStore( SecuritySession );
            throw new SDKException( "no service " + name );
        }
    }
}
