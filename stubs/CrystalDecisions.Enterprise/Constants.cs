// Stand-in for the platform SDK's constants of kinds and of the system objects' ids and CUIDs.
namespace CrystalDecisions.Enterprise
{
    public partial class CeKind
    {
        public const string FOLDER = "Folder";
        public const string FAVORITESF = "FavoritesFolder";
        public const string INBOX = "Inbox";
        public const string CATEGORY = "Category";
        public const string PERSONALCAT = "PersonalCategory";
        public const string USER = "User";
    }

    public partial class CeSecurityID
    {
        public partial class Folder
        {
            public const int ROOT = Cms.CmsServer.RootFolder;
        }
    }

    public partial class CeSecurityCUID
    {
        public partial class RootFolder
        {
            public const string ROOT_FOLDER = Cms.CmsServer.RootFolderCuid;
        }
    }
}
