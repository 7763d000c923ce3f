// Stand-in for the SDK's server administration: a service of a server, its properties (set, then committed to the
// CMS) and its metrics; the base of the admin plug-ins.
using System;
using BusinessObjects.Enterprise.Exception;
using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.OcaFramework.Oca.Admin;
using Cms;

namespace BusinessObjects.Enterprise.Admin
{
    public partial interface IServerGeneralMetrics
    {
    }

    public partial interface IAdministrator
    {
        IServerGeneralMetrics ServerGeneralAdmin { get; }
    }
}

namespace BusinessObjects.Enterprise.Admin.Internal
{
    public partial interface IServiceAdmin
    {
        /// <summary>a property of the service, or null</summary>
        object getProperty( string name );
        void setProperty( string name, object value );
        /// <summary>a metric of the service, or null</summary>
        object getMetric( string name );
        /// <summary>sends the properties set to the server</summary>
        void commit();
    }

    public partial interface IInternalServiceAdmin
    {
        void initialize( IServiceAdmin serviceAdmin );
    }

    public partial interface IInternalAdminService
    {
        void initialize( string serviceName, object admin, string userUri, IInfoObject serverObject );
    }

    /// <summary>a service of a server, kept in the server's CMS record (SI_ADMIN_SERVICES)</summary>
    public partial class ServiceAdmin : IServiceAdmin
    {
        readonly int m_serverId;
        readonly string m_name;
        readonly CmsBag m_changes = new CmsBag();

        public ServiceAdmin( int serverId, string name )
        {
            m_serverId = serverId;
            m_name = name;
        }

        CmsBag Service( CmsBag server ) { return server.Bag( "SI_ADMIN_SERVICES" ).Bag( m_name ); }

        public object getProperty( string name )
        {
            return m_changes.Contains( name ) ? m_changes[name] : Service( CmsServer.Instance.Get( m_serverId ) ).Bag( "Properties" )[name];
        }

        public void setProperty( string name, object value ) { m_changes[name] = value; }

        public object getMetric( string name ) { return Service( CmsServer.Instance.Get( m_serverId ) ).Bag( "Metrics" )[name]; }

        public void commit()
        {
            CmsBag server = CmsServer.Instance.Get( m_serverId );
            CmsBag properties = Service( server ).Bag( "Properties" );
            foreach ( var change in m_changes )
                properties[change.Key] = change.Value;
            CmsServer.Instance.Commit( server );
            foreach ( string name in new System.Collections.Generic.List<string>( m_changes.Names ) )
                m_changes.Remove( name );
        }
    }

    public abstract partial class Administrator : IInternalAdminService, Enterprise.Admin.IAdministrator
    {
        OCAAdministrator m_admin;
        IServiceAdmin m_serviceAdmin;

        public virtual void initialize( string serviceName, object admin, string userUri, IInfoObject serverObject )
        {
            m_admin = (OCAAdministrator)admin;
        }

        protected void initServiceAdmin( string serviceName ) { m_serviceAdmin = m_admin.getServiceAdmin( serviceName ); }

        protected IServiceAdmin ServiceAdmin { get { return m_serviceAdmin; } }

        static object Required( object value, string name )
        {
            if ( value == null )
                throw new SDKException.PropertyNotFoundException( name );
            return value;
        }

        protected string getStringProp( string name ) { return Convert.ToString( Required( ServiceAdmin.getProperty( name ), name ) ); }
        protected int getIntProp( string name ) { return Convert.ToInt32( Required( ServiceAdmin.getProperty( name ), name ) ); }
        protected string getStringMetric( string name ) { return Convert.ToString( Required( ServiceAdmin.getMetric( name ), name ) ); }
        protected int getIntMetric( string name ) { return Convert.ToInt32( Required( ServiceAdmin.getMetric( name ), name ) ); }
        protected double getDoubleMetric( string name ) { return Convert.ToDouble( Required( ServiceAdmin.getMetric( name ), name ) ); }

        /// <summary>the server's general metrics: its "ISGeneralAdmin" service</summary>
        public Enterprise.Admin.IServerGeneralMetrics ServerGeneralAdmin
        {
            get { return new ServerGeneralMetrics( m_admin.getServiceAdmin( "ISGeneralAdmin" ) ); }
        }

        class ServerGeneralMetrics : Enterprise.Admin.IServerGeneralMetrics
        {
            internal readonly IServiceAdmin Service;
            internal ServerGeneralMetrics( IServiceAdmin service ) { Service = service; }
        }
    }

    public abstract partial class AbstractServiceAdmin : IInternalServiceAdmin
    {
        IServiceAdmin m_serviceAdmin;

        public void initialize( IServiceAdmin serviceAdmin ) { m_serviceAdmin = serviceAdmin; }

        protected bool getBoolProp( string name )
        {
            object value = m_serviceAdmin.getProperty( name );
            if ( value == null )
                throw new SDKException.PropertyNotFoundException( name );
            return Convert.ToBoolean( value );
        }

        protected void setServerProperty( string name, object value ) { m_serviceAdmin.setProperty( name, value ); }
    }
}
