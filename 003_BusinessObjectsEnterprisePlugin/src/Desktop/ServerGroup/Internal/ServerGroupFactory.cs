/*
 * Creates the server group plugin object: makePlugin returns a new ServerGroup only for the exact,
 * case-sensitive category "desktop". Any other category throws PluginNotFoundException, naming the
 * server group plugin followed by that category.
 */
namespace BusinessObjects.Enterprise.Plugin.Desktop.ServerGroup.Internal
{
    using System;
    using BusinessObjects.Enterprise.OccaManager.Internal;
    using static BusinessObjects.Enterprise.Exception.SDKException;

    internal sealed class ServerGroupFactory: IPluginFactory
    {
		public ServerGroupFactory()
		{
		}

        public object makePlugin(String category)
        {
            if (String.Equals(category, "desktop"))
            {
                return new ServerGroup();
            }
            throw new PluginNotFoundException("CrystalEnterprise.ServerGroup." + category);
        }
    }
}
