/*
 * COM dual interface giving the logged-in account's share folder path and first and last names.
 */
namespace CR_COM_Publishing
{
using System;
using System.Runtime.InteropServices;

	[Guid("AAB10586-6F7E-4651-86BF-399DC75FC04E"),
	 InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ILoginInfo
	{
		string getShareFolderPath();
		string getFirstName();
		string getLastName();
	}
}
