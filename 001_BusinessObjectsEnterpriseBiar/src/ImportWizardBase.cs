/*
 * Connects to a BusinessObjects Enterprise server from a semicolon-separated key=value connection
 * string and holds the session, InfoStore and XSDManager that subclasses use. Logon parses every
 * key up front, then either reattaches to an existing session token or logs on with credentials;
 * Cleanup releases the store and session from either Dispose or the finalizer.
 */
using System;

namespace BusinessObjects.Enterprise.Biar
{
    public class ImportWizardBase : IDisposable
    {
        protected CrystalDecisions.Enterprise.InfoStore m_infoStore = null;
        protected XSDManager m_xsdManager = null;
        protected CrystalDecisions.Enterprise.EnterpriseSession m_session = null;

        protected string m_LogonPassword;
        protected string m_LogonCms;
        protected string m_LogonUser;
        protected string m_LogonAuth;
        protected string m_LogonSession;
        protected string m_BiarFile;

        public ImportWizardBase()
        {
        }

        public void Dispose() { Cleanup(); }

        ~ImportWizardBase()
        {
            Cleanup();
        }

        /// <summary>
        /// Returns false only when there is no SESSION key and neither APS nor USER is given; every
        /// other path ends with m_session, m_infoStore and m_xsdManager set, which subclasses rely
        /// on afterwards.
        /// </summary>
        protected bool Logon(string connStr)
        {
            m_LogonCms = ExtractLogonPart(connStr, "APS");
            m_LogonUser = ExtractLogonPart(connStr, "USER");
            m_LogonPassword = ExtractLogonPart(connStr, "PWD");
            m_LogonAuth = ExtractLogonPart(connStr, "AUTH");
            m_LogonSession = ExtractLogonPart(connStr, "SESSION");
            m_BiarFile = ExtractLogonPart(connStr, "BIAR");

            CrystalDecisions.Enterprise.SessionMgr mgr = new CrystalDecisions.Enterprise.SessionMgr();
            if (m_LogonSession != null)
                m_session = mgr.GetSession(m_LogonSession);
            else
            {
                if ((m_LogonCms == null) && (m_LogonUser == null))
                    return false;
                // Missing PWD and AUTH keys are not errors: the password defaults to empty and the
                // authentication type to "secEnterprise".
                if (m_LogonPassword == null)
                    m_LogonPassword = "";
                if (m_LogonAuth == null)
                    m_LogonAuth = "secEnterprise";
                m_session = mgr.Logon(m_LogonUser,
                    m_LogonPassword, m_LogonCms, m_LogonAuth);
            }

            // Both logon paths converge here, so the store and XSDManager always come from
            // whichever session was obtained.
            m_infoStore = (CrystalDecisions.Enterprise.InfoStore)m_session.GetService("InfoStore");

            m_xsdManager = new XSDManager(m_session, m_infoStore);

            return true;
        }

        /// <summary>
        /// Returns null when the key is absent and an empty string when the key is present with
        /// nothing after '='.
        /// </summary>
        private static string ExtractLogonPart(string fullStr, string parameter)
        {
            // Matches a whole key only, case-sensitive: the key follows the start or a semicolon
            // and is followed by '='.
            int iStart = (";" + fullStr).IndexOf(";" + parameter + "=");
            if (iStart >= 0)
            {
                // iStart was found in the string with a leading ';', so it is exactly the key's
                // start in fullStr; e.g. "APS=cms1;USER=bob" with USER gives iStart 9, iEquals 13,
                // no later ';', so Substring(14, 3) is "bob".
                int iEquals = fullStr.IndexOf('=', iStart);
                int iSemiColon = fullStr.IndexOf(';', iEquals);
                if (iSemiColon < 0)
                    iSemiColon = fullStr.Length;
                return fullStr.Substring(iEquals + 1, iSemiColon - iEquals - 1);
            }
            return null;
        }

        /// <summary>
        /// Disposes the store before the session, then suppresses finalization so an explicit
        /// Dispose is not followed by a second run from the finalizer.
        /// </summary>
        private void Cleanup()
        {
            if (m_infoStore != null)
                m_infoStore.Dispose();
            if (m_session != null)
                m_session.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
