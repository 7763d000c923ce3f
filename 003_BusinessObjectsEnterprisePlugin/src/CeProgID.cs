namespace BusinessObjects.Enterprise.Plugin
{
   /// <summary>
   /// Prog Id for all the plugins loaded in the BusinessObjects.Enterprise.Plugin domain.
   /// </summary>
   public struct CeProgID
   {
      /// <summary>
      /// Prog Id for secEnterprise plugin
      /// </summary>
      public const string SecurityEnterprise = "secEnterprise";

      /// <summary>
      /// Prog Id for secLDAP plugin
      /// </summary>
      public const string SecurityLdap = "secLDAP";

      /// <summary>
      /// Prog Id for secWinAD plugin
      /// </summary>
      public const string SecurityWinAD = "secWinAD";

      /// <summary>
      /// Prog Id for secWinNT plugin
      /// </summary>
      public const string SecurityWindowsNT = "secWindowsNT";

      /// <summary>
      /// Prog Id for AuditAdmin
      /// </summary>
      public const string AuditAdmin = "WeltaRen.AuditAdmin";

      /// <summary>
      /// Prog Id for CacheServerAdmin
      /// </summary>
      public const string CacheServerAdmin = "WeltaRen.CacheServerAdmin";

      /// <summary>
      /// Prog Id for CMSAdmin
      /// </summary>
      public const string CmsAdmin = "WeltaRen.CMSAdmin";

      /// <summary>
      /// Prog Id for EventServerAdmin
      /// </summary>
      public const string EventServerAdmin = "WeltaRen.EventServerAdmin";

      /// <summary>
      /// Prog Id for FileServerAdmin
      /// </summary>
      public const string FileServerAdmin = "WeltaRen.FileServerAdmin";

      /// <summary>
      /// Prog Id for JobServerAdmin
      /// </summary>
      public const string JobServerAdmin = "WeltaRen.JobServerAdmin";

      /// <summary>
      /// Prog Id for PageServerAdmin
      /// </summary>
      public const string PageServerAdmin = "WeltaRen.PageServerAdmin";

      /// <summary>
      /// Prog Id for ReportAppServerAdmin
      /// </summary>
      public const string ReportAppServerAdmin = "WeltaRen.ReportAppServerAdmin";

      /// <summary>
      /// Prog Id for WcsAdmin
      /// </summary>
      public const string WcsAdmin = "WeltaRen.WCSAdmin";

      /// <summary>
      /// Prog Id for WeltaRen.CMC
      /// </summary>
      public const string Cmc = "WeltaRen.CMC";

      /// <summary>
      /// Prog Id for WeltaRen.ePortfolio
      /// </summary>
      public const string EPortfolio = "WeltaRen.ePortfolio";

      /// <summary>
      /// Prog Id for WeltaRen.DiskUnmanaged
      /// </summary>
      public const string DiskUnmanaged = "WeltaRen.DiskUnmanaged";

      /// <summary>
      /// Prog Id for WeltaRen.Ftp
      /// </summary>
      public const string Ftp = "WeltaRen.Ftp";

      /// <summary>
      /// Prog Id for WeltaRen.Smtp
      /// </summary>
      public const string Smtp = "WeltaRen.Smtp";

      /// <summary>
      /// Prog Id for WeltaRen.Calendar
      /// </summary>
      public const string Calendar = "WeltaRen.Calendar";

      /// <summary>
      /// Prog Id for WeltaRen.Connection
      /// </summary>
      public const string Connection = "WeltaRen.Connection";

      /// <summary>
      /// Prog Id for WeltaRen.CustomRole
      /// </summary>
      public const string CustomRole = "WeltaRen.CustomRole";

      /// <summary>
      /// Prog Id for WeltaRen.Event
      /// </summary>
      public const string Event = "WeltaRen.Event";

      /// <summary>
      /// Prog Id for WeltaRen.Excel
      /// </summary>
      public const string Excel = "WeltaRen.Excel";

      /// <summary>
      /// Prog Id for WeltaRen.Xcelsius
      /// </summary>
      public const string Xcelsius = "WeltaRen.Xcelsius";

      /// <summary>
      /// Prog Id for WeltaRen.Flash
      /// </summary>
      public const string Flash = "WeltaRen.Flash";

      /// <summary>
      /// Prog Id for WeltaRen.FavoritesFolder
      /// </summary>
      public const string FavoritesFolder = "WeltaRen.FavoritesFolder";

      /// <summary>
      /// Prog Id for WeltaRen.Folder
      /// </summary>
      public const string Folder = "WeltaRen.Folder";

      /// <summary>
      /// Prog Id for WeltaRen.Hyperlink
      /// </summary>
      public const string Hyperlink = "WeltaRen.Hyperlink";

      /// <summary>
      /// Prog Id for WeltaRen.LicenseKey
      /// </summary>
      public const string LicenseKey = "WeltaRen.LicenseKey";

      /// <summary>
      /// Prog Id for WeltaRen.ObjectPackage
      /// </summary>
      public const string ObjectPackage = "WeltaRen.ObjectPackage";

      /// <summary>
      /// Prog Id for WeltaRen.Pdf
      /// </summary>
      public const string Pdf = "WeltaRen.Pdf";

      /// <summary>
      /// Prog Id for WeltaRen.PowerPoint
      /// </summary>
      public const string PowerPoint = "WeltaRen.PowerPoint";

      /// <summary>
      /// Prog Id for WeltaRen.Program
      /// </summary>
      public const string Program = "WeltaRen.Program";

      /// <summary>
      /// Prog Id for WeltaRen.Report
      /// </summary>
      public const string Report = "WeltaRen.Report";

      /// <summary>
      /// Prog Id for WeltaRen.Rtf
      /// </summary>
      public const string Rtf = "WeltaRen.Rtf";

      /// <summary>
      /// Prog Id for WeltaRen.Server
      /// </summary>
      public const string Server = "WeltaRen.Server";

      /// <summary>
      /// Prog Id for WeltaRen.ServerGroup
      /// </summary>
      public const string ServerGroup = "WeltaRen.ServerGroup";

      /// <summary>
      /// Prog Id for WeltaRen.Shortcut
      /// </summary>
      public const string Shortcut = "WeltaRen.Shortcut";

      /// <summary>
      /// Prog Id for WeltaRen.Txt
      /// </summary>
      public const string Txt = "WeltaRen.Txt";

      /// <summary>
      /// Prog Id for WeltaRen.User
      /// </summary>
      public const string User = "WeltaRen.User";

      /// <summary>
      /// Prog Id for WeltaRen.UserGroup
      /// </summary>
      public const string UserGroup = "WeltaRen.UserGroup";

      /// <summary>
      /// Prog Id for WeltaRen.Word
      /// </summary>
      public const string Word = "WeltaRen.Word";
   }
} // end namespace BusinessObjects.Enterprise.Plugin
