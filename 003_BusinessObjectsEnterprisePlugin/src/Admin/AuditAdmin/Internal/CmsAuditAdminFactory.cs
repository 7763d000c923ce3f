/*
 * Singleton factory for CMS audit admins, created on the first read of the public static Factory
 * property; GetAuditAdmin returns a new CmsAuditAdmin on each call.
 */
namespace BusinessObjects.Enterprise.Plugin.Admin.AuditAdmin.Internal
{
   internal sealed class CmsAuditAdminFactory : IAuditAdminFactory
   {
      private CmsAuditAdminFactory() {}
      private static IAuditAdminFactory s_singleton = null;
      public static IAuditAdminFactory Factory
      {
         get
         {
            // The type lock keeps concurrent first reads from creating two instances.
            lock (typeof(CmsAuditAdminFactory))
            {
               if (s_singleton == null) s_singleton = new CmsAuditAdminFactory();
               return s_singleton;
            }
         }
      }

      public IServerAuditAdmin GetAuditAdmin()
      {
         return new CmsAuditAdmin();
      }
   }
}
