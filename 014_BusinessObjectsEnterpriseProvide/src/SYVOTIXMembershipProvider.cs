/*
 * ASP.NET membership provider that authenticates users against an Enterprise CMS through
 * SessionMgr and reads user records from ci_systemobjects. ValidateUser logs on, keeps the
 * resulting identity in session state under a key built from the provider and application names,
 * and can write an encrypted cookie holding a logon token. Later calls get the identity through
 * MembershipIdentity, which rebuilds it from that cookie token when session state has none.
 * Lookups and paged name searches go through the identity's InfoStore, and failed logons, failed
 * password changes and expired passwords are reported through events. Most create, delete, reset
 * and policy members throw NotSupportedException.
 */
using System;
using System.Globalization;
using System.Security.Principal;
using System.Security.Permissions;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using System.Web;
using System.Configuration;
using System.Configuration.Provider;
using System.Web.Security;

// SDK objects
using CrystalDecisions.Enterprise;
using User = CrystalDecisions.Enterprise.Desktop.User;
using BusinessObjects.Enterprise.Providers;

namespace BusinessObjects.Enterprise.Providers
{
    public sealed class SYVOTIXMembershipProvider : MembershipProvider
    {
        #region data members

        /// <summary>
        /// Passed as the lifetime of the logon-token cookie to Utilities.SetEncryptedCookie.
        /// </summary>
        private const int DEFAULT_COOKIE_EXPIRY = 365;

        private String m_strApplicationName;
        private String m_cms;
        /// <summary>
        /// Chosen authentication type. Its ToString() form is passed to Logon, and only
        /// SecEnterprise allows password changes and the password length rules.
        /// </summary>
        private AuthenticationType m_auth;
        private SessionMgr m_sessionMgr;

        /// <summary>
        /// Key under which the identity is stored in session state and the token cookie is named.
        /// Initialize builds it, and the ApplicationName setter rebuilds it.
        /// </summary>
        private String m_identityKey;
        private bool m_enableCookies;
        /// <summary>
        /// Requested lifetime of created logon tokens. A value of 0 or less makes GetLogonToken
        /// return the session's default token instead.
        /// </summary>
        private int m_tokenExpiry;

        private SYVOTIXOperationFailedEventHandler logonFailedHandler;
        private SYVOTIXOperationFailedEventHandler changePasswordFailedHandler;
        private EventHandler passwordExpiredHandler;

        /// <summary>
        /// Add and remove are synchronized so concurrent subscribers do not lose updates to the
        /// delegate field.
        /// </summary>
        [Category("Behavior")]
        public event SYVOTIXOperationFailedEventHandler LogonFailed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { logonFailedHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { logonFailedHandler -= value; }
        }

        [Category("Behavior")]
        public event SYVOTIXOperationFailedEventHandler ChangePasswordFailed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { changePasswordFailedHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { changePasswordFailedHandler -= value; }
        }

        [Category("Behavior")]
        public event EventHandler PasswordExpired
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { passwordExpiredHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { passwordExpiredHandler -= value; }
        }
        
        #endregion
        #region event members

        /// <summary>
        /// The handler field is read once. A null check skips the call when nothing is subscribed.
        /// </summary>
        private void OnLogonFailed(SYVOTIXOperationFailedEventArgs e)
        {
            if (logonFailedHandler != null)
                logonFailedHandler(this, e);
        }

        private void OnChangePasswordFailed(SYVOTIXOperationFailedEventArgs e)
        {
            if (changePasswordFailedHandler != null)
                changePasswordFailedHandler(this, e);
        }

        private void OnPasswordExpired(EventArgs e)
        {
            if (passwordExpiredHandler != null)
                passwordExpiredHandler(this, e);
        }
        #endregion

        #region constructor(s)

        /// <summary>
        /// Defaults before Initialize runs: Enterprise authentication, cookies on and a token
        /// expiry of 540.
        /// </summary>
        public SYVOTIXMembershipProvider()
        {
            m_sessionMgr = new CrystalDecisions.Enterprise.SessionMgr();
            m_auth = BusinessObjects.Enterprise.Providers.AuthenticationType.SecEnterprise;

            m_enableCookies = true;
            m_tokenExpiry = 540;
        }

        #endregion

        #region MembershipProvider overrides

        /// <summary>
        /// Each recognized key is removed after it is read, so any key left at the end is reported
        /// as unknown. base.Initialize runs first, which sets Name and removes the standard
        /// description entry.
        /// </summary>
        public override void Initialize(String name, NameValueCollection config)
        {
            if (config == null)
                throw new ArgumentNullException("config");

            base.Initialize(name, config);

            String configValue = config.Get("applicationName");
            // applicationName is optional and defaults to an empty string.
            config.Remove("applicationName");
            if (configValue == null)
                configValue = String.Empty;
            this.m_strApplicationName = configValue;

            configValue = config.Get("connectionStringName");
            config.Remove("connectionStringName");
            if (configValue == null)
                throw new ProviderException(String.Format(ResourceMgr.GetString("IDS_ERR_CONFIG_INVALID"),
                    "connectionStringName"));
            // connectionStringName must name an entry in the connectionStrings section. That
            // entry's connection string is the CMS name passed to Logon.
            ConnectionStringSettings css = ConfigurationManager.ConnectionStrings[configValue];
            if (css == null)
                throw new ProviderException(String.Format(ResourceMgr.GetString("IDS_ERR_CONFIG_INVALID"),
                    "connectionStringName"));
            this.m_cms = css.ConnectionString;

            configValue = config.Get("authentication");
            config.Remove("authentication");
            if (configValue == null)
                throw new ProviderException(String.Format(ResourceMgr.GetString("IDS_ERR_CONFIG_INVALID"),
                    "authentication"));
            // Parsed case-insensitively. An unrecognized name makes Enum.Parse throw
            // ArgumentException, which is not wrapped in a ProviderException.
            this.m_auth = (AuthenticationType)Enum.Parse(typeof(AuthenticationType), configValue, true);

            configValue = config.Get("enableCookies");
            config.Remove("enableCookies");
            // enableCookies and tokenExpiry are optional. When present, a value that does not
            // parse becomes a ProviderException naming the key.
            if (configValue != null)
            {
                try
                {
                    this.m_enableCookies = Boolean.Parse(configValue);
                }
                catch (Exception)
                {
                    throw new ProviderException(String.Format(ResourceMgr.GetString("IDS_ERR_CONFIG_INVALID"),
                        "enableCookies"));
                }
            }

            configValue = config.Get("tokenExpiry");
            config.Remove("tokenExpiry");
            if (configValue != null)
                try
                {
                    this.m_tokenExpiry = Int32.Parse(configValue);
                }
                catch
                {
                    throw new ProviderException(String.Format(ResourceMgr.GetString("IDS_ERR_CONFIG_INVALID"),
                        "tokenExpiry"));
                }

            if (config.Count > 0)
                throw new ProviderException(String.Format(ResourceMgr.GetString("IDS_ERR_CONFIG_UNKNOWN"),
                    config.Keys[0]));

            // Built after Name is set by base.Initialize. For example, provider "P" with
            // application "App" gives "SYVOTIXMembership_P_App".
            this.m_identityKey = "SYVOTIXMembership_" + Name + "_" + m_strApplicationName;
        }

        /// <summary>
        /// Returns false and raises LogonFailed with the exception message if logon, storing the
        /// identity or writing the token cookie throws. Otherwise the result is true, whatever the
        /// password check finds.
        /// </summary>
        public override bool ValidateUser(String username, String password)
        {
            EnterpriseSession session;
            SYVOTIXMembershipIdentity identity;
            String token;
            try
            {
                session = this.SessionMgr.Logon(username, password, 
                    m_cms, this.m_auth.ToString());
                identity = new SYVOTIXMembershipIdentity(session);
                // Stores the new identity in session state so that MembershipIdentity finds it
                // without a token logon.
                SYVOTIXMembershipIdentity.SetStoredIdentity(Utilities.Session,
                    m_identityKey, identity);
                if (m_enableCookies)
                {
                    // The cookie holds a token from the new session, which
                    // ReestablishSessionInternal later uses to log on again without a password.
                    token = SYVOTIXMembershipProvider.GetLogonToken(session, m_tokenExpiry);
                    this.StoredCookieLogonToken = token;
                }
            }
            catch (Exception e)
            {
                OnLogonFailed(new SYVOTIXOperationFailedEventArgs(e.Message));
                return false;
            }

            // Check security password settings for user
            try
            {
                // Reads the identity just stored. Under Enterprise authentication, a
                // PasswordExpiry of 0 raises PasswordExpired, and any error in this check is
                // ignored.
                EnterpriseSession enterpriseSession = this.MembershipIdentity.EnterpriseSession;
                using (UserInfo userInfo = enterpriseSession.UserInfo)
                {
                    if ((this.m_auth == AuthenticationType.SecEnterprise)
                        && (userInfo.PasswordExpiry == 0))
                    {
                        OnPasswordExpired(EventArgs.Empty);
                    }
                }
            }
            catch (Exception)
            {
            }

            return true;
        }

        /// <summary>
        /// Only Enterprise authentication is accepted. The base ValidatingPassword event runs
        /// first, and cancelling it throws its FailureInformation or a MembershipPasswordException.
        /// </summary>
        public override bool ChangePassword(String username, String oldPassword, String newPassword)
        {
            if (this.m_auth != BusinessObjects.Enterprise.Providers.AuthenticationType.SecEnterprise)
                throw new NotSupportedException();

            ValidatePasswordEventArgs args =
                new ValidatePasswordEventArgs(username, newPassword, false);
            this.OnValidatingPassword(args);
            if (args.Cancel)
            {
                if (args.FailureInformation != null)
                    throw args.FailureInformation;
                else
                    throw new MembershipPasswordException(ResourceMgr.GetString("IDS_ERR_OP_CANCELLED"));
            }

            try
            {
                // Needs a stored or rebuildable identity, because the query runs against that
                // identity's InfoStore.
                InfoStore infoStore = this.InfoStore;
                InfoObjects infos = infoStore.Query("select SI_ID from ci_systemobjects where si_name='"
                    + Utilities.EscapeQueryString(username, false, false)
                    + "' AND si_kind='User'");
                if (infos == null || infos.Count < 1)
                    throw new ArgumentException(ResourceMgr.GetString("IDS_ERR_USER_NOT_EXISTS"));
                // Takes the first match. The collection is indexed from 1, as the loop in
                // FindUsersByName also shows.
                InfoObject infoObject = infos[1];

                User syvotixUser = (User)infoObject;
                syvotixUser.ChangePassword(oldPassword, newPassword);
                // Commits the changed object collection back to the store. Only COMException is
                // turned into a false result and a ChangePasswordFailed event, and other
                // exceptions, such as the missing-user ArgumentException, propagate.
                infoStore.Commit(infos);
                return true;
            }
            catch (COMException e)
            {
                OnChangePasswordFailed(new SYVOTIXOperationFailedEventArgs(e.Message));
                return false;
            }
        }

        /// <summary>
        /// Looks the user up by exact escaped name. The returned MembershipUser carries the name as
        /// passed in, and userIsOnline is not used.
        /// </summary>
        public override MembershipUser GetUser(String username, bool userIsOnline)
        {
            InfoStore infoStore = this.InfoStore;
            String query = "select SI_ID, SI_NAME, SI_CREATION_TIME, si_lastlogontime,SI_EMAIL_ADDRESS ";
            query += " from ci_systemobjects where si_name='" + Utilities.EscapeQueryString(username, false, false)
                + "' AND si_kind='User'";
            InfoObjects infos = infoStore.Query(query);
            if (infos == null || infos.Count < 1)
                throw new ArgumentException(ResourceMgr.GetString("IDS_ERR_USER_NOT_EXISTS"));

            // only return first one
            InfoObject infoObject = infos[1];
            if (infoObject == null)
                throw new ArgumentException(ResourceMgr.GetString("IDS_ERR_USER_NOT_EXISTS"));
            User syvotixUser = (User)infoObject;
            if (syvotixUser == null)
                throw new ArgumentException(ResourceMgr.GetString("IDS_ERR_USER_NOT_EXISTS"));

            // The creation time is cast directly, so a missing or non-date value throws. The last
            // logon time falls back to 1 January 1900 on any failure.
            DateTime creationDate = (DateTime)infoObject.Properties["SI_CREATION_TIME"].Value;
            DateTime epoch = new DateTime(1900, 1, 1);
            DateTime lastLogonDate = epoch;
            try
            {
                lastLogonDate = (DateTime)infoObject.Properties["si_lastlogontime"].Value;
            }
            catch (Exception) { }

            object providerUserKey = infoObject.ID;
            String email = syvotixUser.EmailAddress;
            String passwordQuestion = String.Empty;
            String comment = String.Empty;
            bool isApproved = true;
            bool isLockedOut = false;

            // The 1900 date fills the last-activity, last-password-change and last-lockout dates.
            // Users are always reported approved and not locked out.
            MembershipUser membershipUser = new MembershipUser(this.Name,
                username, providerUserKey, email, passwordQuestion, comment,
                isApproved, isLockedOut, creationDate, lastLogonDate,
                epoch, epoch, epoch);

            return membershipUser;
        }

        /// <summary>
        /// Looks up by numeric id, converting the key with the invariant culture. Here the user
        /// name comes from the object's Title rather than from the caller.
        /// </summary>
        public override MembershipUser GetUser(object providerUserKey, bool userIsOnline)
        {
            InfoStore infoStore = this.InfoStore;
            String query = "select SI_ID, SI_NAME, SI_CREATION_TIME, si_lastlogontime, SI_EMAIL_ADDRESS ";
            query += " from ci_systemobjects where si_id =" +
                Convert.ToInt32(providerUserKey, CultureInfo.InvariantCulture) +
                " AND si_kind='User'";
            InfoObjects infos = infoStore.Query(query);
            if (infos == null || infos.Count < 1)
                throw new ArgumentException(ResourceMgr.GetString("IDS_ERR_USER_NOT_EXISTS"));

            // only return first one
            InfoObject infoObject = infos[1];
            if (infoObject == null)
                throw new ArgumentException(ResourceMgr.GetString("IDS_ERR_USER_NOT_EXISTS"));
            User syvotixUser = (User)infoObject;
            if (syvotixUser == null)
                throw new ArgumentException(ResourceMgr.GetString("IDS_ERR_USER_NOT_EXISTS"));

            DateTime epoch = new DateTime(1900, 1, 1);
            DateTime lastLogonDate = epoch;
            try
            {
                lastLogonDate = (DateTime)infoObject.Properties["si_lastlogontime"].Value;
            }
            catch (Exception) { }
            DateTime creationDate = (DateTime)infoObject.Properties["SI_CREATION_TIME"].Value;

            MembershipUser membershipUser = new MembershipUser(this.Name,
                infoObject.Title, infoObject.ID, syvotixUser.EmailAddress, 
                String.Empty, String.Empty, true, false,
                creationDate, lastLogonDate,
                epoch, epoch, epoch);

            return membershipUser;
        }

        /// <summary>
        /// Substring search on user names: rejects an empty pattern, a negative page index and a
        /// page size below 1, then reads one page through PagingQuery ordered by name.
        /// </summary>
        public override MembershipUserCollection FindUsersByName(String usernameToMatch,
            int pageIndex, int pageSize, out int totalRecords)
        {
            if (string.IsNullOrEmpty(usernameToMatch))
                throw new ArgumentException(ResourceMgr.GetString("IDS_ERR_USER_NAME_EMPTY"), "usernameToMatch");

            if (pageIndex < 0)
                throw new ArgumentOutOfRangeException("pageIndex", ResourceMgr.GetString("IDS_ERR_PAGE_INDEX_LESS_THAN_ZERO"));

            if (pageSize < 1)
                throw new ArgumentOutOfRangeException("pageSize", ResourceMgr.GetString("IDS_ERR_PAGE_SIZE_LESS_THAN_ONE"));

            MembershipUserCollection muc = new MembershipUserCollection();
            totalRecords = 0;
            // Escaped with both flags set, unlike the exact-name lookups, because the value is
            // placed inside a LIKE pattern between % wildcards.
            String escapedUsername = Utilities.EscapeQueryString(usernameToMatch, true, true);
            String query = "SELECT SI_ID, SI_NAME, SI_CREATION_TIME, SI_LASTLOGONTIME, SI_EMAIL_ADDRESS FROM CI_SYSTEMOBJECTS WHERE SI_KIND='User' AND SI_NAME LIKE '%"
                + escapedUsername + "%' ORDER BY SI_NAME";
            // Absolute first row of the requested page, for example page 2 of size 10 starts at
            // row 20 and uses a range of 3 pages.
            int from = pageIndex * pageSize;

            PagingQuery pagedUserQuery = new PagingQuery(query, this.InfoStore);
            pagedUserQuery.ItemsPerPage = pageSize;
            pagedUserQuery.PagesPerRange = pageIndex + 1;
            pagedUserQuery.StartRowIndex = from;

            InfoObjects infos = pagedUserQuery.GetPage();
            if (infos == null)
            {
                totalRecords = 0;
                return muc;
            }

            // The total count comes from the paging state after the page is fetched, not from the
            // number of rows on this page.
            totalRecords = pagedUserQuery.ResultCount;
            if (infos.Count == 0)
            {
                // An empty result is an error only past the first page. An empty first page
                // returns an empty collection.
                if (pageIndex > 0)
                    throw new ArgumentOutOfRangeException("pageIndex",
                        ResourceMgr.GetString("IDS_ERR_PAGE_INDEX_TOO_LARGE"));
                return muc;
            }

            // If the paging state settled on a start row before the requested one, the page index
            // lies beyond the available rows.
            if (pagedUserQuery.StartRowIndex < from)
                throw new ArgumentOutOfRangeException("pageIndex", 
                    ResourceMgr.GetString("IDS_ERR_PAGE_INDEX_TOO_LARGE"));

            // Visits items 1 through Count of the 1-based collection, building each user the same
            // way as GetUser by key.
            for (int i = 1; i <= infos.Count; i++)
            {
                InfoObject infoObject = infos[i];
                User syvotixUser = (User)infoObject;

                DateTime creationDate = (DateTime)infoObject.Properties["SI_CREATION_TIME"].Value;
                DateTime epoch = new DateTime(1900, 1, 1);
                DateTime lastLogonDate = epoch;
                try
                {
                    lastLogonDate = (DateTime)infoObject.Properties["si_lastlogontime"].Value;
                }
                catch (Exception) { }

                MembershipUser membershipUser = new MembershipUser(this.Name,
                infoObject.Title, infoObject.ID, syvotixUser.EmailAddress,
                String.Empty, String.Empty, true, false,
                creationDate, lastLogonDate,
                epoch, epoch, epoch);
                muc.Add(membershipUser);
            }
            return muc;
        }

        public override String ApplicationName
        {
            get { return this.m_strApplicationName; }
            // Changing the name rebuilds the identity key, so identities and cookies stored under
            // the old key are no longer found.
            set
            {
                this.m_strApplicationName = value;
                this.m_identityKey = "SYVOTIXMembership_" + Name + "_" + m_strApplicationName;
            }
        }

        /// <summary>
        /// Under Enterprise authentication this returns -1 rather than a real minimum, and other
        /// authentication types throw.
        /// </summary>
        public override int MinRequiredNonAlphanumericCharacters
        {
            get
            {
                if (this.m_auth != AuthenticationType.SecEnterprise)
                    throw new NotSupportedException();

                return -1;
            }
        }

        public override int MinRequiredPasswordLength
        {
            get
            {
                if (this.m_auth != AuthenticationType.SecEnterprise)
                    throw new NotSupportedException();

                return -1;
            }
        }

        public override string PasswordStrengthRegularExpression
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override string GetPassword(string username, string answer)
        {
            throw new NotSupportedException();
        }

        public override bool EnablePasswordReset
        {
            get { return false; }
        }

        public override bool EnablePasswordRetrieval
        {
            get { return false; }
        }

        public override int MaxInvalidPasswordAttempts
        {
            get 
            {
                throw new NotSupportedException();
            }
        }

        public override MembershipPasswordFormat PasswordFormat
        {
            // Reported as Clear. The provider neither stores nor retrieves passwords itself.
            get { return MembershipPasswordFormat.Clear; }
        }

        public override bool RequiresQuestionAndAnswer
        {
            get 
            {
                throw new NotSupportedException();
            }
        }

        public override int PasswordAttemptWindow
        {
            get 
            {
                throw new NotSupportedException();
            }
        }

        public override bool RequiresUniqueEmail
        {
            get 
            {
                throw new NotSupportedException();
            }
        }

        #endregion MembershipProvider overrides

        #region Methods not supported

        public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion,
            string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status)
        {
            throw new NotSupportedException();
        }

        public override string GetUserNameByEmail(string email)
        {
            throw new NotSupportedException();
        }

        public override string ResetPassword(string username, string answer)
        {
            throw new NotSupportedException();
        }

        public override int GetNumberOfUsersOnline()
        {
            throw new NotSupportedException();
        }

        public override bool ChangePasswordQuestionAndAnswer(string username, string password,
            string newPasswordQuestion, string newPasswordAnswer)
        {
            throw new NotSupportedException();
        }

        public override bool DeleteUser(string username, bool deleteAllRelatedData)
        {
            throw new NotSupportedException();
        }

        public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords)
        {
            throw new NotSupportedException();
        }

        public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords)
        {
            throw new NotSupportedException();
        }

        public override void UpdateUser(MembershipUser user)
        {
            throw new NotSupportedException();
        }

        public override bool UnlockUser(string userName)
        {
            throw new NotSupportedException();
        }
        #endregion Not supported

        #region provider-specific methods

        public AuthenticationType AuthenticationType
        {
            get { return this.m_auth; }
        }

        /// <summary>
        /// Null when MembershipIdentity returns none. A failed token logon while rebuilding the
        /// identity still throws TokenLogonFailedException.
        /// </summary>
        public String SYVOTIXSessionID
        {
            get
            {
                SYVOTIXMembershipIdentity identity = this.MembershipIdentity;
                if (identity == null)
                    return null;
                return identity.SessionID;
            }
        }

        /// <summary>
        /// Two independent steps that each swallow errors, so the cookie is cleared even if logging
        /// off the session fails. Getting MembershipIdentity may first log on again from the cookie
        /// token.
        /// </summary>
        public void Logoff()
        {
            try
            {
                SYVOTIXMembershipIdentity identity = this.MembershipIdentity;
                identity.EnterpriseSession.Logoff();
                identity.Dispose();
                identity = null;
                // Removes the stored identity so that later reads fall back to the cookie, which
                // the second step clears.
                SYVOTIXMembershipIdentity.SetStoredIdentity(Utilities.Session,
                    this.m_identityKey, null);
            }
            catch (Exception)
            {
            }

            try
            {
                this.StoredCookieLogonToken = null;
            }
            catch (Exception)
            {
            }
        }

        public bool EnableCookies
        {
            get { return this.m_enableCookies; }
        }

        public int TokenExpiry
        {
            get { return this.m_tokenExpiry; }
        }

        #endregion

        /// <summary>
        /// Null only when MembershipIdentity returns null. Otherwise it may first rebuild the
        /// identity from the cookie token.
        /// </summary>
        internal InfoStore InfoStore
        {
            get
            {
                SYVOTIXMembershipIdentity identity = this.MembershipIdentity;
                if (identity == null)
                    return null;
                return identity.InfoStore;
            }
        }

        /// <summary>
        /// Succeeds only when the named provider's type has exactly this full name. It returns true
        /// or throws, and never returns false.
        /// </summary>
        internal static bool ValidateSYVOTIXMembershipProvider(String name)
        {
            MembershipProvider provider = Membership.Providers[name];
            if (provider == null)
                throw new NotSupportedException(ResourceMgr.GetString("IDS_ERR_MEMSHIP_NOT_SYVOTIX"));
            Type type = provider.GetType();
            if (type.FullName.CompareTo("BusinessObjects.Enterprise.Providers.SYVOTIXMembershipProvider") != 0)
                throw new NotSupportedException(ResourceMgr.GetString("IDS_ERR_MEMSHIP_NOT_SYVOTIX"));

            return true;
        }

        /// <summary>
        /// Logs on from the cookie token and stores the new identity under the given key, so later
        /// reads come from session state.
        /// </summary>
        private SYVOTIXMembershipIdentity ReestablishSession(String sessionKey)
        {
            EnterpriseSession session = ReestablishSessionInternal();
            SYVOTIXMembershipIdentity identity = new SYVOTIXMembershipIdentity(session);
            SYVOTIXMembershipIdentity.SetStoredIdentity(Utilities.Session, sessionKey,
                identity);
            return identity;
        }

        /// <summary>
        /// Errors while reading session state count as a missing identity. An empty key returns
        /// null without trying a token logon, and otherwise a failed rebuild throws.
        /// </summary>
        private SYVOTIXMembershipIdentity MembershipIdentity
        {
            get
            {
                bool exception = false;
                SYVOTIXMembershipIdentity identity = null;
                try
                {
                    identity = SYVOTIXMembershipIdentity.GetStoredIdentity(
                        Utilities.Session, m_identityKey);
                }
                catch (Exception)
                {
                    exception = true;
                }

                if (identity == null || exception)
                {
                    if (m_identityKey.Length <= 0)
                    {
                        return null;
                    }

                    // try reestablish
                    identity = this.ReestablishSession(m_identityKey);
                }
                return identity;
            }
        }

        /// <summary>
        /// Reads and writes the encrypted cookie named by the identity key. A blank token passed to
        /// the setter deletes the cookie instead of writing it.
        /// </summary>
        private String StoredCookieLogonToken
        {
            get
            {
                String strToken = Utilities.GetEncryptedCookie(this.m_identityKey);
                strToken = Utilities.TrimToNull(strToken);
                return strToken;
            }
            set
            {
                String theToken = Utilities.TrimToNull(value);
                if (String.IsNullOrEmpty(theToken))
                {
                    Utilities.CleanEncryptedCookie(m_identityKey);
                    return;
                }
                Utilities.SetEncryptedCookie(m_identityKey, theToken,
                    SYVOTIXMembershipProvider.DEFAULT_COOKIE_EXPIRY);
            }
        }

        /// <summary>
        /// Needs a live session. The token manager is disposed once the token string has been taken
        /// from it.
        /// </summary>
        private static String GetLogonToken(EnterpriseSession enterpriseSession,
            int tokenExpiry)
        {
            if (enterpriseSession == null)
                throw new ArgumentNullException("enterpriseSession");
            using (LogonTokenMgr logonTokenMgr = enterpriseSession.LogonTokenMgr)
            {
                if (tokenExpiry <= 0)
                    return logonTokenMgr.DefaultToken;
                return logonTokenMgr.CreateLogonTokenEx(String.Empty, tokenExpiry, -1);
            }
        }

        /// <summary>
        /// Created again on demand if the field is ever null, so callers always get an instance.
        /// </summary>
        private SessionMgr SessionMgr
        {
            get
            {
                if (m_sessionMgr == null)
                    m_sessionMgr = new SessionMgr();
                return m_sessionMgr;
            }
        }

        /// <summary>
        /// Throws TokenLogonFailedException when no cookie token exists. When the token is
        /// rejected, either as a null session or a COMException, the cookie is deleted first so the
        /// token is not tried again.
        /// </summary>
        private EnterpriseSession ReestablishSessionInternal()
        {
            EnterpriseSession newEnterpriseSession = null;

            String theToken = this.StoredCookieLogonToken;
            if (theToken == null)
            {
                TokenLogonFailedException tokenEx =
                    new TokenLogonFailedException(ResourceMgr.GetString("IDS_ERR_TOKENLOGIN"));
                throw tokenEx;
            }

            try
            {
                newEnterpriseSession = this.SessionMgr.LogonWithToken(theToken);
                if (newEnterpriseSession == null)
                {
                    this.StoredCookieLogonToken = null;
                    TokenLogonFailedException tokenEx =
                        new TokenLogonFailedException(ResourceMgr.GetString("IDS_ERR_TOKENLOGIN"));
                    throw tokenEx;
                }
            }
            catch (COMException e)
            {
                // The COM error is kept as the inner exception of the thrown
                // TokenLogonFailedException.
                this.StoredCookieLogonToken = null;
                TokenLogonFailedException tokenEx =
                    new TokenLogonFailedException(ResourceMgr.GetString("IDS_ERR_TOKENLOGIN"), e);
                throw tokenEx;
            }


            return newEnterpriseSession;
        }

    }
}
