using System;
using System.Net;
using Microsoft.Web.Services2;
using CRPublisherConsumer;


namespace CR_COM_Publishing
{
	/// <summary>
	/// Throw when a logon error occured
	/// </summary>
	public class CRPublisherSessionException : System.ApplicationException
	{
		public CRPublisherSessionException(string errorString) : base(errorString)
		{
		}

		public CRPublisherSessionException(string errorString, Exception innerException) : base(errorString, innerException)
		{
		}
	}

	/// <summary>
	/// A session with CrystalReports.com site
	/// </summary>
	public class CRPublisherSession
	{
		#region <PublishWS Client proxy++>



		/// <summary>
		/// One proxy per session. The cookies and SOAP contexts that later calls depend on live on
		/// this instance.
		/// </summary>
		private CRPublisherConsumer.CRPublisherService m_publisherService = new CRPublisherService();
		
		#endregion  </PublishWS Client proxy++>
		
		#region States for Login Response
		private CRPublisherConsumer.LoginInfo m_loginInfo;
		#endregion

		/// <summary>
		/// Upper bound on cookies the container keeps for this session.
		/// </summary>
		private const int COOKIES_CAPACITY = 100;

		private string m_sUserName;
		private string m_sPassword;
		private string m_sLocale = "en_US";


		//
		// Register the certificate policy used for the service connection
		//
		static CRPublisherSession()
		{
			// Runs once, before the first use of this class. ServicePointManager is static, so the
			// policy applies to every HTTPS request in the process.
			ServicePointManager.CertificatePolicy = new MyPolicy();
		}

		public class MyPolicy : ICertificatePolicy
		{
			public bool CheckValidationResult(ServicePoint srvPoint, System.Security.Cryptography.X509Certificates.X509Certificate certificate, WebRequest request, int certificateProblem)
			{
				// Accepts a certificate only when the framework reports no problem (code 0). Any
				// nonzero code fails the connection.
				return certificateProblem == 0;
			}
		}

		public CRPublisherSession(string Url, WebProxy proxy)
		{
			// Setup connection info

			// Set the public report server url
			m_publisherService.Url = Url;

			// Setup SOAP headers
			m_publisherService.CookieContainer = new CookieContainer(COOKIES_CAPACITY);

			// if had Proxy, set the web proxy
			if (proxy != null)
				m_publisherService.Proxy = proxy;
		}

		public bool HasLogonInfo
		{
			get { return m_loginInfo != null; }
		}

        //Returns the current login info for this session, and logs on if the logged on
		//session is invalid and "loginIfNot" is true.
        public LoginInfo getLoginInfo(bool loginIfNot) 
		{
			if (loginIfNot)
			{
				//Checks to see if the login info in the session is still valid by trying to browse the root folder
				try 
				{
					if (m_loginInfo.AccessibleShareFolderPaths != null && m_loginInfo.AccessibleShareFolderPaths.Length > 0) 
					{
						BrowseFolder(m_loginInfo.AccessibleShareFolderPaths[0], false);
					}
				}
				catch (Exception) 
				{
					//Logon info is invalid so re-set it to null
					m_loginInfo = null;
				}
				// login() contacts the server only when m_loginInfo is null. A session that passed
				// the probe is returned unchanged. After a failed probe, BrowseFolder's Logout has
				// already cleared it, so this signs in again with the stored credentials.
				login();
			}
			return m_loginInfo;
		}

		public string getUsername()
		{
			return m_sUserName;
		}
		public string getPassword()
		{
			return m_sPassword;
		}

		/// <summary>
		/// Logs in on first use. Returns the first accessible folder path, or "" when there is
		/// none. A failed login throws CRPublisherSessionException.
		/// </summary>
		public string ShareFolderPath
		{
			get
			{
				if (m_loginInfo == null)
				{
					login();
				}
				if (m_loginInfo != null)
				{
					if (m_loginInfo.AccessibleShareFolderPaths == null || m_loginInfo.AccessibleShareFolderPaths.Length <= 0)
					{
						return "";
					}
					else 
					{
						return m_loginInfo.AccessibleShareFolderPaths[0];
					}
				}
				else
				{
					return "";
				}
			}

		}

		/// <summary>
		/// Login to CrystalReports.com
		/// </summary>
		/// <param name="username">user name</param>
		/// <param name="password">user password</param>
		/// <returns>Login Information</returns>
		public LoginInfo Login(string username, string password) 
		{
			// Kept so that later lazy login() calls and the re-login in getLoginInfo can reuse
			// them.
			m_sUserName = username;
			m_sPassword = password;

			// New credentials take effect only while m_loginInfo is null. If a session is already
			// held, its info is returned without contacting the server.
			return login();
		}

		private LoginInfo login() 
		{
			// Login to CrystalReports.com if we haven't until now
			try 
			{
				if (m_loginInfo == null)
				{
					m_loginInfo = m_publisherService.Login(m_sUserName, m_sPassword, m_sLocale); 
				}
			}
			catch(Exception e) 
			{
				// Re-throw exception
				m_loginInfo = null;
				// Every failure surfaces as CRPublisherSessionException. The logon dialog catches
				// that type to show the message and let the user retry.
				throw new CRPublisherSessionException(e.Message, e);
			}
			return m_loginInfo;
		}

		/// <summary>
		/// Close the session with CrystalReports.com
		/// </summary>
		public void Logout()
		{
			// Do not need to log out
			if (!HasLogonInfo)
				return;
		
			// m_loginInfo ends up null whether or not the server call succeeds. A failing logout
			// is not reported.
			try
			{
				// Invoke Publishing WS logout
				m_publisherService.Logout();
			}
			catch (Exception)
			{
				m_loginInfo = null;
			}
			finally
			{
				m_loginInfo = null;
			}
		}

		/// <summary>
		/// Open a folder to query its children
		/// </summary>
		/// <param name="folderPath">path of folder</param>
		/// <returns>CR objects</returns>
		public CRObject BrowseFolder(string folderPath, bool IncludeSubFolders) 
		{
			if (m_loginInfo == null)
			{
				login();
			}

			CRObject crObject = null;

			// BrowseFolder
			try
			{
				crObject = m_publisherService.BrowseFolder(folderPath, IncludeSubFolders);
			}
			catch (Exception e)
			{
				// Disconnect fro the synchronous connection
				this.Logout();
				// The session has been dropped, so the next call signs in again.
				throw new CRPublisherSessionException(e.Message, e);
			}

			return crObject;
		}

		/// <summary>
		/// Upload a report to CrystalReports.com
		/// </summary>
		/// <param name="FilePath">The file path</param>
		/// <param name="ObjectName">Object Name</param>
		/// <param name="ParentFolderPath">folder path</param>
		/// <returns></returns>
		public CRObject UploadFile(string FilePath, string ObjectName, string ParentFolderPath)
		{
			// Make sure we are logged in and have a SOAP context
			if (m_loginInfo == null)
			{
				login();
			}

			try
			{
				// Now add the file and set the fileName in the request
				SoapContext requestContext = m_publisherService.RequestSoapContext;

				// Note that Microsoft requires that the content type be in the constructor
				Microsoft.Web.Services2.Dime.DimeAttachment xmlAttachment = new Microsoft.Web.Services2.Dime.DimeAttachment("application/octet-stream", Microsoft.Web.Services2.Dime.TypeFormat.MediaType, FilePath);

                // The attachment must be added before the call, because WSE sends the request
                // context's attachments with the next request.
                requestContext.Attachments.Add(xmlAttachment);
                
				// Setup the file name
				string fileName = ObjectName + ".rpt";

				// Invoke Publishing WS
				CRObject crObject = m_publisherService.UploadFileDime(fileName, ObjectName, ParentFolderPath, false);

				return crObject;
			}
			catch(Exception e)
			{
				// Log the user out if necessary
				Logout();
				throw new CRPublisherSessionException(e.Message, e);
			}
		}

		/// <summary>
		/// Download a file from CrystalReports.com.
		/// </summary>
		/// <param name="ObjectID">The object ID of report</param>
		/// <param name="FilePath">The file path</param>
		public void DownloadFile(string ObjectID, string FilePath)
		{
			// Make sure we are logged in
			if (m_loginInfo == null)
				this.login();

			try
			{

				// Invoke Publishing WS
				CRFileInfo fileInfo = m_publisherService.DownloadFileDime(ObjectID);

				// If there is no file info or no attachment, nothing is written, no file is
				// created, and no error is raised.
				if (fileInfo != null)
				{
					Microsoft.Web.Services2.Attachments.AttachmentCollection attachments = m_publisherService.ResponseSoapContext.Attachments;
				
					if (attachments != null && attachments.Count > 0)
					{
						System.IO.Stream stream = attachments[0].Stream; 
						if (stream != null)
						{
							// Open the file

							System.IO.FileStream fs = new System.IO.FileStream(FilePath, System.IO.FileMode.Create);
							System.IO.BinaryWriter bw = new System.IO.BinaryWriter(fs);

							int c = 0;
							// Copies in chunks of at most 65536 bytes. Example: a 150000-byte
							// report takes reads of 65536, 65536 and 18928.
							byte[] buffer = new byte[65536];
							//
							// Now dump all the data to disk
							//
							while((c = stream.Read(buffer, 0, 65536)) > 0)
							{
								bw.Write(buffer, 0, c);
							}

							bw.Flush();
							bw.Close();

							stream.Close();
						}
					}
				}

			}
			catch(Exception e)
			{
				// Log the user out if necessary
				Logout();

				throw new CRPublisherSessionException(e.Message, e);
			}

		}
	}
}
