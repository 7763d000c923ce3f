using System;
using System.Text;
using System.Resources;
using System.Reflection;
using System.Globalization;

namespace BusinessObjects.Publisher.DynamicRecipients.CrystalReports
{
    /// <summary>
    /// Resource class to access Assembly informations
    /// </summary>
    public class CRDataProviderResourceManager
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CRDataProviderResourceManager()
        {
        }

        /// <summary>
        /// Assembly Name
        /// </summary>
        public static readonly string ASSEMBLYNAME = "BusinessObjects.Publisher.DynamicRecipients.CRDataProvider";
        /// <summary>
        /// Namespace
        /// </summary>
        public static readonly string NAMESPACE = "BusinessObjects.Publisher.DynamicRecipients.CrystalReports";
        /// <summary>
        /// Data Provider name
        /// </summary>
        public static readonly string PROVIDERNAME = "dataProviderStrings";
        /// <summary>
        /// get the resource string for the key, locale 
        /// </summary>
        public static string GetString(string key, CultureInfo locale)
        {
            // The resource set name is the namespace followed by the resource file name, loaded
            // from the named assembly.
            return GetResourceSet(ASSEMBLYNAME, NAMESPACE, locale, PROVIDERNAME).GetString(key, locale);
        }


        /// <summary>
        /// With null parameters the resource string is returned as is, so braces in it are not
        /// treated as format items.
        /// </summary>
        public static string GetStringWithParams(string key, CultureInfo locale, object[] paramsval)
        {
            string mainString = GetString(key, locale);
            if (paramsval == null)
                return mainString;
            StringBuilder sb = new StringBuilder();

            return sb.AppendFormat(mainString, paramsval).ToString();
        }

        /// <summary>
        /// Resource manager which sets the Assembly 
        /// </summary>
        /// <param name="cInfo">The information about the culture information we expect the resource to be for</param>
        /// <returns>The ResourceMnager with the passed information</returns>
        public static ResourceManager GetResourceSet(String assemblyName, String namespaceName, CultureInfo cInfo, String resourcefileName)
        {
            // A new ResourceManager is built and the assembly loaded on every lookup; the culture
            // argument is not used here, GetString applies it.
            ResourceManager rm = new ResourceManager( namespaceName + "." + resourcefileName, Assembly.Load(assemblyName));
            return rm;
        }

    }
}
