/*
 * Declares an internal managed view of a native client action set object that is reached through
 * COM interop. The runtime's COM interop layer supplies every member, and no managed code
 * implements any of them. Because of this, the order in which members are declared fixes the
 * vtable slot each call lands in. Strings cross the boundary as BSTRs and plain object values as
 * VARIANTs. Related Enterprise objects come back as interface pointers wrapped in their managed
 * interop types.
 */
namespace BusinessObjects.Enterprise.Desktop
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComImport with this GUID means a cast of a COM object to this interface issues a
    /// QueryInterface for that interface ID. The type library flags mark it as dual, so each member
    /// is reachable both through its vtable slot and, for late-bound callers, through the DispId
    /// written beside it.
    /// </summary>
    [ComImport, Guid("CD009B47-103F-4E38-8D7A-8FB6FF7707FC"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    internal interface ISClientActionSet
    {
        /// <summary>
        /// DispId 0 is the standard default-member ID, so late-bound callers that ask for the
        /// object's value get Properties.
        /// </summary>
        [DispId(0)]
        CrystalDecisions.Enterprise.ISProperties Properties { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// These placeholders are restricted and hidden from type library browsers, but they still
        /// occupy vtable slots. They keep every later member in line with the native layout, and
        /// removing or reordering them would send every later call to the wrong native function.
        /// </summary>
        [DispId(1), TypeLibFunc(TypeLibFuncFlags.FRestricted | TypeLibFuncFlags.FHidden), MethodImpl(MethodImplOptions.InternalCall)] void __Z__________Reserved0_1_();
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(TypeLibFuncFlags.FRestricted | TypeLibFuncFlags.FHidden)] void __Z__________Reserved0_2_();
        [DispId(2)]
        int ID { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] get; }
        /// <summary>
        /// A property with both accessors takes two consecutive vtable slots, getter first and
        /// setter second, so adding or dropping an accessor shifts every member after it.
        /// </summary>
        [DispId(3)]
        int ParentID { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] [param: In] set; }
        /// <summary>
        /// BStr marshalling converts between managed strings and COM BSTRs. The In on the setter's
        /// value means it is passed to the native side only and not copied back.
        /// </summary>
        [DispId(4)]
        string Title { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(5)]
        string Description { [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(6)]
        bool Instance { [DispId(6), MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(7)]
        CrystalDecisions.Enterprise.CeLocale Locale { [MethodImpl(MethodImplOptions.InternalCall), DispId(7)] get; }
        [DispId(8)]
        CrystalDecisions.Enterprise.ISActions Actions { [DispId(8), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(9)]
        CrystalDecisions.Enterprise.ISInfoObjects ParentInfoObjects { [MethodImpl(MethodImplOptions.InternalCall), DispId(9)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// IndexerName exposes this indexer to COM as a parameterized property called Picture, and
        /// the requested picture state defaults to 0 when left out. The result is a VARIANT, so its
        /// managed type depends on what the native side puts in it.
        /// </summary>
        [IndexerName("Picture"), DispId(10)]
        object this[[In] CrystalDecisions.Enterprise.CePictureState RequestedPicture = 0] { [MethodImpl(MethodImplOptions.InternalCall), DispId(10)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        /// <summary>
        /// The argument is marshalled as a VARIANT whose type follows the managed value, so a boxed
        /// int becomes VT_I4 and null becomes VT_EMPTY. The window handle crosses as a 32-bit int.
        /// </summary>
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall)]
        void DoAction([In] int WindowHandle, [In] int ActionId, [In, MarshalAs(UnmanagedType.Struct)] object Argument);
        [DispId(12)]
        CrystalDecisions.Enterprise.ISFiles Files { [DispId(12), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// The parameter is a VARIANT, so any managed value the marshaller can convert may be
        /// passed here.
        /// </summary>
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall)]
        void QueryProperties([In, MarshalAs(UnmanagedType.Struct)] object Properties);
        [DispId(14)]
        CrystalDecisions.Enterprise.ISSchedulingInfo SchedulingInfo { [DispId(14), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(15)]
        CrystalDecisions.Enterprise.ISProcessingInfo ProcessingInfo { [DispId(15), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(0x10)]
        CrystalDecisions.Enterprise.ISSecurityInfo SecurityInfo { [DispId(0x10), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// Marked SpecialName with the get_ prefix, this is declared as a method so it can take an
        /// argument, and Optional lets callers leave the interface name out. The result arrives as
        /// an IDispatch pointer, so the managed object is only usable late-bound or after a cast to
        /// an interface it supports.
        /// </summary>
        [DispId(0x11), SpecialName, MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object get_PluginInterface([Optional, In, MarshalAs(UnmanagedType.BStr)] string InterfaceName);
        /// <summary>
        /// Another hidden, restricted slot holder; it must stay in place so the members that follow
        /// keep their vtable positions.
        /// </summary>
        [DispId(0x12), TypeLibFunc(TypeLibFuncFlags.FRestricted | TypeLibFuncFlags.FHidden), MethodImpl(MethodImplOptions.InternalCall)]
        void __Z__________Reserved1000();
        /// <summary>
        /// Because the parameter is typed as an info object interface, this is an overload next to
        /// object.Equals and not an override. A call with an argument of that interface type goes
        /// to the native comparison through COM.
        /// </summary>
        [DispId(0x13), MethodImpl(MethodImplOptions.InternalCall)]
        bool Equals([In, MarshalAs(UnmanagedType.Interface)] CrystalDecisions.Enterprise.ISInfoObject pTargetObj);
        [DispId(20)]
        string CUID { [MethodImpl(MethodImplOptions.InternalCall), DispId(20)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0x15)]
        string GUID { [DispId(0x15), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0x16)]
        string RUID { [DispId(0x16), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0x17)]
        string ParentCUID { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x17)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0x18)]
        string ProgID { [DispId(0x18), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0x19)]
        int ObjectType { [DispId(0x19), MethodImpl(MethodImplOptions.InternalCall)] get; }
        /// <summary>
        /// Keyword has both accessors, so it occupies two vtable slots like ParentID and Title.
        /// </summary>
        [DispId(0x1a)]
        string Keyword { [DispId(0x1a), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1a)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0x1b)]
        CrystalDecisions.Enterprise.ISInfoObject Parent { [DispId(0x1b), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(0x1c), MethodImpl(MethodImplOptions.InternalCall)]
        void Save();
        [DispId(0x1d), MethodImpl(MethodImplOptions.InternalCall)]
        void DeleteNow();
        [DispId(30)]
        CrystalDecisions.Enterprise.ISDestination SendToDestination { [MethodImpl(MethodImplOptions.InternalCall), DispId(30)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(0x1f)]
        string Kind { [DispId(0x1f), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0x20)]
        bool IsDirty { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x20)] get; }
        [DispId(0x21)]
        bool MarkedAsRead { [DispId(0x21), MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x21)] [param: In] set; }
        [DispId(0x22)]
        bool Locked { [DispId(0x22), MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(0x23), MethodImpl(MethodImplOptions.InternalCall)]
        void ReleaseLock();
        [DispId(0x24)]
        CrystalDecisions.Enterprise.CeLockStatus LockStatus { [DispId(0x24), MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(0x25)]
        CrystalDecisions.Enterprise.ISIDCollection DeliverToInboxPrincipals { [DispId(0x25), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(0x26)]
        CrystalDecisions.Enterprise.ISSecurityInfo2 SecurityInfo2 { [DispId(0x26), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(0x27)]
        string Delta { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x27)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [MethodImpl(MethodImplOptions.InternalCall), DispId(40)]
        void ApplyDelta([In, MarshalAs(UnmanagedType.BStr)] string storedDelta);
        [DispId(0x29)]
        CrystalDecisions.Enterprise.ISLockInfo LockInfo { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x29)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(0x2a), MethodImpl(MethodImplOptions.InternalCall)]
        void UnlockNow();
        /// <summary>
        /// Serialize returns a BSTR and Deserialize takes one, and the marshaller converts both to
        /// and from managed strings.
        /// </summary>
        [DispId(0x2b), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string Serialize();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2c)]
        void Deserialize([MarshalAs(UnmanagedType.BStr), In] string SerialString);
        /// <summary>
        /// The DateTime return is converted by the marshaller from an OLE Automation date value.
        /// </summary>
        [DispId(0x2d), MethodImpl(MethodImplOptions.InternalCall)]
        DateTime GetUpdateTimeStamp();
        /// <summary>
        /// Dispatch IDs jump here and need not be contiguous. Late-bound callers look members up by
        /// these values, so changing one breaks dispatch calls while vtable calls keep working.
        /// </summary>
        [DispId(100)]
        string PageType { [DispId(100), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// The actions come back as a VARIANT, and the managed object type depends on what the
        /// native side stores in it.
        /// </summary>
        [DispId(0x65), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetActions();
        [DispId(0x66)]
        bool IsCustom { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x66)] get; }
        [DispId(0x67)]
        string Url { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x67)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0x68)]
        string Type { [DispId(0x68), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0x69)]
        string ContextPath { [DispId(0x69), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0x6a)]
        string IconUrl { [DispId(0x6a), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0x6b)]
        string HelpUrl { [DispId(0x6b), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0x6c)]
        int Priority { [DispId(0x6c), MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(0x6d)]
        bool IsBulkActionAllowed { [DispId(0x6d), MethodImpl(MethodImplOptions.InternalCall)] get; }
        /// <summary>
        /// DispIds 110 and 0x70 are not adjacent, which is allowed because dispatch IDs are looked
        /// up by value, not by position.
        /// </summary>
        [DispId(110), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetDisplayName([In, MarshalAs(UnmanagedType.BStr)] string Val);
        [DispId(0x70), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetTooltip([In, MarshalAs(UnmanagedType.BStr)] string Val);
        /// <summary>
        /// Plugins, Applications and Usages each return a VARIANT. The three Count properties below
        /// are separate native calls, and nothing in this interface ties their values to the
        /// lengths of what these return.
        /// </summary>
        [DispId(0x72)]
        object Plugins { [DispId(0x72), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        [DispId(0x73)]
        object Applications { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x73)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        [DispId(0x74)]
        object Usages { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x74)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        [DispId(0x75)]
        int PluginsCount { [DispId(0x75), MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(0x76)]
        int ApplicationsCount { [DispId(0x76), MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(0x77)]
        int UsagesCount { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x77)] get; }
    }
}
