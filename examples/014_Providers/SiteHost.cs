using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using Cms;

namespace ProvidersSite
{
    /// <summary>
    /// The web server's part: runs the site in ASP.NET inside this process, keeps the browser's cookies, and puts the
    /// example's objects in the stand-in CMS of the site's application domain.
    /// </summary>
    public class SiteHost : MarshalByRefObject
    {
        readonly Dictionary<string, string> m_cookies = new Dictionary<string, string>();

        public static SiteHost Start( string siteDir )
        {
            return (SiteHost)ApplicationHost.CreateApplicationHost( typeof( SiteHost ), "/", Path.GetFullPath( siteDir ) );
        }

        /// <summary>the site run from a copy of its folder whose web.config gives a provider setting another value</summary>
        public static SiteHost StartWithSetting( string siteDir, string setting, string value )
        {
            string copy = Path.Combine( Path.GetTempPath(), "site-" + Guid.NewGuid().ToString( "N" ) );
            foreach ( string file in Directory.GetFiles( siteDir, "*", SearchOption.AllDirectories ) )
            {
                string target = copy + file.Substring( siteDir.TrimEnd( '/' ).Length );
                Directory.CreateDirectory( Path.GetDirectoryName( target ) );
                File.Copy( file, target );
            }
            string config = Path.Combine( copy, "web.config" );
            File.WriteAllText( config, Regex.Replace( File.ReadAllText( config ), " " + setting + "=\"[^\"]*\"", " " + setting + "=\"" + value + "\"" ) );
            return Start( copy );
        }

        public override object InitializeLifetimeService() { return null; }

        /// <summary>the HTML of a GET</summary>
        public string Get( string pathAndQuery ) { return Send( pathAndQuery, null ); }

        /// <summary>the HTML of a postback of a page's form (its hidden fields from the HTML given), raising a control's event</summary>
        public string PostBack( string page, string html, string eventTarget, string eventArgument )
        {
            StringBuilder body = new StringBuilder( "__EVENTTARGET=" + HttpUtility.UrlEncode( eventTarget ) + "&__EVENTARGUMENT=" + HttpUtility.UrlEncode( eventArgument ) );
            foreach ( Match m in Regex.Matches( html, "<input type=\"hidden\" name=\"(__VIEWSTATE|__EVENTVALIDATION)\" id=\"\\w+\" value=\"([^\"]*)\"" ) )
                body.Append( "&" + m.Groups[1].Value + "=" + HttpUtility.UrlEncode( HttpUtility.HtmlDecode( m.Groups[2].Value ) ) );
            return Send( page, Encoding.ASCII.GetBytes( body.ToString() ) );
        }

        /// <summary>the browser starts a new session: the session cookie goes, the others stay</summary>
        public void ForgetSession() { m_cookies.Remove( "ASP.NET_SessionId" ); }

        /// <summary>the browser's cookies, by name</summary>
        public Dictionary<string, string> Cookies
        {
            get { return new Dictionary<string, string>( m_cookies ); }
            set { m_cookies.Clear(); foreach ( KeyValuePair<string, string> c in value ) m_cookies[c.Key] = c.Value; }
        }

        string Send( string pathAndQuery, byte[] body )
        {
            string[] parts = pathAndQuery.Split( new[] { '?' }, 2 );
            StringWriter output = new StringWriter();
            List<string> cookies = new List<string>();
            foreach ( KeyValuePair<string, string> c in m_cookies )
                cookies.Add( c.Key + "=" + c.Value );
            Request request = new Request( parts[0], parts.Length > 1 ? parts[1] : "", output, string.Join( "; ", cookies ), body );
            HttpRuntime.ProcessRequest( request );
            foreach ( string setCookie in request.SetCookies )
            {
                Match m = Regex.Match( setCookie, "^([^=]+)=([^;]*)" );
                if ( m.Value.Length == 0 )
                    continue;
                Match expires = Regex.Match( setCookie, "expires=([^;]+)", RegexOptions.IgnoreCase );
                DateTime when;
                if ( m.Groups[2].Value.Length == 0
                    || expires.Success && DateTime.TryParse( expires.Groups[1].Value, out when ) && when < DateTime.Now )
                    m_cookies.Remove( m.Groups[1].Value );
                else
                    m_cookies[m.Groups[1].Value] = m.Groups[2].Value;
            }
            return output.ToString();
        }

        /// <summary>a request with the browser's cookies and a form body; it collects the cookies that the response sets</summary>
        class Request : SimpleWorkerRequest
        {
            readonly string m_cookies;
            readonly byte[] m_body;
            public readonly List<string> SetCookies = new List<string>();

            public Request( string page, string query, TextWriter output, string cookies, byte[] body ) : base( page, query, output )
            {
                m_cookies = cookies;
                m_body = body;
            }

            public override string GetHttpVerbName() { return m_body == null ? "GET" : "POST"; }

            public override string GetKnownRequestHeader( int index )
            {
                if ( index == HeaderCookie )
                    return m_cookies;
                if ( index == HeaderContentType && m_body != null )
                    return "application/x-www-form-urlencoded";
                if ( index == HeaderContentLength && m_body != null )
                    return m_body.Length.ToString();
                return base.GetKnownRequestHeader( index );
            }

            public override byte[] GetPreloadedEntityBody() { return m_body; }

            public override int GetPreloadedEntityBodyLength() { return m_body == null ? 0 : m_body.Length; }

            public override bool IsEntireEntityBodyIsPreloaded() { return true; }

            public override void SendKnownResponseHeader( int index, string value )
            {
                if ( index == HeaderSetCookie )
                    SetCookies.Add( value );
                base.SendKnownResponseHeader( index, value );
            }

            public override void SendUnknownResponseHeader( string name, string value )
            {
                if ( string.Equals( name, "Set-Cookie", StringComparison.OrdinalIgnoreCase ) )
                    SetCookies.Add( value );
                base.SendUnknownResponseHeader( name, value );
            }
        }

        #region the example's objects in the stand-in CMS

        /// <summary>adds a report to the Sales folder, as another user of the CMS would</summary>
        public void AddReport( string name )
        {
            Add( "CrystalReport", name, (int)CmsServer.Instance.Query( "SELECT SI_ID FROM CI_INFOOBJECTS WHERE SI_NAME = 'Sales'" ).Rows[0]["SI_ID"] );
        }

        /// <summary>adds a user with a favorites folder and an inbox, as an administrator of the CMS would</summary>
        public void AddUser( string name, string password ) { CmsServer.Instance.NewUserWithFolders( name, password ); }

        /// <summary>
        /// users alice, bob, carla, dana and maria (each with a favorites folder and an inbox), folders with reports
        /// under the root folder, and a corporate category with a sub-category and documents filed in it; returns a
        /// summary line
        /// </summary>
        public string Seed()
        {
            CmsServer cms = CmsServer.Instance;
            CmsBag alice = cms.NewUserWithFolders( "alice", "alice-pw" );
            alice["SI_EMAIL_ADDRESS"] = "alice@example.com";
            cms.Commit( alice );
            CmsBag bob = cms.NewUserWithFolders( "bob", "bob-pw" );
            bob["SI_EMAIL_ADDRESS"] = "bob@example.com";
            cms.Commit( bob );
            foreach ( string name in new[] { "carla", "dana", "maria" } )
                cms.NewUserWithFolders( name, name + "-pw" );

            CmsBag sales = Add( "Folder", "Sales", CmsServer.RootFolder );
            CmsBag finance = Add( "Folder", "Finance", CmsServer.RootFolder );
            CmsBag archive = Add( "Folder", "Archive", (int)sales["SI_ID"] );
            List<int> reports = new List<int>();
            string[] names = { "Orders", "Invoices", "Returns", "Stock", "Margins", "Regions", "Customers", "Suppliers", "Budget", "Payroll", "Forecast", "Audit" };
            for ( int i = 0; i < names.Length; i++ )
            {
                CmsBag report = cms.New( "CrystalReport", (int)( i < 6 ? sales : i < 9 ? archive : finance )["SI_ID"] );
                report["SI_NAME"] = names[i];
                report.Bag( "SI_PROCESSINFO" )["SI_RECORD_FORMULA"] = "{Orders.Year} = " + ( 2020 + i % 4 );
                report.Bag( "SI_SCHEDULEINFO" )["SI_OUTCOME"] = i % 3 == 0 ? 1 : 0;
                cms.Commit( report, CmsServer.InfoObjects );
                reports.Add( (int)report["SI_ID"] );
            }

            CmsBag corporate = Add( "Category", "Company", CmsServer.CorporateCategoriesFolder );
            CmsBag quarterly = Add( "Category", "Quarterly", (int)corporate["SI_ID"] );
            FileDocuments( quarterly, reports[0], reports[4] );
            FileDocuments( corporate, reports[8] );
            cms.Commit( corporate );
            cms.Commit( quarterly );
            Add( "PersonalCategory", "alice's picks", CmsServer.PersonalCategoriesFolder );
            return "CMS: users alice, bob, carla, dana and maria, " + names.Length + " reports in folders Sales, Sales/Archive and Finance, categories Company/Quarterly";
        }

        /// <summary>the id of a user</summary>
        public int UserId( string name )
        {
            return (int)CmsServer.Instance.Query( "SELECT SI_ID, SI_NAME FROM CI_SYSTEMOBJECTS WHERE SI_KIND = 'User'" ).Rows
                .Find( u => (string)u["SI_NAME"] == name )["SI_ID"];
        }

        static CmsBag Add( string kind, string name, int parentId )
        {
            CmsBag o = CmsServer.Instance.New( kind, parentId );
            o["SI_NAME"] = name;
            CmsServer.Instance.Commit( o, CmsServer.InfoObjects );
            return o;
        }

        /// <summary>files documents in a category: SI_DOCUMENTS holds SI_TOTAL and the ids as "1".."n"</summary>
        static void FileDocuments( CmsBag category, params int[] ids )
        {
            CmsBag docs = category.Bag( "SI_DOCUMENTS" );
            docs["SI_TOTAL"] = ids.Length;
            for ( int i = 0; i < ids.Length; i++ )
                docs[( i + 1 ).ToString()] = ids[i];
        }

        #endregion
    }
}
