/*
 * Lazily created singleton behind the public static Factory property; every GetAuditAdmin call
 * returns a new JobServerAuditAdmin.
 */
namespace BusinessObjects.Enterprise.Plugin.Admin.AuditAdmin.Internal
{
   internal sealed class JobServerAuditAdminFactory : IAuditAdminFactory
   {
      private JobServerAuditAdminFactory() {}
      private static IAuditAdminFactory s_singleton = null;
      public static IAuditAdminFactory Factory
      {
         get
         {
            // The lock on the type keeps the null check and the assignment together for concurrent
            // callers.
            lock (typeof(JobServerAuditAdminFactory))
            {
               if (s_singleton == null) s_singleton = new JobServerAuditAdminFactory();
               return s_singleton;
            }
         }
      }

      public IServerAuditAdmin GetAuditAdmin()
      {
         return new JobServerAuditAdmin();
      }
   }
}
