// Stand-in for the platform's CMS server: keeps the objects in memory, their files in a folder on disk, the users'
// passwords and the logon tokens it issued, and answers the CMS query language from the stored objects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace Cms
{
    /// <summary>
    /// The one CMS of this machine: every CMS name that a caller logs on to reaches it.
    /// </summary>
    public partial class CmsServer
    {
        public const string InfoObjects = "CI_INFOOBJECTS";
        public const string SystemObjects = "CI_SYSTEMOBJECTS";
        public const string AppObjects = "CI_APPOBJECTS";

        /// <summary>ids of the system folders, as the code uses them</summary>
        public const int ServerGroupsFolder = 17, UsersFolder = 19, GroupsFolder = 20, EventsFolder = 21, RootFolder = 23,
            LicenseKeysFolder = 24, AuthPluginsFolder = 26, ProgramsFolder = 27, DestinationsFolder = 29,
            ConnectionsFolder = 41, AdministratorId = 12, EveryoneId = 1;
        public const string RootFolderCuid = "ASHnC0S_Pw5LhKFbZ.iA_j4";

        static CmsServer s_instance;
        static readonly object s_lock = new object();

        readonly Dictionary<int, CmsBag> m_objects = new Dictionary<int, CmsBag>();
        readonly Dictionary<int, string> m_tables = new Dictionary<int, string>();
        readonly Dictionary<int, string> m_passwords = new Dictionary<int, string>();
        readonly Dictionary<string, Token> m_tokens = new Dictionary<string, Token>();
        int m_nextId = 1000;

        class Token { public int UserId; public DateTime Expiry; public int Logons; }

        /// <summary>the CMS of this machine</summary>
        public static CmsServer Instance
        {
            get
            {
                lock ( s_lock )
                {
                    if ( s_instance == null )
                        s_instance = new CmsServer();
                    return s_instance;
                }
            }
        }

        /// <summary>the folder that holds the objects' files</summary>
        public string FileStore { get; private set; }

        public string Name { get { return Environment.MachineName; } }

        CmsServer()
        {
            FileStore = Path.Combine( Path.GetTempPath(), "cms-filestore-" + System.Diagnostics.Process.GetCurrentProcess().Id );
            Directory.CreateDirectory( FileStore );
            Seed( 4, "System Objects", "Folder", 0, SystemObjects );
            Seed( ServerGroupsFolder, "Server Groups", "Folder", 4, SystemObjects );
            Seed( UsersFolder, "Users", "Folder", 4, SystemObjects );
            Seed( GroupsFolder, "User Groups", "Folder", 4, SystemObjects );
            Seed( EventsFolder, "Events", "Folder", 4, SystemObjects );
            Seed( RootFolder, "Root Folder", "Folder", 4, InfoObjects )["SI_CUID"] = RootFolderCuid;
            Seed( LicenseKeysFolder, "License Keys", "Folder", 4, SystemObjects );
            Seed( AuthPluginsFolder, "Authentication", "Folder", 4, SystemObjects );
            Seed( ProgramsFolder, "Programs", "Folder", 4, SystemObjects );
            Seed( DestinationsFolder, "Destinations", "Folder", 4, SystemObjects );
            Seed( ConnectionsFolder, "Connections", "Folder", 4, SystemObjects );
            Seed( FavoritesFolders, "Favorites", "Folder", 4, SystemObjects );
            Seed( InboxesFolder, "Inboxes", "Folder", 4, SystemObjects );
            Seed( CorporateCategoriesFolder, "Categories", "Folder", 4, InfoObjects )["SI_CUID"] = CorporateCategoriesCuid;
            Seed( PersonalCategoriesFolder, "Personal Categories", "Folder", 4, InfoObjects )["SI_CUID"] = PersonalCategoriesCuid;
            Seed( EveryoneId, "Everyone", "UserGroup", GroupsFolder, SystemObjects );
            Seed( AdministratorId, "Administrator", "User", UsersFolder, SystemObjects );
            m_passwords[AdministratorId] = "";
        }

        CmsBag Seed( int id, string name, string kind, int parent, string table )
        {
            CmsBag o = New( kind, parent );
            o["SI_ID"] = id;
            o["SI_NAME"] = name;
            o["SI_SYSTEM_OBJECT"] = true;
            m_objects[id] = o;
            m_tables[id] = table;
            return o;
        }

        /// <summary>a new object record with a fresh id and CUID, not stored until committed</summary>
        public CmsBag New( string kind, int parentId )
        {
            CmsBag o = new CmsBag();
            o["SI_ID"] = NewId();
            o["SI_CUID"] = NewCuid();
            o["SI_KIND"] = kind;
            o["SI_PROGID"] = "CrystalEnterprise." + kind;
            o["SI_NAME"] = "";
            o["SI_PARENTID"] = parentId;
            o["SI_INSTANCE"] = false;
            o["SI_CREATION_TIME"] = DateTime.UtcNow;
            return o;
        }

        public int NewId() { lock ( s_lock ) return m_nextId++; }

        public string NewCuid()
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789_.";
            byte[] random = new byte[22];
            using ( RandomNumberGenerator rng = RandomNumberGenerator.Create() )
                rng.GetBytes( random );
            char[] cuid = new char[23];
            cuid[0] = 'A';
            for ( int i = 0; i < 22; i++ )
                cuid[i + 1] = chars[random[i] % chars.Length];
            return new string( cuid );
        }

        /// <summary>
        /// stores a copy of the object under its SI_ID, in the table given, or in the one it had, or in CI_INFOOBJECTS
        /// </summary>
        public void Commit( CmsBag obj, string table = null )
        {
            lock ( s_lock )
            {
                int id = Convert.ToInt32( obj["SI_ID"] );
                CmsBag stored = obj.Clone();
                if ( stored["SI_CUID"] == null )
                    stored["SI_CUID"] = NewCuid();
                CmsBag parent;
                if ( stored["SI_PARENTID"] != null && m_objects.TryGetValue( Convert.ToInt32( stored["SI_PARENTID"] ), out parent ) )
                    stored["SI_PARENT_CUID"] = parent["SI_CUID"];
                stored["SI_UPDATE_TS"] = DateTime.UtcNow;
                m_objects[id] = stored;
                if ( table != null || !m_tables.ContainsKey( id ) )
                    m_tables[id] = table ?? InfoObjects;
            }
        }

        /// <summary>a copy of the stored object, or null</summary>
        public CmsBag Get( int id )
        {
            lock ( s_lock )
            {
                CmsBag o;
                return m_objects.TryGetValue( id, out o ) ? o.Clone() : null;
            }
        }

        public void Delete( int id )
        {
            lock ( s_lock )
            {
                m_objects.Remove( id );
                m_tables.Remove( id );
                string dir = FileFolder( id );
                if ( Directory.Exists( dir ) )
                    Directory.Delete( dir, true );
            }
        }

        #region files

        /// <summary>the folder on disk that holds an object's files</summary>
        public string FileFolder( int id ) { return Path.Combine( FileStore, id.ToString() ); }

        /// <summary>
        /// stores a file of an object and lists it in the object's SI_FILES (SI_NUM_FILES, SI_FILEn, SI_VALUEn, SI_PATH)
        /// </summary>
        public void PutFile( int id, string name, byte[] content )
        {
            lock ( s_lock )
            {
                Directory.CreateDirectory( FileFolder( id ) );
                File.WriteAllBytes( Path.Combine( FileFolder( id ), name ), content );
                CmsBag o;
                if ( !m_objects.TryGetValue( id, out o ) )
                    return;
                CmsBag files = o.Bag( "SI_FILES" );
                int index = 0;
                for ( int i = 1; i <= FileCount( o ); i++ )
                    if ( string.Equals( (string)files["SI_FILE" + i], name, StringComparison.OrdinalIgnoreCase ) )
                        index = i;
                ListFile( o, index, name, content.Length );
            }
        }

        /// <summary>how many files an object's SI_FILES lists</summary>
        public static int FileCount( CmsBag obj )
        {
            CmsBag files = obj["SI_FILES"] as CmsBag;
            return files == null || files["SI_NUM_FILES"] == null ? 0 : Convert.ToInt32( files["SI_NUM_FILES"] );
        }

        /// <summary>
        /// lists a file in an object's SI_FILES at a 1-based position, or after the others where the position is 0,
        /// and gives its position
        /// </summary>
        public static int ListFile( CmsBag obj, int index, string name, int size )
        {
            CmsBag files = obj.Bag( "SI_FILES" );
            int n = FileCount( obj );
            if ( index == 0 )
                index = ++n;
            files["SI_NUM_FILES"] = n;
            files["SI_FILE" + index] = name;
            files["SI_VALUE" + index] = size;
            if ( files["SI_PATH"] == null )
                files["SI_PATH"] = "frs://Input/" + obj["SI_ID"];
            return index;
        }

        /// <summary>the content of an object's file, or null where it has none of that name</summary>
        public byte[] GetFile( int id, string name )
        {
            string path = Path.Combine( FileFolder( id ), name );
            return File.Exists( path ) ? File.ReadAllBytes( path ) : null;
        }

        #endregion

        #region users, passwords and logon tokens

        /// <summary>a user object; it logs on with the password given</summary>
        public CmsBag NewUser( string name, string password )
        {
            CmsBag user = New( "User", UsersFolder );
            user["SI_NAME"] = name;
            Commit( user, SystemObjects );
            SetPassword( Convert.ToInt32( user["SI_ID"] ), password );
            return user;
        }

        public void SetPassword( int userId, string password ) { lock ( s_lock ) m_passwords[userId] = password ?? ""; }

        /// <summary>sets a new password where the old one given is the user's stored one; false otherwise</summary>
        public bool ChangePassword( int userId, string oldPassword, string newPassword )
        {
            lock ( s_lock )
            {
                string stored;
                if ( !m_passwords.TryGetValue( userId, out stored ) || stored != ( oldPassword ?? "" ) )
                    return false;
                m_passwords[userId] = newPassword ?? "";
                return true;
            }
        }

        /// <summary>the id of the user whose stored password is the one given, or 0</summary>
        public int Logon( string userName, string password )
        {
            lock ( s_lock )
            {
                foreach ( KeyValuePair<int, CmsBag> o in m_objects )
                {
                    string stored;
                    if ( string.Equals( (string)o.Value["SI_KIND"], "User", StringComparison.OrdinalIgnoreCase )
                        && string.Equals( (string)o.Value["SI_NAME"], userName, StringComparison.OrdinalIgnoreCase )
                        && m_passwords.TryGetValue( o.Key, out stored ) && stored == ( password ?? "" ) )
                        return o.Key;
                }
                return 0;
            }
        }

        /// <summary>issues a logon token for a user, good for the minutes and number of logons given</summary>
        public string IssueToken( int userId, int validMinutes, int validLogons )
        {
            byte[] random = new byte[24];
            using ( RandomNumberGenerator rng = RandomNumberGenerator.Create() )
                rng.GetBytes( random );
            string token = Name + "@" + Convert.ToBase64String( random );
            lock ( s_lock )
                m_tokens[token] = new Token { UserId = userId, Expiry = DateTime.UtcNow.AddMinutes( validMinutes ), Logons = validLogons };
            return token;
        }

        /// <summary>the user id of a token this CMS issued and that is still good, or 0; uses up one logon</summary>
        public int LogonWithToken( string token )
        {
            lock ( s_lock )
            {
                Token t;
                if ( token == null || !m_tokens.TryGetValue( token, out t ) || t.Expiry < DateTime.UtcNow || t.Logons == 0 )
                    return 0;
                if ( t.Logons > 0 )
                    t.Logons--;
                return m_objects.ContainsKey( t.UserId ) ? t.UserId : 0;
            }
        }

        #endregion

        /// <summary>runs a CMS query against the stored objects</summary>
        public CmsResult Query( string query )
        {
            CmsQuery q = CmsQuery.Parse( query );
            List<KeyValuePair<CmsBag, string>> all = new List<KeyValuePair<CmsBag, string>>();
            lock ( s_lock )
                foreach ( KeyValuePair<int, CmsBag> o in m_objects )
                    all.Add( new KeyValuePair<CmsBag, string>( o.Value, m_tables[o.Key] ) );
            return q.Run( all );
        }
    }

    /// <summary>rows of a query, each a copy holding the selected properties, and the count before TOP and EVERY</summary>
    public class CmsResult
    {
        public List<CmsBag> Rows = new List<CmsBag>();
        public int ResultCount;
    }
}
