/*
 * Runs a full round trip through the archive engine against a CMS. It installs the plug-in
 * schemas, logs on and builds a folder tree with documents. It exports them to a zip archive and
 * lists the archive's entries, deletes the originals, imports the archive under a new folder and
 * reads each imported object back from the server. It then tries an archive whose XML entry was
 * rewritten and one that does not exist. All steps share the work folder, which is removed at the
 * end; the wizard branch returns before any of this.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using BusinessObjects.Enterprise.Biar;
using BusinessObjects.Enterprise.Lib.Collections;
using Cms;
using CrystalDecisions.Enterprise;

namespace Biar.Example
{
    /// <summary>
    /// The host's part of an archive export and import: logs on, makes a folder with three documents (one of a kind
    /// with no schema of its own), exports them to a BIAR, imports it back under another folder and commits, then
    /// imports a changed and a missing archive.
    /// With the argument "wizard" it does the import wizard's part instead (Wizard.cs).
    /// </summary>
    static class Program
    {
        static int Main( string[] args )
        {
            // The process ID in the folder name keeps runs that overlap from sharing files.
            string work = Path.Combine( Path.GetTempPath(), "biar-example-" + System.Diagnostics.Process.GetCurrentProcess().Id );
            Directory.CreateDirectory( work );
            // Runs before the branch, so both paths find the plug-in objects on the server.
            PluginInstaller.Install( Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "xsd" ) );
            if ( args.Length > 0 && args[0] == "wizard" )
            {
                Wizard.Run( work );
                Directory.Delete( work, true );
                return 0;
            }

            EnterpriseSession session = new SessionMgr().Logon( "Administrator", "", "localhost", "secEnterprise" );
            InfoStore infoStore = (InfoStore)session.GetService( "InfoStore" );

            // Projects > Sales > two documents; the first holds a file
            InfoObjects top = infoStore.NewInfoObjectCollection();
            // Projects is committed alone first; Sales is made only after that commit, with
            // projects.ID and projects.CUID.
            InfoObject projects = NewObject( top, "Folder", "Projects", CmsServer.RootFolder, CmsServer.RootFolderCuid );
            infoStore.Commit( top );
            InfoObjects source = infoStore.NewInfoObjectCollection();
            InfoObject sales = NewObject( source, "Folder", "Sales", projects.ID, projects.CUID );
            InfoObject q1 = NewObject( source, "Txt", "Q1 figures", sales.ID, sales.CUID );
            q1.Properties.Add( "SI_REVIEWED", true );
            // A local time; both printouts convert it to UTC in the "u" format, so the value
            // before export and the value after import can be compared as one instant.
            DateTime due = new DateTime( 2026, 3, 31, 18, 0, 0, DateTimeKind.Local );
            q1.Properties.Add( "SI_DUE", due );
            string upload = Path.Combine( work, "q1.txt" );
            // The text holds an ampersand and angle brackets, characters that XML must escape; it
            // is printed back after import for comparison.
            System.IO.File.WriteAllText( upload, "Q1 revenue: 1,250 & rising <fast>" );
            q1.Files.Add( upload, 1, new FileOpOptionalInfo() );
            InfoObject q2 = NewObject( source, "Txt", "Q2 plan", sales.ID, sales.CUID );
            InfoObject budget = NewObject( source, "Excel", "Budget", sales.ID, sales.CUID );
            infoStore.Commit( source );

            // export Sales and its documents
            BiarEngine engine = new BiarEngine( session );
            string biar = Path.Combine( work, "sales.biar" );
            // The flags are bit values joined with |; the count printed below comes from the
            // returned set of IDs.
            Set ids = engine.ExportToXML( source, biar,
                BiarOptions.OUTPUT_IDS | BiarOptions.INCLUDE_HASH | BiarOptions.INCLUDE_FRS_FILES );
            Console.WriteLine( "'Q1 figures' is due " + due.ToUniversalTime().ToString( "u" ) );
            Console.WriteLine( "Exported " + ids.Count + " objects to " + Path.GetFileName( biar ) + ":" );
            // The archive is a plain zip file, so System.IO.Compression can list its entries and
            // their uncompressed sizes.
            using ( ZipArchive zip = ZipFile.OpenRead( biar ) )
                foreach ( ZipArchiveEntry entry in zip.Entries )
                    Console.WriteLine( "  entry " + entry.FullName + " (" + entry.Length + " bytes)" );
            Console.WriteLine( "Archive version: " + engine.getBiarInfo( biar ).Version );

            // the objects leave this CMS, as on a CMS that never held them; the archive goes under another folder
            foreach ( InfoObject o in new[] { q1, q2, budget, sales, projects } )
                CmsServer.Instance.Delete( o.ID );
            InfoObjects target = infoStore.NewInfoObjectCollection();
            InfoObject restored = NewObject( target, "Folder", "Restored", CmsServer.RootFolder, CmsServer.RootFolderCuid );
            infoStore.Commit( target );

            // The objects come back in result.Objects but are not stored until the commit below;
            // the loop after the commit reads them from the server by ID.
            BiarEngine.ImportResult result = engine.ImportFromXML( biar, restored.CUID, null,
                BiarOptions.INCLUDE_HASH | BiarOptions.INCLUDE_FRS_FILES );
            infoStore.Commit( result.Objects );
            Console.WriteLine( "Imported " + result.Objects.Count + " objects under " + restored.Title + " (id " + restored.ID
                + "), ObjectsVerified=" + result.ObjectsVerified + ":" );
            foreach ( InfoObject o in result.Objects )
            {
                CmsBag stored = CmsServer.Instance.Get( o.ID );
                // SI_PARENTID comes back as an object, so it is converted to int before the lookup
                // that gives the parent's name.
                CmsBag parent = CmsServer.Instance.Get( Convert.ToInt32( stored["SI_PARENTID"] ) );
                Console.Write( "  " + stored["SI_KIND"] + " '" + stored["SI_NAME"] + "' id " + o.ID + " in '" + parent["SI_NAME"] + "'" );
                // Only Q1 figures was given SI_REVIEWED and SI_DUE, so only its line shows them.
                if ( stored["SI_REVIEWED"] != null )
                    Console.Write( ", SI_REVIEWED=" + stored["SI_REVIEWED"] + ", due " + ( (DateTime)stored["SI_DUE"] ).ToUniversalTime().ToString( "u" ) );
                // The Files collection is indexed from 1 to Count.
                for ( int i = 1; i <= o.Files.Count; i++ )
                    Console.Write( ", file " + o.Files[i].Name + ": \"" + Encoding.UTF8.GetString( CmsServer.Instance.GetFile( o.ID, o.Files[i].Name ) ) + "\"" );
                Console.WriteLine();
            }

            // an archive whose content was changed after export
            string changed = Path.Combine( work, "changed.biar" );
            System.IO.File.Copy( biar, changed );
            // The XML entry is read whole, deleted and created again under the same name with one
            // title changed, so the rest of the archive stays as exported.
            using ( ZipArchive zip = ZipFile.Open( changed, ZipArchiveMode.Update ) )
            {
                ZipArchiveEntry xml = zip.GetEntry( "BusinessObjects.xml" );
                string text;
                using ( StreamReader reader = new StreamReader( xml.Open() ) )
                    text = reader.ReadToEnd();
                xml.Delete();
                using ( StreamWriter writer = new StreamWriter( zip.CreateEntry( "BusinessObjects.xml" ).Open() ) )
                    writer.Write( text.Replace( "Q2 plan", "Q2 plan (edited)" ) );
            }
            // Imported without committing and without INCLUDE_FRS_FILES; only the object count and
            // ObjectsVerified are printed.
            result = engine.ImportFromXML( changed, restored.CUID, null, BiarOptions.INCLUDE_HASH );
            Console.WriteLine( "Changed archive: " + result.Objects.Count + " objects, ObjectsVerified=" + result.ObjectsVerified );

            // an archive that is not there
            try
            {
                // The exception's type and message are printed and not rethrown, so the run still
                // reaches the cleanup.
                engine.ImportFromXML( Path.Combine( work, "missing.biar" ), restored.CUID, null, BiarOptions.INCLUDE_HASH );
            }
            catch ( Exception e )
            {
                Console.WriteLine( "Missing archive: " + e.GetType().FullName + ": " + e.Message );
            }
            Directory.Delete( work, true );
            return 0;
        }

        /// <summary>a new object; the CMS keeps SI_PARENT_CUID beside SI_PARENTID</summary>
        internal static InfoObject NewObject( InfoObjects collection, string kind, string title, int parentId, string parentCuid )
        {
            // The object is created through the collection, so committing the collection stores
            // it.
            InfoObject o = collection.AddEx( kind );
            o.Title = title;
            o.ParentID = parentId;
            o.Properties.Add( "SI_PARENT_CUID", parentCuid );
            return o;
        }
    }
}
