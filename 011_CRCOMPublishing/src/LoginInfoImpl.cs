/*
 * Exposes a service login result to COM, reducing the share folder list to its first entry.
 */
namespace CR_COM_Publishing
{
	/// <summary>
	/// COM view of the login information.
	/// </summary>
	public class LoginInfoImpl : ILoginInfo
	{
		private CRPublisherConsumer.LoginInfo li;

		public LoginInfoImpl(CRPublisherConsumer.LoginInfo li)
		{
			this.li = li;
		}

		public string getShareFolderPath()
		{
			// A null or empty list yields an empty string instead of an error.
			if (li.AccessibleShareFolderPaths == null || li.AccessibleShareFolderPaths.Length == 0)
			{
				return "";
			}
			return li.AccessibleShareFolderPaths[0];
		}

		public string getFirstName()
		{
			return li.FirstName;
		}

		public string getLastName()
		{
			return li.LastName;
		}
	}
}
