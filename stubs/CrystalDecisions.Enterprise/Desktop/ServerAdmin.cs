// Stand-in for the platform SDK's admin object of a server, and for the server's COM admin object behind it: it
// starts from the server's stored state, and Commit stores the changes made since into the CMS.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Cms;

namespace CrystalDecisions.Enterprise.Desktop
{
    public partial class ServerAdmin : IDisposable
    {
        /// <summary>the admin object of a server, from the plug-in object of an InfoObject of kind Server</summary>
        public ServerAdmin( PluginInterface existingObject )
        {
            InfoObject server = InfoObject.Of( existingObject.Interface );
            if ( !string.Equals( server.Kind, "Server", StringComparison.OrdinalIgnoreCase ) )
                throw new COMException( "The object is not a server.", unchecked( (int)0x80004002 ) );
            Interface = PluginProxy.For( new ServerAdminPlugin( server.ID ) );
        }

        public static explicit operator ServerAdmin( PluginInterface existingObject ) { return new ServerAdmin( existingObject ); }

        /// <summary>the server's COM admin object</summary>
        public object Interface { get; private set; }

        public void Dispose() { }
    }

    internal sealed class ServerAdminPlugin : PluginObject
    {
        readonly int m_id;
        readonly CmsBag m_read;

        internal ServerAdminPlugin( int id ) : this( id, CmsServer.Instance.Get( id ) ) { }

        ServerAdminPlugin( int id, CmsBag read ) : base( read.Clone(), "SI_", "ISSingleSignOnAdmin" )
        {
            m_id = id;
            m_read = read;
        }

        /// <summary>stores the properties changed since the server was read</summary>
        public void Commit()
        {
            CmsBag stored = CmsServer.Instance.Get( m_id );
            foreach ( KeyValuePair<string, object> p in Bag.Where( p => !Equals( p.Value, m_read[p.Key] ) ) )
                stored.Set( p.Key, p.Value, Bag.GetFlags( p.Key ) );
            CmsServer.Instance.Commit( stored );
        }
    }
}
