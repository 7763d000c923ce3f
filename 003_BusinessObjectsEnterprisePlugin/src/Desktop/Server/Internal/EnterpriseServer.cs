/*
 * Represents a server entry as an info object and exposes its settings and its administration
 * services. The simple getters read stored properties through three helpers that fall back to
 * null, 0 or false when a property or its value is missing. ServerAdmin gets this server's
 * OCAAdministrator through ServerAdministrator and picks the service admin name that matches the
 * server kind. It then loads that admin plugin through the plugin-distribution manager,
 * initializes it and caches it in m_serverAdminPlugin, and ServerGeneralAdmin builds on that
 * result. Start, stop and restart requests only write the expected run state property.
 */
namespace BusinessObjects.Enterprise.Plugin.Desktop.Server.Internal
{
    using System;

    using BusinessObjects.Enterprise.Exception;
    using static BusinessObjects.Enterprise.Exception.SDKException;
    using BusinessObjects.Enterprise.Admin.Internal;
    using BusinessObjects.Enterprise.Infostore.Internal;
    using BusinessObjects.Enterprise.Lib.Tracing;
    using BusinessObjects.Enterprise.OccaManager.Internal;
    using BusinessObjects.Enterprise.OcaFramework;
    using BusinessObjects.Enterprise.OcaFramework.Oca;
    using BusinessObjects.Enterprise.OcaFramework.Oca.Admin;
    using BusinessObjects.Enterprise.Plugin.Admin.AuditAdmin;
    using BusinessObjects.Enterprise.Properties;
    using BusinessObjects.Enterprise.Properties.Internal;
    using BusinessObjects.Enterprise.Security.Internal;
    using BusinessObjects.Enterprise.Admin;
    using BusinessObjects.Enterprise.Util;
    using BusinessObjects.Enterprise.Infostore;
    using CORBA = BusinessObjects.ThirdParty.OMG.CORBA;

    internal sealed class EnterpriseServer: InfoObject, IServer
    {
        private const int DEFAULT_TIMEOUT = 20;

        // cached server admin plugin
        private IServerAdmin m_serverAdminPlugin = null;

        // the logger
        private static readonly ILogger LOG = TraceManager.getLogger(typeof(EnterpriseServer).FullName);

        internal EnterpriseServer()
		{
		}

        // get a string-based property value
        private string getStringProp(int in_ID)
        {
            // Returns null both when the property is absent and when its value is null; a value
            // that is not a string makes the cast throw.
            IProperty prop = getProperty(in_ID);
            if (prop != null)
            {
                    string val = (string)prop.Value;
                    if (val != null)
                    return val;
            }
            return null;
        }

        // get a int-based property value
        private int getIntegerProp(int in_ID)
        {
            // A missing property or a null value gives 0, so Alive reads as false and
            // ManageOperation compares against 0 in that case; the value is unboxed as an int.
            IProperty prop = base.getProperty(in_ID);
            if (prop != null)
            {
                object val = prop.Value;
                if (val != null)
                    return ((int)val);
            }

            return 0;
        }

        // get bool-based property value
        private bool getBoolProp(int in_ID)
        {
            // A missing property or a null value gives false, so Enabled reports true when
            // SI_DISABLED has never been set.
            IProperty prop = base.getProperty(in_ID);
            if (prop != null)
            {
                object val = prop.Value;
                if (val != null)
                    return ((bool)val);
            }

            return false;
        }
        #region IServer Members

        public string ServerName
        {
            get { return getStringProp(PropertyIds.SI_SERVER_NAME); }
        }

        public string ServerDescriptor
        {
            get { return getStringProp(PropertyIds.SI_SERVER_DESCRIPTOR); }
        }

        public string ServerID
        {
            get { return getStringProp(PropertyIds.SI_SERVER_ID); }
        }

        public string ServerKind
        {
            get { return getStringProp(PropertyIds.SI_SERVER_KIND); }
        }

        public string ServerIOR
        {
            get { return getStringProp(PropertyIds.SI_SERVER_IOR); }
        }
        public string FriendlyName
        {
            get { return getStringProp(PropertyIds.SI_FRIENDLY_NAME); }
        }

        public string Name
        {
            get { return getStringProp(PropertyIds.SI_NAME); }
        }

        public bool Enabled
        {
            // The property stores the negation: setting Enabled to true writes false to
            // SI_DISABLED.
            get { return (!(getBoolProp(PropertyIds.SI_DISABLED))); }
            set { base.setProp(PropertyIds.SI_DISABLED, (!value)); }
        }

        public bool Alive
        {
            // Any positive value counts as alive; 0, a negative value or a missing property all
            // read as not alive.
            get { int i = getIntegerProp(PropertyIds.SI_SERVER_IS_ALIVE); return (i > 0); }
        }

        public IServerAdmin ServerAdmin
        {
            get
            {
                if (LOG.isDebugEnabled())
                    LOG.debug("enter: ServerAdmin");

                // Once a plugin has been loaded, later reads reuse it; a null result is not
                // cached, so a lookup that found nothing runs again on the next read.
                if (m_serverAdminPlugin != null)
                {
                    if (LOG.isInfoEnabled())
                        LOG.info("Returing cached service admin");
                    return m_serverAdminPlugin;
                }

                // The server kind drives the service-name lookup below; without it there is
                // nothing to match, so the getter throws before contacting any service.
                IProperty prop = getProperty(PropertyIds.SI_SERVER_KIND);
                if (prop == null)
                {
                    LOG.warn("Property SI_SERVER_KIND not found");
                    throw new PropertyNotFoundException(PropertyIds.SI_SERVER_KIND);
                }

                string kindProp = (string)prop.Value;
                ISecuritySession sess = getSession();

                // Resolves the administrator service for this server; when it comes back null, the
                // whole name lookup is skipped and svcAdmName stays null.
                OCAAdministrator admin = (OCAAdministrator)ServerAdministrator;
                string svcAdmName = null;
                try
                {
                    if (admin != null)
                    {
                        if (String.Compare(kindProp, "rptappserver", true) == 0)
                        {
                            //  If the kind is rptappserver (Report Application Server), use the constant "ReportAppServerAdmin" for svcAdmName
                            svcAdmName = "ReportAppServerAdmin";
                        }
                        else
                        {
                            // loop thru the services supported by the OCAAdministrator
                            // and locate the first service admin that matches this server's kind.
                            string[] svcAdmins = admin.getServices();
                            // A null service list is reported as a service failure that names the
                            // OCAAdministrator and this server.
                            if (svcAdmins == null)
                            {
                                LOG.warn("Service failure");
                                throw new ServiceFailureException("OCAAdministrator", Name);
                            }

                            // The first matching service wins. For example, kind "abc" matches
                            // "ABCAdmin" because its first three characters, uppercased, are
                            // "ABC". A service name shorter than the kind fails the length test
                            // before Substring runs, so Substring cannot throw.
                            for (int i = 0; i < svcAdmins.Length; i++)
                            {
                                string svcAdm = svcAdmins[i];
                                // Service names may carry a suffix after the kind,
                                // so only compare as many characters as the kind has.
                                if (svcAdm.Length >= kindProp.Length && svcAdm.Substring(0, kindProp.Length).ToUpper().Equals(kindProp.ToUpper()))
                                {
                                    svcAdmName = svcAdmins[i];
                                    if (LOG.isDebugEnabled())
                                        LOG.debug("Service admin name:" + svcAdmName);
                                    break;
                                }
                            }
                        }
                        LOG.assertNotNull(svcAdmName, "svcAdmName");
                    }
                }
                catch (oca_abuse f)
                {
                    // Both OCA misuse and CORBA system errors are logged, then rethrown as SDK
                    // exceptions through SDKException.map.
                    LOG.warn("OCA abused", f);
                    throw SDKException.map(f);
                }
                catch (CORBA.SystemException cse)
                {
                    LOG.warn("SystemException", cse);
                    throw SDKException.map(cse);
                }

                // The plugin program ID is a fixed prefix, a dot and the chosen service admin
                // name, for example the prefix followed by ".ReportAppServerAdmin" for the report
                // application server kind.
                string progId = "CrystalEnterprise." + svcAdmName;

                if (LOG.isInfoEnabled())
                    LOG.info("progID:" + progId);

                // A plugin manager is built for the current session from the plugin-distribution
                // factory, and it is then asked for the admin interface of the plugin named by
                // progId.
                IOCCAFactory OCAss = OCCAMgrFactory.OCCAMgr.getOCCAFactory("PluginDistribution");

                IPluginMgr mgr = (IPluginMgr)OCAss.MakeOcca(string.Empty, sess);

                if (mgr != null)
                {
                    m_serverAdminPlugin = (IServerAdmin)mgr.GetPluginInterface(progId, "admin");
                    if (m_serverAdminPlugin != null)
                    {
                        // The plugin must also implement IInternalAdminService, or the cast
                        // throws. It is initialized with the service name, the administrator, the
                        // session's user URI and this server before being cached and returned.
                        IInternalAdminService init = (IInternalAdminService)m_serverAdminPlugin;
                        if (init != null)
                            init.initialize(svcAdmName, admin, sess.UserUri, this);
                    }
                }
                if (LOG.isDebugEnabled())
                    LOG.debug("exit: ServerAdmin");

                return m_serverAdminPlugin;
            }
        }

        public IAuditAdmin AuditAdmin
        {
            get
            {
                if (LOG.isDebugEnabled())
                    LOG.debug("AuditAdmin: enter");

                // Unlike ServerAdmin, nothing is cached here: each read builds a new plugin
                // manager, loads the audit admin plugin and initializes it again. Returns null
                // when no OCAAdministrator is available.
                OCAAdministrator admin = (OCAAdministrator)ServerAdministrator;
                if (admin != null)
                {
                    IOCCAFactory OCAss = OCCAMgrFactory.OCCAMgr.getOCCAFactory("PluginDistribution");
                    IPluginMgr mgr =
                        (IPluginMgr)OCAss.MakeOcca(string.Empty, getSession());

                    // get plugin for IAuditAdmin interface
                    object obj =
                        mgr.GetPluginInterface(
                        "CrystalEnterprise.AuditAdmin",
                        "admin");

                    // initialise plugin
                    ((IInternalAdminService)obj).initialize("AuditAdmin", admin, getSession().UserUri, this);

                    return (IAuditAdmin)obj;
                }
                else
                {
                    return null;
                }
            }
        }

        public IServerGeneralMetrics ServerGeneralAdmin
        {
            get
            {
                if (LOG.isDebugEnabled())
                    LOG.debug("enter: getServerGeneralAdmin()");

                // Reading ServerAdmin may run the full lookup and plugin load on first use. The
                // plugin is cast to IAdministrator, and a null admin or a null metrics object both
                // end in ServiceFailureException.
                IAdministrator admin = (IAdministrator)ServerAdmin;
                if (null != admin)
                {
                    IServerGeneralMetrics generalAdmin = admin.ServerGeneralAdmin;
                    if (null != generalAdmin)
                    {
                        if (LOG.isDebugEnabled())
                            LOG.debug("exit: getServerGeneralAdmin()");

                        return generalAdmin;
                    }
                }
                throw new ServiceFailureException("ISGeneralAdmin", this.Name);
            }
        }
        #endregion

        // This property retrieves the OCAAdministrator
        private object ServerAdministrator
        {
            // Asks the service manager for an unmanaged OCAAdministrator service, identified by
            // this server's name and kind and the session's APS name. Returns null if no object
            // comes back.
            get
            {
                OCAAdministrator admin = null;
                IProperty prop = getProperty(PropertyIds.SI_SERVER_KIND);
                if (prop == null)
                {
                    LOG.warn("Property SI_SERVER_KIND not found");
                    throw new PropertyNotFoundException(PropertyIds.SI_SERVER_KIND);
                }

                string kind = (string)prop.Value;

                ISecuritySession sess = getSession();
                string aps = sess.APSName;
                string uri = sess.UserUri;
                string name = Name;

                if (LOG.isInfoEnabled())
                {
                    LOG.info("Server name=" + name + ",aps=" + aps + ",userURI=" + uri);
                }
                try
                {
                    CORBA.Object obj = ServiceMgrFactory.ServiceMgr.getUnmanagedService("OCAAdministrator", new ServerSpec(name, kind, aps, false), uri);
                    // narrow converts the generic CORBA object reference to the OCAAdministrator
                    // interface.
                    if (obj != null)
                        admin = OCAAdministratorHelper.narrow(obj);
                }
                catch (OCAFrameworkException o)
                {
                    // Framework and CORBA errors are logged and mapped to SDK exceptions, so
                    // callers only see SDK exception types.
                    LOG.warn("OcaFrameworkException", o);
                    throw SDKException.map(o);
                }
                catch (CORBA.SystemException cse)
                {
                    LOG.warn("SystemException", cse);
                    throw SDKException.map(cse);
                }
                return admin;
            }
        }

        /// <summary>
        ///     Manages the server: stop, start or restart it by setting its expected run state.
        /// </summary>
        public bool ManageOperation(ServerOperation operation, int timeout, string username, string password)
        {

            // Only the operation, the timeout and the user name are logged; the password is never
            // written to the log.
            if (LOG.isDebugEnabled())
            {
                LOG.debug("managedServer(): operation=" + operation +
                    ", timeout=" + timeout +
                    ",username=" + username);
            }

            // first see if expected run state is already correct or not
            if (operation == ServerOperation.Start)
            {
                // Each branch writes SI_EXPECTED_RUN_STATE only when the stored value differs from
                // the target, so repeating the same request leaves the property untouched. The
                // comparison is on the int value, and a missing property counts as 0.
                int state = getIntegerProp(PropertyIds.SI_EXPECTED_RUN_STATE);
                if (state != ((int)ExpectedRunState.Running))
                {
                    setExpectedRunState(ExpectedRunState.Running);
                }
            }
            else if (operation == ServerOperation.Stop)
            {
                int state = getIntegerProp(PropertyIds.SI_EXPECTED_RUN_STATE);
                if (state != (int)ExpectedRunState.NotRunning)
                {
                    setExpectedRunState(ExpectedRunState.NotRunning);
                }
            }
            else if (operation == ServerOperation.Restart)
            {
                int state = getIntegerProp(PropertyIds.SI_EXPECTED_RUN_STATE);
                if (state != (int)ExpectedRunState.Restart)
                {
                    setExpectedRunState(ExpectedRunState.Restart);

                }
            }
            // Returns true for every operation, including values not matched above, which change
            // nothing.
            return true;

        }

        public ExpectedRunState getExpectedRunState()
        {
            IProperty prop = getProperty(PropertyIds.SI_EXPECTED_RUN_STATE);
            // Missing property or null value maps to Invalid.
            return ((prop != null && prop.Value != null) ? (ExpectedRunState)prop.Value : ExpectedRunState.Invalid);
        }

        public void setExpectedRunState(ExpectedRunState state)
        {
            setProp(PropertyIds.SI_EXPECTED_RUN_STATE, state);
        }
    }
}
