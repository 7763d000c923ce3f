namespace BusinessObjects.Enterprise.Providers{
    using System;
    using System.Collections;
    using System.Web.Security;
    using System.Drawing;
    using System.Web.UI;
    using System.Security.Permissions;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents a DataSource control for hierarchical data
    /// </summary>
    [Serializable]
    [ToolboxData("<{0}:SYVOTIXDataSource runat=server></{0}:SYVOTIXDataSource>")]
    [ToolboxBitmap(typeof(SYVOTIXDataSource), "images.SYVOTIX_datasource.gif")]
    [PersistChildren(false)]
    [ParseChildren(true)]
    public sealed class SYVOTIXDataSource:
        DataSourceControl,
        ISerializable
    {
        /// <summary>
        /// The short keys "a" and "b" name the entries in the serialized data; changing them breaks
        /// reading data written earlier.
        /// </summary>
        [NonSerialized]
        private const string SER_SELECTCMD = "a";
        [NonSerialized]
        private const string SER_MEMPROVIDERNAME = "b";

        [NonSerialized]
        private const string m_currentDataSourceViewName = "SYVOTIXDataSourceView";
        [NonSerialized]
        private SYVOTIXDataSourceView m_currentDataSourceView;

        private string m_selectCommand = String.Empty;
        private string m_membershipProvider = String.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="SYVOTIXDataSource"/> class.
        /// </summary>
        public SYVOTIXDataSource()
        {
        }

        /// <summary>
        /// Represents the name of the membership provider used to access the info store
        /// </summary>
        [LocalizedDescription("IDS_PROP_MEMBERSHIP_PROVIDER")]
        public string MembershipProvider
        {
            get
            {
                return m_membershipProvider;
            }
            set
            {
                // Null is stored as empty, so the field is never null and the Length test in
                // InfoStore cannot fail on it.
                if (value == null)
                {
                    value = string.Empty;
                }

                if (m_membershipProvider != value)
                {
                    // Empty means "use the default provider", so it is not checked; in design mode
                    // the check is skipped as well.
                    if (value != string.Empty && !this.DesignMode)
                    {
                        SYVOTIXMembershipProvider.ValidateSYVOTIXMembershipProvider(value);
                    }
                    m_membershipProvider = value;
                    // The event is raised only on a real change, so setting the same value again
                    // does not make bound controls fetch data again.
                    RaiseDataSourceChangedEvent(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Represents the SQL select query used to retrieve data for this data source control
        /// </summary>
        [LocalizedDescription("IDS_PROP_SELECT_CMD")]
        public string SelectCommand
        {
            get
            {
                return m_selectCommand;
            }
            set
            {
                // Null is stored as empty so that comparisons and serialization only ever see a
                // string.
                if (value == null)
                {
                    value = String.Empty;
                }

                if (m_selectCommand != value)
                {
                    m_selectCommand = value;
                    RaiseDataSourceChangedEvent(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets the info store.
        /// </summary>
        /// <value>The info store.</value>
        internal CrystalDecisions.Enterprise.InfoStore InfoStore
        {
            get
            {
                //Get provider name
                string membershipProvider = m_membershipProvider;
                // An empty name falls back to the site's default membership provider, which is
                // only used if it passes the provider check; otherwise no info store is returned.
                if (membershipProvider.Length == 0)
                {
                    membershipProvider = Membership.Provider.Name;
                    if (!SYVOTIXMembershipProvider.ValidateSYVOTIXMembershipProvider(membershipProvider))
                    {
                        return null;
                    }
                }

                // An explicitly set name was already checked by the MembershipProvider setter
                // outside design mode, so here it is looked up without another check.
                SYVOTIXMembershipProvider syvotixMemProvider = (SYVOTIXMembershipProvider)Membership.Providers[membershipProvider];

                return syvotixMemProvider.InfoStore;
            }
        }

        /// <summary>
        /// Returns a collection of names of DataSourceView objects that are associated with the data source control.
        /// </summary>
        /// <returns></returns>
        protected override ICollection GetViewNames()
        {
            string[] names = new string[1];
            names[0] = m_currentDataSourceViewName;
            return names;
        }

        /// <summary>
        /// Get the current Data Source View name
        /// </summary>
        /// <value>The current data source view.</value>
        private SYVOTIXDataSourceView CurrentDataSourceView
        {
            get
            {
                // The view is created on first use and kept, so view state is saved and loaded
                // against the same instance.
                if (m_currentDataSourceView == null)
                {
                    m_currentDataSourceView = new SYVOTIXDataSourceView(this, m_currentDataSourceViewName);
                }
                return m_currentDataSourceView;
            }
        }

        /// <summary>
        /// Retreive the SYVOTIXDataSourceView object with the given viewName
        /// </summary>
        /// <param name="viewName">Name of the view.</param>
        /// <returns></returns>
        protected override DataSourceView GetView(string viewName)
        {
            // The control exposes a single view; a null or empty name, or that name in any letter
            // case, returns it, and any other name is rejected.
            if (string.IsNullOrEmpty(viewName) ||
                string.Compare(viewName, m_currentDataSourceViewName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return CurrentDataSourceView;
            }
            throw new ArgumentOutOfRangeException("viewName");
        }

        /// <summary>
        /// Initializes a new instance of the SYVOTIXDataSource class from serialized data.
        /// </summary>
        /// <param name="info">The serialization info</param>
        /// <param name="context">The streaming context</param>
        private SYVOTIXDataSource(SerializationInfo info, StreamingContext context)
        {
            // Each value is read on its own because GetObjectData leaves out empty values; a
            // missing entry raises SerializationException and the field keeps its empty default.
            try
            {
                m_selectCommand = info.GetString(SER_SELECTCMD);
            }
            catch (SerializationException)
            {
            }
            try
            {
                m_membershipProvider = info.GetString(SER_MEMPROVIDERNAME);
            }
            catch (SerializationException)
            {
            }
        }

        /// <summary>
        /// The explicit interface method forwards to the private method, which does the work and
        /// carries its own full demand.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, SerializationFormatter = true)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            GetObjectData(info, context);
        }

        /// <summary>
        /// Serializes the object.
        /// </summary>
        /// <param name="info">The serialization info</param>
        /// <param name="context">The streaming context</param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        private void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Empty values are not written, which is why the deserializing constructor allows them
            // to be absent.
            if (!String.IsNullOrEmpty(m_selectCommand))
            {
                info.AddValue(SER_SELECTCMD, this.m_selectCommand);
            }
            if (!string.IsNullOrEmpty(m_membershipProvider))
            {
                info.AddValue(SER_MEMPROVIDERNAME, m_membershipProvider);
            }
        }

        /// <summary>
        /// When overridden in a derived class, enables a control to designate additional state management for the entire control.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // Registering for control state keeps the select command and provider name across
            // postbacks even when view state is disabled on the page.
            Page.RegisterRequiresControlState(this);
            base.OnInit(e);
        }

        /// <summary>
        /// When overridden in a derived class, saves changes to the control state that have occurred since the time the page was posted back to the server.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Object"></see> that represents the persisted state of the object.
        /// </returns>
        protected override object SaveControlState()
        {
            // Slot 0 holds the base state, and LoadControlState reads the three slots back by the
            // same positions, so both methods must change together.
            object[] savedState = new object[3];
            savedState[0] = base.SaveControlState();
            savedState[1] = m_selectCommand;
            savedState[2] = m_membershipProvider;
            return savedState;
        }

        /// <summary>
        /// When overridden in a derived class, restores persisted user control state information.
        /// </summary>
        /// <param name="savedState">An :see cref="T:System.Object" that represents the persisted state of the object.</param>
        protected override void LoadControlState(object savedState)
        {
            if (savedState == null)
            {
                return;
            }

            // This assumes the object array written by SaveControlState; the casts below rely on
            // slots 1 and 2 holding strings.
            object[] state = (object[]) savedState;

            base.LoadControlState(state[0]);
            m_selectCommand = (string) state[1];
            m_membershipProvider = (string) state[2];
        }

        /// <summary>
        /// When overridden in a derived class, saves any server control view-state changes that have occurred since the time the page was posted back to the server.
        /// </summary>
        /// <returns>
        /// The server control's current view state. If there is no view state associated with the server control, this method returns null.
        /// </returns>
        protected override object SaveViewState()
        {
            // Slot 1 carries the data source view's own view state, and LoadViewState restores it
            // from the same slot.
            object[] savedState = new object[2];
            savedState[0] = base.SaveViewState();
            savedState[1] = ((IStateManager)this.CurrentDataSourceView).SaveViewState();
            return savedState;
        }

        /// <summary>
        /// When overridden in a derived class, restores view-state information from a previous page request that was saved by the SaveViewState method.
        /// </summary>
        /// <param name="savedState">An object that represents the control state to restore.</param>
        protected override void LoadViewState(object savedState)
        {
            if (savedState == null)
            {
                return;
            }

            object[] state = (object[])savedState;

            base.LoadViewState(state[0]);

            ((IStateManager)this.CurrentDataSourceView).LoadViewState(state[1]);
        }

        /// <summary>
        /// When overridden in a derived class, causes the server control to track changes to its view state so they can be stored in the object's StateBag object.
        /// </summary>
        protected override void TrackViewState()
        {
            // The view tracks changes only after the control starts tracking, so that changes made
            // before tracking are not saved.
            base.TrackViewState();
            ((IStateManager)this.CurrentDataSourceView).TrackViewState();
        }
    }
}
