/*
 * Tests the data-source pages of the example site through HTML alone. xUnit builds a new instance
 * for each test, so the field initializer starts a fresh SiteHost over the "site" folder next to
 * the test binaries, and the constructor seeds it and logs on as alice. Each test then fetches
 * pages with Get or PostBack and parses the returned markup with the two regex helpers. Column
 * reads a grid's cells by column index, and TreeNodes reads each tree node's position, title and
 * text.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ProvidersSite;
using Xunit;

namespace Providers.Tests
{
    /// <summary>the data sources in ASP.NET, through the example's pages, each test on a fresh site and CMS</summary>
    public class DataSourceTests
    {
        /// <summary>
        /// field initializers run before the constructor body, so the site is already started when
        /// Seed is called
        /// </summary>
        readonly SiteHost m_site = SiteHost.Start( Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "site" ) );

        public DataSourceTests()
        {
            m_site.Seed();
            // asserting here makes a failed logon stop the test in setup rather than show up later
            // as a wrong grid or tree
            Assert.Contains( "Logged on as alice", m_site.Get( "Logon.aspx?user=alice&password=alice-pw" ) );
        }

        /// <summary>the grid's cells of a column, row by row</summary>
        static string[] Column( string html, int index )
        {
            // only rows made wholly of td cells without nested tags match, so header rows of th
            // cells and pager rows whose cells hold links are skipped; e.g.
            // "<tr><td>7</td><td>Audit</td></tr>" with index 1 gives "Audit", and an index past
            // the row's cells throws
            return Regex.Matches( html, "<tr>\\s*((?:<td>[^<]*</td>)+)\\s*</tr>" ).Cast<Match>()
                .Select( row => Regex.Matches( row.Groups[1].Value, "<td>([^<]*)</td>" )[index].Groups[1].Value ).ToArray();
        }

        static string[] TreeNodes( string html )
        {
            // each node becomes "position title text", the position taken from the id: id
            // tree_0_1_txt with title FavoritesFolder and text alice gives "0_1 FavoritesFolder
            // alice"
            return Regex.Matches( html, "id=\"tree_([0-9_]+)_txt\" title=\"([^\"]*)\"[^>]*>([^<]*)<" ).Cast<Match>()
                .Select( m => m.Groups[1].Value + " " + m.Groups[2].Value + " " + m.Groups[3].Value ).ToArray();
        }

        [Fact]
        public void GridShowsThePagesOfTheQueryWithTheirColumns()
        {
            string first = m_site.Get( "Grid.aspx" );
            // five rows a page and two on the last, as LastPageHoldsTheRemainingRows shows, make
            // three pages, so the pager links to Page$3 but not to Page$4
            Assert.Equal( new[] { "Audit", "Budget", "Customers", "Forecast", "Invoices" }, Column( first, 1 ) );
            Assert.Contains( ">SI_PROCESSINFO.SI_RECORD_FORMULA</a>", first );
            Assert.Contains( "Page$3", first );
            Assert.DoesNotContain( "Page$4", first );
            // posts back as the grid's pager link would, with the grid as event target and Page$2
            // as argument
            string later = m_site.PostBack( "Grid.aspx", first, "grid", "Page$2" );
            Assert.Equal( new[] { "Margins", "Orders", "Payroll", "Regions", "Returns" }, Column( later, 1 ) );
        }

        [Fact]
        public void GridSortsOnTheColumnClicked()
        {
            string sorted = m_site.PostBack( "Grid.aspx", m_site.Get( "Grid.aspx" ), "grid", "Sort$SI_ID" );
            string[] ids = Column( sorted, 0 );
            Assert.Equal( 5, ids.Length );
            // the ids are compared as numbers, so "10" after "9" counts as sorted
            Assert.Equal( ids.OrderBy( int.Parse ), ids );
            Assert.Equal( "Orders", Column( sorted, 1 )[0] );
        }

        [Fact]
        public void FolderTreeShowsHomeThenTheUsersFoldersAndTheRootFolder()
        {
            string[] nodes = TreeNodes( m_site.Get( "Folders.aspx" ) );
            // the home node always comes first at position 0, with the root folder's content
            // further down and alice's own folders as its next siblings
            Assert.Equal( "0 HomeNode Home", nodes[0] );
            Assert.Contains( "0_0_0_0 Folder Archive", nodes );
            Assert.Contains( "0_0_0_0_0 CrystalReport Customers", nodes );
            Assert.Contains( "0_1 FavoritesFolder alice", nodes );
            Assert.Contains( "0_2 Inbox alice", nodes );
        }

        [Fact]
        public void CategoryTreeListsTheDocumentsFiledInEachCategory()
        {
            string[] nodes = TreeNodes( m_site.Get( "Categories.aspx" ) );
            Assert.Equal( new[] { "0 Folder Categories", "0_0 Category Company", "0_0_0 Category Quarterly",
                "0_0_0_0 CrystalReport Orders", "0_0_0_1 CrystalReport Margins", "0_0_1 CrystalReport Budget",
                "1 PersonalCategory alice's picks" }, nodes );
        }

        [Fact]
        public void LastPageHoldsTheRemainingRows()
        {
            Assert.Equal( new[] { "Stock", "Suppliers" }, Column( m_site.Get( "Grid.aspx?page=3" ), 1 ) );
        }

        [Fact]
        public void PagePastTheEndShowsTheLastPage()
        {
            // a page number past the end is clamped to the last page rather than giving an empty
            // grid
            Assert.Equal( new[] { "Stock", "Suppliers" }, Column( m_site.Get( "Grid.aspx?page=9" ), 1 ) );
        }

        [Fact]
        public void PostbackPagesFromTheStateKeptInViewState()
        {
            string first = m_site.Get( "Grid.aspx" );
            // a report added after the first page was served, which sorts before every other name
            m_site.AddReport( "Aardvark" );
            // the page boundaries came with the first page: page 3 still starts at Stock
            Assert.Equal( new[] { "Stock", "Suppliers" }, Column( m_site.PostBack( "Grid.aspx", first, "grid", "Page$3" ), 1 ) );
            // a fresh GET does see the new row, which pushes every row down by one, so page 3 now
            // starts at Returns
            Assert.Equal( new[] { "Returns", "Stock", "Suppliers" }, Column( m_site.Get( "Grid.aspx?page=3" ), 1 ) );
        }

        [Fact]
        public void AWhereClauseWithATopLevelOrPages()
        {
            // the OR sits at the top level of the WHERE clause, and page 2 still matches that of
            // the default grid
            const string page = "Grid.aspx?page=2&select=SELECT+SI_ID,+SI_NAME+FROM+CI_INFOOBJECTS+WHERE+SI_KIND='CrystalReport'+OR+SI_NAME='Sales'+ORDER+BY+SI_NAME";
            Assert.Equal( new[] { "Margins", "Orders", "Payroll", "Regions", "Returns" }, Column( m_site.Get( page ), 1 ) );
        }

        [Fact]
        public void AGridOrderedByADatePagesInThatOrder()
        {
            foreach ( string name in new[] { "T1", "T2", "T3", "T4", "T5", "T6", "T7" } )
            {
                // the short pause keeps creation times apart, so ordering by SI_CREATION_TIME
                // gives one fixed order
                System.Threading.Thread.Sleep( 2 );
                m_site.AddReport( name );
            }
            const string page = "Grid.aspx?page=2&select=SELECT+SI_ID,+SI_NAME,+SI_CREATION_TIME+FROM+CI_INFOOBJECTS+WHERE+SI_NAME+LIKE+'T%25'+ORDER+BY+SI_CREATION_TIME";
            // seven rows at five a page leave T6 and T7 for page 2, and with DESC page 2 holds the
            // two oldest, T2 then T1
            Assert.Equal( new[] { "T6", "T7" }, Column( m_site.Get( page ), 1 ) );
            Assert.Equal( new[] { "T2", "T1" }, Column( m_site.Get( page + "+DESC" ), 1 ) );
        }

        [Fact]
        public void SortIsRefusedForATopQuery()
        {
            // paging is off, so all eight rows that TOP allows show on one page
            const string page = "Grid.aspx?paging=off&select=SELECT+TOP+8+SI_ID,+SI_NAME+FROM+CI_INFOOBJECTS+WHERE+SI_KIND='CrystalReport'+ORDER+BY+SI_NAME";
            string html = m_site.Get( page );
            Assert.Equal( new[] { "Audit", "Budget", "Customers", "Forecast", "Invoices", "Margins", "Orders", "Payroll" }, Column( html, 1 ) );
            // a sort postback on this grid shows the exception's name in the response
            Assert.Contains( "NotSupportedException", m_site.PostBack( page, html, "grid", "Sort$SI_ID" ) );
        }
    }
}
