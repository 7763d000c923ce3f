// Stand-in for the CMS's COM plug-in objects: a transparent proxy that answers the typed wrappers' own COM
// interfaces by member name, from the record of the object in the stand-in CMS.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text.RegularExpressions;
using Cms;

namespace CrystalDecisions.Enterprise
{
    /// <summary>the COM object of a plug-in: casts to the interfaces its target names, and calls reach the target</summary>
    internal sealed class PluginProxy : RealProxy, IRemotingTypeInfo
    {
        readonly PluginObject m_target;

        PluginProxy( PluginObject target ) : base( typeof( MarshalByRefObject ) ) { m_target = target; }

        /// <summary>the object that a caller sees</summary>
        internal static object For( PluginObject target ) { return new PluginProxy( target ).GetTransparentProxy(); }

        public string TypeName { get; set; }

        /// <summary>an interface of that name is answered, as a QueryInterface would be</summary>
        public bool CanCastTo( Type fromType, object o )
        {
            return fromType.IsInterface && m_target.Interfaces.Contains( fromType.Name );
        }

        public override IMessage Invoke( IMessage msg )
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            try
            {
                return new ReturnMessage( m_target.Call( (MethodInfo)call.MethodBase, call.Args ), null, 0, call.LogicalCallContext, call );
            }
            catch ( TargetInvocationException e )
            {
                return new ReturnMessage( e.InnerException, call );
            }
            catch ( Exception e )
            {
                return new ReturnMessage( e, call );
            }
        }
    }

    /// <summary>
    /// what a plug-in's COM object does: a member of the same name here, or else a property of the bag, named
    /// SI_ and the member's name in capitals with "_" between its words (Url: SI_URL, IsCustom: SI_IS_CUSTOM)
    /// </summary>
    internal abstract class PluginObject
    {
        /// <summary>the plug-in objects of the kinds that have one</summary>
        static readonly Dictionary<string, Func<InfoObject, PluginObject>> s_kinds =
            new Dictionary<string, Func<InfoObject, PluginObject>>( StringComparer.OrdinalIgnoreCase )
        {
            { "ClientAction", o => new ClientActionPlugin( o ) },
            { "ClientActionSet", o => new ClientActionSetPlugin( o ) },
            { "DeltaStore", o => new DeltaStorePlugin( o ) },
            { "CustomRole", o => new CustomRolePlugin( o ) },
        };

        protected PluginObject( CmsBag bag, string prefix, params string[] interfaces )
        {
            Bag = bag;
            Prefix = prefix;
            Interfaces = new HashSet<string>( interfaces );
        }

        protected CmsBag Bag { get; private set; }

        protected string Prefix { get; private set; }

        internal HashSet<string> Interfaces { get; private set; }

        /// <summary>the plug-in's COM object for an object of a kind that has one, or null</summary>
        internal static object For( InfoObject owner )
        {
            Func<InfoObject, PluginObject> create;
            return s_kinds.TryGetValue( owner.Kind ?? "", out create ) ? PluginProxy.For( create( owner ) ) : null;
        }

        internal object Call( MethodInfo method, object[] args )
        {
            if ( method.DeclaringType == typeof( object ) )
                return method.Invoke( this, args );
            MethodInfo own = GetType().GetMethods().FirstOrDefault( m => m.Name == method.Name && m.GetParameters().Length == args.Length );
            if ( own != null )
                return To( own.Invoke( this, args ), method.ReturnType );
            string name = Prefix + Regex.Replace( method.Name.Substring( Math.Min( 4, method.Name.Length ) ), "(?<=[a-z0-9])(?=[A-Z])", "_" ).ToUpperInvariant();
            if ( method.Name.StartsWith( "get_" ) && args.Length == 0 )
                return To( Bag[name], method.ReturnType );
            if ( method.Name.StartsWith( "set_" ) && args.Length == 1 )
            {
                Bag[name] = args[0];
                return null;
            }
            throw new COMException( "The object does not implement " + method.Name + ".", unchecked( (int)0x80004001 ) );
        }

        static object To( object value, Type type )
        {
            if ( type == typeof( void ) || type == typeof( object ) || RemotingServices.IsTransparentProxy( value ) || type.IsInstanceOfType( value ) )
                return type == typeof( void ) ? null : value;
            if ( value == null )
                return type.IsValueType ? Activator.CreateInstance( type ) : null;
            return type.IsEnum ? Enum.ToObject( type, value ) : Convert.ChangeType( value, type, CultureInfo.InvariantCulture );
        }

        /// <summary>the items of a list property (SI_TOTAL, then 1 to n)</summary>
        protected List<object> Items( string name ) { return Items( Bag[name] as CmsBag ); }

        protected static List<object> Items( CmsBag list )
        {
            int total = list == null || list["SI_TOTAL"] == null ? 0 : Convert.ToInt32( list["SI_TOTAL"] );
            List<object> items = new List<object>();
            for ( int i = 1; i <= total; i++ )
                items.Add( list[i.ToString()] );
            return items;
        }

        protected void SetItems( string name, List<object> items )
        {
            CmsBag list = new CmsBag();
            list["SI_TOTAL"] = items.Count;
            for ( int i = 0; i < items.Count; i++ )
                list[( i + 1 ).ToString()] = items[i];
            Bag.Set( name, list, (int)CePropFlags.cePropFlagContainer );
        }
    }

    /// <summary>the plug-in object of an InfoObject: also answers the members every object has</summary>
    internal abstract class InfoObjectPlugin : PluginObject
    {
        protected InfoObjectPlugin( InfoObject owner, params string[] interfaces )
            : base( owner.Record, "SI_", interfaces.Concat( new[] { "ISInfoObject" } ).ToArray() )
        {
            Owner = owner;
        }

        protected InfoObject Owner { get; private set; }

        public string Title { get { return Owner.Title; } set { Owner.Title = value; } }

        public int ParentID { get { return Owner.ParentID; } set { Owner.ParentID = value; } }

        public string Delta { get { return Owner.Delta; } }

        public void ApplyDelta( string storedDelta ) { Owner.ApplyDelta( storedDelta ); }
    }

    public partial class InfoObject
    {
        /// <summary>properties that the CMS sets, left out of a delta</summary>
        static readonly string[] s_cmsProperties = { "SI_ID", "SI_CUID", "SI_KIND", "SI_PROGID", "SI_CREATION_TIME", "SI_UPDATE_TS" };

        /// <summary>the InfoObject that a plug-in object (or the SDK's own ISInfoObject) belongs to</summary>
        internal static InfoObject Of( object view )
        {
            InfoObject owner;
            if ( view == null || !s_owners.TryGetValue( view, out owner ) )
                throw new ArgumentException( "The object is not an object of this SDK." );
            return owner;
        }

        /// <summary>the changes not yet committed, one NAME=value a line</summary>
        internal string Delta
        {
            get
            {
                CmsBag stored = CmsServer.Instance.Get( ID ) ?? new CmsBag();
                return string.Join( "\n", m_record.Where( p => !( p.Value is CmsBag ) && !s_cmsProperties.Contains( p.Key, StringComparer.OrdinalIgnoreCase )
                    && !Equals( p.Value, stored[p.Key] ) ).Select( p => p.Key + "=" + Convert.ToString( p.Value, CultureInfo.InvariantCulture ) ) );
            }
        }

        /// <summary>makes the changes of a delta; a value keeps the type of the property it replaces</summary>
        internal void ApplyDelta( string delta )
        {
            foreach ( string line in ( delta ?? "" ).Split( '\n' ) )
            {
                int eq = line.IndexOf( '=' );
                if ( eq <= 0 )
                    continue;
                object old = m_record[line.Substring( 0, eq )];
                string value = line.Substring( eq + 1 );
                m_record[line.Substring( 0, eq )] = old == null || old is string ? value : Convert.ChangeType( value, old.GetType(), CultureInfo.InvariantCulture );
            }
        }

        /// <summary>the stored state again, where the object was committed: the changes since are dropped</summary>
        internal void Reload()
        {
            CmsBag stored = CmsServer.Instance.Get( ID );
            if ( stored == null )
                return;
            foreach ( string name in m_record.Names.ToList() )
                if ( !stored.Contains( name ) )
                    m_record.Remove( name );
            foreach ( KeyValuePair<string, object> p in stored )
                m_record.Set( p.Key, p.Value, stored.GetFlags( p.Key ) );
        }
    }

    public partial class InfoObjects
    {
        /// <summary>the objects of the collection that an ISInfoObjects stands for</summary>
        internal static List<InfoObject> Of( ISInfoObjects impl ) { return ( (Impl)impl ).Owner.m_objects; }
    }
}
