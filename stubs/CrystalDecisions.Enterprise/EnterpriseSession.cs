// Stand-in for the platform SDK's logged-on session and the services it hands out.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Cms;

namespace CrystalDecisions.Enterprise
{
    [Serializable]
    public partial class EnterpriseSession : IDisposable
    {
        /// <summary>services other than the InfoStore, by name, for the stand-ins that add them</summary>
        static readonly Dictionary<string, Func<EnterpriseSession, EnterpriseService>> s_services =
            new Dictionary<string, Func<EnterpriseSession, EnterpriseService>>( StringComparer.OrdinalIgnoreCase );

        readonly int m_userId;
        readonly string m_cmsName;
        bool m_loggedOff;

        internal EnterpriseSession( int userId, string cmsName )
        {
            m_userId = userId;
            m_cmsName = string.IsNullOrEmpty( cmsName ) ? CmsServer.Instance.Name : cmsName;
        }

        public static void RegisterService( string name, Func<EnterpriseSession, EnterpriseService> create )
        {
            lock ( s_services )
                s_services[name] = create;
        }

        public string CMSName { get { return m_cmsName; } }

        public string ClusterName { get { return "@" + m_cmsName; } }

        public UserInfo UserInfo { get { Check(); return new UserInfo( m_userId ); } }

        public LogonTokenMgr LogonTokenMgr { get { Check(); return new LogonTokenMgr( this ); } }

        internal int UserId { get { return m_userId; } }

        /// <summary>
        /// In this stub the serialized session is just the user id and CMS name joined by '|', and
        /// Deserialize rebuilds a session from those alone, unlike the SDK, whose serialized
        /// session is an opaque string from the CMS.
        /// </summary>
        public string SerializedSession { get { Check(); return m_userId + "|" + m_cmsName; } }

        internal static EnterpriseSession Deserialize( string serialized )
        {
            string[] parts = ( serialized ?? "" ).Split( new[] { '|' }, 2 );
            int userId;
            if ( parts.Length != 2 || !int.TryParse( parts[0], out userId ) || CmsServer.Instance.Get( userId ) == null )
                throw new COMException( "The serialized session is not valid." );
            return new EnterpriseSession( userId, parts[1] );
        }

        public EnterpriseService GetService( string name )
        {
            Check();
            if ( string.Equals( name, "InfoStore", StringComparison.OrdinalIgnoreCase ) )
                return new InfoStore( this );
            Func<EnterpriseSession, EnterpriseService> create;
            lock ( s_services )
                if ( s_services.TryGetValue( name, out create ) )
                    return create( this );
            throw new COMException( "The service " + name + " is not available." );
        }

        /// <summary>
        /// Logoff here only flags this object so that later calls throw; the SDK also ends the
        /// session on the CMS.
        /// </summary>
        public void Logoff() { m_loggedOff = true; }

        void Check()
        {
            if ( m_loggedOff )
                throw new COMException( "The session has been logged off." );
        }

        public void Dispose() { }
    }

    /// <summary>a service of the CMS; Interface is the service's own object</summary>
    public partial class EnterpriseService : IDisposable
    {
        protected EnterpriseService( object impl ) { Interface = impl; }

        public object Interface { get; private set; }

        public virtual void Dispose() { }
    }

    /// <summary>the logged-on user</summary>
    public partial class UserInfo : IDisposable
    {
        readonly int m_userId;

        internal UserInfo( int userId ) { m_userId = userId; }

        public int UserId { get { return m_userId; } }

        public string UserName { get { return (string)CmsServer.Instance.Get( m_userId )["SI_NAME"]; } }

        public void Dispose() { }
    }

    /// <summary>issues logon tokens for the session's user</summary>
    public partial class LogonTokenMgr : IDisposable
    {
        readonly EnterpriseSession m_session;

        internal LogonTokenMgr( EnterpriseSession session ) { m_session = session; }

        /// <summary>a token good for a day and any number of logons</summary>
        public string DefaultToken { get { return CmsServer.Instance.IssueToken( m_session.UserId, 24 * 60, -1 ); } }

        /// <summary>
        /// This stub ignores clientComputer, unlike the SDK, which ties the token to that computer.
        /// </summary>
        public string CreateLogonTokenEx( string clientComputer, int validMinutes, int validNumLogons )
        {
            return CmsServer.Instance.IssueToken( m_session.UserId, validMinutes, validNumLogons );
        }

        public void Dispose() { }
    }
}
