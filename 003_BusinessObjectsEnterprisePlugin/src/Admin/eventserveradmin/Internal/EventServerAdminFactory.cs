/*
 * Plugin factory that returns a new EventServerAdmin for the case-sensitive category "admin" and
 * throws PluginNotFoundException for any other value, with the category appended to the plugin
 * name.
 */
namespace BusinessObjects.Enterprise.Plugin.Admin.eventserveradmin.Internal
{
   using ExceptionSDK = BusinessObjects.Enterprise.Exception.SDKException;

   internal sealed class EventServerAdminFactory : IPluginFactory
   {
      public object makePlugin(string category)
      {
         if (category == "admin")
         {
            return new EventServerAdmin();
         }
         else
         {
            throw new ExceptionSDK.PluginNotFoundException(
               "CrystalEnterprise.EventServerAdmin." + category);
         }
      }
   }
}
