/*
 * Plays the import wizard against the archive engine as a user it creates. It builds a folder with
 * three documents and exports them through the target, with a listener that prints each object's
 * outcome. It then reads the same archive back through the source and prints what each query and
 * counter returns. Both sides log on with one connection string whose BIAR field names the archive
 * file, so the source reads what the target wrote. A last logon with a changed password prints the
 * error raised.
 */
using System;
using System.IO;
using BusinessObjects.Enterprise.Biar;
using Cms;
using CrystalDecisions.Enterprise;

namespace Biar.Example
{
    /// <summary>
    /// The import wizard's part: it creates the archive target and source by their classes (it would by ProgID), logs
    /// on with its connection string, hands its listener to the target and its collector to the source.
    /// </summary>
    static class Wizard
    {
        class Listener : ISEnterpriseExportListener
        {
            public void Processed( ISInfoObject infoObject, CeExportSuccessCode code, CeExportIncompleteReason reason, string message, int newID )
            {
                // Only the first line of a multi-line message is printed, and an empty message
                // adds nothing after the parentheses.
                Console.WriteLine( "  listener: object " + infoObject.ID + " " + code + " (" + reason + ", new id " + newID + ")"
                    + ( message.Length > 0 ? ": " + message.Split( '\n' )[0] : "" ) );
            }
        }

        /// <summary>the source hands the objects back from GetObjects and calls none of the collector's members</summary>
        class Collector : ISEnterpriseImportCollector
        {
        }

        public static void Run( string work )
        {
            // The user is created on the server first, so the session logon below and both wizard
            // logons use it rather than the administrator.
            CmsServer.Instance.NewUser( "Ann", "Sunny-7" );
            EnterpriseSession session = new SessionMgr().Logon( "Ann", "Sunny-7", "localhost", "secEnterprise" );
            InfoStore infoStore = (InfoStore)session.GetService( "InfoStore" );
            InfoObjects folder = infoStore.NewInfoObjectCollection();
            InfoObject sales = Program.NewObject( folder, "Folder", "Sales", CmsServer.RootFolder, CmsServer.RootFolderCuid );
            infoStore.Commit( folder );
            InfoObjects documents = infoStore.NewInfoObjectCollection();
            InfoObject q1 = Program.NewObject( documents, "Txt", "Q1 figures", sales.ID, sales.CUID );
            string upload = Path.Combine( work, "q1.txt" );
            System.IO.File.WriteAllText( upload, "Q1 revenue: 1,250" );
            q1.Files.Add( upload, 1, new FileOpOptionalInfo() );
            Program.NewObject( documents, "Txt", "Q2 plan", sales.ID, sales.CUID );
            // The third document is of kind Spreadsheet rather than Excel, as it is in the host's
            // run.
            Program.NewObject( documents, "Spreadsheet", "Budget", sales.ID, sales.CUID );
            infoStore.Commit( documents );

            string biar = Path.Combine( work, "wizard.biar" );
            // The fields are separated by semicolons; the BIAR field gives the archive path, and
            // the rest repeat the session's logon.
            string connection = "APS=localhost;USER=Ann;PWD=Sunny-7;AUTH=secEnterprise;BIAR=" + biar;
            CeEnterpriseVersion version = CeEnterpriseVersion.cmsBI20000;
            ImportWizardExport target = new ImportWizardExport();
            // C# evaluates the concatenation left to right, so Logon runs, and may replace version
            // through ref, before UserName, CMSName and Description are read.
            Console.WriteLine( "Target logon: " + target.Logon( connection, ref version ) + ", " + target.UserName + " on "
                + target.CMSName + " (" + target.Description + ")" );
            // Both collections are handed to the target before the single Export call.
            target.Add( folder.Interface );
            target.Add( documents.Interface );
            target.Export( CeExportMode.ceExportDefault, new Listener() );
            target.Add( null );

            ImportWizardImport source = new ImportWizardImport();
            CeEnterpriseVersion biarVersion;
            // The archive's version comes back through the out parameter.
            Console.WriteLine( "Source logon: " + source.Logon( connection, out biarVersion ) + ", archive version " + biarVersion );
            Collector collector = new Collector();
            Print( "Folders", source.GetObjects( "CrystalEnterprise.Folder", true, -1, null, collector ) );
            // The parent ID is the one Sales was given, and the restriction is passed as a filter
            // string.
            Print( "Contents of Sales but folders", source.GetObjects( "CrystalEnterprise.FolderContents", false, sales.ID,
                "SI_PROGID != CrystalEnterprise.Folder", collector ) );
            // The CUID is quoted inside the restriction, as a string literal of the filter.
            Print( "Restricted to the CUID of Q1", source.GetObjects( "CrystalEnterprise.Txt", true, -1, "SI_CUID = '" + q1.CUID + "'", collector ) );
            Print( "Restricted to the parent CUID of Sales", source.GetObjects( "CrystalEnterprise.Txt", true, -1, "SI_PARENT_CUID = '" + sales.CUID + "'", collector ) );
            int reports, shortcuts, objects;
            // The folder counter gives reports and shortcuts separately; the table counter gives
            // one total for table 0.
            source.get_NumObjectsInFolder( sales.ID, null, out reports, out shortcuts );
            source.get_NumObjectsInFolderFromTable( 0, sales.ID, null, out objects );
            Console.WriteLine( "Counters of Sales: " + reports + " reports, " + shortcuts + " shortcuts, " + objects + " objects" );

            try
            {
                // A fresh target is used, so the one above keeps its logon; only the PWD field
                // differs.
                new ImportWizardExport().Logon( connection.Replace( "PWD=Sunny-7", "PWD=sunny" ), ref version );
            }
            catch ( Exception e )
            {
                Console.WriteLine( "Logon with a wrong password: " + e.GetType().FullName + ": " + e.Message );
            }
        }

        static void Print( string what, ISInfoObjects objects )
        {
            // The raw ISInfoObjects is wrapped so it can be counted and enumerated; Files is again
            // indexed from 1.
            InfoObjects list = new InfoObjects( objects );
            Console.WriteLine( what + ": " + list.Count + " objects" );
            foreach ( InfoObject o in list )
            {
                Console.Write( "  collector: " + o.ProgID + " '" + o.Title + "' id " + o.ID + " in " + o.ParentID );
                for ( int i = 1; i <= o.Files.Count; i++ )
                    Console.Write( ", file " + o.Files[i].Name + " (" + o.Files[i].Size + " bytes)" );
                Console.WriteLine();
            }
        }
    }
}
