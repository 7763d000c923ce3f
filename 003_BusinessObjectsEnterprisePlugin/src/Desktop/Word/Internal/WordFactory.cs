using BusinessObjects.Enterprise.Plugin.Desktop;
using BusinessObjects.Enterprise.Lib.Properties;
using BusinessObjects.Enterprise.Security;
using BusinessObjects.Enterprise.Security.Internal;

namespace BusinessObjects.Enterprise.Plugin.Desktop.Word.Internal
{
	/// <summary>
	/// A plugin factory for Word plugins.
	/// </summary>
	internal sealed class WordFactory: BusinessObjects.Enterprise.Infostore.Internal.IPluginFactory {

		/// <summary>
		/// Creates an instance of the plugin specified by the category.
		/// </summary>
		/// <exception cref="BusinessObjects.Enterprise.Exception.SDKException.PluginNotFoundException">Thrown if the plugin cannot be created.</exception>
		public object makePlugin(string category)
		{
			// Any category other than "desktop" is rejected.
			if(category == "desktop")
			{
				return new Word();													   
			}
			else
			{
				// The exception names the plugin as "CrystalEnterprise.Word." followed by the
				// category.
				throw new BusinessObjects.Enterprise.Exception.SDKException.PluginNotFoundException("CrystalEnterprise.Word." + category);
			}
		}
	}
}
