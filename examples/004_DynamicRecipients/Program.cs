/*
 * Stores recipient tables as report files in CmsServer, logs on, loads the Crystal Reports data
 * provider by assembly and type name, and reads recipients through it for a series of contexts.
 * Print is the shared read loop. It turns each failure into a printed line, so every case runs in
 * turn. A report must be put before any context names its ID. The same provider is used both
 * before and after Close, and its answers are printed each time.
 */
using System;
using System.Data;
using System.Globalization;
using System.Text;
using BusinessObjects.Publisher.DynamicRecipients;
using BusinessObjects.Publisher.DynamicRecipients.CrystalReports;
using BusinessObjects.Publisher.DynamicRecipients.Internal;
using Cms;
using CrystalDecisions.Enterprise;

namespace DynamicRecipients
{
    /// <summary>
    /// Does the publisher's part: puts recipient reports into the stand-in CMS, loads the report provider by name and
    /// reads the recipients of a publication with and without a filter.
    /// </summary>
    class Program
    {
        /// <summary>
        /// The first line of this table names the columns, some with suffixes after colons. Five
        /// rows follow, each ending in a newline, and carl's Score field is left empty.
        /// </summary>
        const string Recipients = "Sheet1_.UserName,Sheet1_.Email,Sheet1_.Score:number,Sheet1_.Region::group\n"
            + "user1,user1@example.com,3,North\nuser10,user10@example.com,7.5,South\nanna,anna@example.com,4,North\n"
            + "buser1x,b@example.com,1,East\ncarl,carl@example.com,,West\n";

        /// <summary>
        /// An id of 0 leaves the ID to Commit, while any other id is set before Commit, so
        /// PutReport(2755, ...) makes document 2755. The ID is read back after Commit, and the
        /// file, named after the report plus ".rpt", holds the table as UTF-8.
        /// </summary>
        static int PutReport( int id, string name, string table )
        {
            CmsBag report = CmsServer.Instance.New( "CrystalReport", CmsServer.RootFolder );
            if ( id != 0 )
                report["SI_ID"] = id;
            report["SI_NAME"] = name;
            CmsServer.Instance.Commit( report );
            id = Convert.ToInt32( report["SI_ID"] );
            CmsServer.Instance.PutFile( id, name + ".rpt", Encoding.UTF8.GetBytes( table ) );
            return id;
        }

        /// <summary>
        /// Reads every recipient for one context and prints each row's values joined by " | ". An
        /// exception from GetRecipients or from a read is printed with the title and skips Close,
        /// so the remaining cases still run.
        /// </summary>
        static void Print( string title, IDataProvider provider, DataProviderContext context )
        {
            try
            {
                IUREDataReader rows = provider.GetRecipients( context );
                Console.WriteLine( title + ": " + rows.RecordsAffected + " rows" );
                while ( rows.Read() )
                {
                    object[] values = new object[rows.FieldCount];
                    rows.GetValues( values );
                    Console.WriteLine( "  " + string.Join( " | ", values ) );
                }
                rows.Close();
            }
            catch ( Exception e )
            {
                Console.WriteLine( title + ": error: " + e.Message );
            }
        }

        static void Main( string[] args )
        {
            CultureInfo en = new CultureInfo( "en-US" );
            int report = PutReport( 0, "Recipients", Recipients );
            EnterpriseSession session = new SessionMgr().Logon( "Administrator", "", "localhost", "secEnterprise" );

            IDataProvider provider = DataProviderFactory.GetDataProvider( "BusinessObjects.Publisher.DynamicRecipients.CRDataProvider",
                "BusinessObjects.Publisher.DynamicRecipients.CrystalReports.CRDataProvider" );
            ( (CRDataProvider)provider ).FetchSize = 2;
            try
            {
                // Asks for an assembly that cannot be found. The handler prints the inner
                // exception's type, so it relies on the PublishingException carrying one.
                DataProviderFactory.GetDataProvider( "NoSuchAssembly", "NoSuchAssembly.Provider" );
            }
            catch ( PublishingException e )
            {
                Console.WriteLine( "provider NoSuchAssembly.Provider: error: " + e.Message + " (" + e.InnerException.GetType().Name + ")" );
            }
            Console.WriteLine( "provider: " + provider.GetType().FullName + ", sources: " + ( provider.GetSources( null ) ?? (object)"none" ) );

            IUREDataReader first = provider.GetRecipients( new DataProviderContext( report, session, null, en ) );
            foreach ( DataRow column in first.GetSchemaTable().Rows )
                Console.WriteLine( "column " + column["ColumnOrdinal"] + ": " + column["ColumnName"] + " " + column["DataType"] + "(" + column["ColumnSize"] + ")" );
            try
            {
                // Reads a value before any Read, so the reader's error for a missing current row
                // is what gets printed.
                first.GetValue( 1 );
            }
            catch ( Exception e )
            {
                Console.WriteLine( "value before the first row: error: " + e.Message );
            }

            Print( "filter user1 on UserName", provider, new DataProviderContext( report, session, new RecipientFilter( "Sheet1_.UserName", "user1" ), en ) );
            RecipientFilter two = new RecipientFilter( "Sheet1_.UserName", "a" );
            two.ParameterNames.Add( "Sheet1_.Region" );
            Print( "filter a on UserName or Region", provider, new DataProviderContext( report, session, two, en ) );
            // Passes a filter value of a single space, and its result is printed as the unfiltered
            // case.
            Print( "no filter", provider, new DataProviderContext( report, session, new RecipientFilter( "Sheet1_.UserName", " " ), en ) );
            Print( "filter nobody on UserName", provider, new DataProviderContext( report, session, new RecipientFilter( "Sheet1_.UserName", "nobody" ), en ) );
            Console.WriteLine( "keep alive: " + provider.KeepAlive() );
            provider.Close();
            // KeepAlive is asked again after Close, and the closed provider then serves the error
            // cases below.
            Console.WriteLine( "keep alive after close: " + provider.KeepAlive() );

            Print( "report 999999", provider, new DataProviderContext( 999999, session, null, en ) );
            Print( "folder " + CmsServer.RootFolder, provider, new DataProviderContext( CmsServer.RootFolder, session, null, en ) );
            // The first line of this table starts with '?' and names Region, while the next one
            // starts with '!'. Each is read as its own report.
            int prompts = PutReport( 0, "Prompts", "?Region\nSheet1_.UserName\nuser1\n" );
            Print( "report with a parameter", provider, new DataProviderContext( prompts, session, null, en ) );
            int logon = PutReport( 0, "Logon", "!dbreader\nSheet1_.UserName\nuser1\n" );
            Print( "report with a database logon", provider, new DataProviderContext( logon, session, null, en ) );
            provider.Close();

            Console.WriteLine( "CRDataProvider.Main on document 2755:" );
            // Document 2755 must exist before CRDataProvider.Main runs on it, so it is put with
            // that fixed ID and the first table.
            PutReport( 2755, "Sheet1", Recipients );
            CRDataProvider.Main( args );
        }
    }
}
