/*
 * Plugin factory that returns a new CmsAdmin only for the case-sensitive category "admin" and
 * otherwise throws PluginNotFoundException naming the requested category.
 */
namespace BusinessObjects.Enterprise.Plugin.Admin.CmsAdmin.Internal
{
   using ExceptionSDK = BusinessObjects.Enterprise.Exception.SDKException;

   internal sealed class CmsAdminFactory : IPluginFactory
   {
      public object makePlugin(string category)
      {
         if (category == "admin")
         {
            return new CmsAdmin();
         }
         else
         {
            throw new ExceptionSDK.PluginNotFoundException(
               "CrystalEnterprise.CMSAdmin." + category);
         }
      }
   }
}
