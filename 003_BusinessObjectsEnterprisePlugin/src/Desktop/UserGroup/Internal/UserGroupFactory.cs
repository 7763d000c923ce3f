/*
 * Creates the user group plugin object. The desktop category yields a new UserGroup; any other
 * category, including null, throws PluginNotFoundException naming CrystalEnterprise.UserGroup
 * followed by the category.
 */
using BusinessObjects.Enterprise.Plugin.Desktop;
using BusinessObjects.Enterprise.Lib.Properties;
using BusinessObjects.Enterprise.Security;
using BusinessObjects.Enterprise.Security.Internal;

namespace BusinessObjects.Enterprise.Plugin.Desktop.UserGroup.Internal {

    internal sealed class UserGroupFactory : BusinessObjects.Enterprise.Infostore.Internal.IPluginFactory {

        public object makePlugin(string category) {
            if (category == "desktop") {
                return new UserGroup();
	    }

            throw new BusinessObjects.Enterprise.Exception.SDKException.PluginNotFoundException("CrystalEnterprise.UserGroup." + category);
        }
    }
}
