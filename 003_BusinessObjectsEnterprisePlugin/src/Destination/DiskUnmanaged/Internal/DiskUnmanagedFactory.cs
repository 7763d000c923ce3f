using BusinessObjects.Enterprise.Plugin.Desktop;
using BusinessObjects.Enterprise.Lib.Properties;
using BusinessObjects.Enterprise.Security;
using BusinessObjects.Enterprise.Security.Internal;

namespace BusinessObjects.Enterprise.Plugin.Destination.DiskUnmanaged.Internal
{
	
	/// <summary>
	/// A plugin factory for unmanaged disk destination plugins.
	/// </summary>
	internal sealed class DiskUnmanagedFactory: BusinessObjects.Enterprise.Infostore.Internal.IPluginFactory
	{
		/// <summary>
		/// Creates an instance of the plugin specified by the category.
		/// </summary>
		/// <exception cref="BusinessObjects.Enterprise.Exception.SDKException.PluginNotFoundException">Thrown if the plugin cannot be created.</exception>
		public object makePlugin(string category)
		{
			// Only "desktop" creates a DiskUnmanaged object.
			if(category == "desktop")
			{
				return new DiskUnmanaged();													   
			}
			else
			{
				// For example, category "x" reports "CrystalEnterprise.DiskUnmanaged.x".
				throw new BusinessObjects.Enterprise.Exception.SDKException.PluginNotFoundException("CrystalEnterprise.DiskUnmanaged." + category);
			}
		}
	}
}
