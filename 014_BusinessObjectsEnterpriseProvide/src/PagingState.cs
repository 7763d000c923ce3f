using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Security.Permissions;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.Enterprise.Providers
{
    /// <summary>
    /// This is the main class that helps navigate a paging query by
    /// maintaining the page indices with all the needed
    /// filters and row numbers. You can move forward, backward, or
    /// to another arbitrary row and the state will be maintained.
    /// </summary>
    [Serializable()]
    class PagingState : ISerializable
    {
        /// <summary>
        /// Serialization keys are single letters; renaming any of them makes previously stored
        /// state fail to restore that field, which then silently keeps its default.
        /// </summary>
        [NonSerialized]
        private const string SER_STARTROW = "a";
        
        [NonSerialized]
        private const string SER_ROWOFFSET = "b";
        
        [NonSerialized]
        private const string SER_PAGEINDICES = "c";
        
        [NonSerialized]
        private const string SER_NEXTPAGEFILTERS = "d";
        
        [NonSerialized]
        private const string SER_PAGINGQUERY = "e";
        
        [NonSerialized]
        private const string SER_RESULTCOUNT = "f";
        
        private int m_currStartRow                = -1;
        private int m_rowOffset;
        private ArrayList m_pageIndices;
        private ArrayList m_nextPageIndexFilters;
        private PagingQuery m_pgQuery;
        private int m_resultCount                 = -1;

        /// <summary>
        /// Create a new paging state for moving forward and backward
        /// through a query.
        /// </summary>
        /// <param name="pagingQuery">The settings and supporting data for paging</param>
        public PagingState( PagingQuery pagingQuery ) 
        {
            m_pageIndices           = new ArrayList();
            m_nextPageIndexFilters  = new ArrayList();
            m_pgQuery               = pagingQuery;
        }

        /// <summary>
        /// For serialization
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        private PagingState( SerializationInfo info, StreamingContext context )
        {
            // Each field is read in its own try block because GetObjectData omits fields still at
            // their sentinel, so a missing key must leave the default (-1 start row, -1 result
            // count) rather than abort the whole restore.
            try
            {
                m_currStartRow           = info.GetInt32( SER_STARTROW );
            }
            catch( SerializationException ) 
            {
            }
        
            try
            {
                m_rowOffset              = info.GetInt32( SER_ROWOFFSET );
            }
            catch( SerializationException ) 
            {
            }

            try
            {
                // When this key was omitted the list stays null, and later calls such as Clear or
                // NumberOfRangesLoaded would throw; the constructor used for new state always
                // creates both lists.
                m_pageIndices            = (ArrayList)info.GetValue( SER_PAGEINDICES,       typeof(ArrayList) );
            } 
            catch( SerializationException ) 
            {
            }

            try
            {
                m_nextPageIndexFilters   = (ArrayList)info.GetValue( SER_NEXTPAGEFILTERS,   typeof(ArrayList) );
            }
            catch( SerializationException ) 
            {
            }

            try
            {
                m_pgQuery                = (PagingQuery)info.GetValue( SER_PAGINGQUERY,    typeof(PagingQuery) );
            }
            catch( SerializationException ) 
            {
            }

            try
            {
                m_resultCount            = info.GetInt32( SER_RESULTCOUNT );
            }
            catch( SerializationException ) 
            {
            }
        }

        [SecurityPermission(SecurityAction.LinkDemand, SerializationFormatter=true)]
        void ISerializable.GetObjectData( SerializationInfo info, StreamingContext context )
        {
            GetObjectData( info, context );
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
        private void GetObjectData( SerializationInfo info, StreamingContext context )
        {
            if ( info == null )
            {
                throw new ArgumentNullException("info");
            }

            // A start row of -1 means no page has been chosen yet, so it is not written and
            // deserialization falls back to the field initializer.
            if ( m_currStartRow != -1 )
            {
                info.AddValue( SER_STARTROW, m_currStartRow );
            }

            if ( m_rowOffset != -1 )
            {
                info.AddValue( SER_ROWOFFSET, m_rowOffset );
            }

            if ( m_pageIndices != null )
            {
                info.AddValue( SER_PAGEINDICES, m_pageIndices );
            }

            if ( m_nextPageIndexFilters != null )
            {
                info.AddValue( SER_NEXTPAGEFILTERS, m_nextPageIndexFilters );
            }

            if ( m_pgQuery != null )
            {
                info.AddValue( SER_PAGINGQUERY, m_pgQuery );
            }

            if ( m_resultCount != -1 )
            {
                info.AddValue( SER_RESULTCOUNT, m_resultCount );
            }
        }

        #region Publics
        /// <summary>
        /// The row at which the current page starts. Setting it
        /// ensures that the page is ready to be displayed.
        /// </summary>
        public int CurrentStartRow
        {
            get
            {
                return m_currStartRow;
            }
            set
            {
                if(m_currStartRow != value)
                {
                    m_currStartRow = value;
                    // Everytime CurrentStartRow is set, ensure that we are 
                    // ready to display the current page.
                    EnsureCurrentPage();
                }
            }
        }

        /// <summary>
        /// This property can be used to determine what the set
        /// offset of the query is.
        /// </summary>
        public int CurrentRowOffset
        {
            get
            {
                return m_rowOffset;
            }
            set
            {
                m_rowOffset = value;
            }
        }

        /// <summary>
        /// Returns the PageIndex for the current page. A PageIndex
        /// represents the filters for the first and, optionally, a
        /// second row of the current page, and the total rows required 
        /// to fetch this page.
        /// </summary>
        public PageIndex CurrentPageIndex
        {
            get
            {
                // Page numbers are 1-based while the index list is 0-based; this throws if the
                // current page has not been loaded, so call EnsureCurrentPage first.
                return (PageIndex)m_pageIndices[CurrentPageNumber-1];
            }
        }
        
        /// <summary>
        /// Should not be called unless CurrentStartRow has been set
        /// since it is based on it.
        /// </summary>
        public int CurrentPageNumber
        {
            get
            {             
                // The offset is subtracted so that irregular paging still counts page 1 from the
                // first row after the offset. Example: offset 3, 10 items per page, start row 23
                // gives (23-3)/10+1 = 3.
                return (m_currStartRow - m_rowOffset)/ 
                    m_pgQuery.ItemsPerPage  + 1;
            }
        }

        /// <summary>
        /// Once EnsureCurrentPage has been called, the value
        /// obtained be calling this property will reflect the result count of 
        /// the original query and not the number of results on this page.
        /// </summary>
        public int ResultCount
        {
            get { return m_resultCount; }
        }
        #endregion

        #region Privates
        private int CurrentRangeNumber
        {
            get { 
                // Ceiling division of the 1-based page number. Example: 5 pages per range, page 10
                // gives range 2, page 11 gives range 3.
                int currRangeNum = CurrentPageNumber/
                    m_pgQuery.PagesPerRange;

                // adjust for the last range if uneven
                if( CurrentPageNumber % m_pgQuery.PagesPerRange > 0 )
                {
                    currRangeNum++;    	
                }

                return currRangeNum;
            }
        }

        private int NumberOfRangesLoaded
        {
            get 
            {
                // Ceiling division again, so a partly filled last range still counts as loaded.
                // Example: 12 indices with 5 pages per range gives 3 ranges.
                int lastRangeLoaded = m_pageIndices.Count/
                    m_pgQuery.PagesPerRange;

                // adjust for the last range if uneven
                if( m_pageIndices.Count % m_pgQuery.PagesPerRange 
                    > 0 )
                {
                    lastRangeLoaded++;
                }

                return lastRangeLoaded;
            }
        }

        /// <summary>
        /// The first page number in the current range.
        /// Note that this is not the same as the 
        /// first page number in the result set.
        /// </summary>
        private int RangeFirstPageNumber
        {
            get 
            { 
                // Example: range 3 with 5 pages per range starts at page 11.
                return (CurrentRangeNumber-1)*m_pgQuery.PagesPerRange+1; 
            }
        }

        /// <summary>
        /// The last page number in the current range. Note
        /// that this is not the same as the last page number
        /// in the result set. This number will vary based
        /// upon where in the query we are.
        /// </summary>
        private int RangeLastPageNumber
        {
            get 
            {
                int lastPageNumInRange = 
                    RangeFirstPageNumber+
                    m_pgQuery.PagesPerRange-1;

                // The index list only grows, so its count is the last page known to exist; this
                // caps the range end when fewer pages came back than a full range.
                int lastPageLoaded = m_pageIndices.Count; 

                if( lastPageNumInRange > lastPageLoaded )
                {
                    lastPageNumInRange = lastPageLoaded;
                }

                return lastPageNumInRange;
            }
        }
        #endregion

        #region Misc Publics
        /// <summary>
        /// This method will reset the state to the first page
        /// as if no data was retrieved.
        /// </summary>
        public void Clear()
        {
            m_currStartRow          = -1;
            m_resultCount           = -1;
            // Offset is reset to 0 here, whereas a freshly deserialized state may hold any stored
            // offset.
            m_rowOffset             = 0;

            m_pageIndices.Clear();
            m_nextPageIndexFilters.Clear();
        }

        /// <summary>
        /// This method determines whether there is a page after
        /// the current page of the result set.
        /// </summary>
        public bool HasNextPage()
        {
            bool success = EnsureCurrentPage();

            if( ! success )
            {
                return success;
            }

            int lastPageNum = RangeLastPageNumber;

            // if we are not on the last page of the range
            // we have at least one more page in store
            if( CurrentPageNumber < lastPageNum )
            {
                return true;
            }

            // if we are on the last page of the range, return false if 
            // we don't have another range to query for
            if( CurrentPageNumber == lastPageNum )
            {
                return HasNextRange();
            }

            return false;
        }

        #endregion
        
        #region Private EnsureCurrentPage methods 
        /// <summary>
        /// This method will ensure that the current page can be
        /// displayed by attempting to load another range if necessary.
        /// If the page index cannot be found, then it will try to find
        /// the closest lower index and set the CurrentStartRow to display
        /// that page.
        /// </summary>
        public bool EnsureCurrentPage()
        {
            // A negative start row means "not positioned yet", so start at the first row after the
            // offset.
            if( m_currStartRow < 0 )
            {
                m_currStartRow = m_rowOffset;
            }

            // find the row offset within the page where we want to be
            int nextRowOffset = (m_currStartRow%m_pgQuery.ItemsPerPage);
            // A start row that is not a multiple of the page size switches to irregular paging:
            // the page grid moves so that this row begins a page. Example: 10 per page, start row
            // 23 gives offset 3.
            if( nextRowOffset != m_rowOffset )
            {                
                // The paging query is cleared when the offset changes, but the requested start row
                // must survive that reset, so it is saved and restored around the call.
                int lastStartRow = m_currStartRow;
                m_pgQuery.Clear();
                m_currStartRow = lastStartRow;
                m_rowOffset = nextRowOffset;

                if( m_rowOffset != 0 )
                {
                    // Setup the page index for alternate paging
                    bool indexSetupSucceeded =
                        SetupIndexForIrregularPaging();

                    // Fail and return to previous page
                    if( ! indexSetupSucceeded )
                    {
                        // On failure the start row goes back to -1, so the next call restarts from
                        // the offset.
                        m_currStartRow = -1;   
                        return false;
                    }
                } 
            }

            bool success = EnsureCurrentRange();

            if( ! success )
            {
                m_currStartRow = -1;   
                return false;
            }

            // Asking for a page beyond what exists moves the start row to the last loaded page.
            // Example: last page 4, 10 per page gives start row 30.
            if( CurrentPageNumber > RangeLastPageNumber )
            {
                // This row value includes m_rowOffset, so it is the true start row of that page.
                int lastPageRowOffset = 
                    (RangeLastPageNumber-1)*
                    m_pgQuery.ItemsPerPage + m_rowOffset;

                m_currStartRow = lastPageRowOffset;
            }

            // False when the start row is below the offset, because the page number is then 0 or
            // less.
            return CurrentPageNumber > 0;
        }

        /// <summary>
        /// In order to ensure that the current set of page
        /// indices are loaded and ready for the current page
        /// being viewed, this method needs to call LoadNextRange
        /// until a range for this page is calculated.
        /// If LoadNextRange fails, then EnsureCurrentRange will
        /// fail, and return false.
        /// </summary>
        private bool EnsureCurrentRange()
        {
            if( CurrentRangeNumber < 0 )
            {
                return false;
            }

            // Ranges are loaded in order from the last one loaded; jumping ahead fetches every
            // range in between, because each range's filters come from the last row of the one
            // before.
            int numRangesToLoad = CurrentRangeNumber - 
                NumberOfRangesLoaded;
            bool success = true;
            for( int iRange = 0; iRange < numRangesToLoad; ++iRange )
            {
                success = LoadNextRange();
                if( ! success )
                {
                    break;
                }
            }

            // When loading stopped early, fall back to the last page of the last range that did
            // load.
            if( CurrentRangeNumber > NumberOfRangesLoaded )
            {
                int lastPageNumInLastLoadedRange     = 
                    NumberOfRangesLoaded*m_pgQuery.PagesPerRange;

                int lastPageRowOffsetInLastLoadedRange =
                    (lastPageNumInLastLoadedRange-1)*m_pgQuery.ItemsPerPage;

                m_currStartRow = lastPageRowOffsetInLastLoadedRange;
            }

            // False when nothing loaded, because NumberOfRangesLoaded is 0 and the fallback page
            // number becomes 0 or less.
            return CurrentRangeNumber > 0;
        }

        /// <summary>
        /// This query runs ranges of pages and gets
        /// the first and second row indices for each page.
        /// </summary>
        private bool LoadNextRange()
        {
            // if we've loaded at least one range, but don't
            // have any more FIDX, return false
            if( NumberOfRangesLoaded > 0 )
            {
                // After the first range, the only way onward is the filter built from the previous
                // range's last row; an empty filter list means the end of the results.
                if( ! HasMorePageIndices() )
                {
                    return false;
                }
            } 
            else 
            {
                // if an AP query doesn't have another FIDX to
                // start with, return false
                if( m_rowOffset > 0 && ! HasMorePageIndices() )
                {
                    return false;
                }
            }

            // clone the query
            QuerySettings querySettings    =
                new QuerySettings(m_pgQuery.Query);
            
            // we add "every n" because this should 
            // be the same as ipp since we optionally 
            // get a second row per page
            querySettings.EveryN = m_pgQuery.ItemsPerPage;

            // -1 means the original query had no TOP; any other value caps the total rows this
            // paging may return.
            int origTopN = querySettings.TopN;

            // number of rows normally fetched
            // should equal a range.
            int numRowsDesired = 
                m_pgQuery.ItemsPerPage *
                m_pgQuery.PagesPerRange;

            // page_size*pages_per_range+query_offset;
            if( origTopN == -1 )
            {
                // Example: 10 items per page and 5 pages per range fetch TOP 50, read with EVERY
                // 10.
                querySettings.TopN = numRowsDesired;
            } 
            else 
            {
                // total rows fetched up to this point
                int totalRowsFetched = numRowsDesired *
                    NumberOfRangesLoaded;
                
                // Accounts for queries with an offset.
                // maxRows - ( loadedRows + offsetRows )
                totalRowsFetched += m_rowOffset;

                // adjusted by total rows fetched
                int numRows = origTopN - totalRowsFetched;
                // Example: TOP 120, 50 rows per range, 2 ranges loaded, offset 3 leaves 120-103 =
                // 17 rows, so TOP 17. This can reach 0 or below once the cap is used up.
                querySettings.TopN = Math.Min( numRows, numRowsDesired );
            }

            if( HasMorePageIndices() )
            {
                querySettings.ImposePagingFilters
                    (m_nextPageIndexFilters, false);
            }

            InfoObjects objs = querySettings.ExecuteQuery
                (m_pgQuery.InfoStore);

            // An empty first range records a count of 0, so ResultCount does not stay at the -1
            // meaning "unknown".
            if( objs.Count == 0 )
            {
                if( NumberOfRangesLoaded < 1 )
                {
                    m_resultCount = 0;
                }

                return false;
            }
            else if( NumberOfRangesLoaded < 1 )
            {
                if ( origTopN == -1 )
                {
                    m_resultCount = objs.ResultCount;
                }
                else
                {
                    m_resultCount = ( objs.ResultCount < origTopN ?
                                      objs.ResultCount : origTopN );
                }
                m_resultCount -= CurrentRowOffset;
            }

            // set the page indices using this info object collection
            PopulatePageIndices( objs, querySettings.GetOrderByElements() );

            // clear out the next page filter
            m_nextPageIndexFilters.Clear();

            // there's a possibility that it will contain more results
            if( objs.ResultCount > querySettings.TopN )
            {
                // get query filters for the last object
                InfoObject lastObj = objs[objs.Count];

                // The sort values of the last fetched row become the starting point for the next
                // range; they are only set when the server reports more results than were fetched.
                m_nextPageIndexFilters = 
                    CreatePageIndexFilter( lastObj,
                    querySettings.GetOrderByElements() );
            }
            return true;
            
        }
        #endregion

        #region Page Details
        private void PopulatePageIndices( InfoObjects objs,
            ArrayList orderByElements )
        {
            // With EVERY n equal to the page size, the server returns two rows per page (the first
            // and second), except when a page holds only one item, where the first and last are
            // the same row.
            bool onlyOneRowPerPage = ( m_pgQuery.ItemsPerPage == 1 );
            int numPageIndices = -1;

            if( onlyOneRowPerPage ) 
            {
                numPageIndices = objs.Count;
            } 
            else
            {
                // Ceiling of half the row count; an odd count means the last page has only its
                // first row.
                numPageIndices = objs.Count/2;
                if( objs.Count % 2 > 0 ) 
                {
                    numPageIndices++;
                }
            }
          
            PageIndex pageIndex = null;

            for( int iPage = 0; iPage < numPageIndices; ++iPage )
            {
                // get first and second objects
                InfoObject obj0 = null;
                InfoObject obj1 = null;

                if( onlyOneRowPerPage ) 
                {
                    obj0 = objs[iPage+1];
                    obj1 = obj0;
                } 
                else 
                {
                    // 1-based index of the first row of page iPage: page 0 uses rows 1 and 2, page
                    // 1 uses rows 3 and 4.
                    int idx = 2*(iPage)+1;
                    obj0 = objs[idx];
                    if( idx+1 <= objs.Count )
                    {
                        obj1 = objs[idx+1];
                    }
                }

                // if this is the first page and we haven't loaded any 
                // other first page indices, 
                // just add the item ids
                if( iPage == 0 
                    && m_pageIndices.Count == 0
                    && m_rowOffset == 0 )
                {
                    if( obj1 != null ) 
                    {
                        pageIndex = new PageIndex(
                            obj0.ID,
                            obj1.ID );
                    } 
                    else 
                    {
                        pageIndex = new PageIndex( obj0.ID );
                    }
                    m_pageIndices.Add( pageIndex );
                } 
                else 
                {
                    // otherwise create filters for the first page
                    ArrayList firstPageIndexFilter =
                        CreatePageIndexFilter( obj0,
                        orderByElements );                  

                    // if there's another object to reference it
                    if( obj1 != null )
                    {
                        pageIndex = new PageIndex( obj0.ID,
                            obj1.ID,
                            firstPageIndexFilter );
                    }
                    else
                    {
                        pageIndex = new PageIndex( obj0.ID,
                            firstPageIndexFilter );
                    }

                    m_pageIndices.Add( pageIndex );
                }
            }
        }

        /// <summary>
        /// Returns one string per order-by element, in the same order, which is the shape
        /// ImposePagingFilters indexes by position.
        /// </summary>
        private static ArrayList CreatePageIndexFilter( InfoObject obj,
            ArrayList orderByElements )
        {
            ArrayList filter = new ArrayList();

            // do orderby elements
            for( int i = 0; i < orderByElements.Count; i++ )
            {
                OrderByElement orderByElement =
                    (OrderByElement)orderByElements[i];

                string filterValue = 
                    orderByElement.GetPropertyString( obj );

                filter.Add( filterValue );
            }

            return filter;
        }

        private bool HasMorePageIndices() 
        {
            return ( m_nextPageIndexFilters.Count > 0 );
        }

        private bool HasNextRange()
        {
            bool success = EnsureCurrentRange();

            if( ! success )
            {
                return success;
            }

            // This holds a range count, not a page index; zero means nothing has loaded.
            int rangesLoaded = NumberOfRangesLoaded;

            // if haven't loaded a single range or
            // are at the end, return false
            if( rangesLoaded <= 0 )
            {
                return false;
            }

            if( CurrentRangeNumber < rangesLoaded )
            {
                return true;
            }

            // On the last loaded range, another range exists only if a next-page filter was saved.
            return HasMorePageIndices();
        }
        #endregion

        #region Alternate Paging Support
        /// <summary>
        /// This method will setup a page index filter that starts
        /// after the first rows indicated by the current row offset.
        /// </summary>
        private bool SetupIndexForIrregularPaging()
        {
            // clone the query
            QuerySettings querySettings =
                new QuerySettings( m_pgQuery.Query );

            // bad data check
            if( querySettings.TopN > -1 &&
                m_rowOffset > querySettings.TopN )
                return false;

            // do a top N query
            querySettings.TopN = m_rowOffset;

            InfoObjects objs = querySettings.ExecuteQuery
                (m_pgQuery.InfoStore);

            // Fewer rows than the offset means nothing lies after it; this also stops the empty
            // case, since objs[objs.Count] would then be objs[0].
            if( objs.Count < m_rowOffset )
                return false;

            // Continue only if the entries we returned above is
            // greater than or equal to offset

            // get last object property values
            InfoObject lastObj = objs[objs.Count];

            // this assumes there will be another page since the beginning
            // of this case checks to see if there's one on the next page
            m_nextPageIndexFilters = CreatePageIndexFilter(
                lastObj,
                querySettings.GetOrderByElements() );

            return true;
        }
        #endregion
    }
}
