/*
 * Looks up localized strings in the assembly's embedded resources. When no culture is given, it
 * uses the calling thread's current UI culture.
 */
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace BusinessObjects.Enterprise.Providers
{
	/// <summary>
	/// Resource helper
	/// </summary>
	internal sealed class ResourceMgr
	{
		private ResourceMgr()
		{
		}

		private const string STRING_RESOURCE_PREFIX = "BusinessObjects.Enterprise.Providers.resx.string";
		private const string STRING_RESOURCE_LANGUAGE_INVARIANT = "en";

		/// <summary>
		/// Created once per process and shared by every caller of GetString.
		/// </summary>
		private static ResourceManager m_resourceMgr = new ResourceManager(STRING_RESOURCE_PREFIX, System.Reflection.Assembly.GetExecutingAssembly());

		public static string GetString(string id)
		{
			return GetString (id, (CultureInfo) null);
		}

        public static string GetString(string id, CultureInfo cultureInfo)
        { 
            // A null culture means the caller wants whatever UI culture the current thread is
            // using.
            if (cultureInfo == null)
            {
                cultureInfo = Thread.CurrentThread.CurrentUICulture;
            }
            return m_resourceMgr.GetString(id, cultureInfo);
        } // GetString
	} // ResourceMgr
} // BusinessObjects.Enterprise.Providers
