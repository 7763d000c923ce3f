using System.IO;
using Cms;

namespace Biar.Example
{
    /// <summary>
    /// Installs the plug-ins whose schemas ship with the archive engine (xsd/*.xsd): each becomes a plug-in object of the
    /// CMS holding its schema text, version 3.0, as installing a plug-in does.
    /// </summary>
    public static class PluginInstaller
    {
        public const int PluginsFolder = 28;

        public static void Install( string schemaFolder )
        {
            foreach ( string file in Directory.GetFiles( schemaFolder, "*.xsd" ) )
            {
                string kind = Path.GetFileNameWithoutExtension( file );
                CmsBag plugin = CmsServer.Instance.New( kind, PluginsFolder );
                plugin["SI_NAME"] = kind;
                plugin["SI_PLUGIN_OBJECT"] = 1;
                CmsBag versions = plugin.Bag( "SI_PLUGIN_XSD_VERSIONS" );
                versions["SI_TOTAL"] = 1;
                CmsBag version = versions.Bag( "1" );
                version["SI_VERSION_MAJOR"] = 3;
                version["SI_VERSION_MINOR"] = 0;
                version["SI_XSD_VALUE_PROP"] = "SI_XSD_3_0";
                plugin["SI_XSD_3_0"] = File.ReadAllText( file );
                CmsServer.Instance.Commit( plugin, CmsServer.SystemObjects );
            }
        }
    }
}
