/*
 * Exposes six report application server audit switches, for success and failure of opening, saving
 * and creating reports. Each switch is a boolean read with getBoolProp and written with
 * setServerProperty under a numeric key.
 */
namespace BusinessObjects.Enterprise.Plugin.Admin.AuditAdmin.Internal
{
   using Admin = BusinessObjects.Enterprise.Admin;
   using Convert = System.Convert;

   internal sealed class ReportAppServerAuditAdmin
      : Admin.Internal.AbstractServiceAdmin
      , IReportAppServerAuditAdmin
      , IServerAuditAdmin
   {
      private const int eRAS = 7;
      /// <summary>
      /// The block base is 7 × 0x10000 = 458752; success IDs are offsets 1 to 3, so opened is
      /// "458753", saved "458754" and created "458755".
      /// </summary>
      private const int eRAS_AuditBase = eRAS * 0x10000;

      private const int eRAS_ReportOpened=(eRAS_AuditBase+1);
      private const int eRAS_ReportSaved =(eRAS_AuditBase+2);
      private const int eRAS_ReportCreated=(eRAS_AuditBase+3);

      /// <summary>
      /// Failure IDs follow at offsets 4 to 6 in the same order, so open failed is "458756" and
      /// create failed "458758".
      /// </summary>
      private const int eRAS_ReportOpenedFailed=(eRAS_AuditBase+4);
      private const int eRAS_ReportSavedFailed =(eRAS_AuditBase+5);
      private const int eRAS_ReportCreatedFailed=(eRAS_AuditBase+6);

      private static readonly string REPORT_OPEN_SUCCEEDED = System.Convert.ToString(eRAS_ReportOpened);
      private static readonly string REPORT_SAVE_SUCCEEDED = System.Convert.ToString(eRAS_ReportSaved);
      private static readonly string REPORT_CREATE_SUCCEEDED = System.Convert.ToString(eRAS_ReportCreated);
      private static readonly string REPORT_OPEN_FAILED = System.Convert.ToString(eRAS_ReportOpenedFailed);
      private static readonly string REPORT_SAVE_FAILED = System.Convert.ToString(eRAS_ReportSavedFailed);
      private static readonly string REPORT_CREATE_FAILED = System.Convert.ToString(eRAS_ReportCreatedFailed);

# region IReportAppServerAuditAdmin implementation

      public bool OpenReportSucceeded
      {
         get { return getBoolProp(REPORT_OPEN_SUCCEEDED); }
         set { setServerProperty(REPORT_OPEN_SUCCEEDED, value); }
      }

      /// <summary>
      /// The properties pair up by action rather than by ID order: OpenReportFailed sits beside
      /// OpenReportSucceeded but its ID is three above it.
      /// </summary>
      public bool OpenReportFailed
      {
         get { return getBoolProp(REPORT_OPEN_FAILED); }
         set { setServerProperty(REPORT_OPEN_FAILED, value); }
      }

      public bool SaveReportSucceeded
      {
         get { return getBoolProp(REPORT_SAVE_SUCCEEDED); }
         set { setServerProperty(REPORT_SAVE_SUCCEEDED, value); }
      }

      public bool SaveReportFailed
      {
         get { return getBoolProp(REPORT_SAVE_FAILED); }
         set { setServerProperty(REPORT_SAVE_FAILED, value); }
      }

      public bool CreateReportSucceeded
      {
         get { return getBoolProp(REPORT_CREATE_SUCCEEDED); }
         set { setServerProperty(REPORT_CREATE_SUCCEEDED, value); }
      }

      public bool CreateReportFailed
      {
         get { return getBoolProp(REPORT_CREATE_FAILED); }
         set { setServerProperty(REPORT_CREATE_FAILED, value); }
      }

# endregion
   }
}
