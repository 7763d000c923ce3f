// Host of the typed wrappers of parts 002, 005, 007, 009 and 013, as an SDK caller uses them: logs on, creates one
// object of each kind with its properties set through the SDK, queries them back and prints what each wrapper returns.
using System;
using System.Linq;
using BusinessObjects.Enterprise.Desktop;
using CrystalDecisions.Enterprise;
using CrystalDecisions.Enterprise.Admin;
using CrystalDecisions.Enterprise.Desktop;

static class Program
{
    /// <summary>
    /// Only the action query orders by SI_ID. The code reads rows [1] and [2] of it as the first
    /// and second action, so that order decides which row is Open and which is Print.
    /// </summary>
    const string Actions = "SELECT * FROM CI_APPOBJECTS WHERE SI_KIND = 'ClientAction' ORDER BY SI_ID";
    const string Sets = "SELECT * FROM CI_APPOBJECTS WHERE SI_KIND = 'ClientActionSet'";
    const string Stores = "SELECT * FROM CI_APPOBJECTS WHERE SI_KIND = 'DeltaStore'";
    const string Roles = "SELECT * FROM CI_APPOBJECTS WHERE SI_KIND = 'CustomRole'";
    const string Servers = "SELECT * FROM CI_SYSTEMOBJECTS WHERE SI_KIND = 'Server'";

    /// <summary>
    /// Main sets this once, right after logon. Every Query and Commit below goes through this one
    /// InfoStore.
    /// </summary>
    static InfoStore s_store;

    static void Main()
    {
        EnterpriseSession session = new SessionMgr().Logon( "Administrator", "", "localhost", "secEnterprise" );
        s_store = (InfoStore)session.GetService( "InfoStore" );

        // Every new object goes into this one collection, so the single Commit at the end of the
        // setup writes them all. open.ID and print.ID are read before that commit to fill the
        // set's SI_ACTIONS list.
        InfoObjects created = s_store.NewInfoObjectCollection();
        InfoObject open = NewObject( created, "ClientAction", "Open" ), print = NewObject( created, "ClientAction", "Print" );
        Properties p = open.Properties;
        p.Add( "SI_URL", "/actions/open.do" );
        p.Add( "SI_TYPE", "view" );
        p.Add( "SI_CONTEXT_PATH", "/InfoView" );
        p.Add( "SI_PRIORITY", 10 );
        p.Add( "SI_IS_CUSTOM", true );
        p.Add( "SI_IS_VISIBLE", true );
        p.Add( "SI_IS_SINGLE_PAGE_ACTION_SET_SUPPORTED", true );
        // The display names form a nested container with one entry per language. Only "de" is
        // written, so GetDisplayName("en") has no entry of its own to read.
        p.Add( "SI_DISPLAY_NAMES", null, CePropFlags.cePropFlagContainer ).Properties.Add( "de", "Öffnen" );
        // Through List, this writes SI_TOTAL 2 and then the items "1" = CrystalEnterprise.Report
        // and "2" = CrystalEnterprise.Pdf.
        List( p, "SI_PLUGINS", "CrystalEnterprise.Report", "CrystalEnterprise.Pdf" );
        List( p, "SI_APPLICATIONS", "InfoView" );
        InfoObject set = NewObject( created, "ClientActionSet", "Report page" );
        set.Properties.Add( "SI_PAGE_TYPE", "report" );
        List( set.Properties, "SI_ACTIONS", open.ID, print.ID );
        NewObject( created, "DeltaStore", "Report deltas" );
        // The two null items become two empty nested bags named "1" and "2", with SI_TOTAL 2.
        // Right then fills each bag by that name, so List must run before the two Right calls.
        Properties rights = List( NewObject( created, "CustomRole", "Viewers" ).Properties, "SI_ROLE_RIGHTS", null, null );
        Right( rights, "1", 3, "View", true );
        Right( rights, "2", 6, "Delete", false );
        // The expiry starts at 60. The SingleSignOnAdmin section prints this value first and then
        // replaces it with 120.
        NewObject( created, "Server", "CMS" ).Properties.Add( "SI_PROVIDER_CONTEXT_CACHE_EXPIRY", 60 );
        s_store.Commit( created );

        // 002: the actions, as a new query gives them
        InfoObjects actions = s_store.Query( Actions );
        // The using block disposes only the wrapper a. The other action's wrapper b, and the
        // wrappers taken from the re-queried collection, stay usable.
        using ( ClientAction a = (ClientAction)actions[1].PluginInterface )
        {
            Console.WriteLine( "ClientAction {0} (id {1}): Url={2} Type={3} ContextPath={4} Priority={5} IsCustom={6} IsVisible={7} IsTerminal={8} IsSinglePageActionSetSupported={9}",
                a.Title, a.ID, a.Url, a.Type, a.ContextPath, a.Priority, a.IsCustom, a.IsVisible, a.IsTerminal, a.IsSinglePageActionSetSupported );
            Console.WriteLine( "  GetDisplayName(de)={0} GetDisplayName(en)={1} Plugins=[{2}] ({3}) Applications=[{4}] Usages={5} ActionSets=[{6}]",
                a.GetDisplayName( "de" ), a.GetDisplayName( "en" ), Join( a.Plugins ), a.PluginsCount, Join( a.Applications ), a.UsagesCount, Join( a.ActionSets ) );
            // Both wrappers come from the same actions collection. That is why the link made in
            // both directions is written by a single Commit of that collection.
            ClientAction b = (ClientAction)actions[2].PluginInterface;
            a.AddNextAction( b );
            b.AddPreviousAction( a );
            s_store.Commit( actions );
            // The collection is replaced by a fresh query, so the links printed next are the ones
            // read back from the store, not the ones held in memory.
            actions = s_store.Query( Actions );
        }
        ClientAction first = (ClientAction)actions[1].PluginInterface, second = (ClientAction)actions[2].PluginInterface;
        Console.WriteLine( "  linked and committed: {0}.NextActions=[{1}] {2}.PreviousActions=[{3}]", first.Title, Join( first.NextActions ), second.Title, Join( second.PreviousActions ) );
        // No commit follows this removal. The change lives only in this wrapper, and the printed
        // count shows what NextActionsCount reads before and after reset().
        first.RemoveNextAction( second );
        Console.WriteLine( "  unlinked: NextActionsCount={0}; after reset: {1}", first.NextActionsCount, ResetCount( first ) );

        // 007
        using ( ClientActionSet s = (ClientActionSet)s_store.Query( Sets )[1].PluginInterface )
            Console.WriteLine( "ClientActionSet {0}: PageType={1} GetActions=[{2}] IsCustom={3} GetDisplayName(en)={4}",
                s.Title, s.PageType, Join( s.GetActions() ), s.IsCustom, s.GetDisplayName( "en" ) );

        // 009: the delta of an uncommitted change, stored, committed, and applied to a fresh copy of the object
        InfoObjects stores = s_store.Query( Stores );
        DeltaStore store = (DeltaStore)stores[1].PluginInterface;
        // The retitled Print object is never committed itself. Only its delta, captured by
        // SetDeltaInfoObject, reaches the store through the commit of stores.
        InfoObject changed = s_store.Query( Actions )[2];
        changed.Title = "Print (custom)";
        store.SetDeltaInfoObject( changed );
        store.SetModelDelta( "SI_DESCRIPTION=shared look" );
        store.UseModelCuid( first.CUID );
        s_store.Commit( stores );
        // The store wrapper and the Print object are both read again. GetStoredDelta and
        // UpdateInfoObject therefore work on what the commit kept, and fresh still has the stored
        // title.
        store = (DeltaStore)s_store.Query( Stores )[1].PluginInterface;
        InfoObject fresh = s_store.Query( Actions )[2];
        Console.WriteLine( "DeltaStore {0}: GetStoredDelta(Print)={1} Model={2} CustomCuids={3} ModelCuids={4} AllCuids={5}",
            store.Title, store.GetStoredDelta( fresh.CUID ), store.Model, ( (string[])store.CustomCuids ).Length, ( (string[])store.ModelCuids ).Length, ( (string[])store.AllCuids ).Length );
        // The title is kept before UpdateInfoObject so the output shows the delta being applied to
        // an untouched copy.
        string before = fresh.Title;
        store.UpdateInfoObject( fresh );
        // The arguments are evaluated left to right. The second Remove on the same CUID runs after
        // the first has already removed it, and Clear runs last, so AllCuids is counted after
        // everything else.
        Console.WriteLine( "  UpdateInfoObject: title {0} -> {1}; Remove(Print)={2} Remove(Print) again={3}; after Clear: AllCuids={4}",
            before, fresh.Title, store.Remove( fresh.CUID ), store.Remove( fresh.CUID ), Clear( store ) );

        // 005
        using ( CustomRole role = (CustomRole)s_store.Query( Roles )[1].PluginInterface )
        using ( RoleRights roleRights = role.RoleRights )
        {
            // The indexer value [2] is read the same way as the rows above, and the loop then
            // lists every right the wrapper gives.
            Console.WriteLine( "CustomRole {0}: {1} rights, [2] is {2}", role.Title, roleRights.Count, roleRights[2].Kind );
            foreach ( RoleRight r in roleRights )
                Console.WriteLine( "  right ID={0} Kind={1} Granted={2} OwnerRight={3} ApplicableKind={4} Scope={5}", r.ID, r.Kind, r.Granted, r.OwnerRight, r.ApplicableKind, r.Scope );
        }

        // 013: change and commit the expiry; a later read of the same server's admin sees it
        using ( SingleSignOnAdmin sso = (SingleSignOnAdmin)new ServerAdmin( s_store.Query( Servers )[1].PluginInterface ) )
        {
            // Write leaves the line open. The read of a second, freshly queried admin completes
            // it, which shows whether the Commit stored the 120.
            Console.Write( "SingleSignOnAdmin: ProviderContextCacheExpiry={0}", sso.ProviderContextCacheExpiry );
            sso.ProviderContextCacheExpiry = 120;
            sso.Commit();
        }
        using ( SingleSignOnAdmin sso = (SingleSignOnAdmin)new ServerAdmin( s_store.Query( Servers )[1].PluginInterface ) )
            Console.WriteLine( ", set to 120 and committed; read again: {0}", sso.ProviderContextCacheExpiry );

        // the harmless mistake: a call on a disposed wrapper
        first.Dispose();
        // first was disposed just before this. The catch prints the type and the message of the
        // ObjectDisposedException the comment above expects.
        try
        {
            Console.WriteLine( first.Url );
        }
        catch ( ObjectDisposedException e )
        {
            Console.WriteLine( "disposed wrapper: " + e.GetType().Name + ": " + e.Message );
        }
        // Logoff comes only after every wrapper and query is finished, because all of them read
        // through this session's InfoStore.
        session.Logoff();
    }

    /// <summary>
    /// The object is added to the collection by kind and given a title; nothing is stored until the
    /// collection is committed. It is returned so that callers can set further properties on it.
    /// </summary>
    static InfoObject NewObject( InfoObjects objects, string kind, string title )
    {
        InfoObject o = objects.Add( kind );
        o.Title = title;
        return o;
    }

    /// <summary>a list property: SI_TOTAL and the items 1 to n; a null item is a nested bag</summary>
    static Properties List( Properties properties, string name, params object[] items )
    {
        // Example: List(set.Properties, "SI_ACTIONS", open.ID, print.ID) writes SI_TOTAL 2, "1" =
        // open.ID and "2" = print.ID. A null item gets the container flag instead of a value. The
        // nested bag is returned so callers can fill it.
        Properties list = properties.Add( name, null, CePropFlags.cePropFlagContainer ).Properties;
        list.Add( "SI_TOTAL", items.Length );
        for ( int i = 0; i < items.Length; i++ )
            list.Add( ( i + 1 ).ToString(), items[i], items[i] == null ? CePropFlags.cePropFlagContainer : CePropFlags.cePropFlagNone );
        return list;
    }

    static void Right( Properties rights, string n, int id, string kind, bool granted )
    {
        // The bag named n must already exist. Here it was created by List with a null item, and n
        // is its item name, "1" or "2".
        Properties right = rights[n].Properties;
        right.Add( "SI_ROLE_RIGHT_ID", id );
        right.Add( "SI_ROLE_RIGHT_KIND", kind );
        right.Add( "SI_ROLE_RIGHT_GRANTED", granted );
        right.Add( "SI_ROLE_RIGHT_APPLICABLE_KIND", "CrystalReport" );
        right.Add( "SI_ROLE_RIGHT_SCOPE", "this object and its children" );
    }

    /// <summary>
    /// Returns NextActionsCount as it reads after reset(), so the caller can print it next to the
    /// count read before.
    /// </summary>
    static int ResetCount( ClientAction a )
    {
        a.reset();
        return a.NextActionsCount;
    }

    /// <summary>
    /// Returns the AllCuids count as it reads after Clear(), for printing.
    /// </summary>
    static int Clear( DeltaStore store )
    {
        store.Clear();
        return ( (string[])store.AllCuids ).Length;
    }

    static string Join( object items )
    {
        // items must be an array of references. A value-type array such as int[] does not cast to
        // object[]. Convert.ToString turns a null element into an empty string.
        return string.Join( ", ", ( (object[])items ).Select( i => Convert.ToString( i ) ) );
    }
}
