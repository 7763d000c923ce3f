/*
 * Runs an InfoStore query one page at a time and keeps the paging position, so a caller can ask
 * for the rows at a given start index. Page size, pages per range and the query text live here,
 * while a shared PagingState object tracks the current page, row offset and result count. GetPage
 * runs the query with a row limit and page filters taken from that state. If the state does not
 * match what comes back, it resets the state and runs the query again. Changing the query, the
 * page settings or the logged-on user clears the state. Only the settings, the state and the user
 * key are serialized, so the InfoStore must be set again after deserialization.
 */
using System;

using CrystalDecisions.Enterprise;
using System.Security.Permissions;
using System.Runtime.Serialization;

using StringCollection = System.Collections.Specialized.StringCollection;

namespace BusinessObjects.Enterprise.Providers
{
    /// <summary>
    /// Serializes through ISerializable with short keys. Each value is written only when it differs
    /// from its field default, and read back only if it is present.
    /// </summary>
    [Serializable]
    internal class PagingQuery : ISerializable
    {
        /// <summary>
        /// Key names in the SerializationInfo. The deserialization constructor and GetObjectData
        /// must use the same constant for each field.
        /// </summary>
        [NonSerialized]
        private const string SER_QUERYSTRING = "a";
        [NonSerialized]
        private const string SER_ITEMSPERPAGE = "b";
        [NonSerialized]
        private const string SER_PAGESPERRANGE = "c";
        [NonSerialized]
        private const string SER_PAGINGSTATE = "d";
		[NonSerialized]
		private const string SER_USERID = "e";

        [NonSerialized]
        private const int MAX_RELOAD_RETRY = 2;
        [NonSerialized]
        private const int DEFAULT_ITEMS_PER_PAGE = 100;
        [NonSerialized]
        private const int DEFAULT_PAGES_PER_RANGE = 10;

        /// <summary>
        /// Not serialized: after deserialization this is null until the InfoStore setter runs, and
        /// until then the InfoStore getter throws.
        /// </summary>
        [NonSerialized]
        private InfoStore m_infoStore;
        private PagingState m_pagingState;
        private String m_queryStr = String.Empty;
        /// <summary>
        /// -1 means not set. Only the deserialization constructor can leave these at -1, when the
        /// key is missing from the stream.
        /// </summary>
        private int m_itemsPerPage = -1;
        private int m_pagesPerRange = -1;
		/// <summary>
		/// Cluster name and user id of the session that built the paging state, used to detect a
		/// change of user.
		/// </summary>
		private String m_lastUserID = String.Empty;

		/// <summary>
		/// Applies the defaults of 100 items per page and 10 pages per range before creating the
		/// paging state, which is handed this query object.
		/// </summary>
		public PagingQuery(String queryStr, InfoStore infoStore)
        {
            m_queryStr = queryStr;
            m_infoStore = infoStore;
            m_itemsPerPage = DEFAULT_ITEMS_PER_PAGE;
            m_pagesPerRange = DEFAULT_PAGES_PER_RANGE;
            m_pagingState = new PagingState(this);
			m_lastUserID = BuildUserID(infoStore);
        }

        /// <summary>
        /// Reads each field on its own. A missing key throws SerializationException, which is
        /// swallowed so the field keeps its initializer value (empty string, -1 or null).
        /// </summary>
        private PagingQuery(SerializationInfo info, StreamingContext context)
        {
            try
            {
                m_queryStr = info.GetString(SER_QUERYSTRING);
            }
            catch (SerializationException)
            {
            }
            try
            {
                m_itemsPerPage = info.GetInt32(SER_ITEMSPERPAGE);
            }
            catch (SerializationException)
            {
            }
            try
            {
                m_pagesPerRange = info.GetInt32(SER_PAGESPERRANGE);
            }
            catch (SerializationException)
            {
            }
            try
            {
                m_pagingState = (PagingState)info.GetValue(SER_PAGINGSTATE, typeof(PagingState));
            }
            catch (SerializationException)
            {
            }
			try
			{
				m_lastUserID = info.GetString(SER_USERID);
			}
			catch (SerializationException)
			{
			}
        }

        #region ISerializable Members

        /// <summary>
        /// Explicit interface entry that forwards to the private method, which also demands the
        /// serialization formatter permission.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, SerializationFormatter = true)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            GetObjectData(info, context);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        private void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            // Values equal to the field defaults are left out, and the deserialization constructor
            // restores those defaults when the key is absent.
            if (!String.IsNullOrEmpty(m_queryStr))
                info.AddValue(SER_QUERYSTRING, m_queryStr);
            if (m_itemsPerPage != -1)
                info.AddValue(SER_ITEMSPERPAGE, m_itemsPerPage);
            if (m_pagesPerRange != -1)
                info.AddValue(SER_PAGESPERRANGE, m_pagesPerRange);
            if (m_pagingState != null)
                info.AddValue(SER_PAGINGSTATE, m_pagingState, typeof(PagingState));
			if (!String.IsNullOrEmpty(m_lastUserID))
				info.AddValue(SER_USERID, m_lastUserID);
        }

        #endregion

        public InfoStore InfoStore
        {
            get
            {
                if (m_infoStore == null)
                    throw new ArgumentException(ResourceMgr.GetString("IDS_ERR_NO_INFOSTORE"));
                return m_infoStore;
            }
            set
            {
                // Pages cached for one user are dropped when a store for a different cluster/user
                // pair is assigned. Assigning a store for the same user keeps the paging state.
                String userID = BuildUserID(value);
                if (userID != m_lastUserID)
                    Clear();
                m_infoStore = value;
            }
        }

        public String Query
        {
            get { return m_queryStr; }
            // Query, ItemsPerPage and PagesPerRange clear the paging state only when the value
            // really changes, and they clear it before storing the new value.
            set
            {
                if (m_queryStr != value)
                {
                    Clear();
                    m_queryStr = value;
                }
            }
        }

        public int ItemsPerPage
        {
            get { return m_itemsPerPage; }
            set
            {
                if (m_itemsPerPage != value)
                {
                    Clear();
                    m_itemsPerPage = value;
                }
            }
        }

        public int PagesPerRange
        {
            get { return m_pagesPerRange; }
            set
            {
                if (m_pagesPerRange != value)
                {
                    Clear();
                    m_pagesPerRange = value;
                }
            }
        }

        public int ResultCount
        {
            get { return m_pagingState.ResultCount; }
        }

        public int StartRowIndex
        {
            get { return m_pagingState.CurrentStartRow; }
            set { m_pagingState.CurrentStartRow = value; }
        }

        /// <summary>
        /// Runs at most three queries: the first, plus up to MAX_RELOAD_RETRY reloads after invalid
        /// results. When the paging state has no current page, the result is an empty collection.
        /// </summary>
        public InfoObjects GetPage()
        {
            int nRetry = 0;
            while (true)
            {
                if (!m_pagingState.EnsureCurrentPage())
                    return InfoStore.NewInfoObjectCollection();

                // actual query
                QuerySettings settings = new QuerySettings(m_queryStr);
                PageIndex currentPageIndex = m_pagingState.CurrentPageIndex;
                // The paging filter is added only past the very first row. Row 0 of page 1 runs
                // the plain query.
                if (m_pagingState.CurrentRowOffset > 0 || m_pagingState.CurrentPageNumber > 1)
                {
                    settings.ImposePagingFilters(currentPageIndex.QueryFilter, true);
                }
                int itemsPerPage = ItemsPerPage;

                // adjust items per page with TopN
                if (settings.TopN > -1)
                {
                    // Rows before this page, for example 100 per page, page 3 and offset 20 give
                    // 220. With TopN 250 this leaves 30 remaining, so 30 are requested.
                    int itemsAlreadyExecuted = ItemsPerPage * (m_pagingState.CurrentPageNumber - 1);
                    itemsAlreadyExecuted += m_pagingState.CurrentRowOffset;
                    int remainingItems = settings.TopN - itemsAlreadyExecuted;
                    itemsPerPage = Math.Min(remainingItems, ItemsPerPage);

                    // When the state has no next page, one row more than the page size is
                    // requested. Under a TopN this happens only if more than a full page remains.
                    if (!m_pagingState.HasNextPage())
                        if (remainingItems - ItemsPerPage > 0)
                            itemsPerPage++;
                }
                else
                    if (!m_pagingState.HasNextPage())
                        itemsPerPage++;
                // The computed row count replaces any TopN that the query text itself carried.
                settings.TopN = itemsPerPage;
                InfoObjects queryResult = settings.ExecuteQuery(InfoStore);

                // IsValid is checked against the configured page size, not against the adjusted
                // itemsPerPage.
                if (currentPageIndex.IsValid(queryResult, m_itemsPerPage))
                    return queryResult;

                // With nRetry counting 0, 1, 2, the third invalid result leaves the loop and ends
                // in the exception below.
                if (nRetry >= MAX_RELOAD_RETRY)
                    break;

                ++nRetry;

                // if the pagingState doesn't match the number of items per page and
                // we weren't looking for zero objects (trying to get a page after a page
                // containing zero objects probably due to a number of objects complying
                // with the query has changed).
                if (queryResult.Count == 0)
                    return InfoStore.NewInfoObjectCollection();

                // clear the state and try again
                int currentStartRow = m_pagingState.CurrentStartRow;
                int currentRowOffset = m_pagingState.CurrentRowOffset;
                // Clear resets the whole state, so the start row and offset saved just before are
                // written back and the reload targets the same position.
                m_pagingState.Clear();
                m_pagingState.CurrentStartRow = currentStartRow;
                m_pagingState.CurrentRowOffset = currentRowOffset;
            }
            throw new ArgumentException(ResourceMgr.GetString("IDS_ERR_UNKNOWN"));
        }

        /// <summary>
        /// Builds a key such as "cluster_42" from the session's cluster name and user id. The
        /// InfoStore setter compares this key with the stored one.
        /// </summary>
        private static String BuildUserID(InfoStore infoStore)
        {
            EnterpriseSession session = infoStore.EnterpriseSession;
            String userID = session.ClusterName + "_" +
                session.UserInfo.UserId.ToString();
            return userID;
        }

        public void Clear()
        {
            if (m_pagingState != null)
                m_pagingState.Clear();
        }
    }
}
