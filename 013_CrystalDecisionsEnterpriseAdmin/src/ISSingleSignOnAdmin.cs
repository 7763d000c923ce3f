/*
 * Declares the COM interface through which the single sign-on admin wrapper reads and sets the
 * provider context cache expiry and calls Commit.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CrystalDecisions.Enterprise.Admin
{
	[ComImport]
	[TypeLibType(4160)]
	[Guid("D3C4C08A-FD43-460a-AA05-1E6CE1BDF4AB")]
	internal interface ISSingleSignOnAdmin
	{
		[DispId(1)]
		int ProviderContextCacheExpiry { [MethodImpl(MethodImplOptions.InternalCall)][DispId(1)] get; [MethodImpl(MethodImplOptions.InternalCall)][DispId(1)] [param: In]set; }

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		void Commit();
	}
}
