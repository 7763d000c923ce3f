// Stand-in for the CMS server's system folders that hold each user's favorites folder and inbox, and the roots of the
// corporate and personal categories (seeded with the other system folders); a user made here gets a favorites folder
// and an inbox, as the CMS gives one.
namespace Cms
{
    public partial class CmsServer
    {
        public const int FavoritesFolders = 42, InboxesFolder = 43, CorporateCategoriesFolder = 44, PersonalCategoriesFolder = 45;
        public const string CorporateCategoriesCuid = "AVbo7Gj3cQ1Ln8sZt4oN5Xw", PersonalCategoriesCuid = "AUpQe2Hr6kT0Wd9yMb3Fj1c";

        /// <summary>a user, with a favorites folder and an inbox named after it</summary>
        public CmsBag NewUserWithFolders( string name, string password )
        {
            CmsBag user = NewUser( name, password );
            foreach ( string kind in new[] { "FavoritesFolder", "Inbox" } )
            {
                CmsBag folder = New( kind, kind == "Inbox" ? InboxesFolder : FavoritesFolders );
                folder["SI_NAME"] = name;
                folder["SI_OWNERID"] = user["SI_ID"];
                Commit( folder, InfoObjects );
            }
            return user;
        }
    }
}
