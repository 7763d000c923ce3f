// Stand-in for the SDK's service manager: finds the administration service of a server. A server is an object of the
// CMS (SI_NAME, SI_SERVER_KIND); its services, with their properties and metrics, are kept in its record under
// SI_ADMIN_SERVICES (service name -> Properties, Metrics), as the running server reports them.
using BusinessObjects.Enterprise.OcaFramework.Oca.Admin;
using Cms;
using CORBA = BusinessObjects.ThirdParty.OMG.CORBA;

namespace BusinessObjects.Enterprise.OcaFramework
{
    public partial interface IServiceMgr
    {
        /// <summary>the service of that kind on the server specified, or null where there is no such server</summary>
        CORBA.Object getUnmanagedService( string serviceKind, ServerSpec server, string userUri );
    }

    public static partial class ServiceMgrFactory
    {
        public static IServiceMgr ServiceMgr { get { return new ServiceMgrImpl(); } }

        class ServiceMgrImpl : IServiceMgr
        {
            public CORBA.Object getUnmanagedService( string serviceKind, ServerSpec server, string userUri )
            {
                if ( serviceKind != "OCAAdministrator" )
                    throw new OCAFrameworkException( "unknown service kind " + serviceKind );
                foreach ( CmsBag row in CmsServer.Instance.Query( "SELECT SI_NAME, SI_SERVER_KIND FROM CI_SYSTEMOBJECTS" ).Rows )
                    if ( string.Equals( (string)row["SI_NAME"], server.Name, System.StringComparison.OrdinalIgnoreCase )
                        && string.Equals( (string)row["SI_SERVER_KIND"], server.Kind, System.StringComparison.OrdinalIgnoreCase ) )
                        return new ServerAdministrator( (int)row["SI_ID"] );
                return null;
            }
        }
    }

    public partial class ServerSpec
    {
        public ServerSpec( string name, string kind, string apsName, bool managed )
        {
            Name = name;
            Kind = kind;
        }

        public string Name { get; private set; }
        public string Kind { get; private set; }
    }

    public partial class OCAFrameworkException : System.Exception
    {
        public OCAFrameworkException( string message ) : base( message ) { }
    }
}

namespace BusinessObjects.Enterprise.OcaFramework.Oca
{
    public partial class oca_abuse : System.Exception
    {
        public oca_abuse( string message ) : base( message ) { }
    }
}

namespace BusinessObjects.Enterprise.OcaFramework.Oca.Admin
{
    /// <summary>the administration entry of a server: its services</summary>
    public partial interface OCAAdministrator
    {
        string[] getServices();
        Enterprise.Admin.Internal.IServiceAdmin getServiceAdmin( string serviceName );
    }

    public static partial class OCAAdministratorHelper
    {
        public static OCAAdministrator narrow( CORBA.Object obj ) { return (OCAAdministrator)obj; }
    }

    public partial class ServerAdministrator : OCAAdministrator, CORBA.Object
    {
        readonly int m_serverId;

        public ServerAdministrator( int serverId ) { m_serverId = serverId; }

        public string[] getServices()
        {
            CmsBag services = CmsServer.Instance.Get( m_serverId )["SI_ADMIN_SERVICES"] as CmsBag;
            return services == null ? new string[0] : new System.Collections.Generic.List<string>( services.Names ).ToArray();
        }

        public Enterprise.Admin.Internal.IServiceAdmin getServiceAdmin( string serviceName )
        {
            return new Enterprise.Admin.Internal.ServiceAdmin( m_serverId, serviceName );
        }
    }
}
