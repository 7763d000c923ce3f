/*
 * Presents a COM client-action object to managed code as an InfoObject, passing each method and
 * property getter straight through to the ISClientAction held in m_Impl. The public constructor
 * resolves the plugin's COM interface through its IUnknown and casts it to ISClientAction. The
 * internal constructor takes an interface that is already typed. Every public member throws
 * ObjectDisposedException once m_Impl is null, as after Dispose, and otherwise calls through while
 * keeping m_Impl reachable. Dispose releases the COM wrapper, clears m_Impl, disposes the base and
 * suppresses finalization, so calling it frees the COM object without waiting for the finalizer.
 */
namespace BusinessObjects.Enterprise.Desktop 
{
	using System;
	
	using System.Runtime.InteropServices;
	
	public partial class ClientAction : CrystalDecisions.Enterprise.InfoObject, IDisposable
	{
		/// <summary>
		/// Returns m_Impl again as ISClientAction, obtained through its IUnknown pointer. Unlike
		/// the public members, it does not check m_Impl for null before use.
		/// </summary>
		internal BusinessObjects.Enterprise.Desktop.ISClientAction Interface
		{
			get
			{
                // GetIUnknownForObject adds a COM reference to the pointer it returns, so that
                // pointer has to be released once the wrapper is obtained.
                IntPtr unknown = Marshal.GetIUnknownForObject(m_Impl);
                object obj2 = Marshal.GetObjectForIUnknown(unknown);
                // Releases the pointer taken above, which balances the reference count; the
                // returned wrapper holds its own reference.
                Marshal.Release(unknown);
                return (BusinessObjects.Enterprise.Desktop.ISClientAction) obj2;
			}
		}
    
        /// <summary>
        /// The base receives existingObject unchanged, while m_Impl comes from
        /// existingObject.Interface resolved through IUnknown. If that COM object does not
        /// implement ISClientAction, the cast fails with InvalidCastException.
        /// </summary>
        public ClientAction(CrystalDecisions.Enterprise.PluginInterface existingObject): base(existingObject)
        {
            IntPtr plugin = Marshal.GetIUnknownForObject(existingObject.Interface);
            object obj = Marshal.GetObjectForIUnknown(plugin);
            Marshal.Release(plugin);
            m_Impl = (BusinessObjects.Enterprise.Desktop.ISClientAction) obj;
        }

        /// <summary>
        /// Lets callers write (ClientAction)plugin. Each conversion builds a new ClientAction, and
        /// each one holds a COM reference that its own Dispose must release.
        /// </summary>
        public static explicit operator ClientAction(CrystalDecisions.Enterprise.PluginInterface existingObject)
        {
            return new ClientAction(existingObject);
        }
        
		/// <summary>
		/// The base gets the same COM object cast to ISInfoObject, so the base class and m_Impl
		/// refer to one object.
		/// </summary>
		internal ClientAction(BusinessObjects.Enterprise.Desktop.ISClientAction impl): base((CrystalDecisions.Enterprise.ISInfoObject) impl)
		{
			m_Impl = impl;
		}
	
		// Destructor
		~ClientAction()
		{
			// Runs only if Dispose was never called, because Dispose suppresses finalization.
			Dispose();
		}
	
		/// <summary>
		/// Repeated calls skip the release, because m_Impl is already null, but they still reach
		/// base.Dispose each time.
		/// </summary>
		public override void Dispose()
		{
			if (m_Impl != null)
			{
				// The IsComObject guard keeps ReleaseComObject from being handed a managed object,
				// which it rejects. ReleaseComObject decrements the count held by the runtime
				// wrapper.
				if (Marshal.IsComObject(m_Impl)) System.Runtime.InteropServices.Marshal.ReleaseComObject(m_Impl);
				// Clearing the field is what makes every later member call throw
				// ObjectDisposedException.
				m_Impl = null;
			}
	
			base.Dispose();
	 
			// Suppressing finalization here stops the finalizer from running Dispose a second
			// time.
			GC.SuppressFinalize(this);
		}
	
		// method
        public string GetDisplayName(string val)
        {
            // Every public method and property begins with this same guard, which turns use after
            // Dispose into ObjectDisposedException instead of a null dereference.
            if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
            string result_ = m_Impl.GetDisplayName(val);
            // Keeps m_Impl reachable until the COM call has returned, so the wrapper cannot be
            // collected or finalized while the call is still running. Every member repeats this
            // after its call.
            GC.KeepAlive(m_Impl);
            return result_;
        }
        // method
        public string GetTooltip(string val)
        {
            if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
            string result_ = m_Impl.GetTooltip(val);
            GC.KeepAlive(m_Impl);
            return result_;
        }
        // method
        public void reset()
        {
            if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
            // Forwards to the COM object with no argument and no return value.
            m_Impl.reset();
            GC.KeepAlive(m_Impl);
        }
        // method
        public void AddPreviousAction(CrystalDecisions.Enterprise.InfoObject obj)
        {
            if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
            // Passes the other object's COM interface, not the managed wrapper. A null obj throws
            // NullReferenceException before any COM call is made.
            m_Impl.AddPreviousAction(obj.Interface);
            GC.KeepAlive(m_Impl);
        }
        // method
        public void AddNextAction(CrystalDecisions.Enterprise.InfoObject obj)
        {
            if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
            // Same pattern as AddPreviousAction, but for the next-action side.
            m_Impl.AddNextAction(obj.Interface);
            GC.KeepAlive(m_Impl);
        }
        // method
        public void RemovePreviousAction(CrystalDecisions.Enterprise.InfoObject obj)
        {
            if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
            // Passes obj.Interface, so obj must be non-null and still usable.
            m_Impl.RemovePreviousAction(obj.Interface);
            GC.KeepAlive(m_Impl);
        }
        // method
        public void RemoveNextAction(CrystalDecisions.Enterprise.InfoObject obj)
        {
            if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
            // Mirrors RemovePreviousAction for the next-action side.
            m_Impl.RemoveNextAction(obj.Interface);
            GC.KeepAlive(m_Impl);
        }
        // property
        public bool IsCustom
        {
            get
            {
                if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
                // Returns the COM flag unchanged.
                bool result_ = m_Impl.IsCustom;
                GC.KeepAlive(m_Impl);
                return result_;
            }
        }
        // property
        public string Url
        {
            get
            {
                if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
                // The value is cast to string, so a null from the COM side comes back as null.
                string result_ = (string) m_Impl.Url;
                GC.KeepAlive(m_Impl);
                return result_;
            }
        }
        // property
        public string Type
        {
            get
            {
                if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
                // Cast to string like Url; this Type is the COM property and not GetType.
                string result_ = (string) m_Impl.Type;
                GC.KeepAlive(m_Impl);
                return result_;
            }
        }
        // property
        public string ContextPath
        {
            get
            {
                if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
                // Cast to string, with the same null behavior as Url.
                string result_ = (string) m_Impl.ContextPath;
                GC.KeepAlive(m_Impl);
                return result_;
            }
        }
        // property
        public string IconUrl
        {
            get
            {
                if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
                // Cast to string; a null from the COM side stays null.
                string result_ = (string) m_Impl.IconUrl;
                GC.KeepAlive(m_Impl);
                return result_;
            }
        }
        // property
        public string HelpUrl
        {
            get
            {
                if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
                // Cast to string, as with the other URL properties.
                string result_ = (string) m_Impl.HelpUrl;
                GC.KeepAlive(m_Impl);
                return result_;
            }
        }
        // property
        public int Priority
        {
            get
            {
                if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
                // Returns the integer exactly as the COM object reports it; this wrapper gives it
                // no range.
                int result_ = m_Impl.Priority;
                GC.KeepAlive(m_Impl);
                return result_;
            }
        }
        // property
        public bool IsBulkActionAllowed
        {
            get
            {
                if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
                bool result_ = m_Impl.IsBulkActionAllowed;
                GC.KeepAlive(m_Impl);
                return result_;
            }
        }
        // property
        public object Plugins
        {
            get
            {
                if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
                // Returned untyped as object, so the caller has to cast it. The count is read
                // separately through PluginsCount.
                object result_ = m_Impl.Plugins;
                GC.KeepAlive(m_Impl);
                return result_;
            }
        }
        // property
        public object Applications
        {
            get
            {
                if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
                // Untyped object like Plugins; pair it with ApplicationsCount.
                object result_ = m_Impl.Applications;
                GC.KeepAlive(m_Impl);
                return result_;
            }
        }
        // property
        public object Usages
        {
            get
            {
                if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
                // Untyped object; the count comes from UsagesCount.
                object result_ = m_Impl.Usages;
                GC.KeepAlive(m_Impl);
                return result_;
            }
        }
        // property
        public int PluginsCount
        {
            get
            {
                if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
                // Read by its own COM call, so it reflects the object's state at the moment of
                // that call.
                int result_ = m_Impl.PluginsCount;
                GC.KeepAlive(m_Impl);
                return result_;
            }
        }
        // property
        public int ApplicationsCount
        {
            get
            {
                if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
                // Read independently of Applications, by a separate COM call.
                int result_ = m_Impl.ApplicationsCount;
                GC.KeepAlive(m_Impl);
                return result_;
            }
        }
        // property
        public int UsagesCount
        {
            get
            {
                if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
                // A separate COM call from Usages.
                int result_ = m_Impl.UsagesCount;
                GC.KeepAlive(m_Impl);
                return result_;
            }
        }
        // property
        public bool IsSinglePageActionSetSupported
        {
            get
            {
                if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
                // A boolean read straight from the COM object.
                bool result_ = m_Impl.IsSinglePageActionSetSupported;
                GC.KeepAlive(m_Impl);
                return result_;
            }
        }
        // property
        public bool IsMultiPageActionSetSupported
        {
            get
            {
                if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
                // Read independently of IsSinglePageActionSetSupported; the two flags are separate
                // COM properties.
                bool result_ = m_Impl.IsMultiPageActionSetSupported;
                GC.KeepAlive(m_Impl);
                return result_;
            }
        }
        // property
        public bool IsStandAloneSupported
        {
            get
            {
                if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
                // A boolean passed straight through from COM.
                bool result_ = m_Impl.IsStandAloneSupported;
                GC.KeepAlive(m_Impl);
                return result_;
            }
        }
        // property
        public bool IsTerminal
        {
            get
            {
                if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
                // Passed through unchanged from COM.
                bool result_ = m_Impl.IsTerminal;
                GC.KeepAlive(m_Impl);
                return result_;
            }
        }
        // property
        public bool IsVisible
        {
            get
            {
                if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
                // Passed through unchanged from COM.
                bool result_ = m_Impl.IsVisible;
                GC.KeepAlive(m_Impl);
                return result_;
            }
        }
        // property
        public object NextActions
        {
            get
            {
                if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
                // Untyped object; the links added by AddNextAction and removed by RemoveNextAction
                // are made through the COM object.
                object result_ = m_Impl.NextActions;
                GC.KeepAlive(m_Impl);
                return result_;
            }
        }
        // property
        public object PreviousActions
        {
            get
            {
                if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
                // Untyped object; the counterpart of NextActions on the previous-action side.
                object result_ = m_Impl.PreviousActions;
                GC.KeepAlive(m_Impl);
                return result_;
            }
        }
        // property
        public object ActionSets
        {
            get
            {
                if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
                // Untyped object; its count is read through ActionSetsCount.
                object result_ = m_Impl.ActionSets;
                GC.KeepAlive(m_Impl);
                return result_;
            }
        }
        // property
        public int NextActionsCount
        {
            get
            {
                if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
                // Read by a separate COM call, so a count and its collection come from two
                // distinct calls.
                int result_ = m_Impl.NextActionsCount;
                GC.KeepAlive(m_Impl);
                return result_;
            }
        }
        // property
        public int PreviousActionsCount
        {
            get
            {
                if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
                // A separate COM call from PreviousActions.
                int result_ = m_Impl.PreviousActionsCount;
                GC.KeepAlive(m_Impl);
                return result_;
            }
        }
        // property
        public int ActionSetsCount
        {
            get
            {
                if(m_Impl == null) { throw new ObjectDisposedException(this.GetType().ToString()); }
                // A separate COM call from ActionSets; like every member, it throws
                // ObjectDisposedException after Dispose.
                int result_ = m_Impl.ActionSetsCount;
                GC.KeepAlive(m_Impl);
                return result_;
            }
        }
    }
}
