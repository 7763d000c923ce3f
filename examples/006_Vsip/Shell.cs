/*
 * Hosts a package as the designer would. The shell is the package's site, and QueryService is how
 * the package reaches the resource manager, the toolbox and the activity log. Load records the
 * package type by GUID in Resources before creating and siting it, so PackageString only works for
 * types already loaded. Toolbox set-up and upgrade call ResetDefaults with different flags, and
 * the package answers by adding or removing items through the Toolbox. Every failing HRESULT on
 * the shell's side becomes an exception through Marshal.ThrowExceptionForHR.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Resources;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace VsipHost
{
    /// <summary>
    /// The designer's part for a package: the services it asks for (its resources, the toolbox, the activity log),
    /// siting it, and the toolbox set-up and upgrade that the package framework turns into its two toolbox events.
    /// </summary>
    public class Shell : IOleServiceProvider
    {
        /// <summary>
        /// Program prints from this field, and it is the same instance QueryService hands out, so
        /// it holds whatever the package added or removed.
        /// </summary>
        public readonly Toolbox Toolbox = new Toolbox();
        readonly Resources m_resources = new Resources();
        readonly ActivityLog m_log = new ActivityLog();

        /// <summary>
        /// Passes this shell to the package framework's ServiceProvider. The returned object is not
        /// kept, so only what the call does inside the framework counts.
        /// </summary>
        public Shell() { ServiceProvider.CreateFromSetSite( this ); }

        /// <summary>creates and sites a package; its resources are then answered from its assembly</summary>
        public IVsPackage Load( Type packageType )
        {
            // The type is registered before the package is created and sited, so string lookups
            // for its GUID succeed from then on. Loading the same type again overwrites the entry
            // without an error.
            m_resources.Packages[packageType.GUID] = packageType;
            IVsPackage package = (IVsPackage)Activator.CreateInstance( packageType );
            Marshal.ThrowExceptionForHR( package.SetSite( this ) );
            return package;
        }

        /// <summary>a string of a package's resources, named as its registration attributes name them ("#100")</summary>
        public string PackageString( Type packageType, string name )
        {
            // Takes a local copy of the GUID because LoadResourceString takes it by ref. The
            // culture is passed as 0.
            Guid guid = packageType.GUID;
            string value;
            Marshal.ThrowExceptionForHR( m_resources.LoadResourceString( ref guid, 0, name, out value ) );
            return value;
        }

        /// <summary>
        /// Set-up passes PKGRF_TOOLBOXITEMS, while the upgrade passes PKGRF_TOOLBOXSETUP. Either
        /// one throws if the package returns a failing HRESULT.
        /// </summary>
        public void SetUpToolbox( IVsPackage package ) { Marshal.ThrowExceptionForHR( package.ResetDefaults( (uint)__VSPKGRESETFLAGS.PKGRF_TOOLBOXITEMS ) ); }

        public void UpgradeToolbox( IVsPackage package ) { Marshal.ThrowExceptionForHR( package.ResetDefaults( (uint)__VSPKGRESETFLAGS.PKGRF_TOOLBOXSETUP ) ); }

        /// <summary>
        /// Picks one of the three service objects by the service GUID alone and ignores riid. For a
        /// match it returns the object's IUnknown pointer, which Marshal.GetIUnknownForObject hands
        /// over with a reference added. Any other GUID yields a null pointer and a failing HRESULT.
        /// The cast to object lets the three branches share one type.
        /// </summary>
        public int QueryService( ref Guid service, ref Guid riid, out IntPtr ppvObject )
        {
            object o = service == typeof( SVsResourceManager ).GUID ? m_resources
                : service == typeof( IToolboxService ).GUID ? Toolbox
                : service == typeof( SVsActivityLog ).GUID ? (object)m_log : null;
            ppvObject = o == null ? IntPtr.Zero : Marshal.GetIUnknownForObject( o );
            return o == null ? unchecked( (int)0x80004002 ) : 0;
        }
    }

    /// <summary>a package's strings, from the VSPackage resources of its assembly</summary>
    class Resources : IVsResourceManager
    {
        public readonly Dictionary<Guid, Type> Packages = new Dictionary<Guid, Type>();

        /// <summary>
        /// Loads the string from the "VSPackage" resources of the registered type's assembly, after
        /// trimming a leading '@' or '#' so that "#100" is looked up as "100". An unregistered GUID
        /// or a missing string yields a null value and a failing HRESULT, which PackageString turns
        /// into an exception. The culture argument is not used.
        /// </summary>
        public int LoadResourceString( ref Guid package, int culture, string name, out string value )
        {
            Type type;
            value = Packages.TryGetValue( package, out type )
                ? new ResourceManager( "VSPackage", type.Assembly ).GetString( name.TrimStart( '@', '#' ) ) : null;
            return value == null ? unchecked( (int)0x80070716 ) : 0;
        }

        /// <summary>
        /// This member and those after it throw rather than return an HRESULT, so only strings are
        /// served.
        /// </summary>
        public int LoadResourceBitmap( ref Guid package, int culture, string name, out IntPtr bitmap ) { throw new NotSupportedException(); }
        public int LoadResourceIcon( ref Guid package, int culture, string name, int x, int y, out IntPtr icon ) { throw new NotSupportedException(); }
        public int LoadResourceBlob( ref Guid package, int culture, string name, out IntPtr blob, out int size ) { throw new NotSupportedException(); }
        public int LoadResourceString2( string dll, int culture, string name, out string value ) { throw new NotSupportedException(); }
        public int LoadResourceBitmap2( string dll, int culture, string name, out IntPtr bitmap ) { throw new NotSupportedException(); }
        public int LoadResourceIcon2( string dll, int culture, string name, int x, int y, out IntPtr icon ) { throw new NotSupportedException(); }
        public int LoadResourceBlob2( string dll, int culture, string name, out IntPtr blob, out int size ) { throw new NotSupportedException(); }
        public int GetSatelliteAssemblyPath( string path, int culture, out string satellite ) { throw new NotSupportedException(); }
    }

    /// <summary>
    /// Accepts every entry and returns 0 without storing it, so the package's logging always
    /// succeeds.
    /// </summary>
    class ActivityLog : IVsActivityLog
    {
        public int LogEntry( uint type, string source, string text ) { return 0; }
        public int LogEntryGuid( uint type, string source, string text, Guid guid ) { return 0; }
        public int LogEntryHr( uint type, string source, string text, int hr ) { return 0; }
        public int LogEntryGuidHr( uint type, string source, string text, Guid guid, int hr ) { return 0; }
        public int LogEntryPath( uint type, string source, string text, string path ) { return 0; }
        public int LogEntryGuidPath( uint type, string source, string text, Guid guid, string path ) { return 0; }
        public int LogEntryHrPath( uint type, string source, string text, int hr, string path ) { return 0; }
        public int LogEntryGuidHrPath( uint type, string source, string text, Guid guid, int hr, string path ) { return 0; }
    }

    /// <summary>
    /// the toolbox: its items per category. Removing matches an item by its type, assembly and display name, as the
    /// designer's toolbox does (Mono's ToolboxItem.Equals tells apart two items made for the same type).
    /// </summary>
    public class Toolbox : IToolboxService
    {
        /// <summary>
        /// Sorted by the default string comparer, so Items and CategoryNames list categories in
        /// sorted order, whatever order they were added in.
        /// </summary>
        readonly SortedDictionary<string, List<ToolboxItem>> m_items = new SortedDictionary<string, List<ToolboxItem>>();

        public IDictionary<string, List<ToolboxItem>> Items { get { return m_items; } }

        /// <summary>
        /// Creates a category's list on first use, and adding the same item twice keeps both
        /// copies.
        /// </summary>
        public void AddToolboxItem( ToolboxItem item, string category )
        {
            if ( !m_items.ContainsKey( category ) )
                m_items[category] = new List<ToolboxItem>();
            m_items[category].Add( item );
        }

        /// <summary>
        /// Removes every item in the category whose type name, display name and assembly full name
        /// all match, even if it is a different instance. An unknown category is ignored, and a
        /// list emptied here keeps its category.
        /// </summary>
        public void RemoveToolboxItem( ToolboxItem item, string category )
        {
            if ( m_items.ContainsKey( category ) )
                m_items[category].RemoveAll( i => i.TypeName == item.TypeName && i.DisplayName == item.DisplayName
                    && i.AssemblyName.FullName == item.AssemblyName.FullName );
        }

        public CategoryNameCollection CategoryNames { get { return new CategoryNameCollection( new List<string>( m_items.Keys ).ToArray() ); } }
        public string SelectedCategory { get; set; }
        public void AddCreator( ToolboxItemCreatorCallback creator, string format ) { throw new NotSupportedException(); }
        public void AddCreator( ToolboxItemCreatorCallback creator, string format, IDesignerHost host ) { throw new NotSupportedException(); }
        public void AddLinkedToolboxItem( ToolboxItem item, IDesignerHost host ) { throw new NotSupportedException(); }
        public void AddLinkedToolboxItem( ToolboxItem item, string category, IDesignerHost host ) { throw new NotSupportedException(); }
        public void AddToolboxItem( ToolboxItem item ) { throw new NotSupportedException(); }
        public ToolboxItem DeserializeToolboxItem( object data ) { throw new NotSupportedException(); }
        public ToolboxItem DeserializeToolboxItem( object data, IDesignerHost host ) { throw new NotSupportedException(); }
        public ToolboxItem GetSelectedToolboxItem() { throw new NotSupportedException(); }
        public ToolboxItem GetSelectedToolboxItem( IDesignerHost host ) { throw new NotSupportedException(); }
        public ToolboxItemCollection GetToolboxItems() { throw new NotSupportedException(); }
        public ToolboxItemCollection GetToolboxItems( IDesignerHost host ) { throw new NotSupportedException(); }
        /// <summary>
        /// An unknown category throws KeyNotFoundException from the indexer, and the result is a
        /// copy of the list.
        /// </summary>
        public ToolboxItemCollection GetToolboxItems( string category ) { return new ToolboxItemCollection( m_items[category].ToArray() ); }
        public ToolboxItemCollection GetToolboxItems( string category, IDesignerHost host ) { throw new NotSupportedException(); }
        public bool IsSupported( object data, IDesignerHost host ) { throw new NotSupportedException(); }
        public bool IsSupported( object data, ICollection filterAttributes ) { throw new NotSupportedException(); }
        public bool IsToolboxItem( object data ) { throw new NotSupportedException(); }
        public bool IsToolboxItem( object data, IDesignerHost host ) { throw new NotSupportedException(); }
        public void Refresh() { }
        public void RemoveCreator( string format ) { throw new NotSupportedException(); }
        public void RemoveCreator( string format, IDesignerHost host ) { throw new NotSupportedException(); }
        public void RemoveToolboxItem( ToolboxItem item ) { throw new NotSupportedException(); }
        public void SelectedToolboxItemUsed() { throw new NotSupportedException(); }
        public object SerializeToolboxItem( ToolboxItem item ) { throw new NotSupportedException(); }
        public bool SetCursor() { throw new NotSupportedException(); }
        public void SetSelectedToolboxItem( ToolboxItem item ) { throw new NotSupportedException(); }
    }
}
