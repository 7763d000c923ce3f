namespace BusinessObjects.Enterprise.Plugin.Desktop.Program.Internal
{
    using RE = Enterprise.Exception.SDKException;

	/// <summary> This class implements the plugin factory for the InfoObject Program.
	/// It will determine which category to return based on the category string passed in.
	/// Only the "desktop" category is currently supported.
	/// 
	/// </summary>
	
	
	internal sealed class ProgramFactory:IPluginFactory
	{
		public ProgramFactory()
		{
		}
		
		// IPluginFactory implementation:
		public object makePlugin(string category)
		{
			// The comparison is exact and case-sensitive, so only "desktop" yields a plugin; a
			// null category throws.
			if (category == "desktop")
				return new Program();
			else
				throw new RE.PluginNotFoundException("WeltaRen.Program." + category);
		}
	}
}
