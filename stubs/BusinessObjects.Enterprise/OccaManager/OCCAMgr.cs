// Stand-in for the SDK's manager of client-side services: "PluginDistribution" gives the plug-in manager.
using BusinessObjects.Enterprise.Security.Internal;

namespace BusinessObjects.Enterprise.OccaManager.Internal
{
    public partial interface IOCCAMgr
    {
        IOCCAFactory getOCCAFactory( string name );
    }

    public partial interface IOCCAFactory
    {
        object MakeOcca( string argument, ISecuritySession session );
    }

    public static partial class OCCAMgrFactory
    {
        public static IOCCAMgr OCCAMgr { get { return new Mgr(); } }

        class Mgr : IOCCAMgr
        {
            public IOCCAFactory getOCCAFactory( string name )
            {
                if ( name != "PluginDistribution" )
                    throw new Exception.SDKException.PluginNotFoundException( name );
                return new PluginDistribution();
            }
        }

        class PluginDistribution : IOCCAFactory
        {
            /// <summary>
            /// This stub ignores the argument and the session: each call gives a new PluginMgr,
            /// whatever the logon.
            /// </summary>
            public object MakeOcca( string argument, ISecuritySession session ) { return new PluginMgr(); }
        }
    }
}
