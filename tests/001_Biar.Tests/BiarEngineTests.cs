/*
 * Exercises BiarEngine export and import against the shared CMS that TestCms sets up. Most tests
 * build the Outer > Sales > Q1, Q2 tree with TestCms.Tree and export it, either to a .biar zip or
 * to XML with loose files. Many then delete the tree with TestCms.Forget, so that the import
 * creates new objects as on a CMS that never held them. ImportResult.Objects is looked up by
 * archived CUID, because imported objects get new IDs. Other tests cover XSDManager schema lookup,
 * hash verification, the archive version, and round-trips of values across locale and time zone.
 */
using System;
using System.IO;
using File = System.IO.File;
using System.IO.Compression;
using System.Globalization;
using System.Threading;
using System.Linq;
using System.Text;
using BusinessObjects.Enterprise.Biar;
using BusinessObjects.Enterprise.Lib.Collections;
using BusinessObjects.Enterprise.Lib.Encryption;
using CrystalDecisions.Enterprise;
using Xunit;
using CmsServer = Cms.CmsServer;

public class BiarEngineTests
{
    /// <summary>
    /// These options put the ids in the output, add a hash and carry the objects' files. Tests use
    /// them when the archive must hold files and be verifiable on import.
    /// </summary>
    const BiarOptions Full = BiarOptions.OUTPUT_IDS | BiarOptions.INCLUDE_HASH | BiarOptions.INCLUDE_FRS_FILES;

    /// <summary>
    /// Returns the entry names in the zip's own order, so a test can assert the exact layout of an
    /// archive.
    /// </summary>
    static string[] Entries( string biar )
    {
        using ( ZipArchive zip = ZipFile.OpenRead( biar ) )
            return zip.Entries.Select( e => e.FullName ).ToArray();
    }

    [Fact]
    public void ExportsObjectsWithTheirFilesToAnArchive()
    {
        InfoObject outer;
        InfoObjects tree = TestCms.Tree( out outer, "one" );
        string biar = TestCms.NewPath( ".biar" );
        // The tree collection holds Sales, Q1 and Q2, indexed from 1, so the returned set has
        // three ids. Outer is only their parent and is not counted.
        Set ids = TestCms.Engine.ExportToXML( tree, biar, Full );
        Assert.Equal( 3, ids.Count );
        Assert.True( ids.Contains( tree[2].ID ) );
        // Only Q1 has a file, stored as its CUID plus ".001". Beside it come the version entry
        // first and the object XML last.
        Assert.Equal( new[] { "version.info", tree[2].CUID + ".001", "BusinessObjects.xml" }, Entries( biar ) );
        // The version is read back from the archive's version.info entry.
        Assert.Equal( 1200, TestCms.Engine.getBiarInfo( biar ).Version );
    }

    [Fact]
    public void ExportsToXmlAndLooseFilesAndImportsThemBack()
    {
        InfoObject outer;
        InfoObjects tree = TestCms.Tree( out outer, "loose" );
        string folder = TestCms.NewPath( "/" ), xml = TestCms.NewPath( ".xml" );
        // NewPath("/") returns a path ending in a separator, so folder + name names a file inside
        // that folder.
        TestCms.Engine.ExportToXML( tree, xml, folder, BiarOptions.INCLUDE_FRS_FILES );
        Assert.True( File.Exists( folder + tree[2].CUID + ".001" ) );
        TestCms.Forget( tree, outer );

        // The folder argument tells the import where to read the loose files back from. The root
        // folder CUID becomes the parent of Sales.
        BiarEngine.ImportResult result = TestCms.Engine.ImportFromXML( xml, folder, CeSecurityCUID.RootFolder.ROOT_FOLDER, null, BiarOptions.INCLUDE_FRS_FILES );
        InfoObject q1 = result.Objects[tree[2].CUID];
        Assert.Equal( "loose", Encoding.UTF8.GetString( CmsServer.Instance.GetFile( q1.ID, q1.Files[1].Name ) ) );
    }

    [Fact]
    public void ImportsAnArchiveUnderTheRootFolderGiven()
    {
        InfoObject outer;
        InfoObjects tree = TestCms.Tree( out outer, "content" );
        string biar = TestCms.NewPath( ".biar" );
        TestCms.Engine.ExportToXML( tree, biar, Full );
        TestCms.Forget( tree, outer );
        // Restored sits directly under the root. Its CUID is passed to the import as the new
        // parent of the archived Sales folder.
        InfoObject restored = TestCms.Add( TestCms.Store.NewInfoObjectCollection(), "Folder", "Restored", null );

        BiarEngine.ImportResult result = TestCms.Engine.ImportFromXML( biar, restored.CUID, null, Full );
        TestCms.Store.Commit( result.Objects );
        Assert.True( result.ObjectsVerified );
        InfoObject sales = result.Objects[tree[1].CUID], q1 = result.Objects[tree[2].CUID], q2 = result.Objects[tree[3].CUID];
        // Sales was deleted before the import, so it comes back under a new ID.
        Assert.NotEqual( tree[1].ID, sales.ID );
        Assert.Equal( restored.ID, sales.ParentID );
        // Q1 and Q2 keep Sales as their parent, under its new ID.
        Assert.Equal( new[] { sales.ID, sales.ID }, new[] { q1.ParentID, q2.ParentID } );
        Assert.Equal( "Q2", CmsServer.Instance.Get( q2.ID )["SI_NAME"] );
        Assert.Equal( "content", Encoding.UTF8.GetString( CmsServer.Instance.GetFile( q1.ID, q1.Files[1].Name ) ) );
    }

    [Fact]
    public void UploadsArchivedFilesIntoObjectsThatExist()
    {
        InfoObject outer;
        InfoObjects tree = TestCms.Tree( out outer, "first", "second" );
        string biar = TestCms.NewPath( ".biar" );
        TestCms.Engine.ExportToXML( tree, biar, Full );
        InfoObject q1 = tree[2];
        // Overwrites Q1's second stored file on the server. ImportOnlyIntoFRS must then put the
        // archived "second" content back into the existing object, limited to the ids in the set.
        File.WriteAllText( Path.Combine( CmsServer.Instance.FileFolder( q1.ID ), q1.Files[2].Name ), "lost" );

        Set ids = new Set();
        ids.Add( q1.ID );
        TestCms.Engine.ImportOnlyIntoFRS( biar, tree, ids );
        Assert.Equal( "second", Encoding.UTF8.GetString( CmsServer.Instance.GetFile( q1.ID, q1.Files[2].Name ) ) );
    }

    [Fact]
    public void ListsTheSchemaVersionsOfAKind()
    {
        // Cleared so the manager reads the schemas the test process installed, not ones cached by
        // an earlier test.
        XSDManager.ClearCache();
        XSDManager manager = new XSDManager( TestCms.Session, TestCms.Store );
        Assert.Equal( "3.0", Assert.Single( manager.GetAvailableXSDVersions( "Folder" ) ).ToString() );
        Assert.Equal( "3.0", manager.GetBestOfRelease( "Txt", 3 ).ToString() );
        Assert.True( manager.IsPluginKnown( "InfoObject" ) );
        // Spreadsheet has no installed plug-in; the export test below relies on that.
        Assert.False( manager.IsPluginKnown( "Spreadsheet" ) );
    }

    [Fact]
    public void AChangedArchiveIsNotVerified()
    {
        InfoObject outer;
        InfoObjects tree = TestCms.Tree( out outer );
        // With a null id set the export returns the XML as a stream, read here into text.
        // INCLUDE_HASH puts a hash into it.
        string text = new StreamReader( TestCms.Engine.ExportToXML( tree, TestCms.NewPath( "/" ), (Set)null, BiarOptions.INCLUDE_HASH ) ).ReadToEnd();
        Assert.True( TestCms.Engine.ImportFromXMLString( text, null, null, BiarOptions.INCLUDE_HASH ).ObjectsVerified );
        // Renaming Q2 to Q3 changes the hashed content, so the same import no longer verifies.
        Assert.False( TestCms.Engine.ImportFromXMLString( text.Replace( ">Q2<", ">Q3<" ), null, null, BiarOptions.INCLUDE_HASH ).ObjectsVerified );
    }

    [Fact]
    public void AnArchiveWithoutVersionInfoIsVersion0()
    {
        string biar = TestCms.NewPath( ".biar" );
        // Creates an archive holding only an empty BusinessObjects.xml entry and no version.info
        // entry.
        using ( ZipArchive zip = ZipFile.Open( biar, ZipArchiveMode.Create ) )
            zip.CreateEntry( "BusinessObjects.xml" );
        Assert.Equal( 0, TestCms.Engine.getBiarInfo( biar ).Version );
    }

    [Fact]
    public void NumbersImportedFilesFromOneWhenTheArchiveNamesTheirPath()
    {
        InfoObject outer;
        InfoObjects tree = TestCms.Tree( out outer, "a", "b" );
        string xml = TestCms.NewPath( ".xml" );
        // Options 0 carry no files, yet the XML still names each file's path in io:Path. Files[1]
        // and Files[2] below show the files are numbered from 1 on import.
        TestCms.Engine.ExportToXML( tree, xml, TestCms.NewPath( "/" ), 0 );
        Assert.Contains( "<io:Path>", File.ReadAllText( xml ) );
        TestCms.Forget( tree, outer );

        InfoObject q1 = TestCms.Engine.ImportFromXMLString( File.ReadAllText( xml ), CeSecurityCUID.RootFolder.ROOT_FOLDER, null, 0 ).Objects[tree[2].CUID];
        Assert.Equal( 2, q1.Files.Count );
        Assert.Equal( new[] { tree[2].Files[1].Name, tree[2].Files[2].Name }, new[] { q1.Files[1].Name, q1.Files[2].Name } );
    }

    [Fact]
    public void ExportsAKindWithoutASchemaAsAGenericObjectAndImportsItBackWithItsKind()
    {
        InfoObject outer;
        InfoObjects tree = TestCms.Tree( out outer );
        // Spreadsheet has no schema, yet it is exported, and the import restores its kind, name
        // and new parent.
        InfoObject sheet = TestCms.Add( tree, "Spreadsheet", "No plug-in", tree[1] );
        string biar = TestCms.NewPath( ".biar" );
        Set ids = TestCms.Engine.ExportToXML( tree, biar, Full );
        Assert.True( ids.Contains( sheet.ID ) );
        TestCms.Forget( tree, outer );

        BiarEngine.ImportResult result = TestCms.Engine.ImportFromXML( biar, CeSecurityCUID.RootFolder.ROOT_FOLDER, null, Full );
        TestCms.Store.Commit( result.Objects );
        global::Cms.CmsBag stored = CmsServer.Instance.Get( result.Objects[sheet.CUID].ID );
        Assert.Equal( new object[] { "Spreadsheet", "No plug-in", result.Objects[tree[1].CUID].ID },
            new[] { stored["SI_KIND"], stored["SI_NAME"], stored["SI_PARENTID"] } );
    }

    [Fact]
    public void KeepsTheMomentOfALocalTime()
    {
        InfoObject outer;
        InfoObjects tree = TestCms.Tree( out outer );
        DateTime due = new DateTime( 2026, 3, 31, 18, 0, 0, DateTimeKind.Local );
        tree[3].Properties.Add( "SI_DUE", due );
        string xml = TestCms.NewPath( ".xml" );
        TestCms.Engine.ExportToXML( tree, xml, TestCms.NewPath( "/" ), 0 );
        TestCms.Forget( tree, outer );

        InfoObject q2 = TestCms.Engine.ImportFromXMLString( File.ReadAllText( xml ), CeSecurityCUID.RootFolder.ROOT_FOLDER, null, 0 ).Objects[tree[3].CUID];
        Assert.Equal( due.ToUniversalTime(), ( (DateTime)q2.Properties["SI_DUE"].Value ).ToUniversalTime() );
    }

    [Fact]
    public void WritesCustomNumbersWhateverTheLocaleAndNoDecryptedSecret()
    {
        InfoObject outer;
        InfoObjects tree = TestCms.Tree( out outer );
        tree[3].Properties.Add( "SI_RATE", 1.5 );
        // The secret is stored encrypted with a property flag. The assertion then checks that its
        // plain text never reaches the XML.
        tree[3].Properties.Add( "SI_SECRET", EncryptionFactory.DefaultEncryption.encrypt( "s3cret" ), (CePropFlags)0x800000 );
        string xml = TestCms.NewPath( ".xml" );
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        // de-DE writes 1.5 as "1,5", so the value reads back as 1.5 only if the export ignores the
        // culture. The finally restores the culture for the tests after this one.
        Thread.CurrentThread.CurrentCulture = new CultureInfo( "de-DE" );
        try { TestCms.Engine.ExportToXML( tree, xml, TestCms.NewPath( "/" ), 0 ); }
        finally { Thread.CurrentThread.CurrentCulture = culture; }
        Assert.DoesNotContain( "s3cret", File.ReadAllText( xml ) );
        TestCms.Forget( tree, outer );

        InfoObject q2 = TestCms.Engine.ImportFromXMLString( File.ReadAllText( xml ), CeSecurityCUID.RootFolder.ROOT_FOLDER, null, 0 ).Objects[tree[3].CUID];
        Assert.Equal( 1.5, q2.Properties["SI_RATE"].Value );
    }
}
