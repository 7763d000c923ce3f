/*
 * Lazily created singleton, reached through the public static Factory property, that returns a new
 * EventServerAuditAdmin for each GetAuditAdmin call.
 */
namespace BusinessObjects.Enterprise.Plugin.Admin.AuditAdmin.Internal
{
   internal sealed class EventServerAuditAdminFactory : IAuditAdminFactory
   {
      private EventServerAuditAdminFactory() {}
      private static IAuditAdminFactory s_singleton = null;
      public static IAuditAdminFactory Factory
      {
         get
         {
            // Locking on the type ensures that only one instance is ever stored.
            lock (typeof(EventServerAuditAdminFactory))
            {
               if (s_singleton == null) s_singleton = new EventServerAuditAdminFactory();
               return s_singleton;
            }
         }
      }

      public IServerAuditAdmin GetAuditAdmin()
      {
         return new EventServerAuditAdmin();
      }
   }
}
