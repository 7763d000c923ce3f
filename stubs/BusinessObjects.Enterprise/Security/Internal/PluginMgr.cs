// Stand-in for the platform's plug-in distribution: finds a ProgID's factory in the plug-ins' assembly
// (BusinessObjects.Plugins) and makes its objects, as the platform does, by reflection. A ProgID is
// "<prefix>.<kind>" (either prefix the plug-ins use) or the kind alone; the factory of a kind is <kind>Factory.
using System;
using System.Collections.Generic;
using System.Reflection;
using BusinessObjects.Enterprise.Exception;

namespace BusinessObjects.Enterprise.Security.Internal
{
    public partial interface IPluginMgr
    {
        object GetPluginInterface( string progId, string category );
        IPluginInfo[] GetPlugins( string category );
    }

    public partial interface IPluginInfo
    {
        object ProgID { get; }
    }

    public partial class PluginMgr : IPluginMgr
    {
        public const string PluginsAssembly = "BusinessObjects.Plugins";

        /// <summary>kinds whose factory is named otherwise</summary>
        static readonly Dictionary<string, string> s_factoryOf = new Dictionary<string, string>( StringComparer.OrdinalIgnoreCase )
        {
            { "Server", "EnServerFactory" }, { "secEnterprise", "EnterpriseAuthenticationFactory" }, { "APSAdmin", "CmsAdminFactory" }
        };

        static Dictionary<string, Type> s_factories;

        public static string KindOf( string progId ) { return progId.Substring( progId.LastIndexOf( '.' ) + 1 ); }

        static Dictionary<string, Type> Factories
        {
            get
            {
                if ( s_factories == null )
                {
                    Dictionary<string, Type> factories = new Dictionary<string, Type>( StringComparer.OrdinalIgnoreCase );
                    foreach ( Type t in Assembly.Load( PluginsAssembly ).GetTypes() )
                        if ( typeof( IPluginFactory ).IsAssignableFrom( t ) && !t.IsAbstract && !t.IsInterface )
                            factories[t.Name] = t;
                    s_factories = factories;
                }
                return s_factories;
            }
        }

        /// <summary>the factory of a ProgID, or null where no plug-in serves it</summary>
        public static IPluginFactory FactoryOf( string progId )
        {
            string kind = KindOf( progId ?? "" ), name;
            if ( !s_factoryOf.TryGetValue( kind, out name ) )
                name = kind + "Factory";
            Type t;
            return Factories.TryGetValue( name, out t ) ? (IPluginFactory)Activator.CreateInstance( t ) : null;
        }

        public object GetPluginInterface( string progId, string category )
        {
            IPluginFactory factory = FactoryOf( progId );
            if ( factory == null )
                throw new SDKException.PluginNotFoundException( progId + "." + category );
            return factory.makePlugin( category );
        }

        /// <summary>the plug-ins of a category that are installed in the CMS: the authentication plug-ins' folder</summary>
        public IPluginInfo[] GetPlugins( string category )
        {
            List<IPluginInfo> found = new List<IPluginInfo>();
            foreach ( Cms.CmsBag row in Cms.CmsServer.Instance.Query(
                "SELECT SI_PROGID FROM CI_INFOOBJECTS, CI_SYSTEMOBJECTS WHERE SI_PARENTID=" + Cms.CmsServer.AuthPluginsFolder ).Rows )
                found.Add( new PluginInfo { ProgID = row["SI_PROGID"] } );
            return found.ToArray();
        }

        class PluginInfo : IPluginInfo { public object ProgID { get; set; } }
    }
}
