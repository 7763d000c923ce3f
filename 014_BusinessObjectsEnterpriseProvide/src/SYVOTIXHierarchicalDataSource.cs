using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.Design;
using BusinessObjects.Enterprise.Providers.Design;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.Enterprise.Providers
{
	/// <summary>
	/// A hierarchical data source control that provides data from the Enterprise
	/// repository.
	/// </summary>
	[Serializable()]
	[ParseChildren(true)]
	[PersistChildren(false)]
	[ToolboxData("<{0}:SYVOTIXHierarchicalDataSource runat=server></{0}:SYVOTIXHierarchicalDataSource>")]
	[ToolboxBitmap(typeof(SYVOTIXHierarchicalDataSource), "images.SYVOTIX_hierarch_datasource.gif")]
	public sealed class SYVOTIXHierarchicalDataSource : HierarchicalDataSourceControl, ISerializable
	{
		#region ViewMode Default Values

		/// <summary>
		/// Folder mode is the default; GetObjectData omits the mode when it equals this value, and
		/// the deserializing constructor leaves the field at this initializer when the entry is
		/// absent.
		/// </summary>
		[NonSerialized] internal const HierarchyMode DEFAULT_HIERARCHY_MODE = HierarchyMode.Folder;

		#endregion

		#region Private Serialization Constants

		/// <summary>
		/// Serialization keys are single letters; renaming any of them breaks reading of previously
		/// serialized instances.
		/// </summary>
		[NonSerialized] private const string SER_ROOTS = "a";
		[NonSerialized] private const string SER_QUERYFILTER = "b";
		[NonSerialized] private const string SER_HOME = "c";
		[NonSerialized] private const string SER_MEMPROVIDERNAME = "d";
		[NonSerialized] private const string SER_HIERARCHYMODE = "e";

		#endregion

		#region Implementation Storage

		/// <summary>
		/// Kept in a field so the same delegate instance can be detached and re-attached around
		/// bulk changes to the roots.
		/// </summary>
		[NonSerialized] private System.EventHandler m_rootsChangedEventHandler;

	    private RootCollection m_roots;
	    private HierarchyMode m_hierarchyMode = DEFAULT_HIERARCHY_MODE;
	    private string m_queryFilter = String.Empty;
	    private string m_home = String.Empty;
	    private string m_membershipProvider = String.Empty;

	    #endregion

		#region Constructors

		/// <summary>
		/// Creates a new instance of the <c>SYVOTIXHierarchicalDataSource</c> class.
		/// </summary>
		public SYVOTIXHierarchicalDataSource()
		{
			m_roots = new RootCollection();
			// Every roots change raises DataSourceChanged on this control so bound tree views
			// rebind.
			m_rootsChangedEventHandler = new System.EventHandler(DoRootsChanged);
			m_roots.CollectionChanged += m_rootsChangedEventHandler;
		}

		#endregion

		#region Public member functions and properties

		/// <summary>
		/// Changing the mode raises DataSourceChanged only when the value actually differs.
		/// </summary>
		[Browsable(true),
		 LocalizedDescription("IDS_PROP_HIERARCHY_MODE"),
		 DefaultValue(DEFAULT_HIERARCHY_MODE)]
		public HierarchyMode Mode
		{
			get
			{
			    return m_hierarchyMode;
			}
		    set
			{
				if (value != m_hierarchyMode)
				{
					m_hierarchyMode = value;
					OnDataSourceChanged(System.EventArgs.Empty);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		PersistenceMode(PersistenceMode.InnerProperty),
		LocalizedDescription("IDS_PROP_HIERARCHY_ROOTS"),
		Editor(typeof(RootCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public RootCollection Roots
		{
			get
			{
				// The deserializing constructor can leave the collection null when the stream had
				// no roots entry; this rebuilds it and rehooks the change handler lazily.
				if (null == m_roots)
				{
					if (null == m_rootsChangedEventHandler)
					{
						m_rootsChangedEventHandler = new System.EventHandler(DoRootsChanged);
					}
					m_roots = new RootCollection();
					m_roots.CollectionChanged += m_rootsChangedEventHandler;
				}
				return m_roots;
			}
		}

		[LocalizedDescription("IDS_PROP_HIERARCHY_HOME")]
		public string Home
		{
			get
			{
			    return m_home;
			}
		    set
			{
				// Null is normalized to an empty string so GetHierarchicalView can test Length
				// without a null check.
				if (null == value)
				{
					value = String.Empty;
				}
				if (value != m_home)
				{
					m_home = value;
					OnDataSourceChanged(System.EventArgs.Empty);
				}
			} // set
		}

		[LocalizedDescription("IDS_PROP_HIERARCHY_QUERYFILTER")]
		public string QueryFilter
		{
			get
			{
			    return m_queryFilter;
			}
		    set
			{
				if (null == value)
				{
					value = String.Empty;
				}
				if (value != m_queryFilter)
				{
					m_queryFilter = value;
					OnDataSourceChanged(System.EventArgs.Empty);
				}
			}
		}

		[LocalizedDescription("IDS_PROP_MEMBERSHIP_PROVIDER")]
		public string MembershipProvider
		{
			get
			{
			    return m_membershipProvider;
			}
		    set
			{
				if (value == null)
				{
					value = String.Empty;
				}
				if (value != m_membershipProvider)
				{
					// if the user is typing a name in the dropdown, don't validate the provider while we're designing.
					// we'll validate it when we view the page in a browser
					if  ((!String.IsNullOrEmpty(value)) && (!DesignMode))
					{
						SYVOTIXMembershipProvider.ValidateSYVOTIXMembershipProvider(value);
					}
					m_membershipProvider = value;
					OnDataSourceChanged(System.EventArgs.Empty);
				}
			} 
		}

		#endregion

		#region Internal member functions and properties

		internal InfoStore InfoStore
		{
			get
			{
				// Get the membership
				string membershipName = m_membershipProvider;
				// An empty name falls back to the default membership provider, and null is
				// returned if that provider fails validation; an explicitly named provider is cast
				// without that check.
				if (membershipName.Length == 0)
				{
					membershipName = Membership.Provider.Name;
                    if (!SYVOTIXMembershipProvider.ValidateSYVOTIXMembershipProvider(membershipName))
                    {
                        return null;
                    }
				}
                // The cast throws if the named provider is not a SYVOTIXMembershipProvider.
                SYVOTIXMembershipProvider mem = (SYVOTIXMembershipProvider)Membership.Providers[membershipName];    
				return mem.InfoStore;
			}
		}

		#endregion

		#region Overridden members

		protected override void OnInit(EventArgs e)
		{
			// This is necessary to ensure that ControlState is saved.
			Page.RegisterRequiresControlState(this);
			base.OnInit (e);
		}

		protected override object SaveControlState()
		{
			// Save the state of this instance, and the state of the base class.
			object[] result = new object[6];
			// The slot order here must match the indexes read in LoadControlState.
			result[0] = base.SaveControlState();
			result[1] = m_hierarchyMode;
			result[2] = m_home;
			result[3] = m_membershipProvider;
			result[4] = m_queryFilter;
			result[5] = m_roots;
			return result;
		}

		protected override void LoadControlState(object savedState)
		{
			if (null == savedState)
			{
				return;
			} // if

			// detach events
			m_roots.CollectionChanged -= m_rootsChangedEventHandler;
			// preserve state
			object[] persistedValues = (object[])savedState;
			base.LoadControlState(persistedValues[0]);
			m_hierarchyMode = (HierarchyMode)persistedValues[1];
			m_home = (string)persistedValues[2];
			m_membershipProvider = (string)persistedValues[3];
			m_queryFilter = (string)persistedValues[4];
			m_roots = (RootCollection)persistedValues[5];
			// re-attach events
			m_roots.CollectionChanged += m_rootsChangedEventHandler;
		}

		private void SetBaseFolderRoots()
		{
			try
			{
				// test if there are any root folder under favorites and inbox
				InfoStore syvotixStore = InfoStore;
				string query = "select si_id from ci_infoobjects where si_parentid in ("
					+ SYVOTIXHierarchicalDataSourceView.SYVOTIX_ID_ROOT_FAVORITESFOLDER + ", " + SYVOTIXHierarchicalDataSourceView.SYVOTIX_ID_ROOT_INBOX
					+ ") and si_name = '" + syvotixStore.EnterpriseSession.UserInfo.UserName.Replace("'", "''") + "'";

				InfoObjects rootsFromFavoritesAndInbox = syvotixStore.Query(query);
				// Per-user folders under favorites and inbox come first, then the shared Folders
				// root is appended last.
				foreach (InfoObject root in rootsFromFavoritesAndInbox)
				{
					Root treeRoot = new Root(root.ID);
					m_roots.Add(treeRoot);
				}
			    
				// add the "Folders" (root) folder
				m_roots.Add(new Root(SYVOTIXHierarchicalDataSourceView.SYVOTIX_ID_ROOT_FOLDER));
			}
			catch (Exception)
			{
				// just eat the exception in this case
			}
		}

        private void SetBaseCategoryRoots()
        {
            try
            {
                // test if there are any root categories under personal categories
                InfoStore syvotixStore = InfoStore;
                // Personal categories come first and the shared Categories root is appended last.
                string query = "select si_id from ci_infoobjects where si_parentid = " + SYVOTIXHierarchicalDataSourceView.SYVOTIX_ID_ROOT_PERSONALCATEGORY;

                InfoObjects rootsFromPersonalCategories = syvotixStore.Query(query);
                foreach (InfoObject root in rootsFromPersonalCategories)
                {
                    Root treeRoot = new Root(root.ID);
                    m_roots.Add(treeRoot);
                }

                // add the "Categories" (root) folder
                m_roots.Add(new Root(SYVOTIXHierarchicalDataSourceView.SYVOTIX_ID_ROOT_CATEGORY));
            }
            catch (Exception)
            {
                // just eat the exception in this case
            }
        }


        private void DoRootsChanged(object caller, EventArgs args)
		{
			OnDataSourceChanged(args);
		}

		#endregion

		#region ISerializable Members

		/// <summary>
		/// Each field is read in its own try block because GetObjectData writes only non-default
		/// values, so any key may be absent; missing ones keep their field initializers.
		/// </summary>
		private SYVOTIXHierarchicalDataSource(SerializationInfo info, StreamingContext context)
		{
			// SER_HOME
			try
			{
				m_home = info.GetString(SER_HOME);
			}
			catch (SerializationException)
			{
			}
			// SER_MEMPROVIDERNAME
			try
			{
				m_membershipProvider = info.GetString(SER_MEMPROVIDERNAME);
			}
			catch (SerializationException)
			{
			}

			// SER_HIERARCHYMODE
			try
			{
				m_hierarchyMode = (HierarchyMode)info.GetValue(SER_HIERARCHYMODE, typeof(HierarchyMode));
			}
			catch (SerializationException)
			{
			}

			// SER_ROOTS
			try
			{
				m_roots = (RootCollection)info.GetValue(SER_ROOTS, typeof(RootCollection));
			}
			catch (SerializationException)
			{
			}

			// SER_QUERYFILTER
			try
			{
				m_queryFilter = info.GetString(SER_QUERYFILTER);
			}
			catch (SerializationException)
			{
			}

			// The handler is NonSerialized, so it has to be recreated here before hooking the
			// restored collection.
			m_rootsChangedEventHandler = new System.EventHandler(DoRootsChanged);
			if (null != m_roots)
			{
				m_roots.CollectionChanged += m_rootsChangedEventHandler;
			}
		} // SYVOTIXHierarchicalDataSource

		/// <summary>
		/// Add the Hierarchy Collection and it's properties to the serialization stream.
		/// </summary>
		/// <param name="info">The serialization metadata to add the information to.</param>
		/// <param name="context">The serialization stream details (streaming context).</param>
		#region ISerializable Members

		[SecurityPermission(SecurityAction.LinkDemand, SerializationFormatter = true)]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			GetObjectData(info, context);
		}

		/// <summary>
		/// Empty strings, the default mode and a null collection are skipped to keep the stream
		/// small; the constructor restores those defaults.
		/// </summary>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		private void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (null == info)
			{
				throw new System.ArgumentNullException("info");
			}

			// Serialize SER_HOME
		    if (!String.IsNullOrEmpty (m_home))
			{
				info.AddValue (SER_HOME, m_home);
			}
			// Serialize SER_MEMPROVIDERNAME
            if (!String.IsNullOrEmpty(m_membershipProvider))
			{
				info.AddValue (SER_MEMPROVIDERNAME, m_membershipProvider);
			}
			// Serialize SER_HIERARCHYMODE
		    if (DEFAULT_HIERARCHY_MODE != m_hierarchyMode)
			{
				info.AddValue (SER_HIERARCHYMODE, m_hierarchyMode);
			}
			// Serialize SER_ROOTS
		    if (m_roots != null)
			{
				info.AddValue (SER_ROOTS, m_roots);
			}
			// Serialize SER_QUERYFILTER
		    if (!String.IsNullOrEmpty (m_queryFilter))
			{
				info.AddValue (SER_QUERYFILTER, m_queryFilter);
			}
		} // GetObjectData

		#endregion 

		#region Overridden functions
		protected override HierarchicalDataSourceView GetHierarchicalView(string viewPath)
		{
			// Only update the serialized 'roots' data when the page is loading...
			if (m_roots.Count == 0)
			{
				// detach events
				m_roots.CollectionChanged -= m_rootsChangedEventHandler;
				// update roots
				// HierarchyMode.Folder
			    if (DEFAULT_HIERARCHY_MODE == m_hierarchyMode)
				{
					SetBaseFolderRoots();
				}
				// HierarchyMode.Category
			    else if (HierarchyMode.Category == m_hierarchyMode)
			    {
					SetBaseCategoryRoots();
			    }
			    // re-attach events
				m_roots.CollectionChanged += m_rootsChangedEventHandler;
			}
			// Are we missing the viewpath
			if (viewPath == null || viewPath.Length == 0)
			{
				// if we have a home page
				if (m_home.Length > 0)
				{
					// An empty view path with a Home set is replaced by this marker string so the
					// view resolves the home node.
					viewPath = "GetHome";
				}
			}

			// Create the view to get the data
			return new SYVOTIXHierarchicalDataSourceView(this, viewPath);
		} 
		#endregion

		#endregion
	} // SYVOTIXHierarchicalDataSource
} // BusinessObjects.Enterprise.Providers
