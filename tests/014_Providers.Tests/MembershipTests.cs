/*
 * Tests the membership provider through the example's pages, each test on its own freshly started
 * and seeded SiteHost. Most tests log on as alice first and then check page text and the cookies
 * SiteHost keeps between requests. The logon token lives in the one cookie besides
 * ASP.NET_SessionId, and after logoff, a failed logon or a refused token only the session cookie
 * is expected to remain. Two tests start a further host over the same folder, one with a second
 * CMS and one with a changed setting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ProvidersSite;
using Xunit;

namespace Providers.Tests
{
    /// <summary>the membership provider in ASP.NET, through the example's pages, each test on a fresh site and CMS</summary>
    public class MembershipTests
    {
        /// <summary>
        /// static, so that tests can start a second host or one with a changed setting over the
        /// same folder
        /// </summary>
        static readonly string s_siteDir = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "site" );
        readonly SiteHost m_site = SiteHost.Start( s_siteDir );

        public MembershipTests() { m_site.Seed(); }

        /// <summary>
        /// asserting the logon text here makes a failed logon stop the test before its own checks
        /// </summary>
        void LogOn() { Assert.Contains( "Logged on as alice", m_site.Get( "Logon.aspx?user=alice&password=alice-pw" ) ); }

        /// <summary>the cookie that holds the logon token (its name is encrypted)</summary>
        string TokenCookie { get { return m_site.Cookies.Keys.Single( k => k != "ASP.NET_SessionId" ); } }

        [Fact]
        public void ValidateUserKeepsTheCmsSessionAndATokenCookie()
        {
            LogOn();
            Assert.Contains( "ASP.NET_SessionId", m_site.Cookies.Keys );
            // TokenCookie throws unless exactly one cookie other than the session cookie is held,
            // so reading it checks that count
            Assert.NotNull( TokenCookie );
            Assert.Contains( "User alice (id " + m_site.UserId( "alice" ) + ")", m_site.Get( "User.aspx?name=alice" ) );
        }

        [Fact]
        public void NewSessionLogsBackOnFromTheCookie()
        {
            LogOn();
            // with the session gone, the next page can only know alice through the token cookie
            m_site.ForgetSession();
            Assert.Contains( "User alice", m_site.Get( "User.aspx?name=alice" ) );
        }

        [Fact]
        public void GetUserByNameAndById()
        {
            LogOn();
            Assert.Contains( "User bob (id " + m_site.UserId( "bob" ) + "), e-mail bob@example.com", m_site.Get( "User.aspx?name=bob" ) );
            Assert.Contains( "User bob (id " + m_site.UserId( "bob" ) + "), e-mail bob@example.com", m_site.Get( "User.aspx?id=" + m_site.UserId( "bob" ) ) );
        }

        [Fact]
        public void FindUsersByNameGivesOnePageAndTheTotal()
        {
            LogOn();
            // only the requested page of two users is listed, while the total counts all five
            // matches
            string html = m_site.Get( "FindUsers.aspx?match=a&page=1&size=2" );
            Assert.Contains( "5 users match", html );
            Assert.Contains( "<td>carla</td>", html );
            Assert.Contains( "<td>dana</td>", html );
            Assert.DoesNotContain( "<td>alice</td>", html );
        }

        [Fact]
        public void ChangedPasswordReplacesTheOldOne()
        {
            LogOn();
            Assert.Contains( "Password changed", m_site.Get( "Password.aspx?user=alice&old=alice-pw&new=alice-new" ) );
            // once changed, the old password no longer logs on
            Assert.Contains( "Not logged on", m_site.Get( "Logon.aspx?user=alice&password=alice-pw" ) );
            Assert.Contains( "Logged on as alice", m_site.Get( "Logon.aspx?user=alice&password=alice-new" ) );
        }

        [Fact]
        public void AUserWhoseNameHoldsAWildcardOfLikeIsFoundByName()
        {
            // the underscore is a single-character wildcard of LIKE, so the lookup by name must
            // still find just this user
            m_site.AddUser( "ana_m", "ana-pw" );
            LogOn();
            Assert.Contains( "User ana_m (id " + m_site.UserId( "ana_m" ) + ")", m_site.Get( "User.aspx?name=ana_m" ) );
            Assert.Contains( "Password changed", m_site.Get( "Password.aspx?user=ana_m&old=ana-pw&new=ana-new" ) );
        }

        [Fact]
        public void ChangePasswordWithAWrongOldPasswordRaisesItsEvent()
        {
            LogOn();
            string html = m_site.Get( "Password.aspx?user=alice&old=wrong&new=alice-new" );
            Assert.Contains( "Password not changed", html );
            // the page reports the ChangePasswordFailed event as well as the failed change
            Assert.Contains( "ChangePasswordFailed event: ", html );
        }

        [Fact]
        public void LogoffEndsTheSessionAndDropsTheCookie()
        {
            LogOn();
            m_site.Get( "Logoff.aspx" );
            // logoff drops the token cookie and keeps only the session cookie
            Assert.Equal( new[] { "ASP.NET_SessionId" }, m_site.Cookies.Keys.ToArray() );
            // with no token left, the next page asks for a logon and shows the reason
            Assert.Contains( "Please log on: The logon with the stored logon token failed.", m_site.Get( "User.aspx?name=alice" ) );
        }

        [Fact]
        public void SettingsComeFromWebConfigAndUnsupportedOperationsThrow()
        {
            LogOn();
            string html = m_site.Get( "Settings.aspx" );
            Assert.Contains( "<td>AuthenticationType</td><td>SecEnterprise</td>", html );
            Assert.Contains( "<td>TokenExpiry</td><td>540</td>", html );
            Assert.Contains( "<td>CreateUser</td><td>NotSupportedException</td>", html );
            Assert.Contains( "<td>GetAllUsers</td><td>NotSupportedException</td>", html );
        }

        [Fact]
        public void WrongPasswordRaisesLogonFailed()
        {
            string html = m_site.Get( "Logon.aspx?user=alice&password=wrong" );
            Assert.Contains( "Not logged on", html );
            Assert.Contains( "LogonFailed event: ", html );
            Assert.Equal( new[] { "ASP.NET_SessionId" }, m_site.Cookies.Keys.ToArray() );
        }

        [Fact]
        public void TokenThatTheCmsDidNotIssueIsRefusedAndCleared()
        {
            LogOn();
            // a second host with its own seeded CMS, which never issued alice's token
            SiteHost other = SiteHost.Start( s_siteDir );
            other.Seed();
            Dictionary<string, string> cookies = m_site.Cookies;
            // the session cookie is removed so the other host receives only the token cookie
            cookies.Remove( "ASP.NET_SessionId" );
            other.Cookies = cookies;
            Assert.Contains( "Please log on", other.Get( "User.aspx?name=alice" ) );
            // the refused token's cookie is cleared, leaving only the new session cookie
            Assert.Equal( new[] { "ASP.NET_SessionId" }, other.Cookies.Keys.ToArray() );
        }

        [Fact]
        public void BadSettingIsRefusedWithItsMessage()
        {
            // "soon" is no valid tokenExpiry, so the settings page shows the ProviderException
            // with the HTML-encoded apostrophes of its message
            string html = SiteHost.StartWithSetting( s_siteDir, "tokenExpiry", "soon" ).Get( "Settings.aspx" );
            Assert.Contains( "ProviderException", html );
            Assert.Contains( "The provider setting &#39;tokenExpiry&#39; is missing or not valid.", html );
        }
    }
}
