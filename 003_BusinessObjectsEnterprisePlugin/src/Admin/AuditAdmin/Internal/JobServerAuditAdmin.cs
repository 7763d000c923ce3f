/*
 * Exposes three job server audit switches, for job success, job failure and failure with retry, as
 * booleans read through getBoolProp and written through setServerProperty.
 */
namespace BusinessObjects.Enterprise.Plugin.Admin.AuditAdmin.Internal
{
   using Admin = BusinessObjects.Enterprise.Admin;
   using ExceptionSDK = BusinessObjects.Enterprise.Exception.SDKException;
   using PropertyIds = BusinessObjects.Enterprise.Properties.Internal.PropertyIds;
   using RE = BusinessObjects.Enterprise.Infostore;

   using Convert = System.Convert;

   internal sealed class JobServerAuditAdmin
      : Admin.Internal.AbstractServiceAdmin
      , IJobServerAuditAdmin
      , IServerAuditAdmin
   {
      private const int eJobServer  = 5;
      /// <summary>
      /// The block base is 5 × 0x10000 = 327680, so the keys are "327681", "327682" and "327683".
      /// </summary>
      private const int eJS_AuditBase = eJobServer  * 0x10000;

      private const int eJS_JobSuccessful=(eJS_AuditBase+1);
      private const int eJS_JobFailed    =(eJS_AuditBase+2);
      private const int eJS_FailButRetry =(eJS_AuditBase+3);

      private static readonly string JOB_SUCCEEDED = System.Convert.ToString(eJS_JobSuccessful);
      private static readonly string JOB_FAILED = System.Convert.ToString(eJS_JobFailed);
      private static readonly string JOB_FAILED_BUT_RETRIED = System.Convert.ToString(eJS_FailButRetry);

# region IJobServerAuditAdmin implementation

      public bool JobSucceeded
      {
         get { return getBoolProp(JOB_SUCCEEDED); }
         set { setServerProperty(JOB_SUCCEEDED, value); }
      }

      public bool JobFailed
      {
         get { return getBoolProp(JOB_FAILED); }
         set { setServerProperty(JOB_FAILED, value); }
      }

      /// <summary>
      /// Keyed by offset 3, the fail-but-retry ID.
      /// </summary>
      public bool JobFailedButRetried
      {
         get { return getBoolProp(JOB_FAILED_BUT_RETRIED); }
         set { setServerProperty(JOB_FAILED_BUT_RETRIED, value); }
      }

# endregion
   }
}
