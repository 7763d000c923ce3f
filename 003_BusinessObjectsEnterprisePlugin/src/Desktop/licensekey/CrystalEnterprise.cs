using BusinessObjects.Enterprise.OcaFramework.Oca.InfoStore;
using static BusinessObjects.Enterprise.Exception.SDKException;
using BusinessObjects.Enterprise.Properties;

namespace BusinessObjects.Enterprise.Plugin.Desktop.licensekey
{
	/// <summary>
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
	public struct CeProductName_Fields
	{

		/// <summary>
		/// Product name "Crystal Reports Standard"
		/// </summary>
		public static readonly int CRStandard = 0;

		/// <summary>
		/// Product name "Crystal Enterprise Professional"
		/// </summary>
		public static readonly int CEProfessional = 1;

		/// <summary>
		/// Product name "Crystal Analysis Standard"
		/// </summary>
		public static readonly int CAStandard = 2;

		/// <summary>
		/// Product name "Crystal Enterprise Standard"
		/// </summary>
		public static readonly int CEStandard = 3;

		/// <summary>
		/// Product name "Report Application Server"
		/// </summary>
		public static readonly int RCAPI = 4;

		/// <summary>
		/// Product name "Crystal Reports Professional"
		/// </summary>
		public static readonly int CRProfessional = 5;

		/// <summary>
		/// Product name "Crystal Reports Developer"
		/// </summary>
		public static readonly int CRDeveloper = 6;

		/// <summary>
		/// Product name "Crystal Analysis Professional"
		/// </summary>
		public static readonly int CAProfessional = 7;

		/// <summary>
		/// Product name "Crystal Analysis Developer"
		/// </summary>
		public static readonly int CADeveloper = 8;

		/// <summary>
		/// Product name "Crystal eDesigner"
		/// </summary>
		public static readonly int EDesigner = 9;

		/// <summary>
		/// Product name "Crystal Reports for the .NET Platform"
		/// </summary>
		public static readonly int CRForTheNetPlatform = 10;

		/// <summary>
		/// Product name "Crystal Enterprise Advanced"
		/// </summary>
		public static readonly int CEAdvanced = 11;

		/// <summary>
		/// Product name "Crystal Holos Analytic Server"
		/// </summary>
		public static readonly int HolosAnalyticServer = 12;

		/// <summary>
		/// Product name "Crystal Holos Analytic Client"
		/// </summary>
		public static readonly int HolosAnalyticClient = 13;

		/// <summary>
		/// Product name "Siebel Kit"
		/// </summary>
		public static readonly int SiebelKit = 14;

		/// <summary>
		/// Product name "SAP Pack"
		/// </summary>
		public static readonly int SAPPack = 15;

		/// <summary>
		/// Product name "Baan Pack"
		/// </summary>
		public static readonly int BaanPack = 16;

		/// <summary>
		/// Product name "Crystal eTelecom"
		/// </summary>
		public static readonly int ETelecom = 17;

		/// <summary>
		/// Product name "Balanced Scorecard"
		/// </summary>
		public static readonly int BalanceScorecard = 18;

		/// <summary>
		/// Product name "Customer Profiling"
		/// </summary>
		public static readonly int CustomerProfiling = 19;

		/// <summary>
		/// Product name "Budgeting and Forecasting"
		/// </summary>
		public static readonly int BudgetingForecasting = 20;

		/// <summary>
		/// Product name "eServer Software"
		/// </summary>
		public static readonly int EServerSoftware = 21;

		/// <summary>
		/// Product name "Enterprise Broadcast License"
		/// </summary>
		public static readonly int EnterpriseBroadcastLicense = 22;

		/// <summary>
		/// Product name "Unix Info Server"
		/// </summary>
		public static readonly int UnixInfoServer = 23;

		/// <summary>
		/// Product name "Report Application Server"
		/// </summary>
		public static readonly int ReportApplicationServer = 24;
	}
	
	/// <summary>
	/// The following is a list of the different types of user licenses: 
	/// 0: Named User License
	/// 1: Concurrent User License
	/// 2: Designer License
	/// 3: Per Processor License
	/// 4: Per Server License
	/// 5: Crystal Care License
	/// </summary>
	public struct CeUserLicenseType_Fields
	{
		/// <summary>
		/// License count is not applicable
		/// </summary>
		public static readonly int NotApplicable = -1;

		/// <summary>
		/// Named User license
		/// </summary>
		public static readonly int Named = 0;

		/// <summary>
		/// Concurrent User license
		/// </summary>
		public static readonly int Concurrent = 1;

		/// <summary>
		/// Designer license
		/// </summary>
		public static readonly int Designer = 2;

		/// <summary>
		/// Per processor license
		/// </summary>
		public static readonly int PerProcessor = 3;

		/// <summary>
		/// Per server license
		/// </summary>
		public static readonly int PerServer = 4;

		/// <summary>
		/// Crystal Care license
		/// </summary>
		public static readonly int CrystalCare = 5;
	}

	/// <summary>
	/// The following is a list of the different types of licenses that combine the product name and level of the license.  
	/// The linked topics explain the different license types in more detail:
	/// 0: Full
	/// 1: Full Plus Subscription
	/// 2: Upgrade
	/// 3: Upgrade Plus Subscription
	/// 4: Evaluation
	/// 5: StandAlone Subscription
	/// 6: NotForResale
	/// 7: UBatchKeycode
	/// </summary>
    public struct CeProductLevel_Fields
    {
        // constants given by Crystal Enterprise

        /// <summary>
        /// A full license is a purchased license that contains the complete number of seats that you have
        /// purchased for your Crystal Reports product. The number of seats is based on the license option (named, concurrent,
        /// CPUs, or servers). For example, a 10-user, named, full license for Crystal Reports would enable you to use any
        /// 10 people at any given time.
        /// A full license has no expiration and never ends.
        /// Example: You purchase five named license for Crystal Reports and install it. No matter when you install it or what you
        /// install it with, you can always use that license the way it the way you purchased it; therefore it is considered
        /// a full license because it is not an upgrade. It does not end.
        /// </summary>
        public static readonly int Full = 0;

        /// <summary>
        /// A full plus subscription utilize license has the subscription behind it; therefore at the expiration of the
        /// subscription time, your full-license product utilize license will also expire.
        /// Example: You purchase five named license for Crystal Reports and have a one year subscription ending August 1,
        /// 2002, and install it. You can use the product normally until August 1, 2002. After that date, Crystal will no
        /// longer service you (that is, send you a new product) because you were full but had a subscription.
        /// To continue with service, you must purchase another full-plus-subscription license to begin another year of
        /// subscription.
        /// </summary>
        public static readonly int FullPlusSubscription = 1;

        /// <summary>
        /// An upgrade license is an upgrade from a previous version: for example, When someone purchases Blue, the next version,
        /// the license attached to it may be Gold because at the time of purchase the user gets Gold. Therefore, you may want
        /// to upgrade your Blue to Gold in order to get any new features. When you purchase the Gold release, you will purchase
        /// an upgrade license, which will upgrade you from the Blue license.
        /// Additional examples:
        /// * If you purchase Crystal Reports V4.6 and want to upgrade to Crystal Enterprise X.
        /// * If you purchase Crystal Enterprise V4.0 and want to upgrade to Crystal Enterprise XI.
        /// </summary>
        public static readonly int Upgrade = 2;

        /// <summary>
        /// An upgrade plus subscription license is an upgrade license with a subscription.
        /// The subscription is behind it; therefore at the expiration of the subscription, your full-license product utilize license will also
        /// expire.
        /// </summary>
        public static readonly int UpgradePlusSubscription = 3;

        /// <summary>
        /// An evaluation license is used for tryouts of Crystal Reports. After a certain amount of time, the product
        /// will expire, and you will need to update to a full license.
        /// These licenses are generally 90 days in length.
        /// </summary>
        public static readonly int Evaluation = 4;

        /// <summary>
        /// If you purchase an upgrade that has a subscription and then decide you wish to cancel your upgrade license
        /// but stay with the subscription, the license will become a stand alone subscription license. You are basically
        /// allowed to switch licenses.
        /// </summary>
        public static readonly int StandAloneSubscription = 5;

        /// <summary>
        /// A not for resale license for BI products is not often used and is only for special purchases. They will
        /// not be found on the market, in retail stores, and so forth, but they are purchasable and valid (for example, 30 day).
        /// </summary>
        public static readonly int NotForResale = 6;

        /// <summary>
        /// Batch license
        /// </summary>
        public static readonly int UBatchKeycode = 7;
    }
}
