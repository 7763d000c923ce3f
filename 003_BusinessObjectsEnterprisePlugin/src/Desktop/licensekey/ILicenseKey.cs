/*
 * Exposes a license key's product, count, expiry and language fields as read-only values, while
 * two methods read and replace the key string.
 */
using System;
using System.Globalization;

namespace BusinessObjects.Enterprise.Plugin.Desktop.licensekey
{
	public interface ILicenseKey 
	{ 
		int ProductName{get;}
		int ProductLevel{get;}
		int ProductVersion{get;}
		int UserLicenseType{get;}
		int LicenseCount{get;}
		DateTime ExpiryDate{get;}
		CultureInfo Language{get;}
		String getLicenseKey();
		void setLicenseKey(String newLicenseKey);
	}
}
