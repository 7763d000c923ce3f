using System;
using System.Collections;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Web.Security;
using System.Web.UI;
using CrystalDecisions.Enterprise;
using BusinessObjects.Enterprise.Providers.Data;

namespace BusinessObjects.Enterprise.Providers
{
	/// <summary>
	/// A <see cref="T:System.Web.UI.DataSourceView"/> object that exposes data from a
	/// <see cref="T:BusinessObjects.Enterprise.Providers.SYVOTIXDataSource"/> control. This class
	/// cannot be inherited.
	/// </summary>
	public sealed class SYVOTIXDataSourceView : DataSourceView, IStateManager
	{
        /// <summary>
        /// View-state keys: caller identity to its last argument string, and argument string to
        /// cached paging state.
        /// </summary>
        private const string KEY_USER_TO_ARGS = "UserToArgsMap";
        private const string KEY_ARGS_TO_PAGING = "ArgsToPagingMap";

	    private readonly SYVOTIXDataSource m_owner;

        private readonly StateBag m_viewState;

        internal SYVOTIXDataSourceView(SYVOTIXDataSource owner, string viewName) : base(owner, viewName)
		{
			m_owner = owner;
            m_viewState = new StateBag();
		}

        // If true, this provider can execute paged select queries through the ExecuteSelect method.
        // Currently, this depends on the query not being "complex."
        // Using the presence of TOP N or EVERY N clauses, which are not supported by
        //  PagingQuery, is how we currently define "complex."
        public override bool CanSort
        {
            // Sorting appends ORDER BY, which is refused when the query has a TOP N or EVERY N
            // clause.
            get
            {
                string queryText = m_owner.SelectCommand;
                if (QuerySettings.GetTopN(queryText) > -1)
                {
                    return false;
                }
                if (QuerySettings.GetEveryN(queryText) > -1)
                {
                    return false;
                }
                return true;
            }
        }

        public override bool CanPage
        {
            get
            {
                // Only EVERY N blocks paging; TOP N still allows it.
                string queryText = m_owner.SelectCommand;
                if (QuerySettings.GetEveryN(queryText) > -1)
                {
                    return false;
                }
                return true;
            }
        }

        public override bool CanRetrieveTotalRowCount
        {
            get
            {
                return true;
            }
        }

        private StateBag ViewState
        {
            get
            {
                return m_viewState;
            }
        }

        /// <summary>
		/// Performs a select operation with paging, sorting, and filtering on data associated with
		/// this <see cref="T:BusinessObjects.Enterprise.Providers.SYVOTIXDataSourceView"/> object.
		/// </summary>
		/// <param name="arguments">A <see cref="T:System.Web.UI.DataSourceSelectArguments"/>
		/// object containing paging, sorting, and filtering information.</param>
		/// <param name="callback">A <see cref="T:System.Web.UI.DataSourceViewSelectCallback"/>
		/// delegate that calls the appropriate data source control method to deal with the
		/// retrieved data.</param>
		public override void Select(DataSourceSelectArguments arguments, DataSourceViewSelectCallback callback)
		{
            // The caller's arguments are recorded first so that ExecuteSelect, run from
            // base.Select, can find that caller's cached paging state.
            AssociateSelectArgsToUser(arguments, callback);
            base.Select (arguments, callback);
		}

        /// <summary>
        /// Performs the select data operation.
        /// </summary>
        /// <param name="arguments">A <see cref="T:System.Web.UI.DataSourceSelectArguments"/> that represents the capabilities of the data source.</param>
        /// <returns>
        /// An <see cref="T:BusinessObjects.Enterprise.Providers.Data.InfoObjectDataRowCollection"/> containing data returned from the data source.
        /// </returns>
        protected override IEnumerable ExecuteSelect(DataSourceSelectArguments arguments)
        {
            // Throws if the arguments request paging or sorting while CanPage or CanSort is false.
            arguments.RaiseUnsupportedCapabilitiesError(this);
            string query = m_owner.SelectCommand;
            if (String.IsNullOrEmpty(query))
            {
                return new InfoObjectDataRowCollection(0);
            }

            if (!String.IsNullOrEmpty(arguments.SortExpression))
            {
                // Order By clause must go at the end of the query.
                // Reuse query only if it is not complicated.
                // Modify order by only (a) if IsPropertyQueryEx, or (b) if ALL requested properties
                //  are included in the Order By clause.
                query = ModifyOrderByClause(query, arguments.SortExpression);
            }

            InfoObjects requestedObjects = null;
            int totalRows = -1;

            try
            {
                // MaximumRows of zero means no paging, so every row is fetched and the count comes
                // from the result.
                if (0 == arguments.MaximumRows)
                {
                    // Unpaged query, returns all rows
                    requestedObjects = m_owner.InfoStore.Query(query);
                    totalRows = requestedObjects.Count;
                }
                else
                {
                    PagingQuery pgQuery = GetCachedPagingInfoForArgs(arguments);
                    if (null == pgQuery)
                    {
                        // Always start new query at very beginning, unless already cached
                        pgQuery = new PagingQuery(query, m_owner.InfoStore);
                    }
                    else
                    {
                        // A cached query came from view state, so its store and query text are
                        // refreshed for this request.
                        pgQuery.InfoStore = m_owner.InfoStore;
                        pgQuery.Query = query;
                    }
                    pgQuery.ItemsPerPage = arguments.MaximumRows;
                    pgQuery.StartRowIndex = arguments.StartRowIndex;
                    requestedObjects = pgQuery.GetPage();
                    totalRows = pgQuery.ResultCount;
                    UpdateCachedPagingInfoForArgs(arguments, pgQuery);
                }

                if (arguments.RetrieveTotalRowCount)
                {
                    arguments.TotalRowCount = totalRows;
                }


                if ((null == requestedObjects) || (0 == requestedObjects.Count))
                {
                    return new InfoObjectDataRowCollection(0);
                }

                InfoObjectDataTable dataTableResult = new InfoObjectDataTable(requestedObjects, GetQueriedPropertyOrder());
                return dataTableResult.Rows;
            }
            catch (COMException e)
            {
                throw new DataSourceException(e.Message, e.InnerException);
            }
        }


        private static string CreateStringForArgs(DataSourceSelectArguments arguments)
        {
            // Example: sort "SI_NAME", 10 rows, start 20 gives "SI_NAME_10_20"; identical
            // arguments from different callers share one key.
            string result = arguments.SortExpression + @"_" + arguments.MaximumRows + @"_" + arguments.StartRowIndex;
            return result;
        }


        private void AssociateSelectArgsToUser(DataSourceSelectArguments arguments, DataSourceViewSelectCallback callback)
        {
            Hashtable userToArgs = (Hashtable)ViewState[KEY_USER_TO_ARGS];
            if (null == userToArgs)
            {
                userToArgs = new Hashtable();
            }
            Hashtable argsToPaging = (Hashtable)ViewState[KEY_ARGS_TO_PAGING];
            if (null == argsToPaging)
            {
                argsToPaging = new Hashtable();
            }
            Delegate[] delegates = callback.GetInvocationList();
            foreach (Delegate del in delegates)
            {
                object userKey = null;
                object target = del.Target;
                Control targetControl = target as Control;
                if (targetControl != null)
                {
                    // Controls are keyed by ID plus handler name so the key survives postbacks;
                    // other targets are keyed by the MethodInfo itself.
                    userKey = targetControl.ID + "_" + del.Method.Name;
                }
                else
                {
                    userKey = del.Method;
                }
                PagingQuery pgQuery = null;
                // The caller's previous paging state moves to its new argument key, so paging
                // continues from the cached position instead of restarting.
                if (userToArgs.ContainsKey(userKey))
                {
                    object oldArgs = userToArgs[userKey];
                    if (argsToPaging.ContainsKey(oldArgs))
                    {
                        pgQuery = (PagingQuery)argsToPaging[oldArgs];
                        argsToPaging.Remove(oldArgs);
                    }
                }
                string newArgs = CreateStringForArgs(arguments);
                userToArgs[userKey] = newArgs;
                argsToPaging[newArgs] = pgQuery;
            }
            ViewState[KEY_USER_TO_ARGS] = userToArgs;
            ViewState[KEY_ARGS_TO_PAGING] = argsToPaging;
        }


        private PagingQuery GetCachedPagingInfoForArgs(DataSourceSelectArguments arguments)
        {
            Hashtable argsToPaging = (Hashtable)ViewState[KEY_ARGS_TO_PAGING];
            if (null == argsToPaging)
            {
                return null;
            }
            string argsStr = CreateStringForArgs(arguments);
            if (!argsToPaging.ContainsKey(argsStr))
            {
                return null;
            }
            object obj = argsToPaging[argsStr];
            PagingQuery pgQuery = obj as PagingQuery;
            return pgQuery;
        }


        private void UpdateCachedPagingInfoForArgs(DataSourceSelectArguments arguments, PagingQuery pgQuery)
        {
            Hashtable argsToPaging = (Hashtable)ViewState[KEY_ARGS_TO_PAGING];
            if (argsToPaging == null)
            {
                return;
            }
            string argsStr = CreateStringForArgs(arguments);
            argsToPaging[argsStr] = pgQuery;
        }


        private static string ModifyOrderByClause(string origQuery, string sortExpression)
        {
            string result = origQuery;
            // The search is case-insensitive and needs spaces on both sides; everything from the
            // first " ORDER BY " onward is removed before the new clause is appended.
            string upperQuery = origQuery.ToUpper();
            int idxOrderBy = upperQuery.IndexOf(@" ORDER BY ");
            if (idxOrderBy >= 0)
            {
                result = result.Remove(idxOrderBy);
            }
            result = result + " ORDER BY " + sortExpression;

            return result;
        }


        private string[] GetQueriedPropertyOrder()
        {
            // The select list before " FROM " gives the column order of the returned table.
            string query = m_owner.SelectCommand.ToUpper(CultureInfo.CurrentCulture);
            int fromIdx = query.IndexOf(" FROM ");
            query = query.Substring(0, fromIdx);
            QuerySettings settings = new QuerySettings(query);

            query = settings.Properties;
            string[] propertyNames = query.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            return propertyNames;
        }


        /// <summary>
        /// The view keeps its own StateBag, so the owner must route view-state calls through here
        /// for the paging cache to survive a postback.
        /// </summary>
        object IStateManager.SaveViewState()
        {
            return ((IStateManager)m_viewState).SaveViewState();
        }

        void IStateManager.LoadViewState(object state)
        {
            ((IStateManager)m_viewState).LoadViewState(state);
        }

        void IStateManager.TrackViewState()
        {
            ((IStateManager)m_viewState).TrackViewState();
        }

        bool IStateManager.IsTrackingViewState
        {
            get { return ((IStateManager)m_viewState).IsTrackingViewState; }
        }
	}
}
