/*
 * Creates the text plugin object: makePlugin returns a new Txt only for the exact category
 * "desktop". Any other category throws PluginNotFoundException, naming the text plugin followed by
 * that category.
 */
namespace BusinessObjects.Enterprise.Plugin.Desktop.Txt.Internal
{
    using System;
    using BusinessObjects.Enterprise.OccaManager.Internal;
    using static BusinessObjects.Enterprise.Exception.SDKException;

    internal sealed class TxtFactory: IPluginFactory
    {
		public TxtFactory()
		{
        }

        public object makePlugin(String category)
        {
            if (String.Equals(category, "desktop"))
            {
                return new Txt();
            }
            throw new PluginNotFoundException("CrystalEnterprise.Txt." + category);
        }
    }
}
