// Stand-in for the SDK's resource manager: the platform's message texts, looked up by resource id (ResMgr.resx).
using System.Resources;

namespace BusinessObjects.Enterprise.Lib
{
    public static partial class ResMgr
    {
        static readonly ResourceManager s_resources = new ResourceManager( "BusinessObjects.Enterprise.Lib.ResMgr", typeof( ResMgr ).Assembly );

        /// <summary>the text of a resource id, or null where there is none</summary>
        public static string GetString( string resId ) { return s_resources.GetString( resId ); }
    }
}
