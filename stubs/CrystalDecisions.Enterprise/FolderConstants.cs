// Stand-in for the platform SDK's constants that the ASP.NET providers read: the system folders that hold the users'
// favorites folders and inboxes, the category roots, and the constant holders as nested classes of InfoStore.
namespace CrystalDecisions.Enterprise
{
    public partial class InfoStore
    {
        public class CeKind : global::CrystalDecisions.Enterprise.CeKind { }

        public class CeSecurityID : global::CrystalDecisions.Enterprise.CeSecurityID { }
    }

    public partial class CeSecurityID
    {
        public partial class Folder
        {
            public const int FAVORITE_FOLDERS = Cms.CmsServer.FavoritesFolders;
            public const int INBOXES = Cms.CmsServer.InboxesFolder;
            public const int CORPORATE_CATEGORIES = Cms.CmsServer.CorporateCategoriesFolder;
            public const int PERSONAL_CATEGORIES = Cms.CmsServer.PersonalCategoriesFolder;
        }
    }

    public partial class CeSecurityCUID
    {
        public partial class RootFolder
        {
            public const string CATEGORY = Cms.CmsServer.CorporateCategoriesCuid;
            public const string PERSONALCATEGORY = Cms.CmsServer.PersonalCategoriesCuid;
        }
    }
}
