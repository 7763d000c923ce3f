/*
 * Tests the wizard's archive target, ImportWizardExport, and its archive source,
 * ImportWizardImport. Export logs the target on with a connection string naming the CMS, user,
 * password and BIAR path. It then adds the tree's interface and exports, while a Listener records
 * each processed object. The source tests log on to such an archive and query it by ProgID, folder
 * id and restriction. They also count what a folder holds, and show that the source follows a new
 * logon and changes in the CMS.
 */
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using BusinessObjects.Enterprise.Biar;
using CrystalDecisions.Enterprise;
using Xunit;

public class WizardTests
{
    /// <summary>
    /// Records "id code" for each processed object, so a test can compare the calls with the tree's
    /// order.
    /// </summary>
    class Listener : ISEnterpriseExportListener
    {
        public readonly List<string> Heard = new List<string>();

        public void Processed( ISInfoObject infoObject, CeExportSuccessCode code, CeExportIncompleteReason reason, string message, int newID )
        {
            Heard.Add( infoObject.ID + " " + code );
        }
    }

    /// <summary>
    /// GetObjects takes a collector; these tests read only its return value, so the collector has
    /// no members.
    /// </summary>
    class Collector : ISEnterpriseImportCollector
    {
    }

    /// <summary>Outer > Sales > Q1 (with a file), Q2, written to an archive by the wizard's target, logged on to the CMS named</summary>
    static string Export( out InfoObjects tree, out Listener listener, string cms = "localhost" )
    {
        InfoObject outer;
        tree = TestCms.Tree( out outer, "content" );
        string biar = TestCms.NewPath( ".biar" );
        CeEnterpriseVersion version = CeEnterpriseVersion.cmsBI20000;
        ImportWizardExport target = new ImportWizardExport();
        Assert.True( target.Logon( "APS=" + cms + ";USER=Administrator;PWD=;BIAR=" + biar, ref version ) );
        target.Add( tree.Interface );
        target.Export( CeExportMode.ceExportDefault, listener = new Listener() );
        target.Add( null );
        return biar;
    }

    static string[] Titles( ISInfoObjects objects )
    {
        // Sorted by title so assertions do not depend on the order the source returns.
        return new InfoObjects( objects ).Cast<InfoObject>().Select( o => o.Title ).OrderBy( t => t ).ToArray();
    }

    [Fact]
    public void TheTargetWritesTheObjectsItIsGivenToAnArchive()
    {
        InfoObjects tree;
        Listener listener;
        string biar = Export( out tree, out listener );
        // Each of the three tree objects is reported once as succeeded, in tree order.
        Assert.Equal( tree.Cast<InfoObject>().Select( o => o.ID + " ceExportSucceeded" ), listener.Heard );
        using ( ZipArchive zip = ZipFile.OpenRead( biar ) )
            Assert.Equal( new[] { "version.info", tree[2].CUID + ".001", "BusinessObjects.xml" }, zip.Entries.Select( e => e.FullName ) );

        CeEnterpriseVersion version = CeEnterpriseVersion.cmsVersion115;
        // This connection string has no PWD key, and the logon fails. The version still comes back
        // as cmsBI20000, although cmsVersion115 went in.
        Assert.False( new ImportWizardExport().Logon( "APS=localhost;USER=Administrator;BIAR=" + TestCms.NewPath( ".biar" ), ref version ) );
        Assert.Equal( CeEnterpriseVersion.cmsBI20000, version );
    }

    [Fact]
    public void TheSourceListsTheArchivedObjectsWithTheirFiles()
    {
        InfoObjects tree;
        Listener listener;
        string biar = Export( out tree, out listener );
        ImportWizardImport source = new ImportWizardImport();
        CeEnterpriseVersion version;
        Assert.True( source.Logon( "APS=localhost;USER=Administrator;PWD=;BIAR=" + biar, out version ) );
        Assert.Equal( CeEnterpriseVersion.cmsBI20000, version );

        Assert.Contains( "Sales", Titles( source.GetObjects( "CrystalEnterprise.Folder", true, -1, null, new Collector() ) ) );
        // Lists the Txt objects whose folder is Sales's archived ID, then picks Q1 from the list
        // by its CUID.
        InfoObjects documents = new InfoObjects( source.GetObjects( "CrystalEnterprise.Txt", false, tree[1].ID, null, new Collector() ) );
        Assert.Equal( new[] { "Q1", "Q2" }, Titles( documents.Interface ) );
        InfoObject q1 = documents[tree[2].CUID];
        // The listed Q1's file content can be read from the server under Q1's ID.
        Assert.Equal( "content", System.Text.Encoding.UTF8.GetString( Cms.CmsServer.Instance.GetFile( q1.ID, q1.Files[1].Name ) ) );
        int reports, shortcuts;
        // Sales holds two reports, Q1 and Q2, and no shortcuts.
        source.get_NumObjectsInFolder( tree[1].ID, null, out reports, out shortcuts );
        Assert.Equal( new[] { 2, 0 }, new[] { reports, shortcuts } );

        // the same source logged on to another archive lists that archive's objects
        InfoObjects other;
        // Logging the same source on again switches it to a second, freshly exported archive.
        Assert.True( source.Logon( "APS=localhost;USER=Administrator;PWD=;BIAR=" + Export( out other, out listener ), out version ) );
        Assert.Equal( new[] { "Q1", "Q2" }, Titles( source.GetObjects( "CrystalEnterprise.Txt", false, other[1].ID, null, new Collector() ) ) );
    }

    [Fact]
    public void TheSourceCountsThePackagesOfAFolderAndTheirComponents()
    {
        InfoObject outer;
        InfoObjects tree = TestCms.Tree( out outer );
        InfoObject package = TestCms.Add( tree, "ObjectPackage", "Monthly", tree[1] );
        package.Properties.Add( "SI_PACKAGE_COMPONENTS", null ).Properties.Add( "SI_TOTAL", 3 );
        TestCms.Add( tree, "Txt", "Q3", tree[1] );
        string biar = TestCms.NewPath( ".biar" );
        TestCms.Engine.ExportToXML( tree, biar, BiarOptions.INCLUDE_FRS_FILES );
        ImportWizardImport source = new ImportWizardImport();
        CeEnterpriseVersion version;
        source.Logon( "APS=localhost;USER=Administrator;PWD=;BIAR=" + biar, out version );

        source.GetObjects( "CrystalEnterprise.FolderContents", true, tree[1].ID, null, new Collector() );
        int packages, components;
        source.get_NumObjectPackagesInFolder( tree[1].ID, out packages, out components );
        Assert.Equal( new[] { 1, 3 }, new[] { packages, components } );
    }

    [Fact]
    public void TheSourceAppliesARestriction()
    {
        InfoObjects tree;
        Listener listener;
        string biar = Export( out tree, out listener );
        ImportWizardImport source = new ImportWizardImport();
        CeEnterpriseVersion version;
        source.Logon( "APS=localhost;USER=Administrator;PWD=;BIAR=" + biar, out version );

        // The CUID restriction picks Q2 alone out of all archived Txt objects.
        Assert.Equal( new[] { "Q2" }, Titles( source.GetObjects( "CrystalEnterprise.Txt", true, -1, "SI_CUID = '" + tree[3].CUID + "'", new Collector() ) ) );
        // Sales holds no subfolder, so excluding folders leaves Q1 and Q2.
        Assert.Equal( new[] { "Q1", "Q2" }, Titles( source.GetObjects( "CrystalEnterprise.FolderContents", true, tree[1].ID,
            "SI_PROGID != CrystalEnterprise.Folder", new Collector() ) ) );

        // on a CMS that does not hold the folder, the parent is known by the archived CUID alone
        global::Cms.CmsServer.Instance.Delete( tree[1].ID );
        // Sales no longer exists in the CMS, yet the restriction on the archived parent CUID still
        // finds both documents.
        Assert.Equal( new[] { "Q1", "Q2" }, Titles( source.GetObjects( "CrystalEnterprise.Txt", true, -1, "SI_PARENT_CUID = '" + tree[1].CUID + "'", new Collector() ) ) );

        // on a CMS that holds none of them, the objects count their children as the archive holds them
        global::Cms.CmsServer.Instance.Delete( tree[2].ID );
        global::Cms.CmsServer.Instance.Delete( tree[3].ID );
        // Logs on again after the deletes. Then Sales counts its two archived children, and Q1 and
        // Q2 have none.
        source.Logon( "APS=localhost;USER=Administrator;PWD=;BIAR=" + biar, out version );
        Assert.Equal( new[] { "Sales" }, Titles( source.GetObjects( "CrystalEnterprise.Folder", true, -1, "SI_CHILDREN > 0", new Collector() ) ) );
        Assert.Empty( Titles( source.GetObjects( "CrystalEnterprise.Txt", true, -1, "SI_CHILDREN > 0", new Collector() ) ) );
    }

    [Fact]
    public void ALogonKeyIsFoundOnlyAsAWholeKey()
    {
        InfoObjects tree;
        Listener listener;
        // The APS value BIARHOST contains the text BIAR. The archive is still written to the BIAR
        // path, so the key is not matched inside another value.
        Assert.True( System.IO.File.Exists( Export( out tree, out listener, "BIARHOST" ) ) );
    }
}
