using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.Enterprise.Providers
{
    /// <summary>
    /// Parse a query string into EveryN, TopN, Properties blocks
    /// </summary>
    class QuerySettings
    {
        private ArrayList m_orderByElements;
        private int m_everyN                       = -1;
        private int m_topN                         = -1;
        private string m_properties                = String.Empty;
        private string m_tables                    = String.Empty;
        private string m_whereClause               = String.Empty;
        private string m_orderByClause             = String.Empty;

        public QuerySettings(string queryStr)
        {
            CompareInfo ci = CultureInfo.CurrentCulture.CompareInfo;

            // remove the ORDER BY clause
            string separator = " ORDER BY ";
            // Clauses are removed from the end back to the start (ORDER BY, WHERE, FROM, SELECT),
            // so each search only looks at text before the clauses already taken off. A keyword
            // inside a quoted value would also match here.
            int orderByIdx = ci.IndexOf( queryStr, separator,
                CompareOptions.IgnoreCase );

            if( orderByIdx >= 0 )
            {
                m_orderByClause = queryStr.Substring(
                    orderByIdx + separator.Length );

                // strip order by clause for subsequent operations
                queryStr = queryStr.Remove( orderByIdx );
            }

            // remove the where clause
            separator = " WHERE ";
            int whereClauseIdx = ci.IndexOf( queryStr, separator, 
                CompareOptions.IgnoreCase );

            if( whereClauseIdx >= 0 )
            {
                // store the where clause
                m_whereClause = queryStr.Substring(
                    whereClauseIdx + separator.Length );

                queryStr = queryStr.Remove( whereClauseIdx );
            }

            // remove the from clause
            separator = " FROM ";
            int tableIdx = ci.IndexOf( queryStr, separator, 
                CompareOptions.IgnoreCase );

            if( tableIdx >= 0 )
            {
                m_tables = queryStr.Substring(
                    tableIdx + separator.Length );

                queryStr = queryStr.Remove( tableIdx );
            }

            // remove the select part, to obtain the columns
            separator = "SELECT ";
            int propIdx = ci.IndexOf( queryStr, separator, 
                CompareOptions.IgnoreCase );

            if( propIdx >= 0 )
            {
                // store the columns
                queryStr = queryStr.Substring(
                    propIdx + separator.Length );
            }

            // check the select part for EVERY
            int endsOfConstructs = -1;
            // Matched anywhere in the select text, not just right after SELECT.
            string regex = @"\s*EVERY\s*(\d+)\s*";
            Regex everyReg = new Regex(regex, RegexOptions.IgnoreCase);
            Match everyMat = everyReg.Match(queryStr);
            
            if ( everyMat.Success )
            {
                string strEveryN = everyMat.Groups[1].Value;
                m_everyN         = Convert.ToInt32(strEveryN);
                endsOfConstructs = everyMat.Index + everyMat.Length;
            }


            // check the select part for TOP
            regex              = @"\s*TOP\s*(\d+)\s*";
            Regex topReg       = new Regex(regex, RegexOptions.IgnoreCase);
            Match topMat       = topReg.Match(queryStr);

            if ( topMat.Success )
            {
                string strTopN = topMat.Groups[1].Value;
                m_topN         = Convert.ToInt32(strTopN);
                int tmpPos     = topMat.Index + topMat.Length;
                if ( tmpPos > endsOfConstructs )
                    endsOfConstructs = tmpPos;
            }

            // Properties start after whichever of EVERY or TOP ends later, so the two may appear
            // in either order.
            if ( endsOfConstructs > -1 )
            {
                queryStr = queryStr.Substring(endsOfConstructs);
            }

            m_properties = queryStr;
        }

        #region Properties
        public int EveryN
        {
            get
            {
                return m_everyN;
            }
            set
            {
                m_everyN = value;
            }
        }

        public int TopN
        {
            get
            {
                return m_topN;
            }
            set
            {
                m_topN = value;
            }
        }

        public string Properties
        {
            get
            {
                return m_properties;
            }
            set
            {
                m_properties = value;
            }
        }
        #endregion
        
        public override string ToString()
        {
            StringBuilder qString =  
                new StringBuilder( "SELECT " );

            // Values of 0 or less, including the -1 default, leave the clause out.
            if( m_everyN > 0 ) 
            {
                qString.Append( "EVERY " );
                qString.Append( m_everyN );
                qString.Append( " " );
            }

            if( m_topN > 0 ) 
            {
                qString.Append( "TOP " );
                qString.Append( m_topN );
                qString.Append( " " );
            }

            qString.Append( m_properties );
            qString.Append( " FROM " );
            qString.Append( m_tables );

            // A trailing space is added after WHERE because ORDER BY is appended straight after
            // it.
            if ( ! String.IsNullOrEmpty( m_whereClause ) )
            {
                qString.Append( " WHERE " );
                qString.Append( m_whereClause );
                qString.Append( " " );
            }

            if ( ! String.IsNullOrEmpty( m_orderByClause ) )
            {
                qString.Append( " ORDER BY " );
                qString.Append( m_orderByClause );
            }

            return qString.ToString();
        }

        /// <summary>
        /// This method sets up the filter to produce the next rows in
        /// the range.
        /// </summary>
        /// <param name="filters">a list of filters to check for</param>
        /// <param name="lastInclusive">setting for the last parameter 
        /// in the filter list</param>
        /// <returns>Always true once the WHERE clause has been updated.</returns>
        public bool ImposePagingFilters( ArrayList filters,
            bool lastInclusive )
        {
            // get the query clause
            StringBuilder strQueryClause = 
                new StringBuilder( m_whereClause );
            if( strQueryClause.Length > 0 )
            {
                // bracketed, so that an OR in the query's own clause does not reach past the paging filters
                strQueryClause.Insert( 0, "(" ).Append( ") AND " );
            }

            strQueryClause.Append( "(" );
            StringBuilder closeParentheses = 
                new StringBuilder( ")" );

            // get the orderbys for this query
            ArrayList orderByElements       = GetOrderByElements();

            // apply the filters
            OrderByElement orderByElement   = null;
            int idx;

            // filters must have one entry per order-by element; fewer throws, and a null entry
            // throws at filter.Length.
            for( idx = 0; idx < orderByElements.Count-1; ++idx )
            {
                orderByElement       = 
                    (OrderByElement)orderByElements[idx];

                if( idx > 0 )
                {
                    strQueryClause.Append( " AND (" );
                    closeParentheses.Append( ")" );
                }

                // The filter value is escaped and quoted so that it
                // cannot break out of the query.
                string filter =(string) filters[idx];
                if ( filter.Length == 0 )
                    filter = "";
                string strFilter = "'" + Utilities.EscapeQueryString(filter, false, false) + "'";

                strQueryClause.Append( orderByElement.PropertyName );
                // ComparisonOperator is assumed to point in the sort direction, so the rows
                // matched lie after the anchor row.
                strQueryClause.Append( orderByElement.ComparisonOperator );
                strQueryClause.Append( strFilter );
                strQueryClause.Append( " OR (" );
                closeParentheses.Append( ")" );
                strQueryClause.Append( orderByElement.PropertyName );
                strQueryClause.Append( "=" );
                strQueryClause.Append( strFilter );
            }

            // setup the last filter, which will vary based upon
            // whether or not we want to include it
            int ix = orderByElements.Count-1;
            // There is always at least one element, since GetOrderByElements adds SI_ID, so ix is
            // never negative.
            orderByElement = (OrderByElement)orderByElements[ix];

            if( ix > 0 )
            {
                strQueryClause.Append( " AND " );
            }

            strQueryClause.Append( orderByElement.PropertyName );
            strQueryClause.Append( orderByElement.ComparisonOperator );
            if( lastInclusive )
            {
                strQueryClause.Append( "=" );
            }
            // The last value must parse as an integer, which holds for the SI_ID added by
            // GetOrderByElements.
            strQueryClause.Append( Convert.ToInt32( (string)filters[ix],
                CultureInfo.InvariantCulture ) );

            strQueryClause.Append( closeParentheses );

            m_whereClause = strQueryClause.ToString();
            return true;
        }

        /// <summary>
        /// This method is a quick way to execute a query and get
        /// the results.
        /// </summary>
        /// <param name="infoStore"></param>
        /// <returns></returns>
        public InfoObjects ExecuteQuery( InfoStore infoStore )
        {
            return infoStore.Query( ToString() );
        }

        public ArrayList GetOrderByElements()
        {
            // parse the order by clause if not previously set
            if( m_orderByElements == null ) 
            {
                m_orderByElements = new ArrayList();

                // Upper-cased so the ASC, DESC and SI_ID checks ignore case.
                string upperClause = m_orderByClause.ToUpper();

                // break it into separate parts
                string[] orderByParts = upperClause.Split( new char[] { ',', ' ' },
                    StringSplitOptions.RemoveEmptyEntries );

                bool hasSIID = false;

                for( int i = 0; i < orderByParts.Length; i++ )
                {
                    string orderByItem = orderByParts[i];
                    bool descending = false;

                    // if the next part is ASC or DESC, setup orderby
                    int next = i+1;
                    if( next < orderByParts.Length )
                    {
                        string nextItem = orderByParts[next];

                        descending = ( nextItem == "DESC" );
                        bool ascending = ( nextItem == "ASC" );

                        // if don't have to write internal ASC, increment through it
                        if( descending || ascending )
                        {
                            i++;
                        }
                    }

                    // Without ASC or DESC the column is ascending.
                    m_orderByElements.Add( new OrderByElement( orderByItem,
                        ! descending ) );

                    // we should always have SI_ID if there are more than one column
                    if( orderByItem == "SI_ID" )
                    {
                        hasSIID = true;
                        break;
                    }
                }

                if( ! hasSIID )
                {
                    // SI_ID is appended as a unique tie-breaker so that every row has a distinct
                    // position and pages neither overlap nor skip.
                    m_orderByElements.Add( new OrderByElement( "SI_ID", true ) );
                }
            }

            return m_orderByElements;
        }

        #region Static Utilities
        /// <summary>
        /// -1 means no TOP clause; the match is not limited to the SELECT part.
        /// </summary>
        public static int GetTopN( string query )
        {
            string regex       = @"\s*TOP\s*(\d+)\s*";
            Regex topReg       = new Regex(regex, RegexOptions.IgnoreCase);
            Match topMat       = topReg.Match(query);

            if ( ! topMat.Success )
            {
                return -1;
            }

            string strTopN = topMat.Groups[1].Value;
            return Convert.ToInt32(strTopN);
        }

        public static int GetEveryN( string query )
        {
            string regex       = @"\s*EVERY\s*(\d+)\s*";
            Regex everyReg     = new Regex(regex, RegexOptions.IgnoreCase);
            Match everyMat     = everyReg.Match(query);

            if ( ! everyMat.Success )
            {
                return -1;
            }

            string strEveryN = everyMat.Groups[1].Value;
            return Convert.ToInt32(strEveryN);
        }
        #endregion
    }
}
