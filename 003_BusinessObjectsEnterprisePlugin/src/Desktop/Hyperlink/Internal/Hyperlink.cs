/*
 * Stores a hyperlink object's URL as the string property SI_HYPERLINK_STRING of the underlying
 * info object, read and written through the inherited property helpers.
 */
using System;

using BusinessObjects.Enterprise.Properties;
using BusinessObjects.Enterprise.Properties.Internal;
using BusinessObjects.Enterprise.Infostore;
using static BusinessObjects.Enterprise.Exception.SDKException;
using BusinessObjects.Enterprise.Common.Internal;
using BusinessObjects.Enterprise.OcaFramework.Oca.InfoStore;
using BusinessObjects.Enterprise.Files;
using BusinessObjects.Enterprise.Events.Internal;
using BusinessObjects.Enterprise.Security.Internal;
using BusinessObjects.Enterprise.Lib.Services;
using BusinessObjects.Enterprise.Infostore.Internal;


namespace BusinessObjects.Enterprise.Plugin.Desktop.Hyperlink.Internal
{
    /// <summary>
    /// Hyperlink describes a generic Hyperlink object.
    /// </summary>
    /// 
    
    internal sealed class Hyperlink : InfoObject, IHyperlink
    {
        // interface Crystal Enterprise .Hyperlink methods
        public String getHyperlink()
        {
            // The stored value is cast to String, so a value of another type makes the cast throw
            // InvalidCastException; getProperty's result is used without a null check.
            return (String)getProperty(PropertyIds.SI_HYPERLINK_STRING).Value;
        }

        public void setHyperlink(String url)
        {
			// The url is stored unchecked, so null or empty strings are passed through as they
			// are.
			setProp(PropertyIds.SI_HYPERLINK_STRING, url);
        }
		// ---------------------------------------------------------------
    }
}
