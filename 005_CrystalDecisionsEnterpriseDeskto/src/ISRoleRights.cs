/*
 * Declares a read-only COM collection of ISRoleRight objects for .NET callers. Callers can read
 * Count, fetch single items through the default indexer, or iterate with foreach through the
 * enumerator member.
 */
using System.Runtime.InteropServices;

namespace CrystalDecisions.Enterprise.Desktop
{
    /// <summary>
    /// Collection of ISRoleRight objects. (READ-ONLY)
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [Guid("152FC4DD-E04C-46F0-8935-9335991BF19C")]
    public interface ISRoleRights : System.Collections.IEnumerable
    {

        /// <summary>
        /// Hidden placeholders for DispIds 1–4. Their declared order fixes the vtable layout, so
        /// removing or reordering them would shift Count and the indexer into the wrong slots.
        /// </summary>
        [DispId(1), TypeLibFunc(TypeLibFuncFlags.FHidden | TypeLibFuncFlags.FRestricted)]
        void __Z__________Reserved0();

        [DispId(2), TypeLibFunc(TypeLibFuncFlags.FHidden | TypeLibFuncFlags.FRestricted)]
        void __Z__________Reserved1();

        [DispId(3), TypeLibFunc(TypeLibFuncFlags.FHidden | TypeLibFuncFlags.FRestricted)]
        void __Z__________Reserved2();

        [DispId(4), TypeLibFunc(TypeLibFuncFlags.FHidden | TypeLibFuncFlags.FRestricted)]
        void __Z__________Reserved3();

        [DispId(5)]
        int Count { [DispId(5)] get; }

        /// <summary>
        /// DispId 0 makes this the default member. Index is marshaled as a VARIANT.
        /// </summary>
        [DispId(0)]
        ISRoleRight this[[In, MarshalAs(UnmanagedType.Struct)] object Index] { [return: MarshalAs(UnmanagedType.Interface)] [DispId(0)] get; }

        /// <summary>
        /// DispId -4 marks the standard COM enumerator. The custom marshaler wraps the returned
        /// IEnumVARIANT as an IEnumerator so foreach works.
        /// </summary>
        [DispId(-4), TypeLibFunc(TypeLibFuncFlags.FHidden | TypeLibFuncFlags.FRestricted)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new System.Collections.IEnumerator GetEnumerator();
    }
}
