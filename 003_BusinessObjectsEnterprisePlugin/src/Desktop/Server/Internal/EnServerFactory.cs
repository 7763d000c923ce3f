/*
 * Creates the server plugin object: makePlugin returns a new EnterpriseServer only when the
 * category equals "desktop" exactly (ordinal, case-sensitive). Any other category throws
 * PluginNotFoundException, naming the server plugin followed by that category.
 */
namespace BusinessObjects.Enterprise.Plugin.Desktop.Server.Internal
{
    using System;
    using BusinessObjects.Enterprise.OccaManager.Internal;
    using static BusinessObjects.Enterprise.Exception.SDKException;

    internal sealed class EnServerFactory: IPluginFactory
    {
		public EnServerFactory()
		{
        }

        public object makePlugin(String category)
        {
            if (String.Equals(category, "desktop"))
            {
                return new EnterpriseServer();
            }
            throw new PluginNotFoundException("CrystalEnterprise.Server." + category);
        }
    }
}
