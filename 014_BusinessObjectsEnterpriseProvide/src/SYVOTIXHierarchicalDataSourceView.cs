/*
 * Serves a hierarchical data source as a tree of content objects, answering each request for the
 * children of a view path with one or more queries against the data source's InfoStore. A view
 * path is the chain of object ids from the top level down to a node, joined by underscores. Select
 * sends the request to SelectFolders or SelectCategories depending on the data source's Mode.
 * SYVOTIXHierarchyData nodes reuse the same static methods for their children and parents, so path
 * format, root handling and the home node must stay consistent across both files. The optional
 * QueryFilter is appended with "and" to every query.
 */
using System;
using System.Text;

namespace BusinessObjects.Enterprise.Providers {
    using System.Web.UI;
    using static CrystalDecisions.Enterprise.InfoStore;
    using CrystalDecisions.Enterprise;
    using System.Security.Permissions;
    using System.Runtime.Serialization;


  /// <summary>
  /// Holds only the data source and a view path, so each Select runs its queries afresh and nothing
  /// is cached between calls.
  /// </summary>
  [Serializable]
  public sealed class SYVOTIXHierarchicalDataSourceView : HierarchicalDataSourceView, ISerializable {

      #region SYVOTIXHierarchicalDataSourceView Declarations
      /// <summary>
      /// Object kinds used to check configured roots and to tell category nodes, whose documents
      /// are listed as children, from other objects.
      /// </summary>
      [NonSerialized]
        internal readonly static string SYVOTIX_KIND_FOLDER = CrystalDecisions.Enterprise.InfoStore.CeKind.FOLDER;
        [NonSerialized]
        internal readonly static string SYVOTIX_KIND_FAVORITE_FOLDER = CrystalDecisions.Enterprise.InfoStore.CeKind.FAVORITESF;
        [NonSerialized]
        internal readonly static string SYVOTIX_KIND_INBOX = CrystalDecisions.Enterprise.InfoStore.CeKind.INBOX;
        [NonSerialized]
        internal readonly static string SYVOTIX_KIND_CATEGORY = CrystalDecisions.Enterprise.InfoStore.CeKind.CATEGORY;
        [NonSerialized]
        internal readonly static string SYVOTIX_KIND_PERSONAL_CATEGORY = CrystalDecisions.Enterprise.InfoStore.CeKind.PERSONALCAT;

        /// <summary>
        /// Fixed ids of the top-level system folders; the two category ids are also accepted as
        /// roots in SelectCategories.
        /// </summary>
        [NonSerialized]
        internal readonly static int SYVOTIX_ID_ROOT_FOLDER = CrystalDecisions.Enterprise.InfoStore.CeSecurityID.Folder.ROOT;
        [NonSerialized]
        internal readonly static int SYVOTIX_ID_ROOT_FAVORITESFOLDER = CrystalDecisions.Enterprise.InfoStore.CeSecurityID.Folder.FAVORITE_FOLDERS;
        [NonSerialized]
        internal readonly static int SYVOTIX_ID_ROOT_INBOX = CrystalDecisions.Enterprise.InfoStore.CeSecurityID.Folder.INBOXES;
        [NonSerialized]
        internal readonly static int SYVOTIX_ID_ROOT_CATEGORY = CrystalDecisions.Enterprise.InfoStore.CeSecurityID.Folder.CORPORATE_CATEGORIES;
        [NonSerialized]
        internal readonly static int SYVOTIX_ID_ROOT_PERSONALCATEGORY = CrystalDecisions.Enterprise.InfoStore.CeSecurityID.Folder.PERSONAL_CATEGORIES;

        /// <summary>
        /// Passing this as the view path makes both select methods return only the synthetic home
        /// node, whose id is -1.
        /// </summary>
        [NonSerialized]
        internal const string GET_HOME_NODE_CMD = "GetHome";
        /// <summary>
        /// Path given to the home node; it is treated like an empty path, so its children are the
        /// configured roots with paths such as "Home_23".
        /// </summary>
        [NonSerialized]
        internal const string HOME_NODE_VIEWPATH = "Home";
        [NonSerialized]
        internal const string HOME_NODE_KIND = "HomeNode";
            
        /// <summary>
        /// Joins ids in a view path: the node with id 67 under 45 under 23 has path "23_45_67".
        /// </summary>
        [NonSerialized]
        private const string VIEWPATH_SEPARATOR = "_";

        /// <summary>
        /// Keys for SerializationInfo entries; the nodes in SYVOTIXHierarchyData use the same keys
        /// for the same two fields.
        /// </summary>
        [NonSerialized]
        private const string SER_BOEDS = "a";
        [NonSerialized]
        private const string SER_VIEWPATH = "b";
        
        /// <summary>
        /// Supplies Mode, Roots, Home, QueryFilter and the InfoStore that every select query runs
        /// against.
        /// </summary>
        private SYVOTIXHierarchicalDataSource m_datasource;
        private string m_viewPath = String.Empty;
        #endregion
        /// <summary>
        /// A null view path is stored as empty, which later selects the configured roots.
        /// </summary>
        internal SYVOTIXHierarchicalDataSourceView(SYVOTIXHierarchicalDataSource datasource, string viewPath) {
            m_datasource = datasource; 
            
            // We store ID after the root ID by "_", when we get the viewpath, we extract the id
            // Don't need another string to save the path
            m_viewPath = (viewPath == null) ? String.Empty : viewPath;
        }


        #region ISerializable Members

        /// <summary>
        /// Explicit interface entry point; the work is done by the private method below.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, SerializationFormatter=true)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {
            GetObjectData(info, context);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
        private void GetObjectData(SerializationInfo info, StreamingContext context) {
            // Null or empty values are not written, and the deserializing constructor tolerates
            // their absence.
            if (info == null) {
                throw new ArgumentNullException("info");
            }
			
            if (m_datasource != null){
                info.AddValue(SER_BOEDS, m_datasource, typeof(SYVOTIXHierarchicalDataSource));
            }
			
            if (!String.IsNullOrEmpty(m_viewPath)){
                info.AddValue(SER_VIEWPATH, m_viewPath);
            }
        }

        /// <summary>
        /// Called by the formatter when deserializing; each entry missing from info throws
        /// SerializationException, which is caught so the field keeps its null or empty default.
        /// </summary>
        private SYVOTIXHierarchicalDataSourceView(SerializationInfo info, StreamingContext context) {
            try {
                m_datasource = (SYVOTIXHierarchicalDataSource)
                    info.GetValue(SER_BOEDS, typeof(SYVOTIXHierarchicalDataSource));
            }
            catch (SerializationException) {
            }
            try {
                m_viewPath = info.GetString(SER_VIEWPATH);
            }
            catch (SerializationException) {
            }
        }
		
        #endregion

        /// <summary>
        /// Appends to categoryObjIds the ids in obj's SI_DOCUMENTS property, whose SI_TOTAL gives
        /// the count and whose entries are named "1" to that count. Any existing content is kept,
        /// so one string can gather ids from several objects. An entry that fails to read is
        /// skipped; a missing SI_DOCUMENTS or SI_TOTAL leaves the string unchanged.
        /// </summary>
        internal static void GetDocuments(InfoObject obj, ref string categoryObjIds)
        {
            try
            {
                Properties docs = obj.Properties;
                Property documentsProp = docs["SI_DOCUMENTS"];
                Properties prop = documentsProp.Properties;
                Property countProp = prop["SI_TOTAL"];
                int totalCount = (int)countProp.Value;
                for(int i = 1; i <= totalCount; ++i)
                {
                    try
                    {
                        Property docProp = prop[i.ToString()];
                        int iDocumentID = (int)docProp.Value;
                        // Builds a list ready for an IN clause: with documents 5 and 9 and an
                        // empty start, the result is "5, 9".
                        if (categoryObjIds.Length == 0)
                        {
                            categoryObjIds = iDocumentID.ToString();
                        }
                        else
                        {
                            categoryObjIds += ", ";
                            categoryObjIds += iDocumentID.ToString();
                        }
                    }
                    catch(Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Lists the children of this view's path by Mode, with COM errors from the InfoStore
        /// rethrown as DataSourceException.
        /// </summary>
        public override IHierarchicalEnumerable Select()
        {
            try
            {
                if (m_datasource.Mode == HierarchyMode.Folder) {
                    return SelectFolders(m_viewPath, m_datasource);
                }
                else {
                    return SelectCategories(m_viewPath, m_datasource);
                }
            }
            catch (System.Runtime.InteropServices.COMException err)
            {
                throw new DataSourceException(err.Message, err.InnerException);
            }
			
        }

        /// <summary>
        /// Builds child nodes for a folder hierarchy. An empty or "Home" path yields the configured
        /// roots and any other path yields the objects whose parent is the id at the end of the
        /// path. Each child's path is the given path plus the separator and the child id.
        /// </summary>
        internal static IHierarchicalEnumerable SelectFolders(string viewPath, SYVOTIXHierarchicalDataSource datasrc) {
            SYVOTIXHierarchicalEnumerable children = new SYVOTIXHierarchicalEnumerable();

            // The building block of the query str should be constants
            string queryStr = String.Empty;
            bool useRoot = false;
            if (viewPath == GET_HOME_NODE_CMD){

                // When in this mode, this enumerator is only for HomeNode
                SYVOTIXHierarchyData data = 
                    new SYVOTIXHierarchyData(HOME_NODE_VIEWPATH, -1, datasrc.Home, HOME_NODE_KIND, "", datasrc);
                children.Add(data);
                return children;
            }

            // With no roots configured, the top level is empty rather than falling back to any
            // folder.
            if (viewPath.Length == 0 || viewPath == HOME_NODE_VIEWPATH) {

                // The roots in the collection must be:
                // 1. Favorite folders
                // 2. Inbox
                // 3. Root Folder
                if (datasrc.Roots.Count == 0) 
                    return children;

                // Otherwise, if there is user defined roots, 
                // filter them out.
                queryStr = "select si_id, si_kind, si_cuid, si_name from ci_infoobjects, ci_appobjects, ci_systemobjects where si_id in (";

                // Inserts the root ids as a comma-separated list, for example "23, 45".
                queryStr += SYVOTIXHierarchicalDataSourceView.GetRootsString(datasrc.Roots);
                queryStr += ")";


                if(!String.IsNullOrEmpty(datasrc.QueryFilter))
                {
                    queryStr += " and " + datasrc.QueryFilter;
                }
                // Marks that results are roots, so their kinds are checked below.
                useRoot = true;
            }
            else {
                // Only the last id in the path matters here; a path that does not end in a number
                // gives -1.
                int iParentID = SYVOTIXHierarchicalDataSourceView.ExtractIDFromViewPath(viewPath);
                queryStr = "select si_id, si_kind, si_cuid, si_name from ci_infoobjects, ci_appobjects, ci_systemobjects where si_parentid =" + iParentID;
                if(!String.IsNullOrEmpty(datasrc.QueryFilter))
                {
                    queryStr += " and " + datasrc.QueryFilter;
                }
            }

            // Bad input
            InfoObjects infos = datasrc.InfoStore.Query(queryStr);
            // A null result yields an empty collection instead of an exception.
            if (infos == null) 
                return children;
            

            // Top-level children get bare ids such as "23"; deeper ones extend the path, so "23"
            // becomes "23_45".
            string parentpath = viewPath;
            if(parentpath.Length > 0)
                parentpath += VIEWPATH_SEPARATOR;

            foreach (InfoObject obj in infos) {
                // A root of any kind other than folder, favorites folder or inbox aborts the whole
                // selection with an ArgumentException.
                if (useRoot && datasrc.Mode == HierarchyMode.Folder){
                    // Not one of [folder, favorite folder, inbox], error.
                    if (obj.Kind != SYVOTIX_KIND_FOLDER && obj.Kind != SYVOTIX_KIND_FAVORITE_FOLDER && obj.Kind != SYVOTIX_KIND_INBOX)
                    {
                        throw new ArgumentException(ResourceMgr.GetString("IDS_ERR_ROOTS_NOT_FOLDER"));
                    }
                }
                    
                string tmpPath = parentpath + obj.ID.ToString();
                SYVOTIXHierarchyData data = new SYVOTIXHierarchyData(tmpPath,
                    obj.ID,
                    obj.Title,
                    obj.Kind,
                    obj.CUID,
                    datasrc);
                children.Add(data);
            }
            return children;
        }

        /// <summary>
        /// Builds child nodes for a category hierarchy. At the top level the roots are returned
        /// after a kind check. Below that, a node's children are its sub-objects plus the documents
        /// assigned to it, which take a second query.
        /// </summary>
        internal static IHierarchicalEnumerable SelectCategories(string viewPath, SYVOTIXHierarchicalDataSource datasrc) {
            SYVOTIXHierarchicalEnumerable children = new SYVOTIXHierarchicalEnumerable();

            // The building block of the query str should be constants
            string queryStr = String.Empty;
            bool useRoot = false;
            int currentFolderID = 0;

            // Do If the flag is 'Home Node Command', create one derived class of IHierarchyData.
            if (viewPath == GET_HOME_NODE_CMD){

                // When in this mode, this enumerator is only for HomeNode
                SYVOTIXHierarchyData data = new SYVOTIXHierarchyData(HOME_NODE_VIEWPATH, -1, datasrc.Home, HOME_NODE_KIND, "", datasrc);
                children.Add(data);
                return children;
            }

            // Same top-level rule as SelectFolders: an empty or "Home" path selects the roots, and
            // no roots gives an empty result.
            if (viewPath.Length == 0 || viewPath == HOME_NODE_VIEWPATH) {

                if (datasrc.Roots.Count == 0) 
                    return children;
                string szRootIDs = GetRootsString(datasrc.Roots);

                // Otherwise, if there is user defined roots, 
                // filter them out.
                queryStr = "select si_id, si_kind, si_cuid, si_name from ci_infoobjects, ci_appobjects, ci_systemobjects where (si_id in (" + szRootIDs + ") and si_cuid in ('" 
                    + CeSecurityCUID.RootFolder.CATEGORY + "', '" 
                    + CeSecurityCUID.RootFolder.PERSONALCATEGORY 
                    + "')) or si_id in (" + szRootIDs + ")";

                if(!String.IsNullOrEmpty(datasrc.QueryFilter))
                {
                    queryStr += " and " + datasrc.QueryFilter;
                }
                useRoot = true;
            }
            else {
                // The query also fetches the category itself, along with si_documents, so its
                // assigned documents can be read in the same round trip.
                currentFolderID = ExtractIDFromViewPath(viewPath);
                queryStr = "select si_id, si_kind, si_cuid, si_name, si_documents from ci_infoobjects, ci_appobjects, ci_systemobjects where (si_parentid = " 
                                + currentFolderID.ToString() + " or si_id = " + currentFolderID.ToString() + ")";
                if(!String.IsNullOrEmpty(datasrc.QueryFilter))
                {
                    queryStr += " and " + datasrc.QueryFilter;
                }
            }

            // Bad input
            InfoObjects infos = datasrc.InfoStore.Query(queryStr);
            if (infos == null) 
                return children;
            
            string parentpath = viewPath;
            if(parentpath.Length > 0)
                parentpath += "_";

            string folderTargetIDs = string.Empty;

            if (useRoot){
                foreach (InfoObject obj in infos) {
                    // Each root must be a category or personal category, or one of the two
                    // category root ids; anything else fails the whole call.
                    if (obj.Kind != SYVOTIX_KIND_PERSONAL_CATEGORY && obj.Kind != SYVOTIX_KIND_CATEGORY
                        && obj.ID != SYVOTIX_ID_ROOT_CATEGORY && obj.ID != SYVOTIX_ID_ROOT_PERSONALCATEGORY) {
                        throw new ArgumentException(ResourceMgr.GetString("IDS_ERR_ROOTS_NOT_CAT"));
                    }

                    string tmpPath = parentpath + obj.ID;
                    SYVOTIXHierarchyData data = new SYVOTIXHierarchyData(
                        tmpPath, 
                        obj.ID, 
                        obj.Title, 
                        obj.Kind, 
                        obj.CUID, 
                        datasrc);
                    children.Add(data);
                }
            }
            else {
                foreach (InfoObject obj in infos) {
                    // The current category is not added as its own child; only its document ids
                    // are collected.
                    if (obj.ID == currentFolderID) {
                        if (obj.Kind == SYVOTIX_KIND_CATEGORY || obj.Kind == SYVOTIX_KIND_PERSONAL_CATEGORY) {
                            GetDocuments(obj, ref folderTargetIDs);
                        }
                    }
                    else {
                        // Child ids come from the filtered query, so an object excluded by
                        // QueryFilter never appears.
                        string tmpPath = parentpath + Convert.ToString(obj.ID);
                        SYVOTIXHierarchyData data = new SYVOTIXHierarchyData(
                            tmpPath,
                            obj.ID, 
                            obj.Title, 
                            obj.Kind, 
                            obj.CUID,
                            datasrc);
                        children.Add(data);
                    }
                }

                // Runs only when the current node is a category with at least one document; the
                // filter applies again, so documents it excludes are dropped.
                if (folderTargetIDs.Length > 0) {
                    queryStr = "select si_id, si_kind, si_cuid, si_name from ci_infoobjects, ci_appobjects, ci_systemobjects where si_id IN (";
                    queryStr += folderTargetIDs;
                    queryStr += ")";
                    if(!String.IsNullOrEmpty(datasrc.QueryFilter))
                    {
                        queryStr += " and " + datasrc.QueryFilter;
                    }

                    infos = datasrc.InfoStore.Query(queryStr);
                    if (infos == null) 
                        return children;
                    foreach (InfoObject obj in infos)  {
                        // Documents are added after the sub-categories and get paths under the
                        // current node in the same way.
                        string tmpPath = parentpath + Convert.ToString(obj.ID);
                        SYVOTIXHierarchyData data = new SYVOTIXHierarchyData(
                            tmpPath,
                            obj.ID, 
                            obj.Title, 
                            obj.Kind,
                            obj.CUID,
                            datasrc);
                        children.Add(data);
                    }
                }

            }

            return children;
        }

        // Extract the ID from the view path
        public static int ExtractIDFromViewPath(string viewpath) {
            // Returns the id after the last separator, or the whole path if it has none, with -1
            // when that text is not an integer: "23_45" gives 45, "Home" gives -1.
            if (viewpath == null) 
                throw new ArgumentNullException("viewpath");
            int iID = -1;
			
            int iLastSepPos = viewpath.LastIndexOf(VIEWPATH_SEPARATOR);
            string szIDString;
            if (iLastSepPos < 0)
                szIDString = viewpath;
            else 
                szIDString = viewpath.Substring(iLastSepPos + 1);

            try {
                iID = Int32.Parse(szIDString);
            } 
            catch (Exception) {
                iID = -1;
            }
            return iID;
        }

        /// <summary>
        /// Returns the id of the parent node and its path through parentViewpath. "23_45_67" gives
        /// 45 and "23_45". A path with no separator gives -1 with an empty parent path, and
        /// "Home_23" gives -1 with parent path "Home".
        /// </summary>
        internal static int ExtractParentIDFromViewPath(string viewpath, out string parentViewpath) {
            int iID = -1;
            parentViewpath = String.Empty;

            int iLastSepPos = viewpath.LastIndexOf(VIEWPATH_SEPARATOR);

            if (iLastSepPos < 0) 
                return -1;

            // Dropping the last segment yields the parent path; its own last segment is the parent
            // id.
            parentViewpath = viewpath.Substring(0, iLastSepPos);
            iLastSepPos = parentViewpath.LastIndexOf(VIEWPATH_SEPARATOR);
            string szIDString;
            if (iLastSepPos < 0)
                szIDString = parentViewpath;
            else 
                szIDString = parentViewpath.Substring(iLastSepPos + 1);

            try {
                iID = Int32.Parse(szIDString);
            } 
            catch (Exception) {
                iID = -1;
            }
            return iID;
        }

        /// <summary>
        /// Joins the ItemID of each root with ", " for use inside an IN clause; no roots gives an
        /// empty string.
        /// </summary>
        private static string GetRootsString(RootCollection roots) {
            StringBuilder szIDs = new StringBuilder();
            int iRootsCount = roots.Count;
            if (iRootsCount == 0) 
                return szIDs.ToString();
            
            // The last id is appended outside the loop so the list has no trailing separator.
            int iRootsMinusOne = iRootsCount - 1;
            for (int i = 0; i < iRootsMinusOne; i++) {
                szIDs.Append(roots[i].ItemID);
                szIDs.Append(", ");
            }
            szIDs.Append(roots[iRootsMinusOne].ItemID);

            return szIDs.ToString();
        }

    }
}
