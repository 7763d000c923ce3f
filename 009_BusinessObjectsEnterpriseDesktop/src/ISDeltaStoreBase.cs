/*
 * Declares a dual COM interface that .NET code uses to call an unmanaged delta store through
 * runtime interop. Each member has a fixed dispatch ID from 100 to 117. Strings cross the boundary
 * as BSTRs, and info objects cross as interface pointers.
 */
using System;
using System.Runtime.InteropServices;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.Enterprise.Desktop
{
	/// <summary>
	/// ComImport together with the Guid tells the runtime to query the COM object for this
	/// interface ID when casting. The declaration order sets the vtable slots, so reordering or
	/// inserting members would make early-bound calls reach the wrong method.
	/// </summary>
	[ComImport]
	[Guid("8AA39FA4-CCE5-4785-99D2-3AA8F6A4A05B")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	internal interface ISDeltaStoreBase
	{
		[DispId(100)]
		void SetDeltaParams([MarshalAs(UnmanagedType.BStr), In] string CUID, [MarshalAs(UnmanagedType.BStr), In] string Delta);

		[DispId(101)]
		void SetDeltaInfoObject([MarshalAs(UnmanagedType.Interface), In] ISInfoObject pInfoObject);

		[DispId(102)]
		void SetDeltaInfoObjects([MarshalAs(UnmanagedType.Interface), In] ISInfoObjects pInfoObjects);

		[DispId(103)]
		void SetModelDelta([MarshalAs(UnmanagedType.BStr), In] string Delta);

		[DispId(104)]
		void SetModelInfoObject([MarshalAs(UnmanagedType.Interface), In] ISInfoObject pInfoObject);

		[DispId(105)]
		string Model
		{
			[DispId(105)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(106)]
		void UseModelCuid([MarshalAs(UnmanagedType.BStr), In] string CUID);

		[DispId(107)]
		void UseModelInfoObject([MarshalAs(UnmanagedType.Interface), In] ISInfoObject pInfoObject);

		[DispId(108)]
		void UseModelInfoObjects([MarshalAs(UnmanagedType.Interface), In] ISInfoObjects pInfoObjects);

		[DispId(109)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetStoredDelta([MarshalAs(UnmanagedType.BStr), In] string CUID);

		[DispId(110)]
		void UpdateInfoObject([MarshalAs(UnmanagedType.Interface), In] ISInfoObject pInfoObject);

		[DispId(111)]
		void UpdateInfoObjects([MarshalAs(UnmanagedType.Interface), In] ISInfoObjects pInfoObjects);

		/// <summary>
		/// Struct marshaling delivers this value as a VARIANT converted to object, so its runtime
		/// type is set by the COM side. Callers must inspect it before use.
		/// </summary>
		[DispId(112)]
		object CustomCuids
		{
			[DispId(112)]
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
		}

		[DispId(113)]
		object ModelCuids
		{
			[DispId(113)]
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
		}

		[DispId(114)]
		object AllCuids
		{
			[DispId(114)]
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
		}

		[DispId(115)]
		bool Remove([MarshalAs(UnmanagedType.BStr), In] string CUID);

		[DispId(116)]
		void Clear();

		/// <summary>
		/// The dispatch IDs must stay unique and unchanged, because late-bound callers invoke
		/// members by these numbers rather than by name.
		/// </summary>
		[DispId(117)]
		void SetupProperties();
	}
}
