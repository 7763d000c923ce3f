// The platform's part for the plug-ins: log on, create objects of each ProgID through the InfoStore (which makes them
// through the plug-ins' factories), set them through the plug-ins' interfaces, commit, query them back, print.
using System;
using System.Collections;
using System.IO;
using BusinessObjects.Enterprise.Framework;
using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.Lib.Properties;
using BusinessObjects.Enterprise.Plugin.Desktop.Common;
using BusinessObjects.Enterprise.Plugin.Desktop.connection;
using BusinessObjects.Enterprise.Plugin.Desktop.CustomRole;
using BusinessObjects.Enterprise.Plugin.Desktop.CustomRole.Internal;
using BusinessObjects.Enterprise.Plugin.Desktop.Event;
using BusinessObjects.Enterprise.Plugin.Desktop.Folder;
using BusinessObjects.Enterprise.Plugin.Desktop.Hyperlink;
using BusinessObjects.Enterprise.Plugin.Desktop.licensekey;
using BusinessObjects.Enterprise.Plugin.Desktop.ObjectPackage;
using BusinessObjects.Enterprise.Plugin.Desktop.Shortcut;
using BusinessObjects.Enterprise.Properties.Internal;

static partial class Program
{
    /// <summary>
    /// Main sets both fields. Create, Load, Request and the other methods across the partial class
    /// read them, so Main must log on before any of them runs.
    /// </summary>
    static IEnterpriseSession s_session;
    static IInfoStore s_store;

    /// <summary>
    /// The collection builds the object from its ProgID, which is why callers can cast the result
    /// straight to a plug-in interface. It is stored only when the collection is committed.
    /// </summary>
    static IInfoObject Create( IInfoObjects objects, string progId, string title, int parentId )
    {
        IInfoObject o = objects.Add( progId );
        o.Title = title;
        o.ParentID = parentId;
        return o;
    }

    static IInfoObject Load( int id )
    {
        // The ID is concatenated into the query as an integer and the first row [0] is returned.
        // The query covers both the info-object table and the system-object table, so folders,
        // documents and servers all load through here.
        return (IInfoObject)s_store.Query( "SELECT * FROM CI_INFOOBJECTS, CI_SYSTEMOBJECTS WHERE SI_ID=" + id )[0];
    }


    /// <summary>an administrative request on an object, as an admin tool makes it: ids to add to or remove from a membership</summary>
    static void Request( IInfoObject o, int requestId, params int[] ids )
    {
        // A nested bag is added under requestId, and each id goes in through a new helper on that
        // bag and its SI_TOTAL count. For example, Request(group, SI_ADM_ADD_MEMBERS, jobsId,
        // frsId) puts two ids in. Nothing is sent until the object's collection is committed.
        PropertyBag bag = ( (PropertyBag)o.Properties ).addItem( requestId, null, 0 ).PropertyBag;
        foreach ( int id in ids )
            new PropertyArrayHelper( bag, PropertyIds.SI_TOTAL ).Add( id );
    }

    /// <summary>
    /// When the first argument is "ProgramWrapper", the process runs only the wrapper and skips
    /// logon. Programs starts a child process of this same executable with exactly that argument.
    /// </summary>
    static int Main( string[] args )
    {
        // the job server's part: it starts a .NET program object through the wrapper, in a process of its own
        if ( args.Length > 0 && args[0] == "ProgramWrapper" )
            return RunProgramWrapper( args );
        s_session = Factory.GetSessionMgr().Logon( "Administrator", "", "localhost", "secEnterprise" );
        s_store = (IInfoStore)s_session.GetService( "InfoStore" );
        // These steps run in this order on one session. Servers relies on the folders and plug-in
        // objects being created through the same store.
        Desktop();
        UsersAndPrograms();
        Servers();
        return 0;
    }

    static void Desktop()
    {
        // One collection is reused across several commits. Objects added after a commit join it,
        // so each later Commit writes the collection again, earlier objects included.
        IInfoObjects objects = s_store.NewInfoObjectCollection();

        // folders
        IInfoObject reports = Create( objects, "CrystalEnterprise.Folder", "Reports", 23 );
        // reports is committed before its ID becomes the parent of year, and year is committed
        // before q1 and the shortcut take its ID.
        s_store.Commit( objects );
        IInfoObject year = Create( objects, "CrystalEnterprise.Folder", "2026", reports.ID );
        s_store.Commit( objects );
        IInfoObject q1 = Create( objects, "CrystalEnterprise.FavoritesFolder", "Q1", year.ID );
        // hyperlink, shortcut
        IHyperlink link = (IHyperlink)Create( objects, "CrystalEnterprise.Hyperlink", "Home page", reports.ID );
        link.setHyperlink( "http://127.0.0.1/home" );
        IShortcut shortcut = (IShortcut)Create( objects, "CrystalEnterprise.Shortcut", "To 2026", 23 );
        shortcut.TargetID = year.ID;
        // object package, stored documents in it
        IInfoObject package = Create( objects, "CrystalEnterprise.ObjectPackage", "Month end", reports.ID );
        // The package is committed first, because each document below takes package.ID as its
        // parent.
        s_store.Commit( objects );
        string dir = Path.Combine( Path.GetTempPath(), "plugins-example" );
        // Programs writes its script into this same directory without creating it, so it relies on
        // this call having run first.
        Directory.CreateDirectory( dir );
        string[] kinds = { "Pdf", "Word", "Excel", "Rtf", "Txt", "PowerPoint" };
        foreach ( string kind in kinds )
        {
            string file = Path.Combine( dir, "sales." + kind.ToLower() );
            // Each file holds its kind's name plus fixed text, for example "Pdf content of the
            // sales report". The loop over the package's components reads this text back as ASCII.
            File.WriteAllText( file, kind + " content of the sales report" );
            IInfoObject doc = Create( objects, "CrystalEnterprise." + kind, "Sales " + kind, package.ID );
            doc.Files.AddFile( file, false );
            ISchedulableContent content = (ISchedulableContent)doc;
            // Only the Pdf document needs a logon; the other five kinds get false.
            content.LogonNeeded = kind == "Pdf";
            content.RecordFormula = "{Orders.Amount} > 1000";
            content.GroupFormula = "Count({Orders.ID}) > 1";
            content.ViewingShareReport = true;
            content.ViewingShareInterval = 60000;
        }
        // events
        IEvent fileEvent = (IEvent)Create( objects, "CrystalEnterprise.Event", "Orders arrived", 21 );
        fileEvent.Description = "the orders file is there";
        // The event type is set before EventInterface is read, because the cast to IFileEvent
        // depends on that type. The user and schedule events follow the same order.
        fileEvent.EventType = CeEvents_Fields.FILE;
        ( (IFileEvent)fileEvent.EventInterface ).FileName = "/data/orders.csv";
        ( (IFileEvent)fileEvent.EventInterface ).ServerFriendlyName = "EventServer1";
        IEvent userEvent = (IEvent)Create( objects, "CrystalEnterprise.Event", "Month closed", 21 );
        userEvent.EventType = CeEvents_Fields.USER;
        ( (IUserEvent)userEvent.EventInterface ).trigger();
        IEvent scheduleEvent = (IEvent)Create( objects, "CrystalEnterprise.Event", "After the load", 21 );
        scheduleEvent.EventType = CeEvents_Fields.SCHEDULE;
        ( (IScheduleEvent)scheduleEvent.EventInterface ).DependencyType = 1;
        // custom role
        ICustomRole role = (ICustomRole)Create( objects, "CrystalEnterprise.CustomRole", "Report editors", 23 );
        role.RoleRights.AddRoleRight( 3, 1, true );
        role.RoleRights.AddRoleRight( 6, 1, false );
        role.RoleRights.AddRoleRight( 9, 2, true );
        // After this removal two rights remain, 3/1 granted and 9/2 granted, and those are what
        // the loaded role should list.
        role.RoleRights.RemoveRoleRight( 6, 1 );
        ( (IntendedPlugins)role.IntendedPlugins ).add( "CrystalEnterprise.Pdf" );
        ( (IntendedPlugins)role.IntendedPlugins ).add( "CrystalEnterprise.Excel" );
        // licence key
        ILicenseKey key = (ILicenseKey)Create( objects, "CrystalEnterprise.LicenseKey", "", 24 );
        key.setLicenseKey( "AB12-CD34-EF56" );
        s_store.Commit( objects );

        Console.WriteLine( "folder Q1 path: " + string.Join( "/", ( (IFolder)Load( q1.ID ) ).Path ) );
        // The ID is taken from the hyperlink when it is also an IInfoObject; otherwise 0 is
        // loaded.
        Console.WriteLine( "hyperlink: " + ( (IHyperlink)Load( link is IInfoObject ? ( (IInfoObject)link ).ID : 0 ) ).getHyperlink() );
        Console.WriteLine( "shortcut target: " + ( (IShortcut)Load( ( (IInfoObject)shortcut ).ID ) ).TargetID + " (folder 2026 is " + year.ID + ")" );
        // The components are the IDs of the documents stored in the package, and each element is
        // cast to int to load it.
        IList components = ( (IObjectPackage)Load( package.ID ) ).PackageComponents;
        Console.Write( "package components:" );
        foreach ( object id in components )
            Console.Write( " " + id );
        Console.WriteLine();
        foreach ( object id in components )
        {
            IInfoObject doc = Load( (int)id );
            ISchedulableContent content = (ISchedulableContent)doc;
            Console.WriteLine( "  {0}: {1}, {2} bytes \"{3}\", logon needed {4}, record formula {5}, share {6} every {7} ms",
                doc.Title, content.MimeType, content.ContentLength, System.Text.Encoding.ASCII.GetString( content.Content ),
                content.LogonNeeded, content.RecordFormula, content.ViewingShareReport, content.ViewingShareInterval );
        }
        // A job server error bag is built by hand: a resource ID plus an SI_SUBST_STRINGS list of
        // two strings, added from index 0.
        PropertyBag error = new PropertyBag();
        error.SetProperty( PropertyIds.SI_RESOURCE_ID, "DestinationFailed" );
        error.addItem( PropertyIds.SI_SUBST_STRINGS, null, 0 );
        new PropertyArrayHelper( error.GetPropertyBag( PropertyIds.SI_SUBST_STRINGS ), PropertyIds.SI_TOTAL ).AddAll( new object[] { "ftp://127.0.0.1", "connection refused" }, 0 );
        ISchedulableContent pdf = (ISchedulableContent)Load( (int)components[0] );
        Console.WriteLine( "job server error: " + pdf.formatJobServerError( System.Globalization.CultureInfo.InvariantCulture, error ) );
        // The same bag with an unknown resource ID shows what formatJobServerError returns when no
        // message matches.
        error.SetProperty( PropertyIds.SI_RESOURCE_ID, "NoSuchMessage" );
        Console.WriteLine( "job server error: " + pdf.formatJobServerError( System.Globalization.CultureInfo.InvariantCulture, error ) );

        // The detail printed is chosen by the runtime type of each loaded event's view: file name
        // and server, dependency type, or the SI_DATE the trigger left.
        foreach ( IEvent e in new[] { fileEvent, userEvent, scheduleEvent } )
        {
            IEvent loaded = (IEvent)Load( ( (IInfoObject)e ).ID );
            object view = loaded.EventInterface;
            string facts = view is IFileEvent ? "file " + ( (IFileEvent)view ).FileName + " on " + ( (IFileEvent)view ).ServerFriendlyName
                : view is IScheduleEvent ? "dependency " + ( (IScheduleEvent)view ).DependencyType
                : "triggered " + ( (IInfoObject)loaded ).Properties.GetProperty( PropertyIds.SI_DATE ).Value;
            Console.WriteLine( "event {0} (type {1}, {2}): {3}", loaded.EventName, loaded.EventType, loaded.Description, facts );
        }
        try
        {
            // Event type 7 is none of the three types set above. Whatever EventInterface gives for
            // it, or the exception it raises, is printed.
            fileEvent.EventType = 7;
            Console.WriteLine( "event type 7 gives " + fileEvent.EventInterface );
        }
        catch ( Exception e )
        {
            Console.WriteLine( "event type 7: " + e.GetType().Name + ": " + e.Message );
        }

        ICustomRole loadedRole = (ICustomRole)Load( ( (IInfoObject)role ).ID );
        Console.Write( "role rights:" );
        foreach ( IRoleRight r in loadedRole.RoleRights )
            Console.Write( " {0}/{1}={2}", r.Id, r.Type, r.Granted );
        Console.Write( "; intended plug-ins:" );
        foreach ( object p in loadedRole.IntendedPlugins )
            Console.Write( " " + p );
        Console.WriteLine();

        ILicenseKey loadedKey = (ILicenseKey)Load( ( (IInfoObject)key ).ID );
        Console.WriteLine( "licence key: " + loadedKey.getLicenseKey() );
        // Any exception from ProductName is caught, and only its type name is printed.
        try
        {
            Console.WriteLine( "licence product: " + loadedKey.ProductName );
        }
        catch ( Exception e )
        {
            Console.WriteLine( "licence product: not decoded (" + e.GetType().Name + ")" );
        }

        // The connections query returns rows under parent 41; its indexer is read from 0 to Count
        // - 1.
        IInfoObjects connections = s_store.Query( "SELECT * FROM CI_SYSTEMOBJECTS WHERE SI_PARENTID=41" );
        for ( int i = 0; i < connections.Count; i++ )
        {
            IConnection c = (IConnection)connections[i];
            Console.WriteLine( "connection: {0} (user {1}) on {2} by {3}, logged on {4:u}, {5} failed logons before",
                c.UserAlias, c.UserID, c.CMSName, c.AuthenticationMethod, c.LastLogon, c.FailedLogonCount );
        }
    }
}
