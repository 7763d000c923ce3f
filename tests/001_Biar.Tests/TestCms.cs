using System;
using System.IO;
using File = System.IO.File;
using Biar.Example;
using BusinessObjects.Enterprise.Biar;
using CrystalDecisions.Enterprise;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

/// <summary>the stand-in CMS with the plug-ins installed, a logged-on session, and objects made for a test</summary>
static class TestCms
{
    public static readonly EnterpriseSession Session;
    public static readonly InfoStore Store;
    public static readonly string Work = Path.Combine( Path.GetTempPath(), "biar-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id );

    static TestCms()
    {
        Directory.CreateDirectory( Work );
        PluginInstaller.Install( Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "xsd" ) );
        Session = new SessionMgr().Logon( "Administrator", "", "localhost", "secEnterprise" );
        Store = (InfoStore)Session.GetService( "InfoStore" );
    }

    public static string NewPath( string name ) { return Path.Combine( Work, Guid.NewGuid().ToString( "N" ) + name ); }

    /// <summary>a committed object; the CMS keeps SI_PARENT_CUID beside SI_PARENTID</summary>
    public static InfoObject Add( InfoObjects collection, string kind, string title, InfoObject parent, params string[] files )
    {
        InfoObject o = collection.AddEx( kind );
        o.Title = title;
        o.ParentID = parent == null ? TestCms.RootId : parent.ID;
        o.Properties.Add( "SI_PARENT_CUID", parent == null ? CeSecurityCUID.RootFolder.ROOT_FOLDER : parent.CUID );
        foreach ( string content in files )
        {
            string local = NewPath( ".txt" );
            File.WriteAllText( local, content );
            o.Files.Add( local, 1, new FileOpOptionalInfo() );
        }
        Store.Commit( collection );
        return o;
    }

    public const int RootId = 23;

    /// <summary>a folder in a parent that the archive will not hold, with two documents; the first has the files given</summary>
    public static InfoObjects Tree( out InfoObject outer, params string[] files )
    {
        InfoObjects top = Store.NewInfoObjectCollection();
        outer = Add( top, "Folder", "Outer", null );
        InfoObjects tree = Store.NewInfoObjectCollection();
        InfoObject folder = Add( tree, "Folder", "Sales", outer );
        Add( tree, "Txt", "Q1", folder, files );
        Add( tree, "Txt", "Q2", folder );
        return tree;
    }

    /// <summary>removes the objects from the CMS, as on a CMS that never held them</summary>
    public static void Forget( InfoObjects objects, InfoObject outer )
    {
        foreach ( InfoObject o in objects )
            global::Cms.CmsServer.Instance.Delete( o.ID );
        global::Cms.CmsServer.Instance.Delete( outer.ID );
    }

    public static BiarEngine Engine { get { return new BiarEngine( Session ); } }
}
