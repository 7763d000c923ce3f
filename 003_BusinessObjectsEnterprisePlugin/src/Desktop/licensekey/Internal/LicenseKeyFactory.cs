/*
 * Factory that creates a license key object only for the "desktop" category and throws
 * PluginNotFoundException, naming the requested category, otherwise.
 */
using BusinessObjects.Enterprise.OcaFramework.Oca.InfoStore;
using static BusinessObjects.Enterprise.Exception.SDKException;


using BusinessObjects.Enterprise.Plugin.Desktop.licensekey.Internal;

namespace BusinessObjects.Enterprise.Plugin.Desktop.licensekey.Internal
{
	/// <summary>
	/// LicenseKeyFactory generates a new license key object.
	/// </summary>
	internal sealed class LicenseKeyFactory : IPluginFactory
	{
		public LicenseKeyFactory()
		{
		}


		public object makePlugin(string category)
		{
			// The match is exact and case-sensitive.
			if (category == "desktop")
				return new LicenseKey();
			else
				throw new PluginNotFoundException("CrystalEnterprise.LicenseKey." + category);
		}
	}
}
