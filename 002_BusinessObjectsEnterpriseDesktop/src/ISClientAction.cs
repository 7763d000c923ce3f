/*
 * Declares a COM interop interface through which managed code reads and changes a client-action
 * object held by a runtime-callable wrapper. Because the interface is ComImport with a fixed GUID,
 * the runtime asks the COM object for that interface and sends each call to a vtable slot given by
 * declaration order. The lower DispIds (0–45) cover identity, parenting, locking, saving and
 * serialization. The DispIds from 100 up cover URLs, plugins, applications, usages and links to
 * next and previous actions. Strings cross as BSTRs, interface results as COM interface pointers
 * and object results as VARIANTs.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BusinessObjects.Enterprise.Desktop
{
	/// <summary>
	/// The interface is ComImport with no InterfaceType attribute, so the runtime treats it as
	/// dual: early-bound calls use vtable slots that follow the IDispatch slots in declaration
	/// order, and late-bound callers use the DispIds. Reordering, inserting or deleting any member,
	/// the placeholder methods included, shifts every later slot, and calls then reach the wrong
	/// COM method. It is internal, so only this assembly can see it.
	/// </summary>
	[ComImport, Guid("A6DC963E-AF4E-4FA3-9A61-BF9069CBFC51"), TypeLibType(4160)]
	internal interface ISClientAction
	{
		/// <summary>
		/// Every accessor and method carries InternalCall with MethodCodeType.Runtime because the
		/// runtime, not C#, supplies the body as a COM call. None uses PreserveSig, so a failing
		/// HRESULT is thrown as a managed exception instead of being returned.
		/// </summary>
		[DispId(0)]
		CrystalDecisions.Enterprise.ISProperties Properties
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0)][return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// This placeholder occupies a vtable slot so that ID and every member after it stay in
		/// their positions. Removing it, or the next placeholder, moves all of them up by one.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1), TypeLibFunc(65)]
		void __Z__________Reserved0_1_();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), TypeLibFunc(65), DispId(1)]
		void __Z__________Reserved0_2_();

		[DispId(2)]
		int ID
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
			get;
		}

		/// <summary>
		/// Only five members can be set through this interface: ParentID, Title, Description,
		/// Keyword and MarkedAsRead. Every other property has only a getter, so assigning to it
		/// will not compile.
		/// </summary>
		[DispId(3)]
		int ParentID
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
			[param: In]
			set;
		}

		/// <summary>
		/// Both directions marshal as a BSTR. A null managed string crosses as a null BSTR, and the
		/// setter's [In] means nothing is copied back to the caller.
		/// </summary>
		[DispId(4)]
		string Title
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)][return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
			[param: In, MarshalAs(UnmanagedType.BStr)]
			set;
		}

		[DispId(5)]
		string Description
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)][return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)]
			[param: In, MarshalAs(UnmanagedType.BStr)]
			set;
		}

		/// <summary>
		/// Read-only flag. Callers cannot change it through this interface.
		/// </summary>
		[DispId(6)]
		bool Instance
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)]
			get;
		}

		[DispId(7)]
		CrystalDecisions.Enterprise.CeLocale Locale
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)]
			get;
		}

		[DispId(8)]
		CrystalDecisions.Enterprise.ISActions Actions
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(8)][return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(9)]
		CrystalDecisions.Enterprise.ISInfoObjects ParentInfoObjects
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(9)][return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// IndexerName gives the underlying property the name Picture, while C# callers still write
		/// obj[state]. The parameter defaults to 0, so obj[] is not valid C#, but languages that
		/// support omitted indexer arguments get state 0. The result comes back as a VARIANT turned
		/// into object, so callers must check its runtime type before using it.
		/// </summary>
		[DispId(10), IndexerName("Picture")]
		object this[[In] CrystalDecisions.Enterprise.CePictureState RequestedPicture=0]
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(10)][return: MarshalAs(UnmanagedType.Struct)]
			get;
		}

		/// <summary>
		/// WindowHandle is a 32-bit int, so a managed handle must be converted to int before the
		/// call. Argument is sent as a VARIANT: any value the interop layer can wrap may be passed,
		/// and null becomes an empty VARIANT.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(11)]
		void DoAction([In] int WindowHandle, [In] int ActionId, [In, MarshalAs(UnmanagedType.Struct)] object Argument);

		[DispId(12)]
		CrystalDecisions.Enterprise.ISFiles Files
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(12)][return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// The parameter is a VARIANT, so its expected shape is not fixed by this signature.
		/// Whatever the COM side accepts decides what works, and a rejected value surfaces as an
		/// exception.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(13)]
		void QueryProperties([In, MarshalAs(UnmanagedType.Struct)] object Properties);

		[DispId(14)]
		CrystalDecisions.Enterprise.ISSchedulingInfo SchedulingInfo
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(14)][return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(15)]
		CrystalDecisions.Enterprise.ISProcessingInfo ProcessingInfo
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(15)][return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(16)]
		CrystalDecisions.Enterprise.ISSecurityInfo SecurityInfo
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(16)][return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// This is declared as a method with SpecialName because C# cannot express a property that
		/// takes a non-indexer parameter. It maps to the COM property getter at DispId 17.
		/// InterfaceName is optional, and the result arrives as an IDispatch pointer typed as
		/// object.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(17), SpecialName]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object get_PluginInterface([Optional, MarshalAs(UnmanagedType.BStr)] [In] string InterfaceName);

		/// <summary>
		/// Another slot placeholder. It sits between get_PluginInterface and Equals, and dropping
		/// it would shift Equals and everything after it.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(18), TypeLibFunc(65)]
		void __Z__________Reserved1000();

		/// <summary>
		/// When the argument's static type is ISInfoObject, overload resolution picks this COM
		/// method over object.Equals. Comparing against a plain object still calls the managed
		/// object.Equals on the wrapper instead.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(19)]
		bool Equals([In, MarshalAs(UnmanagedType.Interface)] CrystalDecisions.Enterprise.ISInfoObject pTargetObj);

		[DispId(20)]
		string CUID
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(20)][return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(21)]
		string GUID
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(21)][return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(22)]
		string RUID
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(22)][return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(23)]
		string ParentCUID
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(23)][return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(24)]
		string ProgID
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(24)][return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(25)]
		int ObjectType
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(25)]
			get;
		}

		[DispId(26)]
		string Keyword
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(26)][return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(26)]
			[param: In, MarshalAs(UnmanagedType.BStr)]
			set;
		}

		[DispId(27)]
		CrystalDecisions.Enterprise.ISInfoObject Parent
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(27)][return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// Save takes no arguments and returns nothing, so success or failure shows only as the
		/// absence or presence of an exception.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(28)]
		void Save();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(29)]
		void DeleteNow();

		[DispId(30)]
		CrystalDecisions.Enterprise.ISDestination SendToDestination
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(30)][return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(31)]
		string Kind
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(31)][return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		/// <summary>
		/// Read-only. The interface offers no way to clear it directly.
		/// </summary>
		[DispId(32)]
		bool IsDirty
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(32)]
			get;
		}

		[DispId(33)]
		bool MarkedAsRead
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(33)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(33)]
			[param: In]
			set;
		}

		[DispId(34)]
		bool Locked
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(34)]
			get;
		}

		/// <summary>
		/// ReleaseLock and UnlockNow are separate slots with separate DispIds. Both take no
		/// arguments, so the interface does not show which lock either one affects.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(35)]
		void ReleaseLock();

		[DispId(36)]
		CrystalDecisions.Enterprise.CeLockStatus LockStatus
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(36)]
			get;
		}

		[DispId(37)]
		CrystalDecisions.Enterprise.ISIDCollection DeliverToInboxPrincipals
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(37)][return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(38)]
		CrystalDecisions.Enterprise.ISSecurityInfo2 SecurityInfo2
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(38)][return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// Delta returns a BSTR and ApplyDelta accepts one. No managed code parses the text; it
		/// passes through unchanged in both directions.
		/// </summary>
		[DispId(39)]
		string Delta
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(39)][return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(40)]
		void ApplyDelta([In, MarshalAs(UnmanagedType.BStr)] string storedDelta);

		[DispId(41)]
		CrystalDecisions.Enterprise.ISLockInfo LockInfo
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(41)][return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(42)]
		void UnlockNow();

		/// <summary>
		/// Serialize and Deserialize exchange one BSTR with the COM object. Managed code treats the
		/// string as opaque and neither checks nor changes it.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(43)][return: MarshalAs(UnmanagedType.BStr)]
		string Serialize();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(44)]
		void Deserialize([In, MarshalAs(UnmanagedType.BStr)] string SerialString);

		/// <summary>
		/// The COM DATE return value is converted to a DateTime by the interop layer, so
		/// sub-millisecond precision and time-zone information depend on that conversion.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(45)]
		DateTime GetUpdateTimeStamp();

		/// <summary>
		/// The DispIds jump from 45 to 100 here. Vtable order still follows declaration order, so
		/// the gap matters only to late-bound callers that look members up by DispId.
		/// </summary>
		[DispId(100)]
		bool IsCustom
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(100)]
			get;
		}

		[DispId(101)]
		string Url
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(101)][return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(102)]
		string Type
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(102)][return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(103)]
		string ContextPath
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(103)][return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(104)]
		string IconUrl
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(104)][return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(105)]
		string HelpUrl
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(105)][return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(106)]
		int Priority
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(106)]
			get;
		}

		[DispId(107)]
		bool IsBulkActionAllowed
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(107)]
			get;
		}

		/// <summary>
		/// Takes and returns a BSTR. The argument's meaning is defined by the COM object, and
		/// GetTooltip below has the same shape.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(108)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetDisplayName([In, MarshalAs(UnmanagedType.BStr)] string Val);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(109)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetTooltip([In, MarshalAs(UnmanagedType.BStr)] string Val);

		/// <summary>
		/// Returned as a VARIANT converted to object. PluginsCount is a separate call, so a caller
		/// that reads both makes two round trips and gets no atomic snapshot.
		/// </summary>
		[DispId(110)]
		object Plugins
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(110)][return: MarshalAs(UnmanagedType.Struct)]
			get;
		}

		[DispId(111)]
		object Applications
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(111)][return: MarshalAs(UnmanagedType.Struct)]
			get;
		}

		[DispId(112)]
		object Usages
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(112)][return: MarshalAs(UnmanagedType.Struct)]
			get;
		}

		[DispId(113)]
		int PluginsCount
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(113)]
			get;
		}

		[DispId(114)]
		int ApplicationsCount
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(114)]
			get;
		}

		[DispId(115)]
		int UsagesCount
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(115)]
			get;
		}

		/// <summary>
		/// Takes no arguments. The lowercase managed name does not affect binding: early-bound
		/// calls use the slot and late-bound calls use DispId 116.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(116)]
		void reset();

		[DispId(117)]
		bool IsSinglePageActionSetSupported
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(117)]
			get;
		}

		[DispId(118)]
		bool IsMultiPageActionSetSupported
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(118)]
			get;
		}

		[DispId(119)]
		bool IsStandAloneSupported
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(119)]
			get;
		}

		[DispId(120)]
		bool IsTerminal
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(120)]
			get;
		}

		[DispId(121)]
		bool IsVisible
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(121)]
			get;
		}

		/// <summary>
		/// Returned as a VARIANT, like PreviousActions and ActionSets. Each has a matching count
		/// property that is fetched by its own call.
		/// </summary>
		[DispId(122)]
		object NextActions
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(122)][return: MarshalAs(UnmanagedType.Struct)]
			get;
		}

		[DispId(123)]
		object PreviousActions
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(123)][return: MarshalAs(UnmanagedType.Struct)]
			get;
		}

		[DispId(124)]
		object ActionSets
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(124)][return: MarshalAs(UnmanagedType.Struct)]
			get;
		}

		[DispId(125)]
		int NextActionsCount
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(125)]
			get;
		}

		[DispId(126)]
		int PreviousActionsCount
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(126)]
			get;
		}

		[DispId(127)]
		int ActionSetsCount
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(127)]
			get;
		}

		/// <summary>
		/// The argument is marshaled as a COM interface pointer. A managed object that implements
		/// ISInfoObject is exposed through a COM-callable wrapper, and an existing wrapper passes
		/// its underlying pointer.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(128)]
		void AddPreviousAction([In, MarshalAs(UnmanagedType.Interface)] CrystalDecisions.Enterprise.ISInfoObject obj);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(129)]
		void AddNextAction([In, MarshalAs(UnmanagedType.Interface)] CrystalDecisions.Enterprise.ISInfoObject obj);

		/// <summary>
		/// This is the counterpart to AddPreviousAction with the same marshaling. The signature
		/// does not show what happens if the object is absent; any error from the COM side arrives
		/// as an exception.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(130)]
		void RemovePreviousAction([In, MarshalAs(UnmanagedType.Interface)] CrystalDecisions.Enterprise.ISInfoObject obj);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(131)]
		void RemoveNextAction([In, MarshalAs(UnmanagedType.Interface)] CrystalDecisions.Enterprise.ISInfoObject obj);
	}
}
