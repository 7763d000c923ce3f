/*
 * Singleton factory created on the first read of the public static Factory property; GetAuditAdmin
 * hands out a new ReportAppServerAuditAdmin each time.
 */
namespace BusinessObjects.Enterprise.Plugin.Admin.AuditAdmin.Internal
{
   internal sealed class ReportAppServerAuditAdminFactory : IAuditAdminFactory
   {
      private ReportAppServerAuditAdminFactory() {}
      private static IAuditAdminFactory s_singleton = null;
      public static IAuditAdminFactory Factory
      {
         get
         {
            // Holding the type lock during the check stops two concurrent first readers from each
            // creating an instance.
            lock (typeof(ReportAppServerAuditAdminFactory))
            {
               if (s_singleton == null) s_singleton = new ReportAppServerAuditAdminFactory();
               return s_singleton;
            }
         }
      }

      public IServerAuditAdmin GetAuditAdmin()
      {
         return new ReportAppServerAuditAdmin();
      }
   }
}
