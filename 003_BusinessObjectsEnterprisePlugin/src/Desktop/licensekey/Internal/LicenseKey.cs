using System;
using System.Globalization;

using BusinessObjects.Enterprise.Common.Internal;
using static BusinessObjects.Enterprise.Exception.SDKException;
using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.Infostore.Internal;
using BusinessObjects.Enterprise.Lib.Properties;
using BusinessObjects.Enterprise.Lib.Services;
using BusinessObjects.Enterprise.OcaFramework.Oca.InfoStore;
using BusinessObjects.Enterprise.Security.Internal;


using BusinessObjects.Enterprise.Properties.Internal;

namespace BusinessObjects.Enterprise.Plugin.Desktop.licensekey.Internal
{
	/// <summary>
	/// LicenseKey describes a generic LicenseKey object.
	/// </summary>
	
	internal sealed class LicenseKey : InfoObject, ILicenseKey
	{
        /// <summary>
        /// The stored SI_LANGUAGE integer indexes this array, so its order must not change.
        /// </summary>
        static readonly private CultureInfo[] s_Languages = new CultureInfo[] {
            new CultureInfo("en"), new CultureInfo("fr"), new CultureInfo("de"), new CultureInfo("es"),
            new CultureInfo("it"), new CultureInfo("ja"), new CultureInfo("pt"), new CultureInfo("zh-CHS"),
            new CultureInfo("zh-CHT"), new CultureInfo("ko"), new CultureInfo("nl"), new CultureInfo("da") };

        /// <summary>
        /// A field exposing the ProductName property of the license key object.
        /// Returns the name of the product.
        /// Use any of the following return values:
        /// 0: CR_Standard
        /// 1: CE_Professional
        /// 2: CA_Standard
        /// 3: CE_Standard
        /// 4: RCAPI
        /// 5: CR_Professional
        /// 6: CR_Developer
        /// 7: CA_Professional
        /// 8: CA_Developer
        /// 9: eDesigner
        /// 10: Crystal Reports for the .NET Platform
        /// 11: CE Advanced
        /// 12: Holos Analytic Server
        /// 13: Holos Analytic Client
        /// 14: Siebel Kit
        /// 15: SAP Pack
        /// 16: Baan Pack
        /// 17: eTelecom
        /// 18: Balanced Scorecard
        /// 19: Customer Profiling
        /// 20: Budgeting and forecasting
        /// 21: eServer Software
        /// 22: Enterprise Broadcast License
        /// 23: Unix Info Server
        /// 24: Report Application Server
        /// 
        /// </summary>		
        public int ProductName
        {
			get
			{
				Property prop =(Property) getProperty(PropertyIds.SI_PRODUCT_NAME);
				// Property.Int throws or misbehaves if SI_PRODUCT_NAME is absent; the values match
				// CeProductName_Fields.
				return prop.Int;
			}
        }
        /// <summary>
        /// Retrieves the product level of this license key. Use any of the following return values:
        /// 0: CeProductLevel.Full
        /// 1: CeProductLevel.FullPlusSubscription
        /// 2: CeProductLevel.Upgrade
        /// 3: CeProductLevel.UpgradePlusSubscription
        /// 4: CeProductLevel.Evaluation
        /// 5: CeProductLevel.StandAloneSubscription
        /// 6: CeProductLevel.NotForResale
        /// 7: CeProductLevel.UBatchKeycode. 
        /// </summary>	
        public int ProductLevel
        {
			get
			{
				Property prop =(Property) getProperty(PropertyIds.SI_PRODUCT_LEVEL);
				return prop.Int;
			}
        }
		
        /// <summary>
        /// Retrieves the product version of this license key. Use any of the following return values:
        /// 0: Version 4
        /// 1: Version 5
        /// 2: Version 6
        /// 3: Version 7
        /// 4: Version 7.5
        /// 5: Version 8
        /// 6: Version 8.5
        /// 7: Version X
        /// </summary>
        public int ProductVersion
        {
			get
			{
				Property prop = (Property)getProperty(PropertyIds.SI_PRODUCT_VERSION);
				return prop.Int;
			}
        }
        /// <summary>
        /// Returns the license type for an individual user license.
        /// The following is a list of the different types of user licenses:
        /// 0: Named User License
        /// 1: Concurrent User License
        /// 2: Designer License
        /// 3: Per Processor License
        /// 4: Per Server License
        /// 5: Crystal Care License
        ///</summary>
        /// 
        public int UserLicenseType
        {
			get
			{
				Property prop = (Property)getProperty(PropertyIds.SI_LICENSE_TYPE);
				return prop.Int;
			}
        }

        /// <summary>
        /// Returns the license count for an individual user license.
        /// Depending on the license type, the license count may be either
        /// the number of seats that the user bought, the number of CPUs on the 
        /// server they have, or the number of servers that they have.
        /// </summary>
        public int LicenseCount
        {
			get
			{
				Property prop =(Property) getProperty(PropertyIds.SI_LICENSE_COUNT);
				return prop.Int;
			}
        }
       
        /// <summary>
        /// Retrieves the license key expiry date.
        /// </summary>
        public DateTime ExpiryDate
        {
			get
			{
				Property prop =(Property) getProperty(PropertyIds.SI_EXPIRY_DATE);
				return prop.Date;
			}
        }

        /// <summary>
        /// Retrieves the license key language.
        /// </summary>
        public CultureInfo Language
        {
			get
			{
                Property prop = (Property) getProperty(PropertyIds.SI_LANGUAGE);
                int intLang = prop.Int;
                CultureInfo sLang = null;
				
                // A language index outside the table gives null instead of throwing.
                if( (0 <= intLang) && (intLang < s_Languages.Length) ) 
                {
                    sLang = s_Languages[intLang];
                }
                return sLang;
			}
        }


		// --------------------------------------------------------
		//
		// ------ ILicenseKey implementation ---------
		internal LicenseKey()
		{
		}

		// from InfoObject
        public override void Initialize(ISecuritySession session, IInfoObjects collection, ObjectID_Ex id, Int16 type)
        {
			// Marks every license key as a system object and assigns it a fixed parent id after
			// base initialization, so that these settings replace any the base has set.
			base.Initialize (session, collection, id, type);
			setProp(PropertyIds.SI_SYSTEM_OBJECT, true);
           
            // Save this license in the root.
			setProp(PropertyIds.SI_PARENTID, 24);
        }

		// license key content
		public string getLicenseKey()
		{
			Property		formulaProp = (Property) getProperty(PropertyIds.SI_LICENSE_KEY);
			string			formula = formulaProp.String;
			return formula;
		}

		/// <summary>
		/// The key is also stored as SI_NAME, so the object's displayed name is the key text
		/// itself.
		/// </summary>
		public void setLicenseKey(string newLicenseKey)
		{
			setProp(PropertyIds.SI_LICENSE_KEY, newLicenseKey);
			setProp(PropertyIds.SI_NAME, newLicenseKey);
		}
	}
}
