/*
 * COM-facing session that reads the service address from the current user's registry, falling back
 * to a built-in address. It forwards each call to one CRPublisherSession and wraps returned
 * service objects in CRObjectImpl or LoginInfoImpl. Login stores the credentials, and later calls
 * log in again with them whenever the session holds no login.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace CR_COM_Publishing
{
	/// <summary>
	/// Summary description for CR_COM_API.
	/// </summary>
	[Guid("C5EC0F35-FFA2-48d6-8E0B-7951543F9368")]
	[ProgId("CR_COM_Publishing.CR_COM_API")]
	[ClassInterface(ClassInterfaceType.None)]
	public class CR_COM_Session : ICRSession
	{
		public static string serverAddress = "ServerAddress";

		private CRPublisherSession session;

		/// <summary>
		/// A missing key or an empty ServerAddress value keeps the built-in address; any non-empty
		/// string replaces it.
		/// </summary>
		private string getServerAddress() 
		{
			string Url = "https://na.crystalreports.com/services/CRPublisher";
			RegistryKey regKey = Registry.CurrentUser.OpenSubKey(LogonDialog.keyName);
			if (regKey != null)
			{
				string addr = (string)regKey.GetValue(CR_COM_Session.serverAddress, "");
				if (addr.Length > 0)
				{
					Url = addr;
				}
			}
			return Url;
		}

		public CR_COM_Session()
		{
			// The address is read only here, so a registry change affects only sessions created
			// afterwards.
			session = new CRPublisherSession(getServerAddress(), null);
		}

		~CR_COM_Session()
		{
		}

		public void Login(string username, string password)
		{
			session.Login(username, password);
		}

		public void Logout()
		{
			session.Logout();
		}

		public ICRObject BrowseFolder(string folderPath, bool IncludeSubFolders)
		{
            CRPublisherConsumer.CRObject crObject = session.BrowseFolder(folderPath, IncludeSubFolders);
			return new CRObjectImpl(crObject);
		}

		public ICRObject UploadFile(string FileName, string ObjectName, string ParentFolderPath)
		{
			CRPublisherConsumer.CRObject crObject = session.UploadFile(FileName, ObjectName, ParentFolderPath);
			return new CRObjectImpl(crObject);
		}

		public void DownloadFile(string ObjectID, string tempFileName)
		{
			session.DownloadFile(ObjectID,tempFileName);
		}

		public ILoginInfo getLoginInfo()
		{
			// Passing true makes the session test its stored login by browsing the first
			// accessible folder, then log in again if the test fails or no login exists; a failed
			// login throws CRPublisherSessionException.
			return new LoginInfoImpl(session.getLoginInfo(true));
		}

	}
}
