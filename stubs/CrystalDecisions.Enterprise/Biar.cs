// Stand-in for the platform SDK's members that the archive engine (part 001) calls besides the core ones: the CMS
// version, copies and merges of collections, the plug-in manager, and the wire-format interface.
using System;
using System.Runtime.InteropServices;
using Cms;

namespace CrystalDecisions.Enterprise
{
    /// <summary>the CMS generations; an archive's biarVersion is one of these numbers</summary>
    public enum CeEnterpriseVersion
    {
        cmsVersion115 = 1150,
        cmsBI20000 = 1200,
    }

    public enum CeCopyObject
    {
        None = 0,
    }

    public partial class CeSecurityCUID
    {
        /// <summary>the stand-in CMS holds no universe or connection root folders; these CUIDs name none of its objects</summary>
        public partial class RootFolder
        {
            public const string UNIVERSE = "AStandInUniverseRoot001";
            public const string CONNECTION = "AStandInConnectionRoot1";
        }
    }

    /// <summary>an object whose properties travel in the CMS wire format; the stand-in's objects do not offer it</summary>
    public partial interface ISInfoObjectSerial
    {
        string Serialize();
        void Deserialize( string text );
    }

    public partial interface ISInfoObjects
    {
        /// <summary>adds the other collection's objects</summary>
        void Merge( ISInfoObjects other );
    }

    public partial class EnterpriseSession
    {
        /// <summary>the generation of the stand-in CMS</summary>
        public CeEnterpriseVersion EnterpriseVersion { get { return CeEnterpriseVersion.cmsBI20000; } }
    }

    public partial class InfoStore
    {
        public PluginManager PluginManager { get { return new PluginManager(); } }
    }

    public partial class InfoObjects
    {
        /// <summary>a copy of an object (of the same id) in this collection</summary>
        public InfoObject Copy( InfoObject source, CeCopyObject options )
        {
            InfoObject o = InfoObject.Create( source.Record.Clone(), this );
            AddObject( o );
            return o;
        }

        partial class Impl
        {
            public void Merge( ISInfoObjects other )
            {
                foreach ( InfoObject o in ( (Impl)other ).Owner )
                    if ( !Owner.m_objects.Contains( o ) )
                        Owner.AddObject( o );
            }
        }
    }

    /// <summary>what the CMS knows of its plug-ins: the plug-in objects in CI_SYSTEMOBJECTS</summary>
    public partial class PluginManager : IDisposable
    {
        /// <summary>the plug-in of a ProgID or kind (a string), or of an object type number (an int)</summary>
        public PluginInfo GetPluginInfo( object progIdKindOrType )
        {
            foreach ( CmsBag plugin in CmsServer.Instance.Query( "SELECT * FROM CI_SYSTEMOBJECTS WHERE SI_PLUGIN_OBJECT = 1" ).Rows )
            {
                bool match = progIdKindOrType is int
                    ? Equals( plugin["SI_OBJECT_TYPE"], progIdKindOrType )
                    : string.Equals( (string)plugin["SI_KIND"], (string)progIdKindOrType, StringComparison.OrdinalIgnoreCase )
                      || string.Equals( (string)plugin["SI_PROGID"], (string)progIdKindOrType, StringComparison.OrdinalIgnoreCase );
                if ( match )
                    return new PluginInfo( (string)plugin["SI_KIND"], (string)plugin["SI_PROGID"] ) { ObjectType = plugin["SI_OBJECT_TYPE"] };
            }
            throw new COMException( "No plug-in " + progIdKindOrType + " is installed.", unchecked( (int)0x80042a6c ) );
        }

        public void Dispose() { }
    }

    public partial class PluginInfo : IDisposable
    {
        internal PluginInfo( string kind, string progId ) { Kind = kind; ProgID = progId; }

        public string Kind { get; private set; }

        public string ProgID { get; private set; }

        /// <summary>the number of the plug-in's object type, or null</summary>
        internal object ObjectType { get; set; }

        public void Dispose() { }
    }
}
