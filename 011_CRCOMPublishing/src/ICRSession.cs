/*
 * COM dual interface for a remote session: login and logout, account info, folder browsing, upload
 * and download; the browse control uses Logout, getLoginInfo and BrowseFolder.
 */
namespace CR_COM_Publishing
{
using System;
using System.Runtime.InteropServices;

	[Guid("F05C24DF-7B0F-4f90-80D3-1B2EAD255F87"),
	InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ICRSession
	{
		void Login(string username, string password);
		void Logout();
		ILoginInfo getLoginInfo();
		ICRObject BrowseFolder(string folderPath, bool IncludeSubFolders);
		ICRObject UploadFile(string FileName, string ObjectName, string ParentFolderPath);
		void	  DownloadFile(string ObjectID, string tempFileName);
	}
}
