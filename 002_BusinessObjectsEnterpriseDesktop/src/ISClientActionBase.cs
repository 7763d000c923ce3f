/*
 * Declares the managed view of a COM interface for a client action: getter-only properties for its
 * URLs, type, priority and support flags, string lookups for display name and tooltip, and
 * collections of related plugins, applications, usages and linked actions, each with a matching
 * count property. Callers get an object implementing it from COM. The runtime forwards each member
 * call to the native object through the dispatch ID and vtable slot declared here, and strings
 * cross as BSTRs. Apart from reset and the four add/remove methods, every member is a getter-only
 * property or a string lookup.
 */
namespace BusinessObjects.Enterprise.Desktop
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComImport with this Guid makes a cast of a COM object to this interface query for that IID,
    /// so the Guid must match the native interface exactly. No InterfaceType attribute is given, so
    /// it is treated as dual, and the member order below defines the vtable slots: do not reorder
    /// members or insert new ones in the middle.
    /// </summary>
    [ComImport, TypeLibType(4160), Guid("E2224E3B-6C9B-49A6-BFAB-F9392AA22B9F")]
    internal interface ISClientActionBase
    {
        /// <summary>
        /// Dispatch IDs run without gaps from 100 here to 0x83 (131) on RemoveNextAction, written
        /// partly in decimal and partly in hex. For example, 0x67 is 103, right after Type's 102.
        /// Late-bound callers depend on these numbers, so each must stay as declared.
        /// </summary>
        [DispId(100)]
        bool IsCustom { [MethodImpl(MethodImplOptions.InternalCall), DispId(100)] get; }

        /// <summary>
        /// BStr return marshaling turns the native BSTR into a managed string, and a null BSTR
        /// arrives as a null string, so callers should check before use.
        /// </summary>
        [DispId(101)]
        string Url { [MethodImpl(MethodImplOptions.InternalCall), DispId(101)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(102)]
        string Type { [MethodImpl(MethodImplOptions.InternalCall), DispId(102)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(0x67)]
        string ContextPath { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x67)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(0x68)]
        string IconUrl { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x68)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(0x69)]
        string HelpUrl { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x69)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(0x6a)]
        int Priority { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6a)] get; }

        [DispId(0x6b)]
        bool IsBulkActionAllowed { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6b)] get; }

        /// <summary>
        /// Val is passed in only ([In]) and marshaled to a BSTR. GetTooltip below has the same
        /// shape with dispatch ID 0x6d.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6c)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetDisplayName([In, MarshalAs(UnmanagedType.BStr)] string Val);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6d)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetTooltip([In, MarshalAs(UnmanagedType.BStr)] string Val);

        /// <summary>
        /// UnmanagedType.Struct marshals the native VARIANT into a boxed managed object, so callers
        /// must cast it to whatever the VARIANT holds. The paired PluginsCount is a separate native
        /// call, not derived from this value.
        /// </summary>
        [DispId(110)]
        object Plugins { [MethodImpl(MethodImplOptions.InternalCall), DispId(110)] [return: MarshalAs(UnmanagedType.Struct)] get; }

        [DispId(0x6f)]
        object Applications { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6f)] [return: MarshalAs(UnmanagedType.Struct)] get; }

        [DispId(0x70)]
        object Usages { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x70)] [return: MarshalAs(UnmanagedType.Struct)] get; }

        [DispId(0x71)]
        int PluginsCount { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x71)] get; }

        [DispId(0x72)]
        int ApplicationsCount { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x72)] get; }

        [DispId(0x73)]
        int UsagesCount { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x73)] get; }

        /// <summary>
        /// reset takes no arguments and returns nothing. Whatever state it clears is held by the
        /// native object, not by this interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x74)]
        void reset();

        [DispId(0x75)]
        bool IsSinglePageActionSetSupported { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x75)] get; }

        [DispId(0x76)]
        bool IsMultiPageActionSetSupported { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x76)] get; }

        [DispId(0x77)]
        bool IsStandAloneSupported { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x77)] get; }

        [DispId(120)]
        bool IsTerminal { [MethodImpl(MethodImplOptions.InternalCall), DispId(120)] get; }

        [DispId(0x79)]
        bool IsVisible { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x79)] get; }

        [DispId(0x7a)]
        object NextActions { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7a)] [return: MarshalAs(UnmanagedType.Struct)] get; }

        [DispId(0x7b)]
        object PreviousActions { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7b)] [return: MarshalAs(UnmanagedType.Struct)] get; }

        [DispId(0x7c)]
        object ActionSets { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7c)] [return: MarshalAs(UnmanagedType.Struct)] get; }

        [DispId(0x7d)]
        int NextActionsCount { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7d)] get; }

        [DispId(0x7e)]
        int PreviousActionsCount { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7e)] get; }

        [DispId(0x7f)]
        int ActionSetsCount { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7f)] get; }

        /// <summary>
        /// The argument is marshaled as a COM interface pointer (UnmanagedType.Interface), so it
        /// must be a COM-backed ISInfoObject. AddNextAction and both Remove methods below take
        /// their argument the same way.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x80)]
        void AddPreviousAction([In, MarshalAs(UnmanagedType.Interface)] CrystalDecisions.Enterprise.ISInfoObject obj);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x81)]
        void AddNextAction([In, MarshalAs(UnmanagedType.Interface)] CrystalDecisions.Enterprise.ISInfoObject obj);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(130)]
        void RemovePreviousAction([In, MarshalAs(UnmanagedType.Interface)] CrystalDecisions.Enterprise.ISInfoObject obj);
        [DispId(0x83), MethodImpl(MethodImplOptions.InternalCall)]
        void RemoveNextAction([In, MarshalAs(UnmanagedType.Interface)] CrystalDecisions.Enterprise.ISInfoObject obj);
    }
}
