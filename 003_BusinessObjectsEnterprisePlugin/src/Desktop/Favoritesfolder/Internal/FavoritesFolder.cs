/*
 * Provides the favorites-folder plugin type, which adds nothing to the generic folder, and a
 * factory that builds it only for the "desktop" category.
 */
using BusinessObjects.Enterprise.OcaFramework.Oca.InfoStore;
using static BusinessObjects.Enterprise.Exception.SDKException;



using BusinessObjects.Enterprise.Plugin.Desktop.Folder.Internal;



namespace BusinessObjects.Enterprise.Plugin.Desktop.Favoritesfolder.Internal
{
    internal sealed class FavoritesFolder : BusinessObjects.Enterprise.Plugin.Desktop.Folder.Internal.Folder
    {
    }

    internal sealed class FavoritesFolderFactory : IPluginFactory
    {
        public FavoritesFolderFactory()
        {
            ;
        }


        public object makePlugin(string category)
        {
            // Any other category, null included, throws PluginNotFoundException naming the plugin
            // plus the requested category.
            if (category == "desktop")
                return new FavoritesFolder();
            else
                throw new PluginNotFoundException("CrystalEnterprise.FavoritesFolder." + category);
        }		
    }	
}
