using System;
using System.IO;
using System.Text.RegularExpressions;

namespace ProvidersSite
{
    /// <summary>
    /// Hosts the site in ASP.NET in this process and prints the HTML of each request: a logon, the first and a later
    /// page of a grid, a sorted grid, the folder tree and the category tree.
    /// </summary>
    static class Program
    {
        static int Main()
        {
            string siteDir = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "site" );
            SiteHost site = SiteHost.Start( siteDir );
            Console.WriteLine( site.Seed() );
            Show( "GET Logon.aspx?user=alice&password=wrong", site.Get( "Logon.aspx?user=alice&password=wrong" ) );
            Show( "GET Logon.aspx?user=alice&password=alice-pw", site.Get( "Logon.aspx?user=alice&password=alice-pw" ) );
            string grid = Show( "GET Grid.aspx", site.Get( "Grid.aspx" ) );
            grid = Show( "POST Grid.aspx (grid: Page$3)", site.PostBack( "Grid.aspx", grid, "grid", "Page$3" ) );
            Show( "POST Grid.aspx (grid: Sort$SI_ID)", site.PostBack( "Grid.aspx", grid, "grid", "Sort$SI_ID" ) );
            Show( "GET Folders.aspx", site.Get( "Folders.aspx" ) );
            Show( "GET Categories.aspx", site.Get( "Categories.aspx" ) );

            // the membership provider
            Show( "GET User.aspx?name=alice", site.Get( "User.aspx?name=alice" ) );
            site.ForgetSession();
            Console.WriteLine( "(the browser starts a new session; it keeps the cookies " + string.Join( ", ", site.Cookies.Keys ) + ")" );
            string byId = "User.aspx?id=" + site.UserId( "alice" );
            Show( "GET " + byId, site.Get( byId ) );
            Show( "GET FindUsers.aspx?match=a&page=1&size=2", site.Get( "FindUsers.aspx?match=a&page=1&size=2" ) );
            Show( "GET Password.aspx?user=alice&old=wrong&new=alice-new", site.Get( "Password.aspx?user=alice&old=wrong&new=alice-new" ) );
            Show( "GET Password.aspx?user=alice&old=alice-pw&new=alice-new", site.Get( "Password.aspx?user=alice&old=alice-pw&new=alice-new" ) );
            Show( "GET Logon.aspx?user=alice&password=alice-pw", site.Get( "Logon.aspx?user=alice&password=alice-pw" ) );
            Show( "GET Logon.aspx?user=alice&password=alice-new", site.Get( "Logon.aspx?user=alice&password=alice-new" ) );
            Show( "GET Settings.aspx", site.Get( "Settings.aspx" ) );
            Show( "GET Logoff.aspx", site.Get( "Logoff.aspx" ) );
            Show( "GET User.aspx?name=alice", site.Get( "User.aspx?name=alice" ) );
            SiteHost badSite = SiteHost.StartWithSetting( siteDir, "tokenExpiry", "soon" );
            Show( "GET Settings.aspx (web.config with tokenExpiry=\"soon\")", badSite.Get( "Settings.aspx" ) );
            return 0;
        }

        /// <summary>
        /// prints a response without its scripts and blank lines, long hidden values and resource URLs cut short; of an
        /// error page only the exception and its message
        /// </summary>
        static string Show( string request, string html )
        {
            Match error = Regex.Match( html, "<h1>(.*)</h1>\\s*<h2 class=\"exceptionMessage\">(.*)</h2>" );
            if ( error.Success )
            {
                Console.WriteLine( "===== " + request + "\n(error page) " + error.Groups[1].Value + ": " + error.Groups[2].Value );
                return html;
            }
            string shown = Regex.Replace( html, "<script[^>]*>.*?</script>\\s*", "", RegexOptions.Singleline );
            shown = Regex.Replace( shown, "(value=\"|WebResource.axd\\?)([^\"]{16})[^\"]{8,}", "$1$2..." );
            Console.WriteLine( "===== " + request );
            Console.WriteLine( Regex.Replace( shown, "\\n\\s*\\n", "\n" ).Trim() );
            return html;
        }
    }
}
