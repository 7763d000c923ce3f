using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using BusinessObjects.Enterprise.Biar;
using CrystalDecisions.Enterprise;
using Xunit;

public class WizardTests
{
    /// <summary>
    /// Records "&lt;id&gt; &lt;code&gt;" for every object the target reports, in the order
    /// reported.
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
    /// The source only needs some collector instance. Nothing here is called on it.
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
        // The logon string carries the CMS, an empty PWD and the archive path under BIAR. The
        // version passed by ref is set by Logon.
        Assert.True( target.Logon( "APS=" + cms + ";USER=Administrator;PWD=;BIAR=" + biar, ref version ) );
        target.Add( tree.Interface );
        target.Export( CeExportMode.ceExportDefault, listener = new Listener() );
        target.Add( null );
        return biar;
    }

    static string[] Titles( ISInfoObjects objects )
    {
        // Titles are sorted so the assertions do not depend on the order in which the source
        // returns objects.
        return new InfoObjects( objects ).Cast<InfoObject>().Select( o => o.Title ).OrderBy( t => t ).ToArray();
    }

    [Fact]
    public void TheTargetWritesTheObjectsItIsGivenToAnArchive()
    {
        InfoObjects tree;
        Listener listener;
        string biar = Export( out tree, out listener );
        Assert.Equal( tree.Cast<InfoObject>().Select( o => o.ID + " ceExportSucceeded" ), listener.Heard );
        using ( ZipArchive zip = ZipFile.OpenRead( biar ) )
            Assert.Equal( new[] { "version.info", tree[2].CUID + ".001", "BusinessObjects.xml" }, zip.Entries.Select( e => e.FullName ) );

        // Without a PWD key the logon fails, yet the version given as cmsVersion115 still comes
        // back as cmsBI20000.
        CeEnterpriseVersion version = CeEnterpriseVersion.cmsVersion115;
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
        // Documents directly in Sales: Q1 and Q2.
        InfoObjects documents = new InfoObjects( source.GetObjects( "CrystalEnterprise.Txt", false, tree[1].ID, null, new Collector() ) );
        Assert.Equal( new[] { "Q1", "Q2" }, Titles( documents.Interface ) );
        InfoObject q1 = documents[tree[2].CUID];
        Assert.Equal( "content", System.Text.Encoding.UTF8.GetString( Cms.CmsServer.Instance.GetFile( q1.ID, q1.Files[1].Name ) ) );
        int reports, shortcuts;
        source.get_NumObjectsInFolder( tree[1].ID, null, out reports, out shortcuts );
        // Q1 and Q2 count as reports, and the archive holds no shortcuts.
        Assert.Equal( new[] { 2, 0 }, new[] { reports, shortcuts } );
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

        // A SI_CUID restriction narrows the Txt objects to Q2 alone.
        Assert.Equal( new[] { "Q2" }, Titles( source.GetObjects( "CrystalEnterprise.Txt", true, -1, "SI_CUID = '" + tree[3].CUID + "'", new Collector() ) ) );
        Assert.Equal( new[] { "Q1", "Q2" }, Titles( source.GetObjects( "CrystalEnterprise.FolderContents", true, tree[1].ID,
            "SI_PROGID != CrystalEnterprise.Folder", new Collector() ) ) );

        // on a CMS that does not hold the folder, the parent is known by the archived CUID alone
        global::Cms.CmsServer.Instance.Delete( tree[1].ID );
        Assert.Equal( new[] { "Q1", "Q2" }, Titles( source.GetObjects( "CrystalEnterprise.Txt", true, -1, "SI_PARENT_CUID = '" + tree[1].CUID + "'", new Collector() ) ) );
    }

    [Fact]
    public void ALogonKeyIsFoundOnlyAsAWholeKey()
    {
        InfoObjects tree;
        Listener listener;
        // The host name contains "BIAR", so the logon string has to be split into whole keys.
        // Otherwise the archive path would be taken from the APS value.
        Assert.True( System.IO.File.Exists( Export( out tree, out listener, "BIARHOST" ) ) );
    }
}
