/*
 * Exercises the desktop wrapper classes against a logged-on InfoStore. Each test builds an object
 * of one kind from raw properties, commits it, reads it back through a fresh query and casts its
 * PluginInterface to the wrapper under test. Committed and List are the shared setup helpers. Read
 * only searches CI_APPOBJECTS, so the server test reads its object through its own query instead.
 * xUnit builds a new instance for each test, so each test logs on afresh through the field
 * initializer.
 */
using System;
using System.Linq;
using BusinessObjects.Enterprise.Desktop;
using CrystalDecisions.Enterprise;
using CrystalDecisions.Enterprise.Admin;
using CrystalDecisions.Enterprise.Desktop;
using Xunit;

public class DesktopWrapperTests
{
    const string AppObjects = "SELECT * FROM CI_APPOBJECTS";
    /// <summary>
    /// Servers live in CI_SYSTEMOBJECTS, so the server test cannot go through Read.
    /// </summary>
    const string Servers = "SELECT * FROM CI_SYSTEMOBJECTS WHERE SI_KIND = 'Server'";

    readonly InfoStore m_store = (InfoStore)new SessionMgr().Logon( "Administrator", "", "", "secEnterprise" ).GetService( "InfoStore" );

    /// <summary>an object of a kind, committed with the properties that set gives it, then read back by a new query</summary>
    InfoObject Committed( string kind, Action<Properties> set )
    {
        InfoObjects objects = m_store.NewInfoObjectCollection();
        InfoObject o = objects.Add( kind );
        // The title embeds the id the collection hands out at Add, before the commit.
        o.Title = kind + " " + o.ID;
        set( o.Properties );
        m_store.Commit( objects );
        // Returns the object as a new query finds it, not o, so assertions see what the store kept
        // rather than the in-memory copy.
        return Read( o.ID );
    }

    InfoObject Read( int id ) { return m_store.Query( AppObjects )["#" + id]; }

    /// <summary>
    /// Builds the store's list shape: a container holding SI_TOTAL and 1-based keys. For example,
    /// List(p, "SI_USAGES", "toolbar", "menu") gives SI_TOTAL=2, "1"=toolbar and "2"=menu, which
    /// the wrapper returns in that order.
    /// </summary>
    static void List( Properties properties, string name, params object[] items )
    {
        Properties list = properties.Add( name, null, CePropFlags.cePropFlagContainer ).Properties;
        list.Add( "SI_TOTAL", items.Length );
        for ( int i = 0; i < items.Length; i++ )
            list.Add( ( i + 1 ).ToString(), items[i] );
    }

    [Fact]
    public void ClientActionReadsWhatTheObjectHolds()
    {
        ClientAction a = (ClientAction)Committed( "ClientAction", p =>
        {
            p.Add( "SI_URL", "/open.do" );
            p.Add( "SI_PRIORITY", 3 );
            p.Add( "SI_IS_TERMINAL", true );
            p.Add( "SI_TOOLTIPS", null, CePropFlags.cePropFlagContainer ).Properties.Add( "fr", "Ouvrir le document" );
            List( p, "SI_USAGES", "toolbar", "menu" );
        } ).PluginInterface;
        // No visibility property was committed, so the test expects IsVisible to default to false.
        Assert.Equal( new object[] { "/open.do", 3, true, false }, new object[] { a.Url, a.Priority, a.IsTerminal, a.IsVisible } );
        Assert.Equal( "Ouvrir le document", a.GetTooltip( "fr" ) );
        // No display name was stored for "fr", so the expected value falls back to the title.
        Assert.Equal( a.Title, a.GetDisplayName( "fr" ) );
        Assert.Equal( new object[] { "toolbar", "menu" }, (object[])a.Usages );
        Assert.Equal( 2, a.UsagesCount );
        Assert.Equal( 0, a.PluginsCount );
    }

    [Fact]
    public void ChainedActionsAreCommittedWithTheObjectAndResetDropsUncommittedLinks()
    {
        // The links are added on one queried collection, and committing that collection persists
        // them. A previous link added and then removed before the commit leaves nothing behind.
        InfoObject first = Committed( "ClientAction", p => { } ), second = Committed( "ClientAction", p => { } );
        InfoObjects both = m_store.Query( AppObjects );
        ClientAction a = (ClientAction)both["#" + first.ID].PluginInterface;
        a.AddNextAction( both["#" + second.ID] );
        a.AddPreviousAction( both["#" + second.ID] );
        a.RemovePreviousAction( both["#" + second.ID] );
        m_store.Commit( both );

        a = (ClientAction)Read( first.ID ).PluginInterface;
        Assert.Equal( new object[] { second.ID }, (object[])a.NextActions );
        Assert.Equal( 0, a.PreviousActionsCount );
        // This passes the earlier instance of the same object, not the one from the queried
        // collection. The removal still matches it.
        a.RemoveNextAction( second );
        Assert.Equal( 0, a.NextActionsCount );
        // reset drops the uncommitted removal and restores the committed count of 1.
        a.reset();
        Assert.Equal( 1, a.NextActionsCount );
    }

    [Fact]
    public void ClientActionSetListsItsActionsAndTheActionKnowsItsSets()
    {
        InfoObject action = Committed( "ClientAction", p => { } );
        InfoObject set = Committed( "ClientActionSet", p => { p.Add( "SI_PAGE_TYPE", "folder" ); List( p, "SI_ACTIONS", action.ID ); } );
        using ( ClientActionSet s = (ClientActionSet)set.PluginInterface )
        {
            Assert.Equal( "folder", s.PageType );
            Assert.Equal( new object[] { action.ID }, (object[])s.GetActions() );
        }
        // The action was committed with no properties and before the set existed. The test expects
        // ActionSets to be found from the set that lists it.
        Assert.Equal( new object[] { set.ID }, (object[])( (ClientAction)action.PluginInterface ).ActionSets );
    }

    [Fact]
    public void DeltaStoreKeepsDeltasByCuidAndAppliesThem()
    {
        InfoObject report = Committed( "ClientAction", p => { } ), other = Committed( "ClientAction", p => { } );
        DeltaStore store = (DeltaStore)Committed( "DeltaStore", p => { } ).PluginInterface;
        report.Title = "changed";
        // The changed title is recorded under the report's CUID as "SI_NAME=changed". The model
        // delta has no CUID until UseModelCuid assigns it to other's CUID.
        store.SetDeltaInfoObject( report );
        store.SetModelDelta( "SI_DESCRIPTION=from the model" );
        store.UseModelCuid( other.CUID );
        store.SetDeltaParams( "AnotherCuid", "SI_NAME=x" );
        Assert.Equal( "SI_NAME=changed", store.GetStoredDelta( report.CUID ) );
        // The expected order puts the model CUID last, even though UseModelCuid ran before
        // SetDeltaParams.
        Assert.Equal( new[] { report.CUID, "AnotherCuid", other.CUID }, (string[])store.AllCuids );

        InfoObjects fresh = m_store.Query( AppObjects );
        // The stored deltas are applied to fresh copies: the SI_NAME delta sets the Title and the
        // SI_DESCRIPTION delta sets the Description.
        store.UpdateInfoObject( fresh["#" + report.ID] );
        store.UpdateInfoObject( fresh["#" + other.ID] );
        Assert.Equal( "changed", fresh["#" + report.ID].Title );
        Assert.Equal( "from the model", fresh["#" + other.ID].Description );
        // Remove reports true for a CUID it held; afterwards the lookup gives null.
        Assert.True( store.Remove( other.CUID ) );
        Assert.Null( store.GetStoredDelta( other.CUID ) );
        store.Clear();
        Assert.Empty( (string[])store.AllCuids );
    }

    [Fact]
    public void CustomRoleListsItsRights()
    {
        CustomRole role = (CustomRole)Committed( "CustomRole", p =>
        {
            Properties rights = p.Add( "SI_ROLE_RIGHTS", null, CePropFlags.cePropFlagContainer ).Properties;
            rights.Add( "SI_TOTAL", 2 );
            // Entry n gets right id 10*n and is granted only for n == 1, so the entries are (10,
            // true) and (20, false).
            foreach ( int n in new[] { 1, 2 } )
            {
                Properties right = rights.Add( n.ToString(), null, CePropFlags.cePropFlagContainer ).Properties;
                right.Add( "SI_ROLE_RIGHT_ID", 10 * n );
                right.Add( "SI_ROLE_RIGHT_GRANTED", n == 1 );
            }
        } ).PluginInterface;
        RoleRights roleRights = role.RoleRights;
        Assert.Equal( 2, roleRights.Count );
        Assert.Equal( new[] { 10, 20 }, roleRights.Cast<RoleRight>().Select( r => r.ID ) );
        Assert.Equal( new[] { true, false }, roleRights.Cast<RoleRight>().Select( r => r.Granted ) );
        // The indexer follows the 1-based keys: [2] is right 20, and [3] lies past SI_TOTAL and
        // gives null.
        Assert.Equal( 20, roleRights[2].ID );
        Assert.Null( roleRights[3] );
    }

    [Fact]
    public void SingleSignOnAdminCommitsTheExpiryForLaterReads()
    {
        InfoObjects servers = m_store.NewInfoObjectCollection();
        servers.Add( "Server" ).Properties.Add( "SI_PROVIDER_CONTEXT_CACHE_EXPIRY", 30 );
        m_store.Commit( servers );
        InfoObject server = m_store.Query( Servers )["#" + servers[1].ID];
        // The value is set on a wrapper that is disposed without Commit, so the next wrapper still
        // reads 30.
        using ( SingleSignOnAdmin sso = (SingleSignOnAdmin)new ServerAdmin( server.PluginInterface ) )
            sso.ProviderContextCacheExpiry = 45;
        using ( SingleSignOnAdmin sso = (SingleSignOnAdmin)new ServerAdmin( server.PluginInterface ) )
        {
            Assert.Equal( 30, sso.ProviderContextCacheExpiry );
            sso.ProviderContextCacheExpiry = 45;
            sso.Commit();
        }
        // Only after Commit does a third wrapper read 45.
        Assert.Equal( 45, ( (SingleSignOnAdmin)new ServerAdmin( server.PluginInterface ) ).ProviderContextCacheExpiry );
    }

    [Fact]
    public void ADisposedWrapperThrows()
    {
        ClientAction a = (ClientAction)Committed( "ClientAction", p => { } ).PluginInterface;
        a.Dispose();
        // A second Dispose does not throw, but any later call throws ObjectDisposedException.
        a.Dispose();
        Assert.Throws<ObjectDisposedException>( () => a.GetDisplayName( "en" ) );
    }

    [Fact]
    public void AnObjectOfAnotherKindIsNotWrapped()
    {
        PluginInterface action = Committed( "ClientAction", p => { } ).PluginInterface;
        // A DeltaStore refuses a ClientAction's plug-in interface.
        Assert.Throws<InvalidCastException>( () => new DeltaStore( action ) );
    }
}
