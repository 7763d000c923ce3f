// Stand-in for the CMS server (continued): the properties the CMS computes for a query's rows from the other stored
// objects - a folder's path (SI_PATH) and a package's components (SI_PACKAGE_COMPONENTS) - and the administrative
// requests an object carries when it is committed: a new password (ADM_NEW_PASSWORD, checked against ADM_OLD_PASSWORD
// where given) and membership changes (SI_ADM_ADD_/SI_ADM_DEL_ MEMBERS, SUBGROUPS, PARENTS), kept in step on both sides.
using System;
using System.Collections.Generic;

namespace Cms
{
    public partial class CmsServer
    {
        /// <summary>adds the computed properties of the row's kind to a row of a query</summary>
        public void Compute( CmsBag row )
        {
            string kind = (string)row["SI_KIND"];
            int id = Convert.ToInt32( row["SI_ID"] );
            if ( kind == "Folder" || kind == "FavoritesFolder" )
            {
                // the names of the folders above it, from the top, without the root folder
                List<string> names = new List<string>();
                CmsBag o = Get( id );
                while ( o != null && o["SI_PARENTID"] != null && Convert.ToInt32( o["SI_PARENTID"] ) != RootFolder )
                {
                    o = Get( Convert.ToInt32( o["SI_PARENTID"] ) );
                    if ( o != null )
                        names.Insert( 0, (string)o["SI_NAME"] );
                }
                CmsBag path = new CmsBag();
                path["SI_NUM_FOLDERS"] = names.Count;
                for ( int i = 0; i < names.Count; i++ )
                    path["SI_FOLDER_NAME" + ( i + 1 )] = names[i];
                row["SI_PATH"] = path;
            }
            else if ( kind == "ObjectPackage" )
            {
                // the objects in the package
                CmsBag components = new CmsBag();
                int n = 0;
                lock ( s_lock )
                    foreach ( KeyValuePair<int, CmsBag> o in m_objects )
                        if ( o.Value["SI_PARENTID"] != null && Convert.ToInt32( o.Value["SI_PARENTID"] ) == id )
                            components[( ++n ).ToString()] = o.Key;
                components["SI_TOTAL"] = n;
                row["SI_PACKAGE_COMPONENTS"] = components;
            }
        }
    
        /// <summary>carries out the administrative requests of an object being committed and removes them from it</summary>
        public void ApplyRequests( CmsBag obj )
        {
            int id = Convert.ToInt32( obj["SI_ID"] );
            // the memberships are the CMS's: a client's copy of them does not overwrite them
            CmsBag stored = Get( id );
            foreach ( string list in new[] { "SI_USERGROUPS", "SI_GROUP_MEMBERS", "SI_SUBGROUPS" } )
                if ( stored != null && stored[list] is CmsBag )
                    obj[list] = stored[list];
            if ( obj.Contains( "ADM_NEW_PASSWORD" ) )
            {
                string old = obj["ADM_OLD_PASSWORD"] as string;
                if ( old == null )
                    SetPassword( id, (string)obj["ADM_NEW_PASSWORD"] );
                else if ( !ChangePassword( id, old, (string)obj["ADM_NEW_PASSWORD"] ) )
                    throw new InvalidOperationException( "the old password is not the user's password" );
                obj.Remove( "ADM_NEW_PASSWORD" );
                obj.Remove( "ADM_OLD_PASSWORD" );
            }
            Membership( obj, "MEMBERS", "SI_GROUP_MEMBERS", o => "SI_USERGROUPS" );
            Membership( obj, "SUBGROUPS", "SI_SUBGROUPS", o => "SI_USERGROUPS" );
            Membership( obj, "PARENTS", "SI_USERGROUPS", o => (string)obj["SI_KIND"] == "User" ? "SI_GROUP_MEMBERS" : "SI_SUBGROUPS" );
        }

        void Membership( CmsBag obj, string request, string list, Func<CmsBag, string> otherList )
        {
            int id = Convert.ToInt32( obj["SI_ID"] );
            foreach ( bool add in new[] { true, false } )
            {
                CmsBag ids = obj[( add ? "SI_ADM_ADD_" : "SI_ADM_DEL_" ) + request] as CmsBag;
                if ( ids == null )
                    continue;
                for ( int i = 1; i <= Convert.ToInt32( ids["SI_TOTAL"] ?? 0 ); i++ )
                {
                    int other = Convert.ToInt32( ids[i.ToString()] );
                    ListChange( obj.Bag( list ), other, add );
                    CmsBag o = Get( other );
                    string kind = o == null ? null : (string)o["SI_KIND"];
                    if ( kind == "User" || kind == "UserGroup" )
                    {
                        ListChange( o.Bag( otherList( o ) ), id, add );
                        Commit( o );
                    }
                }
                obj.Remove( ( add ? "SI_ADM_ADD_" : "SI_ADM_DEL_" ) + request );
            }
        }

        /// <summary>adds or removes an id in a list bag (items 1..n, count in SI_TOTAL)</summary>
        static void ListChange( CmsBag list, int id, bool add )
        {
            List<object> ids = new List<object>();
            for ( int i = 1; i <= Convert.ToInt32( list["SI_TOTAL"] ?? 0 ); i++ )
            {
                ids.Add( list[i.ToString()] );
                list.Remove( i.ToString() );
            }
            ids.RemoveAll( x => Convert.ToInt32( x ) == id );
            if ( add )
                ids.Add( id );
            for ( int i = 0; i < ids.Count; i++ )
                list[( i + 1 ).ToString()] = ids[i];
            list["SI_TOTAL"] = ids.Count;
        }
    }
}
