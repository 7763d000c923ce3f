/*
 * Declares a COM dual interface that .NET binds to by its GUID. It exposes read-only properties
 * and two string lookup methods of an action set. Calls are carried out by the COM object rather
 * than by managed code, so nothing is stored on the .NET side. Each member's DispId is the number
 * that late-bound callers dispatch on. Strings cross as BSTR, and object results arrive as
 * VARIANT.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BusinessObjects.Enterprise.Desktop
{
	// Interface: ISClientActionSetBase

	[ComImport]
	[Guid("F19CFDA0-7B05-4C25-BB65-3ED0B3E9891F")]
	[TypeLibType((System.Int16) (TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual))]
	internal interface ISClientActionSetBase
	{
			/// <summary>
			/// The property and its getter carry the same DispId so that late-bound property reads
			/// resolve to it; renumbering would break that binding.
			/// </summary>
			[DispId(100)]
			string PageType { [DispId(100)][MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)] get; }
			/// <summary>
			/// UnmanagedType.Struct on an object return marshals a VARIANT, so callers receive
			/// whatever value the COM side places in it.
			/// </summary>
			[DispId(101)]
			[return: MarshalAs(UnmanagedType.Struct)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			object GetActions();

			[DispId(102)]
			bool IsCustom { [DispId(102)][MethodImpl(MethodImplOptions.InternalCall)] get; }
			[DispId(103)]
			string Url { [DispId(103)][MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)] get; }
			[DispId(104)]
			string Type { [DispId(104)][MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)] get; }
			[DispId(105)]
			string ContextPath { [DispId(105)][MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)] get; }
			[DispId(106)]
			string IconUrl { [DispId(106)][MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)] get; }
			[DispId(107)]
			string HelpUrl { [DispId(107)][MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)] get; }
			[DispId(108)]
			int Priority { [DispId(108)][MethodImpl(MethodImplOptions.InternalCall)] get; }
			[DispId(109)]
			bool IsBulkActionAllowed { [DispId(109)][MethodImpl(MethodImplOptions.InternalCall)] get; }
				
			/// <summary>
			/// The string argument goes in as a BSTR and the result comes back as one; the next id
			/// is 112, so DispIds here do not run in unbroken sequence.
			/// </summary>
			[DispId(110)]
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			string GetDisplayName([In, MarshalAs(UnmanagedType.BStr)] string Val);
			[DispId(112)]
			[return: MarshalAs(UnmanagedType.BStr)][MethodImpl(MethodImplOptions.InternalCall)]
			string GetTooltip([In, MarshalAs(UnmanagedType.BStr)] string Val);
			/// <summary>
			/// Plugins, Applications and Usages come back as VARIANTs, while their sizes are read
			/// through the separate Count properties below.
			/// </summary>
			[DispId(114)]
			object Plugins { [DispId(114)][MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Struct)] get; }
			[DispId(115)]
			object Applications { [DispId(115)][MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Struct)] get; }
			[DispId(116)]
			object Usages { [DispId(116)][MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Struct)] get; }
			[DispId(117)]
			int PluginsCount { [DispId(117)][MethodImpl(MethodImplOptions.InternalCall)] get; }
			[DispId(118)]
			int ApplicationsCount { [DispId(118)][MethodImpl(MethodImplOptions.InternalCall)] get; }
			[DispId(119)]
			int UsagesCount { [DispId(119)][MethodImpl(MethodImplOptions.InternalCall)] get; }
	}
}
