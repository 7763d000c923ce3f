/*
 * Singleton factory, created on the first read of its public static Factory property, that returns
 * a new CacheServerAuditAdmin on every GetAuditAdmin call.
 */
namespace BusinessObjects.Enterprise.Plugin.Admin.AuditAdmin.Internal
{
   internal sealed class CacheServerAuditAdminFactory : IAuditAdminFactory
   {
      private CacheServerAuditAdminFactory() {}
      private static IAuditAdminFactory s_singleton = null;
      public static IAuditAdminFactory Factory
      {
         get
         {
            // Locking on the type makes the null check and the creation one step, so concurrent
            // first readers share one instance.
            lock (typeof(CacheServerAuditAdminFactory))
            {
               if (s_singleton == null) s_singleton = new CacheServerAuditAdminFactory();
               return s_singleton;
            }
         }
      }

      public IServerAuditAdmin GetAuditAdmin()
      {
         return new CacheServerAuditAdmin();
      }
   }
}
