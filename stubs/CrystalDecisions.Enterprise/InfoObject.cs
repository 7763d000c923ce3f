// Stand-in for the platform SDK's InfoObject: one object of the stand-in CMS, read and changed through its record.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Cms;

namespace CrystalDecisions.Enterprise
{
    /// <summary>the object's own (COM) object, as the plug-ins see it</summary>
    public partial interface ISInfoObject
    {
        int ID { get; }
    }

    /// <summary>marks a subclass of InfoObject that the SDK hands out for objects of a kind</summary>
    [AttributeUsage( AttributeTargets.Class )]
    internal sealed class InfoObjectKindAttribute : Attribute
    {
        public InfoObjectKindAttribute( string kind ) { Kind = kind; }
        public string Kind { get; private set; }
    }

    public partial class InfoObject : IDisposable
    {
        /// <summary>the InfoObject that each plug-in object (the SDK's ISInfoObject or a plug-in's own object) belongs to</summary>
        static readonly ConditionalWeakTable<object, InfoObject> s_owners = new ConditionalWeakTable<object, InfoObject>();
        static Dictionary<string, ConstructorInfo> s_kinds;

        CmsBag m_record;
        InfoObjects m_owner;
        ISInfoObject m_interface;
        internal readonly List<string> DeletedProperties = new List<string>();

        internal InfoObject( CmsBag record, InfoObjects owner )
        {
            m_record = record;
            m_owner = owner;
            m_record.Set( "SI_ID", m_record["SI_ID"], (int)CePropFlags.cePropFlagReadOnly );
            m_interface = new Impl( this );
            s_owners.Add( m_interface, this );
        }

        /// <summary>the typed view of an object, from the plug-in object that the SDK handed out</summary>
        public InfoObject( PluginInterface existingObject ) : this( (ISInfoObject)existingObject.Interface ) { }

        protected InfoObject( ISInfoObject impl )
        {
            InfoObject source;
            if ( impl == null || !s_owners.TryGetValue( impl, out source ) )
                throw new ArgumentException( "The object is not an object of this SDK." );
            m_record = source.m_record;
            m_owner = source.m_owner;
            m_interface = impl;
        }

        /// <summary>an InfoObject, or the subclass marked for its kind, for a record of the CMS</summary>
        internal static InfoObject Create( CmsBag record, InfoObjects owner )
        {
            if ( s_kinds == null )
                s_kinds = typeof( InfoObject ).Assembly.GetTypes()
                    .Where( t => t.IsSubclassOf( typeof( InfoObject ) ) && t.GetCustomAttribute<InfoObjectKindAttribute>() != null )
                    .ToDictionary( t => t.GetCustomAttribute<InfoObjectKindAttribute>().Kind,
                        t => t.GetConstructor( BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null,
                            new[] { typeof( CmsBag ), typeof( InfoObjects ) }, null ), StringComparer.OrdinalIgnoreCase );
            ConstructorInfo ctor;
            if ( s_kinds.TryGetValue( (string)record["SI_KIND"] ?? "", out ctor ) )
                return (InfoObject)ctor.Invoke( new object[] { record, owner } );
            return new InfoObject( record, owner );
        }

        /// <summary>registers another object (a plug-in's own object) as a view of this InfoObject</summary>
        internal void AddView( object view ) { s_owners.Add( view, this ); }

        internal CmsBag Record { get { return m_record; } }

        internal InfoObjects Owner { get { return m_owner; } }

        public ISInfoObject Interface { get { return m_interface; } }

        public int ID { get { return Convert.ToInt32( m_record["SI_ID"] ); } }

        public string CUID { get { return (string)m_record["SI_CUID"]; } }

        public string Kind { get { return (string)m_record["SI_KIND"]; } }

        public string ProgID { get { return (string)m_record["SI_PROGID"]; } }

        public string Title { get { return (string)m_record["SI_NAME"]; } set { m_record["SI_NAME"] = value; } }

        public string Description { get { return (string)m_record["SI_DESCRIPTION"]; } set { m_record["SI_DESCRIPTION"] = value; } }

        public int ParentID
        {
            get { return m_record["SI_PARENTID"] == null ? 0 : Convert.ToInt32( m_record["SI_PARENTID"] ); }
            set { m_record["SI_PARENTID"] = value; }
        }

        public string ParentCUID { get { return (string)m_record["SI_PARENT_CUID"]; } }

        public bool Instance { get { return m_record["SI_INSTANCE"] is bool && (bool)m_record["SI_INSTANCE"]; } }

        /// <summary>the object's properties; the processing and scheduling info stand apart</summary>
        public Properties Properties { get { return new Properties( m_record, "SI_PROCESSINFO", "SI_SCHEDULEINFO" ); } }

        public ProcessingInfo ProcessingInfo { get { return new ProcessingInfo( m_record.Bag( "SI_PROCESSINFO" ) ); } }

        public SchedulingInfo SchedulingInfo { get { return new SchedulingInfo( m_record.Bag( "SI_SCHEDULEINFO" ) ); } }

        /// <summary>the plug-in's own object</summary>
        public PluginInterface PluginInterface { get { return new PluginInterface( MakePlugin() ); } }

        /// <summary>the plug-in's own object for the object's kind: this SDK's object where the kind has none</summary>
        protected virtual object MakePlugin()
        {
            object plugin = PluginObject.For( this );
            if ( plugin == null )
                return m_interface;
            AddView( plugin );
            return plugin;
        }

        public virtual void Dispose() { }

        partial class Impl : ISInfoObject
        {
            readonly InfoObject m_owner;
            internal Impl( InfoObject owner ) { m_owner = owner; }
            public int ID { get { return m_owner.ID; } }
        }
    }

    /// <summary>holds the plug-in's own object of an InfoObject</summary>
    public partial class PluginInterface
    {
        public PluginInterface( object impl ) { Interface = impl; }

        public object Interface { get; private set; }
    }

    /// <summary>the processing info of an object</summary>
    public partial class ProcessingInfo : IDisposable
    {
        readonly CmsBag m_bag;
        internal ProcessingInfo( CmsBag bag ) { m_bag = bag; }
        public Properties Properties { get { return new Properties( m_bag ); } }
        public void Dispose() { }
    }

    /// <summary>the scheduling info of an object</summary>
    public partial class SchedulingInfo : IDisposable
    {
        readonly CmsBag m_bag;
        internal SchedulingInfo( CmsBag bag ) { m_bag = bag; }
        public Properties Properties { get { return new Properties( m_bag ); } }
        public void Dispose() { }
    }
}
