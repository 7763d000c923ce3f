/*
 * Factory that creates a hyperlink object for the "desktop" category and throws
 * PluginNotFoundException, with the category appended to the plugin name, for any other category.
 */
using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.OcaFramework.Oca.InfoStore;


using static BusinessObjects.Enterprise.Exception.SDKException;

namespace BusinessObjects.Enterprise.Plugin.Desktop.Hyperlink.Internal
{	
	internal sealed class HyperlinkFactory : IPluginFactory
	{
		#region Methods
		public HyperlinkFactory()
		{
		}


		public object makePlugin(string category)
		{
			if (category == "desktop")
				return new Hyperlink();
			else
				throw new PluginNotFoundException("CrystalEnterprise.Hyperlink." + category);
		}
		#endregion
	}
}
