namespace BusinessObjects.Enterprise.Plugin.Desktop.Rtf.Internal
{
	using RE = Enterprise.Exception.SDKException;
	
	/// <summary> This class implements the plugin factory for the InfoObject Rtf.
	/// It will determine which category to return based on the category
	/// string passed in.
	/// Only the "desktop" category is currently supported.
	/// 
	/// </summary>
	
	
	internal sealed class RtfFactory : IPluginFactory
	{
		public RtfFactory()
		{
		}
		
		// IPluginFactory implementation:
		public object makePlugin(string category)
		{
			// Only the exact, case-sensitive category "desktop" makes an Rtf; any other value,
			// including null, throws.
			if (category == "desktop")
				return new Rtf();
			else
				throw new RE.PluginNotFoundException("WeltaRen.Rtf." + category);
		}
	}
}
