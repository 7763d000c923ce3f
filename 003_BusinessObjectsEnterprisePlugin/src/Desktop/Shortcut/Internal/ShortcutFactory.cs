/*
 * Creates the shortcut plugin object: makePlugin returns a new Shortcut only when the category
 * equals "desktop" exactly. Any other category throws PluginNotFoundException, naming the shortcut
 * plugin followed by that category.
 */
namespace BusinessObjects.Enterprise.Plugin.Desktop.Shortcut.Internal
{
    using System;
    using BusinessObjects.Enterprise.OccaManager.Internal;
    using static BusinessObjects.Enterprise.Exception.SDKException;

    internal sealed class ShortcutFactory: IPluginFactory
    {
		public ShortcutFactory()
		{
        }

        public object makePlugin(String category)
        {
            if (String.Equals(category, "desktop"))
            {
                return new Shortcut();
            }
            throw new PluginNotFoundException("CrystalEnterprise.Shortcut." + category);
        }
    }
}
