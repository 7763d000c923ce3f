/*
 * Wraps a COM client action set object behind a managed class that derives from InfoObject,
 * exposing its actions, display text, URLs, priority, flags, and its plugin, application and usage
 * lists with their counts. The COM reference lives in m_Impl. Each Get method and property getter
 * reads m_Impl, throws ObjectDisposedException once it has been cleared, forwards the call to the
 * COM object, then calls GC.KeepAlive on it. Dispose releases the COM reference, clears m_Impl and
 * disposes the base. The finalizer calls Dispose for instances never disposed explicitly.
 */
namespace BusinessObjects.Enterprise.Desktop
{
    using CrystalDecisions.Enterprise;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    public partial class ClientActionSet : InfoObject, IDisposable
    {
        /// <summary>
        /// Goes through the object's IUnknown pointer to get a runtime callable wrapper typed as
        /// ISClientActionSet. Unlike the public members, it does not check m_Impl for null first.
        /// </summary>
        internal ISClientActionSet Interface
        {
            get
            {
                ISClientActionSet set;
                var pUnk = Marshal.GetIUnknownForObject(m_Impl);
                set = (ISClientActionSet) Marshal.GetObjectForIUnknown(pUnk);
                // GetIUnknownForObject adds a native reference, so this Release balances it;
                // without it the native reference count would stay raised after every read of this
                // property.
                Marshal.Release(pUnk);
                return set;
            }
        }

        /// <summary>
        /// Passes the plugin to the base, then queries its Interface through IUnknown for
        /// ISClientActionSet. If the underlying COM object does not implement that interface, the
        /// cast throws InvalidCastException.
        /// </summary>
        public ClientActionSet(PluginInterface existingObject) : base(existingObject)
        {
            IntPtr pUnk = Marshal.GetIUnknownForObject(existingObject.Interface);
            ISClientActionSet tobj = (ISClientActionSet) Marshal.GetObjectForIUnknown(pUnk);
            // Drops the extra reference taken by GetIUnknownForObject, leaving only the wrapper
            // held in tobj.
            Marshal.Release(pUnk);
            m_Impl = tobj;
        }

        /// <summary>
        /// Each cast builds a new, separate wrapper over the same plugin, so each result needs its
        /// own Dispose.
        /// </summary>
        public static explicit operator ClientActionSet(PluginInterface existingObject)
        {
            return new ClientActionSet(existingObject);
        }

        /// <summary>
        /// The same COM object serves both the base as ISInfoObject and this class as
        /// ISClientActionSet.
        /// </summary>
        internal ClientActionSet(ISClientActionSet impl) : base((ISInfoObject) impl)
        {
            m_Impl = impl;
        }

        ~ClientActionSet()
        {
            this.Dispose();
        }

        public override void Dispose()
        {
            // A second Dispose call, such as the finalizer running after an explicit Dispose,
            // finds m_Impl null and skips the release.
            if (m_Impl != null)
            {
                // IsComObject guards ReleaseComObject, which throws ArgumentException for an
                // argument that is not a COM object.
                if (Marshal.IsComObject(m_Impl)) Marshal.ReleaseComObject(m_Impl);
                // Clearing the field makes every later getter and Get method throw
                // ObjectDisposedException instead of calling a released object.
                m_Impl = null;
            }
            base.Dispose();
            // Stops the finalizer from running once Dispose has already released the reference.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns the COM object's actions untyped; the caller must know the runtime type in order
        /// to use it.
        /// </summary>
        public object GetActions()
        {
            if (m_Impl == null)
            {
                throw new ObjectDisposedException(base.GetType().ToString());
            }
            object actions = m_Impl.GetActions();
            // Keeps m_Impl reachable until the native call has returned, so the finalizer cannot
            // release it while the call is still running. The other members repeat the same
            // pattern.
            GC.KeepAlive(m_Impl);
            return actions;
        }

        /// <summary>
        /// Passes val straight through to the COM object; this wrapper adds no validation of the
        /// argument.
        /// </summary>
        public string GetDisplayName(string val)
        {
            if (m_Impl == null)
            {
                throw new ObjectDisposedException(base.GetType().ToString());
            }
            string displayName = m_Impl.GetDisplayName(val);
            GC.KeepAlive(m_Impl);
            return displayName;
        }

        /// <summary>
        /// Works like GetDisplayName but reads the tooltip text for val.
        /// </summary>
        public string GetTooltip(string val)
        {
            if (m_Impl == null)
            {
                throw new ObjectDisposedException(base.GetType().ToString());
            }
            string tooltip = m_Impl.GetTooltip(val);
            GC.KeepAlive(m_Impl);
            return tooltip;
        }

        public string PageType
        {
            get
            {
                if (m_Impl == null)
                {
                    throw new ObjectDisposedException(base.GetType().ToString());
                }
                string pageType = m_Impl.PageType;
                GC.KeepAlive(m_Impl);
                return pageType;
            }
        }

        public bool IsCustom
        {
            get
            {
                if (m_Impl == null)
                {
                    throw new ObjectDisposedException(base.GetType().ToString());
                }
                bool isCustom = m_Impl.IsCustom;
                GC.KeepAlive(m_Impl);
                return isCustom;
            }
        }

        public string Url
        {
            get
            {
                if (m_Impl == null)
                {
                    throw new ObjectDisposedException(base.GetType().ToString());
                }
                string url = m_Impl.Url;
                GC.KeepAlive(m_Impl);
                return url;
            }
        }

        public string Type
        {
            get
            {
                if (m_Impl == null)
                {
                    throw new ObjectDisposedException(base.GetType().ToString());
                }
                string type = m_Impl.Type;
                GC.KeepAlive(m_Impl);
                return type;
            }
        }

        public string ContextPath
        {
            get
            {
                if (m_Impl == null)
                {
                    throw new ObjectDisposedException(base.GetType().ToString());
                }
                string contextPath = m_Impl.ContextPath;
                GC.KeepAlive(m_Impl);
                return contextPath;
            }
        }

        public string IconUrl
        {
            get
            {
                if (m_Impl == null)
                {
                    throw new ObjectDisposedException(base.GetType().ToString());
                }
                string iconUrl = m_Impl.IconUrl;
                GC.KeepAlive(m_Impl);
                return iconUrl;
            }
        }

        public string HelpUrl
        {
            get
            {
                if (m_Impl == null)
                {
                    throw new ObjectDisposedException(base.GetType().ToString());
                }
                string helpUrl = m_Impl.HelpUrl;
                GC.KeepAlive(m_Impl);
                return helpUrl;
            }
        }

        /// <summary>
        /// Each read makes a fresh call to the COM object; nothing is cached, so repeated reads
        /// cross into COM every time.
        /// </summary>
        public int Priority
        {
            get
            {
                if (m_Impl == null)
                {
                    throw new ObjectDisposedException(base.GetType().ToString());
                }
                int priority = m_Impl.Priority;
                GC.KeepAlive(m_Impl);
                return priority;
            }
        }

        public bool IsBulkActionAllowed
        {
            get
            {
                if (m_Impl == null)
                {
                    throw new ObjectDisposedException(base.GetType().ToString());
                }
                bool isBulkActionAllowed = m_Impl.IsBulkActionAllowed;
                GC.KeepAlive(m_Impl);
                return isBulkActionAllowed;
            }
        }

        /// <summary>
        /// Returns the plugin list as an untyped object; PluginsCount is a separate COM call and is
        /// not derived from this value.
        /// </summary>
        public object Plugins
        {
            get
            {
                if (m_Impl == null)
                {
                    throw new ObjectDisposedException(base.GetType().ToString());
                }
                object plugins = m_Impl.Plugins;
                GC.KeepAlive(m_Impl);
                return plugins;
            }
        }

        public object Applications
        {
            get
            {
                if (m_Impl == null)
                {
                    throw new ObjectDisposedException(base.GetType().ToString());
                }
                object applications = m_Impl.Applications;
                GC.KeepAlive(m_Impl);
                return applications;
            }
        }

        public object Usages
        {
            get
            {
                if (m_Impl == null)
                {
                    throw new ObjectDisposedException(base.GetType().ToString());
                }
                object usages = m_Impl.Usages;
                GC.KeepAlive(m_Impl);
                return usages;
            }
        }

        /// <summary>
        /// This count comes from its own COM read, so if the object changes between calls it can
        /// disagree with a separate read of Plugins.
        /// </summary>
        public int PluginsCount
        {
            get
            {
                if (m_Impl == null)
                {
                    throw new ObjectDisposedException(base.GetType().ToString());
                }
                int pluginsCount = m_Impl.PluginsCount;
                GC.KeepAlive(m_Impl);
                return pluginsCount;
            }
        }

        public int ApplicationsCount
        {
            get
            {
                if (m_Impl == null)
                {
                    throw new ObjectDisposedException(base.GetType().ToString());
                }
                int applicationsCount = m_Impl.ApplicationsCount;
                GC.KeepAlive(m_Impl);
                return applicationsCount;
            }
        }

        public int UsagesCount
        {
            get
            {
                if (m_Impl == null)
                {
                    throw new ObjectDisposedException(base.GetType().ToString());
                }
                int usagesCount = m_Impl.UsagesCount;
                GC.KeepAlive(m_Impl);
                return usagesCount;
            }
        }
    }
}
