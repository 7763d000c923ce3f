/*
 * Tests CRDataProvider, loaded by name through DataProviderFactory. Each test stores a
 * CrystalReport in the CMS whose report.rpt file holds a text table: a header of field names with
 * optional type suffixes, then comma-separated rows. Recipients are read through an
 * IUREDataReader, optionally narrowed by a RecipientFilter. The tests cover column metadata and
 * typed reads, cursor moves, filter matching, keeping the report open or refreshing it, and error
 * texts. Reader columns are numbered from 1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using BusinessObjects.Publisher.DynamicRecipients;
using BusinessObjects.Publisher.DynamicRecipients.CrystalReports;
using BusinessObjects.Publisher.DynamicRecipients.Internal;
using Cms;
using CrystalDecisions.Enterprise;
using Xunit;

public class DynamicRecipientsTests
{
    /// <summary>
    /// Five rows. The ":number" suffix makes Score a double column. carl has an empty score, and
    /// o"brien holds a quote character.
    /// </summary>
    const string Table = "Sheet1_.UserName,Sheet1_.Email,Sheet1_.Score:number,Sheet1_.Region::group\n"
        + "user1,user1@example.com,3,North\nuser10,user10@example.com,7.25,South\nanna,anna@example.com,4,North\n"
        + "o\"brien,ob@example.com,1,East\ncarl,carl@example.com,,West\n";

    static readonly EnterpriseSession Session = new SessionMgr().Logon( "Administrator", "", "localhost", "secEnterprise" );
    static readonly CultureInfo En = new CultureInfo( "en-US" );

    /// <summary>
    /// Commits the new report first so it gets an SI_ID, then stores the table text as its
    /// report.rpt file under that id.
    /// </summary>
    static int PutReport( string table )
    {
        CmsBag report = CmsServer.Instance.New( "CrystalReport", CmsServer.RootFolder );
        CmsServer.Instance.Commit( report );
        int id = Convert.ToInt32( report["SI_ID"] );
        CmsServer.Instance.PutFile( id, "report.rpt", Encoding.UTF8.GetBytes( table ) );
        return id;
    }

    static IDataProvider Load()
    {
        return DataProviderFactory.GetDataProvider( "BusinessObjects.Publisher.DynamicRecipients.CRDataProvider",
            "BusinessObjects.Publisher.DynamicRecipients.CrystalReports.CRDataProvider" );
    }

    /// <summary>
    /// Filters on the value over the given fields. It returns column 1, the user name, of every row
    /// read.
    /// </summary>
    static List<string> Names( IDataProvider provider, int report, string value, params string[] fields )
    {
        RecipientFilter filter = new RecipientFilter();
        filter.ParameterValue = value;
        foreach ( string f in fields )
            filter.ParameterNames.Add( f );
        IUREDataReader rows = provider.GetRecipients( new DataProviderContext( report, Session, filter, En ) );
        List<string> names = new List<string>();
        while ( rows.Read() )
            names.Add( rows.GetString( 1 ) );
        return names;
    }

    [Fact]
    public void LoadsTheProviderByName()
    {
        Assert.IsType<CRDataProvider>( Load() );
        // An unloadable assembly raises DataProviderClassNotFound, with the class name as its
        // message and the load failure kept as its inner exception.
        PublishingException e = Assert.Throws<PublishingException.DataProviderClassNotFound>(
            () => DataProviderFactory.GetDataProvider( "NoSuchAssembly", "NoSuchAssembly.Provider" ) );
        Assert.Equal( "NoSuchAssembly.Provider", e.Message );
        Assert.NotNull( e.InnerException );
    }

    [Fact]
    public void ReadsTheFilteredRecipientsOfAReport()
    {
        CRDataProvider provider = (CRDataProvider)Load();
        provider.FetchSize = 2;
        IUREDataReader rows = provider.GetRecipients( new DataProviderContext( PutReport( Table ), Session,
            new RecipientFilter( "Sheet1_.UserName", "user1" ), En ) );
        Assert.Equal( 2, rows.RecordsAffected );
        Assert.Equal( 4, rows.FieldCount );
        Assert.Equal( new[] { "{Sheet1_.UserName}", "{Sheet1_.Email}", "{Sheet1_.Score}", "{Sheet1_.Region}" },
            new[] { rows.GetName( 1 ), rows.GetName( 2 ), rows.GetName( 3 ), rows.GetName( 4 ) } );
        DataTable schema = rows.GetSchemaTable();
        // DataTable rows count from 0, so schema row 2 is Score, the third column.
        Assert.Equal( "Double", schema.Rows[2]["DataType"] );
        Assert.Equal( 3, rows.GetOrdinal( "Sheet1_.Score" ) );
        Assert.Equal( typeof( double ), rows.GetFieldType( 3 ) );

        Assert.True( rows.Read() );
        Assert.Equal( "user1", rows.GetString( 1 ) );
        // The double 3 reads as the string "3.0" and as the integer 3.
        Assert.Equal( "3.0", rows.GetString( 3 ) );
        Assert.Equal( 3, rows.GetInt32( 3 ) );
        Assert.Equal( "North", rows[4] );
        // A column is found by its name without braces, although GetName returns it in braces.
        Assert.Equal( "North", rows["Sheet1_.Region"] );
        Assert.True( rows.Read() );
        Assert.Equal( 7.25, rows.GetDouble( 3 ) );
        Assert.Equal( "7.25", rows.GetString( 3 ) );
        Assert.False( rows.Read() );
        // After Read returns false past the last row, MovePrevious steps back to user10, and
        // MoveTo(-2) reaches user1.
        Assert.True( rows.MovePrevious() );
        Assert.Equal( "user10", rows.GetValue( 1 ) );
        Assert.True( rows.MoveTo( -2 ) );
        Assert.Equal( "user1", rows.GetValue( 1 ) );
        rows.Close();
    }

    [Fact]
    public void KeepsTheReportOpenUntilClosed()
    {
        IDataProvider provider = Load();
        // The provider is kept alive only while a report is open: false before GetRecipients, true
        // after it, false again after Close.
        Assert.False( provider.KeepAlive() );
        provider.GetRecipients( new DataProviderContext( PutReport( Table ), Session, null, En ) );
        Assert.True( provider.KeepAlive() );
        Assert.Null( provider.GetSources( null ) );
        provider.Close();
        Assert.False( provider.KeepAlive() );
    }

    [Fact]
    public void ErrorTextsComeFromTheProvidersResources()
    {
        IDataProvider provider = Load();
        Func<int, string> error = id => Assert.ThrowsAny<Exception>(
            () => provider.GetRecipients( new DataProviderContext( id, Session, null, En ) ) ).Message;
        // Error texts from the provider's resources. An unknown report id names that id.
        Assert.Equal( "The report 999999 was not found.", error( 999999 ) );
        // A table whose first line starts with "?" produces a parameter error. Its text ends by
        // naming the parameter, Region.
        string parameter = error( PutReport( "?Region\nSheet1_.UserName\nann\n" ) );
        Assert.StartsWith( "A parameter of the report has no valid value", parameter );
        Assert.EndsWith( "Missing parameter values: Region.", parameter );
        Assert.StartsWith( "The report could not log on to its database", error( PutReport( "!dbreader\nSheet1_.UserName\nann\n" ) ) );
    }

    [Fact]
    public void FilterRules()
    {
        IDataProvider provider = Load();
        int report = PutReport( Table );
        // "USER1*" matches user1 and user10: case is ignored and * is a wildcard. The next line
        // ignores braces and case in the field name, and "*0" matches only user10.
        Assert.Equal( new[] { "user1", "user10" }, Names( provider, report, "USER1*", "Sheet1_.UserName" ) );
        Assert.Equal( new[] { "user10" }, Names( provider, report, "*0", "{sheet1_.username}" ) );
        Assert.Equal( new[] { "o\"brien" }, Names( provider, report, "o\"b", "Sheet1_.UserName" ) );
        // A plain value matches inside any of the listed fields. Here "a" matches anna, carl and,
        // through the region East, o"brien.
        Assert.Equal( new[] { "anna", "o\"brien", "carl" }, Names( provider, report, "a", "Sheet1_.UserName", "Sheet1_.Region" ) );
        Assert.Equal( new[] { "user1", "anna" }, Names( provider, report, "north", "Sheet1_.Region" ) );
        // A blank value does not filter, and neither does a field the table lacks; both return all
        // five rows.
        Assert.Equal( 5, Names( provider, report, "  ", "Sheet1_.UserName" ).Count );
        Assert.Equal( 5, Names( provider, report, "user1", "Sheet1_.NoSuchField" ).Count );
        Assert.Empty( Names( provider, report, "nobody", "Sheet1_.UserName" ) );
    }

    [Fact]
    public void ReusesTheOpenReportAndRefreshesItsRowsOnRequest()
    {
        CRDataProvider provider = (CRDataProvider)Load();
        int report = PutReport( Table );
        Assert.Equal( 5, Names( provider, report, "" ).Count );
        // Adds a sixth row to the stored file. The next GetRecipients still reports five, because
        // the provider reuses the report it has open. Setting NeedRefresh makes it read the file
        // again.
        CmsServer.Instance.PutFile( report, "report.rpt", Encoding.UTF8.GetBytes( Table + "dora,d@example.com,2,South\n" ) );
        IUREDataReader rows = provider.GetRecipients( new DataProviderContext( report, Session, null, En ) );
        Assert.Equal( 5, rows.RecordsAffected );
        Assert.Equal( 4, rows.FieldCount );
        provider.NeedRefresh = true;
        Assert.Equal( 6, Names( provider, report, "" ).Count );
    }

    [Fact]
    public void ReadingOffARowOrAnUnknownColumnFails()
    {
        IUREDataReader rows = Load().GetRecipients( new DataProviderContext( PutReport( Table ), Session, null, En ) );
        // Before the first Read the reader is on no row, so GetValue fails.
        Assert.Equal( "The result set is not on a row.", Assert.ThrowsAny<Exception>( () => rows.GetValue( 1 ) ).Message );
        Assert.Equal( "Invalid column: nope", Assert.ThrowsAny<Exception>( () => rows.GetOrdinal( "nope" ) ).Message );
        rows.Read();
        // Column 1 holds text, so reading it as a double fails with the data type message.
        Assert.Equal( "The value cannot be read as the requested data type.", Assert.ThrowsAny<Exception>( () => rows.GetDouble( 1 ) ).Message );
    }
}
