/*
 * Plugin factory that returns a new AuditAdmin for the exact, case-sensitive category "admin" and
 * throws PluginNotFoundException naming the requested category for anything else.
 */
namespace BusinessObjects.Enterprise.Plugin.Admin.AuditAdmin.Internal
{
   using ExceptionSDK = BusinessObjects.Enterprise.Exception.SDKException;

   internal sealed class AuditAdminFactory : IPluginFactory
   {
      public object makePlugin(string category)
      {
         if ("admin" == category)
         {
            return new AuditAdmin();
         }

         throw new ExceptionSDK.PluginNotFoundException(
            "CrystalEnterprise.AuditAdmin." + category);
      }
   }
}
