#pragma warning disable 1591

namespace BusinessObjects.Enterprise.Desktop
{
    /// <summary>
    /// The Guid is the interface ID requested when a wrapper is cast to this type, so casting an
    /// object that does not support it throws InvalidCastException. ComImport with no InterfaceType
    /// attribute makes the runtime treat the interface as dual. Both the order of the members below
    /// and their DispIds must therefore stay as declared: moving, adding or removing one shifts
    /// every later slot and sends calls to the wrong unmanaged function.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((System.Int16)(4160)))]
    [System.Runtime.InteropServices.GuidAttribute("4C5865CE-B8C7-4981-ADA8-8B54D22D70DC")]
    [System.Runtime.InteropServices.ComImportAttribute()]
    internal interface ISDeltaStore
    {
        
        /// <summary>
        /// Returns an interface pointer that the runtime wraps before handing it back. The getter
        /// repeats the property's DispId, so early-bound and late-bound callers reach the same
        /// member.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        CrystalDecisions.Enterprise.ISProperties Properties
        {
            // InternalCall, here and on every accessor and method below, tells the runtime that
            // the COM interop layer supplies the body, so there is no managed code behind any
            // member.
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// The two members that follow occupy the vtable slots between Properties and ID. Deleting
        /// either one would move ID and every later member to a different slot.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.TypeLibFuncAttribute(((System.Int16)(65)))]
        void __Z__________Reserved0_1_();
        
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.InteropServices.TypeLibFuncAttribute(((System.Int16)(65)))]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void __Z__________Reserved0_2_();
        
        /// <summary>
        /// Read-only 32-bit value: no setter is declared, so an assignment to it does not compile.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        int ID
        {
            [System.Runtime.InteropServices.DispIdAttribute(2)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Read-write 32-bit value. The In attribute on the setter's parameter marks the value as
        /// passed only into the unmanaged object.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        int ParentID
        {
            [System.Runtime.InteropServices.DispIdAttribute(3)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(3)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }
        
        /// <summary>
        /// Crosses the boundary as a COM BSTR in both directions. No member here uses PreserveSig,
        /// so a failing HRESULT from either accessor is raised as a managed exception, usually
        /// COMException, instead of being returned.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        string Title
        {
            [System.Runtime.InteropServices.DispIdAttribute(4)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(4)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// Read-write text with the same BSTR marshaling and exception behavior as Title.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        string Description
        {
            [System.Runtime.InteropServices.DispIdAttribute(5)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(5)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// A bool on a COM interface with no MarshalAs is marshaled as a VARIANT_BOOL, not as a
        /// four-byte Win32 BOOL.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        bool Instance
        {
            [System.Runtime.InteropServices.DispIdAttribute(6)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// The value comes back typed as the CeLocale enum. A number that the enum does not name
        /// still passes through as that type, so a switch over it needs a default case.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        CrystalDecisions.Enterprise.CeLocale Locale
        {
            [System.Runtime.InteropServices.DispIdAttribute(7)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Returns a wrapped interface pointer. Each read is a separate COM call, so keeping the
        /// result in a local avoids repeated round trips.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        CrystalDecisions.Enterprise.ISActions Actions
        {
            [System.Runtime.InteropServices.DispIdAttribute(8)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Returns the ISInfoObjects collection as a wrapped interface pointer, by the same pattern
        /// as Actions.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        CrystalDecisions.Enterprise.ISInfoObjects ParentInfoObjects
        {
            [System.Runtime.InteropServices.DispIdAttribute(9)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Exposed to COM under the name Picture rather than Item. The CePictureState argument
        /// selects which image is requested, with cePictureNormal as the declared default. The
        /// result arrives as a VARIANT and is unwrapped into whatever managed type matches its
        /// contents, so callers must test or cast it.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        [System.Runtime.CompilerServices.IndexerNameAttribute("Picture")]
        object this[[System.Runtime.InteropServices.InAttribute()] CrystalDecisions.Enterprise.CePictureState RequestedPicture = CrystalDecisions.Enterprise.CePictureState.cePictureNormal]
        {
            [System.Runtime.InteropServices.DispIdAttribute(10)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
        }
        
        /// <summary>
        /// Takes a window handle as a 32-bit int, an action number and an argument sent as a
        /// VARIANT; a managed null argument is sent as an empty VARIANT. Nothing is returned, so an
        /// action the object rejects shows up only as an exception.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void DoAction([System.Runtime.InteropServices.InAttribute()] int WindowHandle, [System.Runtime.InteropServices.InAttribute()] int ActionId, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Argument);
        
        /// <summary>
        /// Returns the files interface as a wrapped pointer; a null interface pointer from the
        /// unmanaged side arrives as null.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        CrystalDecisions.Enterprise.ISFiles Files
        {
            [System.Runtime.InteropServices.DispIdAttribute(12)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// The argument is sent as a VARIANT, so any type the marshaler can wrap compiles here.
        /// Whether the unmanaged object accepts it is learned only at run time, through an
        /// exception on failure.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void QueryProperties([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Properties);
        
        /// <summary>
        /// SchedulingInfo, ProcessingInfo and SecurityInfo each return a separate wrapped interface
        /// pointer from their own call.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        CrystalDecisions.Enterprise.ISSchedulingInfo SchedulingInfo
        {
            [System.Runtime.InteropServices.DispIdAttribute(14)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        CrystalDecisions.Enterprise.ISProcessingInfo ProcessingInfo
        {
            [System.Runtime.InteropServices.DispIdAttribute(15)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// SecurityInfo2, at DispId 38, returns a different interface type from this property. The
        /// two are separate members and separate calls.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(16)]
        CrystalDecisions.Enterprise.ISSecurityInfo SecurityInfo
        {
            [System.Runtime.InteropServices.DispIdAttribute(16)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// This member takes an argument, so it is declared as a get_ method marked SpecialName
        /// instead of as a plain C# property. InterfaceName is sent as a BSTR and is marked
        /// Optional. The result is marshaled as an IDispatch pointer, so the caller receives a
        /// late-bound object that must be cast or called through dynamic.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
        object get_PluginInterface([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string InterfaceName);
        
        /// <summary>
        /// Holds the slot between get_PluginInterface and Equals. Removing it would shift Equals
        /// and every member after it.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(18)]
        [System.Runtime.InteropServices.TypeLibFuncAttribute(((System.Int16)(65)))]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void __Z__________Reserved1000();
        
        /// <summary>
        /// Called through an ISDeltaStore reference with an ISInfoObject argument, C# overload
        /// resolution picks this COM method over object.Equals. With any other argument type, the
        /// inherited object.Equals is used instead. The result is marshaled as a VARIANT_BOOL.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(19)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool Equals([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] CrystalDecisions.Enterprise.ISInfoObject pTargetObj);
        
        /// <summary>
        /// CUID, GUID, RUID and ParentCUID are read-only strings, each fetched by its own BSTR
        /// call. Reading all four makes four round trips to the unmanaged object.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(20)]
        string CUID
        {
            [System.Runtime.InteropServices.DispIdAttribute(20)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        string GUID
        {
            [System.Runtime.InteropServices.DispIdAttribute(21)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        string RUID
        {
            [System.Runtime.InteropServices.DispIdAttribute(22)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        string ParentCUID
        {
            [System.Runtime.InteropServices.DispIdAttribute(23)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// Read-only string with the same BSTR marshaling as the identifiers above.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(24)]
        string ProgID
        {
            [System.Runtime.InteropServices.DispIdAttribute(24)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// Read-only 32-bit number returned as a plain int rather than an enum, so no named values
        /// are attached to it here.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(25)]
        int ObjectType
        {
            [System.Runtime.InteropServices.DispIdAttribute(25)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Read-write string. The setter sends the value as a BSTR marked In, like Title and
        /// Description.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(26)]
        string Keyword
        {
            [System.Runtime.InteropServices.DispIdAttribute(26)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(26)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// Returns the parent as an ISInfoObject wrapper, unlike ParentID, which returns only a
        /// number.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(27)]
        CrystalDecisions.Enterprise.ISInfoObject Parent
        {
            [System.Runtime.InteropServices.DispIdAttribute(27)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Takes no arguments and returns nothing. Failure is reported only as an exception from
        /// its HRESULT, so a caller that must know whether the save happened needs a try/catch
        /// around it.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(28)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Save();
        
        /// <summary>
        /// Like Save, it has no return value; the outcome is visible only through whether it
        /// throws.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(29)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void DeleteNow();
        
        /// <summary>
        /// Returns the destination interface as a wrapped pointer on each read.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(30)]
        CrystalDecisions.Enterprise.ISDestination SendToDestination
        {
            [System.Runtime.InteropServices.DispIdAttribute(30)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Read-only BSTR string.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(31)]
        string Kind
        {
            [System.Runtime.InteropServices.DispIdAttribute(31)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// Read-only flag marshaled as a VARIANT_BOOL. It cannot be set from here.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(32)]
        bool IsDirty
        {
            [System.Runtime.InteropServices.DispIdAttribute(32)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Read-write flag. The setter sends a VARIANT_BOOL marked In.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(33)]
        bool MarkedAsRead
        {
            [System.Runtime.InteropServices.DispIdAttribute(33)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(33)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }
        
        /// <summary>
        /// Locked, LockStatus and LockInfo are separate reads. This declaration offers no single
        /// call that returns them together, so values read one after another come from distinct
        /// calls.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(34)]
        bool Locked
        {
            [System.Runtime.InteropServices.DispIdAttribute(34)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Takes no arguments and returns nothing. It sits in a different slot from UnlockNow at
        /// DispId 42, so the two are separate calls.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(35)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void ReleaseLock();
        
        /// <summary>
        /// Returned as the CeLockStatus enum; values the enum does not name still pass through.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(36)]
        CrystalDecisions.Enterprise.CeLockStatus LockStatus
        {
            [System.Runtime.InteropServices.DispIdAttribute(36)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Returns an ISIDCollection wrapper; each read is a new call.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(37)]
        CrystalDecisions.Enterprise.ISIDCollection DeliverToInboxPrincipals
        {
            [System.Runtime.InteropServices.DispIdAttribute(37)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(38)]
        CrystalDecisions.Enterprise.ISSecurityInfo2 SecurityInfo2
        {
            [System.Runtime.InteropServices.DispIdAttribute(38)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Read-only BSTR. No setter exists, so a new value cannot be assigned through this
        /// property.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(39)]
        string Delta
        {
            [System.Runtime.InteropServices.DispIdAttribute(39)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// Takes a single BSTR parameter named storedDelta and returns nothing.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(40)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void ApplyDelta([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string storedDelta);
        
        /// <summary>
        /// Returns the lock details as an interface wrapper, separate from the Locked and
        /// LockStatus reads.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(41)]
        CrystalDecisions.Enterprise.ISLockInfo LockInfo
        {
            [System.Runtime.InteropServices.DispIdAttribute(41)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Takes no arguments and returns nothing; failure surfaces as an exception.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(42)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void UnlockNow();
        
        /// <summary>
        /// Serialize returns a BSTR string and Deserialize takes one, so the output of one can be
        /// passed to the other with no conversion on the managed side.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(43)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string Serialize();
        
        [System.Runtime.InteropServices.DispIdAttribute(44)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Deserialize([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string SerialString);
        
        /// <summary>
        /// A DateTime return with no MarshalAs is marshaled from a COM DATE, an OLE Automation
        /// date. It carries no time-zone information from the unmanaged side.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(45)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        System.DateTime GetUpdateTimeStamp();
        
        /// <summary>
        /// DispIds jump from 45 to 100 here. Late-bound callers find these members by those
        /// numbers, so the gap must remain. Both parameters are strings, CUID first and Delta
        /// second, so swapping the arguments still compiles.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(100)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetDeltaParams([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string CUID, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Delta);
        
        /// <summary>
        /// SetDeltaInfoObject takes one ISInfoObject and SetDeltaInfoObjects takes an ISInfoObjects
        /// collection. They are separate slots, each with one interface-pointer argument marked In.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(101)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetDeltaInfoObject([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] CrystalDecisions.Enterprise.ISInfoObject pInfoObject);
        
        [System.Runtime.InteropServices.DispIdAttribute(102)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetDeltaInfoObjects([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] CrystalDecisions.Enterprise.ISInfoObjects pInfoObjects);
        
        /// <summary>
        /// Takes one BSTR marked In and returns nothing.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(103)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetModelDelta([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Delta);
        
        /// <summary>
        /// Takes a single ISInfoObject interface pointer, matching SetDeltaInfoObject's parameter
        /// type.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(104)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetModelInfoObject([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] CrystalDecisions.Enterprise.ISInfoObject pInfoObject);
        
        /// <summary>
        /// Read-only BSTR with no setter.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(105)]
        string Model
        {
            [System.Runtime.InteropServices.DispIdAttribute(105)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// UseModelCuid takes a CUID string, while UseModelInfoObject and UseModelInfoObjects take
        /// one object or a collection. These are three separate slots with no return value.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(106)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void UseModelCuid([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string CUID);
        
        [System.Runtime.InteropServices.DispIdAttribute(107)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void UseModelInfoObject([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] CrystalDecisions.Enterprise.ISInfoObject pInfoObject);
        
        [System.Runtime.InteropServices.DispIdAttribute(108)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void UseModelInfoObjects([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] CrystalDecisions.Enterprise.ISInfoObjects pInfoObjects);
        
        /// <summary>
        /// Takes a CUID as a BSTR and returns a BSTR. The result has the same string type as
        /// ApplyDelta's storedDelta parameter.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(109)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetStoredDelta([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string CUID);
        
        /// <summary>
        /// UpdateInfoObject and UpdateInfoObjects follow the same singular and collection pattern
        /// as the SetDelta and UseModel members, and return nothing.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(110)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void UpdateInfoObject([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] CrystalDecisions.Enterprise.ISInfoObject pInfoObject);
        
        [System.Runtime.InteropServices.DispIdAttribute(111)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void UpdateInfoObjects([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] CrystalDecisions.Enterprise.ISInfoObjects pInfoObjects);
        
        /// <summary>
        /// CustomCuids, ModelCuids and AllCuids each return a VARIANT unwrapped into a plain
        /// object. This declaration does not fix the element type, so callers must test or cast the
        /// result before using it.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(112)]
        object CustomCuids
        {
            [System.Runtime.InteropServices.DispIdAttribute(112)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(113)]
        object ModelCuids
        {
            [System.Runtime.InteropServices.DispIdAttribute(113)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(114)]
        object AllCuids
        {
            [System.Runtime.InteropServices.DispIdAttribute(114)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
        }
        
        /// <summary>
        /// Takes a CUID string and returns a bool marshaled as a VARIANT_BOOL. A failing HRESULT
        /// still throws instead of producing false.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(115)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool Remove([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string CUID);
        
        /// <summary>
        /// Takes no arguments and returns nothing.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(116)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Clear();
        
        /// <summary>
        /// The last slot in the interface; any member added after it would take a new slot at the
        /// end of the vtable.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(117)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetupProperties();
    }
}
