/*
 * Tests the desktop plug-in interfaces, reached by casting objects made through Platform. Each
 * test creates objects by ProgID under a parent id, commits them, then reloads them by id to check
 * that values set before the commit come back from a new query. Every object created between two
 * Commit calls goes into one pending collection, so the order of creating and committing decides
 * which objects exist when a later id is used. Some tests check values a plug-in derives (folder
 * path, package components, content length, error text), and others check that properties never
 * set throw.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using BusinessObjects.Enterprise.Exception;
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
using BusinessObjects.Enterprise.Plugin.Desktop.Pdf;
using BusinessObjects.Enterprise.Plugin.Desktop.Shortcut;
using BusinessObjects.Enterprise.Properties.Internal;
using Xunit;

public class DesktopPluginTests
{
    [Fact]
    public void FolderPathNamesTheFoldersAboveIt()
    {
        IInfoObject top = Platform.Create<IInfoObject>( "CrystalEnterprise.Folder", 23, "Finance" );
        // Each level is committed before objects are created under it.
        Platform.Commit();
        IInfoObject sub = Platform.Create<IInfoObject>( "CrystalEnterprise.Folder", top.ID, "Budget" );
        // the other prefix of the code's ProgIDs reaches the same kind of plug-in
        IFolder favorites = Platform.Create<IFolder>( "WeltaRen.FavoritesFolder", top.ID, "Mine" );
        Platform.Commit();
        IFolder leaf = Platform.Create<IFolder>( "CrystalEnterprise.Folder", sub.ID, "2026" );
        Platform.Commit();
        // Path lists the folders above the leaf, top first, without the leaf itself.
        Assert.Equal( new[] { "Finance", "Budget" }, Platform.Reload<IFolder>( leaf ).Path );
        Assert.Equal( new[] { "Finance" }, Platform.Reload<IFolder>( favorites ).Path );
        // A folder directly under parent 23 gives null here, not an empty array.
        Assert.Null( Platform.Reload<IFolder>( top ).Path );
    }

    [Fact]
    public void HyperlinkKeepsItsUrl()
    {
        IHyperlink link = Platform.Create<IHyperlink>( "CrystalEnterprise.Hyperlink", 23 );
        // The URL is stored only through setHyperlink and read back after the reload through
        // getHyperlink.
        link.setHyperlink( "http://127.0.0.1/x" );
        Platform.Commit();
        Assert.Equal( "http://127.0.0.1/x", Platform.Reload<IHyperlink>( link ).getHyperlink() );
    }

    [Fact]
    public void ShortcutKeepsItsTarget()
    {
        IShortcut shortcut = Platform.Create<IShortcut>( "CrystalEnterprise.Shortcut", 23 );
        shortcut.TargetID = 42;
        Platform.Commit();
        Assert.Equal( 42, Platform.Reload<IShortcut>( shortcut ).TargetID );
    }

    [Fact]
    public void PackageComponentsAreTheObjectsInThePackage()
    {
        IObjectPackage package = Platform.Create<IObjectPackage>( "CrystalEnterprise.ObjectPackage", 23 );
        Platform.Commit();
        // a package that the CMS has not filled in has no components
        Assert.Throws<SDKException.PropertyNotFoundException>( () => package.PackageComponents );
        IInfoObject a = Platform.Create<IInfoObject>( "CrystalEnterprise.Txt", ( (IInfoObject)package ).ID );
        IInfoObject b = Platform.Create<IInfoObject>( "CrystalEnterprise.Pdf", ( (IInfoObject)package ).ID );
        Platform.Commit();
        // Components are the ids of the objects whose parent is the package, in creation order and
        // whatever their kind (a Txt and a Pdf here).
        Assert.Equal( new object[] { a.ID, b.ID }, new ArrayList( Platform.Reload<IObjectPackage>( package ).PackageComponents ).ToArray() );
    }

    [Fact]
    public void StoredDocumentGivesItsContentAndKeepsItsOptions()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText( file, "%PDF-1.4 report" );
        IPdf pdf = Platform.Create<IPdf>( "CrystalEnterprise.Pdf", 23 );
        ( (IInfoObject)pdf ).Files.AddFile( file, false );
        pdf.LogonNeeded = true;
        pdf.GroupFormula = "Count({Orders.ID}) > 1";
        pdf.ViewingShareHitDBOnRefresh = false;
        Platform.Commit();
        IPdf loaded = Platform.Reload<IPdf>( pdf );
        Assert.Equal( "%PDF-1.4 report", Encoding.ASCII.GetString( loaded.Content ) );
        // "%PDF-1.4 report" is 15 ASCII characters: 8 for "%PDF-1.4", 1 for the space and 6 for
        // "report".
        Assert.Equal( 15, loaded.ContentLength );
        Assert.Equal( "application/pdf", loaded.MimeType );
        Assert.True( loaded.LogonNeeded );
        Assert.Equal( "Count({Orders.ID}) > 1", loaded.GroupFormula );
        Assert.False( loaded.ViewingShareHitDBOnRefresh );
        // RepositoryEnabled was never set and reads as false. RecordFormula was never set either
        // and throws instead, unlike GroupFormula.
        Assert.False( loaded.RepositoryEnabled );
        Assert.Throws<SDKException.PropertyNotFoundException>( () => loaded.RecordFormula );
    }

    [Fact]
    public void JobServerErrorTextComesFromTheResourceStrings()
    {
        IPdf pdf = Platform.Create<IPdf>( "CrystalEnterprise.Pdf", 23 );
        // The error bag holds a resource id and a SI_SUBST_STRINGS array filled from index 0. The
        // Pdf is never committed, because the formatting needs only the bag.
        PropertyBag error = new PropertyBag();
        error.SetProperty( PropertyIds.SI_RESOURCE_ID, "DestinationFailed" );
        new PropertyArrayHelper( error.addItem( PropertyIds.SI_SUBST_STRINGS, null, 0 ).PropertyBag, PropertyIds.SI_TOTAL )
            .AddAll( new object[] { "smtp", "refused" }, 0 );
        // The known resource id fills its template with the two substitution strings in order.
        Assert.Equal( "Could not deliver to destination smtp: refused", pdf.formatJobServerError( CultureInfo.InvariantCulture, error ) );
        error.SetProperty( PropertyIds.SI_RESOURCE_ID, "E42" );
        // An unknown id gives a generic text followed by the substitution strings joined with no
        // separator: "smtp" + "refused" becomes "smtprefused".
        Assert.Equal( "Unknown error E42: smtprefused", pdf.formatJobServerError( CultureInfo.InvariantCulture, error ) );
    }

    [Fact]
    public void EventsKeepTheirKindsSettingsAndTrigger()
    {
        IEvent file = Platform.Create<IEvent>( "CrystalEnterprise.Event", 21 );
        // EventType selects which sub-interface EventInterface returns: FILE gives IFileEvent,
        // USER gives IUserEvent and SCHEDULE gives IScheduleEvent.
        file.EventType = CeEvents_Fields.FILE;
        ( (IFileEvent)file.EventInterface ).FileName = "/in/orders.csv";
        IEvent user = Platform.Create<IEvent>( "CrystalEnterprise.Event", 21 );
        user.EventType = CeEvents_Fields.USER;
        ( (IUserEvent)user.EventInterface ).trigger();
        IEvent schedule = Platform.Create<IEvent>( "CrystalEnterprise.Event", 21 );
        schedule.EventType = CeEvents_Fields.SCHEDULE;
        ( (IScheduleEvent)schedule.EventInterface ).DependencyType = 2;
        Platform.Commit();
        Assert.Equal( "/in/orders.csv", ( (IFileEvent)Platform.Reload<IEvent>( file ).EventInterface ).FileName );
        // trigger ran before the commit; after the reload, SI_DATE holds a DateTime.
        Assert.IsType<DateTime>( Platform.Reload<IInfoObject>( user ).Properties.GetProperty( PropertyIds.SI_DATE ).Value );
        Assert.Equal( 2, ( (IScheduleEvent)Platform.Reload<IEvent>( schedule ).EventInterface ).DependencyType );
        schedule.EventType = 7;
        // With an event type the plug-in does not map, EventInterface throws
        // UnexpectedValueException.
        Assert.Throws<BusinessObjects.Enterprise.SDKRuntimeException.UnexpectedValueException>( () => schedule.EventInterface );
    }

    [Fact]
    public void CustomRoleKeepsRightsAndIntendedPlugins()
    {
        ICustomRole role = Platform.Create<ICustomRole>( "CrystalEnterprise.CustomRole", 23 );
        role.RoleRights.AddRoleRight( 3, 1, true );
        role.RoleRights.AddRoleRight( 4, 1, false );
        // Removal matches on the right id and type together and reports true when it finds the
        // right, so only right 4 survives the commit.
        Assert.True( role.RoleRights.RemoveRoleRight( 3, 1 ) );
        ( (IntendedPlugins)role.IntendedPlugins ).add( "CrystalEnterprise.Pdf" );
        Platform.Commit();
        ICustomRole loaded = Platform.Reload<ICustomRole>( role );
        IRoleRight right = Assert.Single( new ArrayList( loaded.RoleRights ).ToArray() ) as IRoleRight;
        // Id and Type come back as long, hence 4L and 1L.
        Assert.Equal( new object[] { 4L, 1L, false }, new object[] { right.Id, right.Type, right.Granted } );
        Assert.Equal( new object[] { "CrystalEnterprise.Pdf" }, new ArrayList( loaded.IntendedPlugins ).ToArray() );
    }

    [Fact]
    public void RoleRightsAreKeyedByRightIdAlone()
    {
        ICustomRole role = Platform.Create<ICustomRole>( "CrystalEnterprise.CustomRole", 23 );
        role.RoleRights.AddRoleRight( 5, 1, true );
        // A second add with right id 5 but type 2 returns the existing right, still type 1,
        // instead of adding another. The collection keeps one entry.
        IRoleRight refused = role.RoleRights.AddRoleRight( 5, 2, false );
        Assert.Equal( 1L, refused.Type );
        Assert.Single( new ArrayList( role.RoleRights ).ToArray() );
    }

    [Fact]
    public void LicenseKeyIsStoredAndNothingIsDecodedFromIt()
    {
        ILicenseKey key = Platform.Create<ILicenseKey>( "CrystalEnterprise.LicenseKey", 24 );
        key.setLicenseKey( "AB12-CD34" );
        Platform.Commit();
        ILicenseKey loaded = Platform.Reload<ILicenseKey>( key );
        Assert.Equal( "AB12-CD34", loaded.getLicenseKey() );
        // Storing the key also sets the object's title to it.
        Assert.Equal( "AB12-CD34", ( (IInfoObject)loaded ).Title );
        // The test expects both ProductName and ExpiryDate to throw, with any exception type.
        Assert.ThrowsAny<Exception>( () => loaded.ProductName );
        Assert.ThrowsAny<Exception>( () => loaded.ExpiryDate );
    }

    [Fact]
    public void ConnectionGivesTheFactsOfALogon()
    {
        Assert.NotNull( Platform.Store );
        IInfoObjects found = Platform.Store.Query( "SELECT * FROM CI_SYSTEMOBJECTS WHERE SI_PARENTID=41 AND USERID=12" );
        // Takes the last row the query returns.
        IConnection c = (IConnection)found[found.Count - 1];
        // These values match Platform's logon as Administrator on localhost with secEnterprise.
        Assert.Equal( "secEnterprise:Administrator", c.UserAlias );
        Assert.Equal( "12", c.UserID );
        Assert.Equal( "localhost", c.CMSName );
        Assert.Equal( "secEnterprise", c.AuthenticationMethod );
        // LastLogon must fall within the five minutes before the assertion runs.
        Assert.InRange( c.LastLogon, DateTime.Now.AddMinutes( -5 ), DateTime.Now );
    }
}
