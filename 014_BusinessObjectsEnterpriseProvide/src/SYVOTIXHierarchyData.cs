/*
 * Represents one node of the hierarchy as IHierarchyData. Id, title, kind and CUID are held as
 * they were read, and children, parent and child existence are queried live from the data source's
 * InfoStore. Navigation relies on the view path: GetChildren passes it to the select methods of
 * SYVOTIXHierarchicalDataSourceView, and GetParent cuts its last segment. The home node has id -1
 * and path "Home", and it is handled separately in each direction. Fields are serialized by hand
 * under short keys, and empty or default values are left out.
 */
using System;
using System.Web;
using BusinessObjects.Enterprise.Providers;
using static CrystalDecisions.Enterprise.InfoStore;
using CrystalDecisions.Enterprise;
using System.Web.UI;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace BusinessObjects.Enterprise.Providers {
    #region SYVOTIXHierarchyData class
    /////////////////////////////////////////////////////////////////////////////
    // SYVOTIXHierarchyData
    
    [System.Serializable]
    public sealed class SYVOTIXHierarchyData : IHierarchyData, ISerializable
    {
        /// <summary>
        /// An id equal to this is not serialized, and the deserializing constructor leaves a
        /// missing id at this same value.
        /// </summary>
        [NonSerialized]
        private const int DEFAULT_ID = 0;

        /// <summary>
        /// Serialization keys; "a" and "b" match those in SYVOTIXHierarchicalDataSourceView.
        /// </summary>
        [NonSerialized]
        private const string SER_BOEDS = "a";
        [NonSerialized]
        private const string SER_VIEWPATH = "b";
        [NonSerialized]
        private const string SER_KIND = "c";
        [NonSerialized]
        private const string SER_TITLE = "d";
        [NonSerialized]
        private const string SER_CUID = "e";
        [NonSerialized]
        private const string SER_ID = "f";
		
        /// <summary>
        /// Needed after construction for Mode, Roots, Home, QueryFilter and the InfoStore.
        /// </summary>
        private            SYVOTIXHierarchicalDataSource    m_datasource;
        private            int         m_id;
        private            string      m_viewPath = String.Empty;
        private            string      m_title = String.Empty;
        private            string      m_kind = String.Empty;
        private            string      m_cuid = String.Empty;


        /// <summary>
        /// Values are stored as given; the home node passes -1 as id and the data source's Home as
        /// title.
        /// </summary>
        internal SYVOTIXHierarchyData(string viewPath,
            int      id,
            string   title,
            string   kind,
            string   cuid,
            SYVOTIXHierarchicalDataSource   datasource)
        {
            m_viewPath = viewPath;
            m_id = id;
            m_title = title;
            m_kind = kind;
            m_datasource = datasource;
            m_cuid = cuid;
        }

        public string Title {
            get { return m_title; }
        }

        public string CUID
        {
            get { return m_cuid; }
        }

        public int ID {
            get { return m_id; }
        }

        public string Path
        {
            get { return m_viewPath; }
        }

        /// <summary>
        /// The node is its own data item.
        /// </summary>
        public object Item {
            get { return this; }
        }

        public string Type {
            get { return m_kind; }
        }

        /// <summary>
        /// Answers with a query rather than a stored flag, so the result reflects the current store
        /// and QueryFilter. The home node has children exactly when roots are configured.
        /// </summary>
        public bool HasChildren {
            get {
                if (m_id == -1)
                {
                    return (m_datasource.Roots.Count > 0);
                }

                string theQuery = null;

                // In folder mode, any object whose parent is this node and that passes the filter
                // counts.
                if (m_datasource.Mode == HierarchyMode.Folder){
                    theQuery = "select count(si_id) from ci_infoobjects, ci_appobjects, ci_systemobjects where si_parentid=" + m_id;
                    if (!String.IsNullOrEmpty(m_datasource.QueryFilter))
                    {
                        theQuery += " and " + m_datasource.QueryFilter;
                    }
                    return GetChildCount(m_datasource, theQuery) > 0 ? true : false;
                }
                else if (m_datasource.Mode == HierarchyMode.Category){
                    // Fetches the node together with its direct children, so the result count
                    // alone often decides.
                    theQuery = "select si_id, si_documents from ci_infoobjects, ci_appobjects, ci_systemobjects " 
                        + "where (si_parentid = " + m_id + " or si_id = " + m_id + ")";
                    if (!String.IsNullOrEmpty(m_datasource.QueryFilter))
                    {
                        theQuery += " and " + m_datasource.QueryFilter;
                    }
                    InfoObjects infos = m_datasource.InfoStore.Query(theQuery);
                    // An empty result means the node itself was filtered out and it has no visible
                    // children.
                    if (infos == null || infos.Count < 1)
                        return false;
                    // With two or more results, at least one is not the node itself, so it is a
                    // child.
                    if (infos.Count > 1)
                        return true;

                    // With exactly one result, it is read at index 1, the same index used for the
                    // first result elsewhere.
                    InfoObject oneObj = infos[1];
                    if (oneObj == null) return false;
                    // parent is query filted out
                    if (oneObj.ID != m_id) 
                        return true;

                    // Only the node itself remains, so children exist only if it has documents
                    // that pass the filter.
                    string strDocuments = String.Empty;
                    SYVOTIXHierarchicalDataSourceView.GetDocuments(oneObj, ref strDocuments);
                    if (String.IsNullOrEmpty(strDocuments)) 
                        return false;

                    theQuery = "select count(si_id) from ci_infoobjects, ci_appobjects, ci_systemobjects where si_id in (";
                    theQuery += strDocuments;
                    theQuery += ")";
                    if (!String.IsNullOrEmpty(m_datasource.QueryFilter))
                    {
                        theQuery += " and " + m_datasource.QueryFilter;
                    }

                    bool hasChild;
                    // Any failure while counting documents is reported as no children.
                    try
                    {
                        hasChild = (GetChildCount(m_datasource, theQuery) > 0);
                    }
                    catch(Exception)
                    {
                        return false;
                    }
                    return hasChild;
                }
                else
                {
                    return false;
                }
            }
        }


        #region ISerializable Members

        /// <summary>
        /// Called by the formatter when deserializing; each missing entry throws
        /// SerializationException, which is caught so the field keeps its initial value (empty
        /// string, null, or 0 for the id).
        /// </summary>
        private SYVOTIXHierarchyData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                m_datasource = (SYVOTIXHierarchicalDataSource)
                    info.GetValue(SER_BOEDS, typeof(SYVOTIXHierarchicalDataSource));
            }
            catch (SerializationException)
            {
            }
            try
            {
                m_viewPath = info.GetString(SER_VIEWPATH);
            }
            catch (SerializationException)
            {
            }
            try
            {
                m_kind = info.GetString(SER_KIND);
            }
            catch (SerializationException)
            {
            }
            try
            {
                m_title = info.GetString(SER_TITLE);
            }
            catch (SerializationException)
            {
            }
            try
            {
                m_cuid = info.GetString(SER_CUID);
            }
            catch (SerializationException)
            {
            }
            try
            {
                m_id = info.GetInt32(SER_ID);
            }
            catch (SerializationException)
            {
            }
        }

        [SecurityPermission(SecurityAction.LinkDemand, SerializationFormatter = true)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            GetObjectData(info, context);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        private void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Null, empty and default values are skipped, matching the defaults the constructor
            // leaves.
            if (m_datasource != null)
            {
                info.AddValue(SER_BOEDS, m_datasource, typeof(SYVOTIXHierarchicalDataSource));
            }

            if (!String.IsNullOrEmpty(m_viewPath))
            {
                info.AddValue(SER_VIEWPATH, m_viewPath);
            }

            if (!String.IsNullOrEmpty(m_kind))
            {
                info.AddValue(SER_KIND, m_kind);
            }

            if (!String.IsNullOrEmpty(m_title))
            {
                info.AddValue(SER_TITLE, m_title);
            }

            if (!String.IsNullOrEmpty(m_cuid))
            {
                info.AddValue(SER_CUID, m_cuid);
            }

            if (m_id != DEFAULT_ID)
            {
                info.AddValue(SER_ID, m_id);
            }
        }
        
        
        #endregion

        public override string ToString() {
            return m_title;
        }

        /// <summary>
        /// The node's own path is passed down, so children get paths that extend it, for example
        /// "23" to "23_45".
        /// </summary>
        public IHierarchicalEnumerable GetChildren() {
            // The view path becomes the ID path.
            if (m_datasource.Mode == HierarchyMode.Folder)
                return SYVOTIXHierarchicalDataSourceView.SelectFolders(m_viewPath, m_datasource);
            else
                return SYVOTIXHierarchicalDataSourceView.SelectCategories(m_viewPath, m_datasource);
        }


        /// <summary>
        /// Rebuilds the parent from the view path. A top-level node with a bare id has no parent, a
        /// root under "Home" gets a new home node, and any other node's parent is queried by id.
        /// </summary>
        public IHierarchyData GetParent() 
        {
            string parentViewpath = String.Empty;
            int iParentID = SYVOTIXHierarchicalDataSourceView.ExtractParentIDFromViewPath(m_viewPath, out parentViewpath);
            if (iParentID == -1)
            {
                // A path without a separator, such as "23", belongs to a top-level node, so it
                // returns null.
                if (parentViewpath.Length == 0) return null;
                
                SYVOTIXHierarchyData rootParentData = 
                    new SYVOTIXHierarchyData(SYVOTIXHierarchicalDataSourceView.HOME_NODE_VIEWPATH, -1, m_datasource.Home, SYVOTIXHierarchicalDataSourceView.HOME_NODE_KIND, "", m_datasource);
                return rootParentData;
            }
            else
            {
                // The parent is subject to QueryFilter too, so a filtered-out parent yields null.
                string szQuery = "select si_id, si_name, si_cuid, si_kind from ci_infoobjects, ci_appobjects, ci_systemobjects where si_id=" + iParentID;
                if(!String.IsNullOrEmpty(m_datasource.QueryFilter))
                {
                    szQuery += " and " + m_datasource.QueryFilter;
                }
                InfoObjects infos = m_datasource.InfoStore.Query(szQuery);
                if (infos == null || infos.Count < 1) return null;
                InfoObject oneObj = infos[1];
                if (oneObj == null) return null;
                SYVOTIXHierarchyData parentData = new SYVOTIXHierarchyData(parentViewpath, oneObj.ID, oneObj.Title, oneObj.Kind, oneObj.CUID, m_datasource);
                return parentData;
            }
        }

        /// <summary>
        /// Expects a count query: the first result's SI_AGGREGATE_COUNT property holds the number
        /// under SI_ID.
        /// </summary>
        private static int GetChildCount(SYVOTIXHierarchicalDataSource datasrc, string queryStr)
        {
            // Return the first object
            InfoObjects infos = datasrc.InfoStore.Query(queryStr);
            InfoObject info = infos[1];
            Properties props = info.Properties;
            Property p = props["SI_AGGREGATE_COUNT"];
            Properties countProps = p.Properties;

            Property count = countProps["SI_ID"];
            return (int)count.Value;
        }

}
    #endregion
}
