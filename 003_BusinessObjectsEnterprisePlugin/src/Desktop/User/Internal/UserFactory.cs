using BusinessObjects.Enterprise.Plugin.Desktop;
using BusinessObjects.Enterprise.Lib.Properties;
using BusinessObjects.Enterprise.Security;
using BusinessObjects.Enterprise.Security.Internal;

namespace BusinessObjects.Enterprise.Plugin.Desktop.User.Internal
{
	/// <summary>
	/// A plugin factory for User plugins.
	/// </summary>
	internal sealed class UserFactory: BusinessObjects.Enterprise.Infostore.Internal.IPluginFactory {

		/// <summary>
		/// Creates an instance of the plugin specified by the category.
		/// </summary>
		/// <exception cref="BusinessObjects.Enterprise.Exception.SDKException.PluginNotFoundException">Thrown if the plugin cannot be created.</exception>
		public object makePlugin(string category) {
			// Only the "desktop" category is supported; any other category makes the plugin name
			// in the exception.
			if(category == "desktop")
			{
				return new User();
			   
			}
			else
			{
				// For example, category "web" reports "CrystalEnterprise.User.web".
				throw new BusinessObjects.Enterprise.Exception.SDKException.PluginNotFoundException("CrystalEnterprise.User." + category);
			}
		}
	}
}
