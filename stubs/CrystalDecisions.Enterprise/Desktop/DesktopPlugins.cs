// Stand-in for the CMS's COM plug-in objects of the kinds ClientAction, ClientActionSet, DeltaStore and CustomRole:
// their state is in the object's record, so it is stored with the object's commit and read back by a new query.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cms;

namespace CrystalDecisions.Enterprise
{
    /// <summary>
    /// a client action; lists (SI_PLUGINS, SI_APPLICATIONS, SI_USAGES, and the ids in SI_NEXT_ACTIONS and
    /// SI_PREVIOUS_ACTIONS) are bags of SI_TOTAL and items 1 to n; texts per locale are in SI_DISPLAY_NAMES, SI_TOOLTIPS
    /// </summary>
    internal class ClientActionPlugin : InfoObjectPlugin
    {
        internal ClientActionPlugin( InfoObject owner ) : this( owner, "ISClientAction", "ISClientActionBase" ) { }

        protected ClientActionPlugin( InfoObject owner, params string[] interfaces ) : base( owner, interfaces ) { }

        /// <summary>the name in a locale, or the title where it has none for that locale</summary>
        public string GetDisplayName( string val ) { return Localized( "SI_DISPLAY_NAMES", val ) ?? Owner.Title; }

        public string GetTooltip( string val ) { return Localized( "SI_TOOLTIPS", val ) ?? Owner.Description; }

        string Localized( string name, string locale )
        {
            CmsBag texts = Bag[name] as CmsBag;
            return texts == null || locale == null ? null : (string)texts[locale];
        }

        public object Plugins { get { return Items( "SI_PLUGINS" ).ToArray(); } }

        public int PluginsCount { get { return Items( "SI_PLUGINS" ).Count; } }

        public object Applications { get { return Items( "SI_APPLICATIONS" ).ToArray(); } }

        public int ApplicationsCount { get { return Items( "SI_APPLICATIONS" ).Count; } }

        public object Usages { get { return Items( "SI_USAGES" ).ToArray(); } }

        public int UsagesCount { get { return Items( "SI_USAGES" ).Count; } }

        public object NextActions { get { return Items( "SI_NEXT_ACTIONS" ).ToArray(); } }

        public int NextActionsCount { get { return Items( "SI_NEXT_ACTIONS" ).Count; } }

        public object PreviousActions { get { return Items( "SI_PREVIOUS_ACTIONS" ).ToArray(); } }

        public int PreviousActionsCount { get { return Items( "SI_PREVIOUS_ACTIONS" ).Count; } }

        /// <summary>the ids of the stored action sets that list this action</summary>
        public object ActionSets { get { return SetsHoldingThis().ToArray(); } }

        public int ActionSetsCount { get { return SetsHoldingThis().Count; } }

        List<object> SetsHoldingThis()
        {
            return CmsServer.Instance.Query( "SELECT SI_ID, SI_ACTIONS FROM CI_APPOBJECTS WHERE SI_KIND = 'ClientActionSet'" ).Rows
                .Where( set => Items( set["SI_ACTIONS"] as CmsBag ).Any( id => Convert.ToInt32( id ) == Owner.ID ) )
                .Select( set => set["SI_ID"] ).ToList();
        }

        public void AddPreviousAction( object obj ) { Link( "SI_PREVIOUS_ACTIONS", obj, true ); }

        public void AddNextAction( object obj ) { Link( "SI_NEXT_ACTIONS", obj, true ); }

        public void RemovePreviousAction( object obj ) { Link( "SI_PREVIOUS_ACTIONS", obj, false ); }

        public void RemoveNextAction( object obj ) { Link( "SI_NEXT_ACTIONS", obj, false ); }

        void Link( string list, object obj, bool add )
        {
            int id = InfoObject.Of( obj ).ID;
            List<object> ids = Items( list );
            ids.RemoveAll( i => Convert.ToInt32( i ) == id );
            if ( add )
                ids.Add( id );
            SetItems( list, ids );
        }

        /// <summary>drops the changes not committed</summary>
        public void reset() { Owner.Reload(); }
    }

    /// <summary>a set of client actions for a page type: the ids of its actions are the list SI_ACTIONS</summary>
    internal class ClientActionSetPlugin : ClientActionPlugin
    {
        internal ClientActionSetPlugin( InfoObject owner ) : base( owner, "ISClientActionSet", "ISClientActionSetBase" ) { }

        public object GetActions() { return Items( "SI_ACTIONS" ).ToArray(); }
    }

    /// <summary>
    /// deltas by CUID: SI_CUSTOM_DELTAS holds one a CUID; the model delta SI_MODEL is for the CUIDs of the list
    /// SI_MODEL_CUIDS. An object's delta is its changes not yet committed.
    /// </summary>
    internal class DeltaStorePlugin : InfoObjectPlugin
    {
        internal DeltaStorePlugin( InfoObject owner ) : base( owner, "ISDeltaStore", "ISDeltaStoreBase" ) { }

        CmsBag Custom { get { return Bag.Bag( "SI_CUSTOM_DELTAS" ); } }

        List<string> Models { get { return Items( "SI_MODEL_CUIDS" ).Cast<string>().ToList(); } }

        static IEnumerable<InfoObject> All( object objects ) { return InfoObjects.Of( (ISInfoObjects)objects ); }

        public void SetDeltaParams( string cUID, string delta ) { Custom[cUID] = delta; }

        public void SetDeltaInfoObject( object obj ) { InfoObject o = InfoObject.Of( obj ); SetDeltaParams( o.CUID, o.Delta ); }

        public void SetDeltaInfoObjects( object objs ) { foreach ( InfoObject o in All( objs ) ) SetDeltaParams( o.CUID, o.Delta ); }

        public void SetModelDelta( string delta ) { Bag["SI_MODEL"] = delta; }

        public void SetModelInfoObject( object obj ) { SetModelDelta( InfoObject.Of( obj ).Delta ); }

        public void UseModelCuid( string cUID )
        {
            List<object> models = Items( "SI_MODEL_CUIDS" );
            if ( !models.Contains( cUID ) )
                models.Add( cUID );
            SetItems( "SI_MODEL_CUIDS", models );
        }

        public void UseModelInfoObject( object obj ) { UseModelCuid( InfoObject.Of( obj ).CUID ); }

        public void UseModelInfoObjects( object objs ) { foreach ( InfoObject o in All( objs ) ) UseModelCuid( o.CUID ); }

        /// <summary>the CUID's own delta, or the model where the CUID uses it, or null</summary>
        public string GetStoredDelta( string cUID )
        {
            return (string)Custom[cUID] ?? ( Models.Contains( cUID ) ? (string)Bag["SI_MODEL"] : null );
        }

        public void UpdateInfoObject( object obj ) { InfoObject o = InfoObject.Of( obj ); o.ApplyDelta( GetStoredDelta( o.CUID ) ); }

        public void UpdateInfoObjects( object objs ) { foreach ( InfoObject o in All( objs ) ) o.ApplyDelta( GetStoredDelta( o.CUID ) ); }

        public object CustomCuids { get { return Custom.Names.ToArray(); } }

        public object ModelCuids { get { return Models.ToArray(); } }

        public object AllCuids { get { return Custom.Names.Union( Models ).ToArray(); } }

        public bool Remove( string cUID )
        {
            List<object> models = Items( "SI_MODEL_CUIDS" );
            bool found = models.Remove( cUID ) | Custom.Remove( cUID );
            SetItems( "SI_MODEL_CUIDS", models );
            return found;
        }

        public void Clear()
        {
            Bag.Remove( "SI_CUSTOM_DELTAS" );
            Bag.Remove( "SI_MODEL_CUIDS" );
            Bag.Remove( "SI_MODEL" );
        }

        public void SetupProperties()
        {
            Bag.Bag( "SI_CUSTOM_DELTAS" );
            SetItems( "SI_MODEL_CUIDS", Items( "SI_MODEL_CUIDS" ) );
        }
    }

    /// <summary>a custom role: its rights are the list SI_ROLE_RIGHTS, each right a bag of SI_ROLE_RIGHT_… properties</summary>
    internal class CustomRolePlugin : InfoObjectPlugin
    {
        internal CustomRolePlugin( InfoObject owner ) : base( owner, "ISCustomRole", "ISCustomRoleBase" ) { }

        public object RoleRights
        {
            get
            {
                CmsBag rights = Bag["SI_ROLE_RIGHTS"] as CmsBag;
                return rights == null ? null : PluginProxy.For( new RoleRightsPlugin( rights ) );
            }
        }
    }

    internal class RoleRightsPlugin : PluginObject
    {
        internal RoleRightsPlugin( CmsBag rights ) : base( rights, "SI_", "ISRoleRights" ) { }

        List<object> Rights { get { return Items( Bag ).Select( r => PluginProxy.For( new RoleRightPlugin( (CmsBag)r ) ) ).ToList(); } }

        public int Count { get { return Items( Bag ).Count; } }

        /// <summary>the right at a 1-based position, or null</summary>
        public object this[object index]
        {
            get
            {
                int i = Convert.ToInt32( index );
                return i >= 1 && i <= Count ? Rights[i - 1] : null;
            }
        }

        public IEnumerator GetEnumerator() { return Rights.GetEnumerator(); }
    }

    /// <summary>one right: ID is SI_ROLE_RIGHT_ID, Kind SI_ROLE_RIGHT_KIND, Granted SI_ROLE_RIGHT_GRANTED and so on</summary>
    internal class RoleRightPlugin : PluginObject
    {
        internal RoleRightPlugin( CmsBag right ) : base( right, "SI_ROLE_RIGHT_", "ISRoleRight" ) { }
    }
}
