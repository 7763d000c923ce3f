// Stand-in for the platform SDK's security of an object: the principals with their roles, rights and limits. They
// are kept per object id for the life of the process, beside the stand-in CMS's records.
using System;
using System.Collections;
using System.Collections.Generic;

namespace CrystalDecisions.Enterprise
{
    public enum CeRole
    {
        NONE = 0,
        none = 0,
        custom = 1,
    }

    public enum CeRightsMode
    {
        READ_ONLY_CURENT_OBJECT = 0,
    }

    public partial class InfoObject
    {
        public SecurityInfo SecurityInfo { get { return new SecurityInfo( ID ); } }
    }

    public partial class SecurityInfo
    {
        static readonly Dictionary<int, ObjectPrincipals> s_principals = new Dictionary<int, ObjectPrincipals>();
        readonly int m_objectId;

        internal SecurityInfo( int objectId ) { m_objectId = objectId; }

        /// <summary>the principals set on the object</summary>
        public ObjectPrincipals ObjectPrincipals
        {
            get
            {
                lock ( s_principals )
                {
                    ObjectPrincipals p;
                    if ( !s_principals.TryGetValue( m_objectId, out p ) )
                        s_principals[m_objectId] = p = new ObjectPrincipals();
                    return p;
                }
            }
        }

        /// <summary>the principals of a new object: those set on it so far</summary>
        public ObjectPrincipals NewObjectPrincipals { get { return ObjectPrincipals; } }

        public ObjectPrincipals GetObjectPrincipalsEx( CeRightsMode mode ) { return ObjectPrincipals; }
    }

    public partial class ObjectPrincipals : IEnumerable
    {
        readonly List<ObjectPrincipal> m_items = new List<ObjectPrincipal>();

        public int Count { get { return m_items.Count; } }

        /// <summary>the principal of that user or group id, added when missing</summary>
        public ObjectPrincipal Add( int principalId )
        {
            ObjectPrincipal p = m_items.Find( i => i.ID == principalId );
            if ( p == null )
                m_items.Add( p = new ObjectPrincipal( principalId ) );
            return p;
        }

        public IEnumerator GetEnumerator() { return m_items.GetEnumerator(); }
    }

    public partial class ObjectPrincipal
    {
        internal ObjectPrincipal( int id ) { ID = id; Rights = new SecurityRights(); Limits = new SecurityLimits(); }

        public int ID { get; private set; }
        public CeRole Role { get; set; }
        public bool AdvancedInheritFolders { get; set; }
        public bool AdvancedInheritGroups { get; set; }
        public bool Inherited { get; set; }
        public SecurityRights Rights { get; private set; }
        public SecurityLimits Limits { get; private set; }
    }

    public partial class SecurityRights : IEnumerable
    {
        readonly List<SecurityRight> m_items = new List<SecurityRight>();

        public int Count { get { return m_items.Count; } }

        /// <summary>a right by its id: the object type in bits 16-28, the right's number in the low 16 bits</summary>
        public SecurityRight Add( int id )
        {
            SecurityRight r = new SecurityRight( id );
            m_items.Add( r );
            return r;
        }

        public SecurityRight AddSystemRight( int id ) { return Add( id ); }

        /// <summary>a right of the plug-in of a kind; the owner bit 0x20000000 stays with the id</summary>
        public SecurityRight AddCustomRight( int id, string kind )
        {
            object type = new PluginManager().GetPluginInfo( kind ).ObjectType;
            return Add( id | ( type == null ? 0 : Convert.ToInt32( type ) << 16 ) );
        }

        public IEnumerator GetEnumerator() { return m_items.GetEnumerator(); }
    }

    public partial class SecurityRight
    {
        internal SecurityRight( int id ) { ID = id; Granted = true; }

        public int ID { get; private set; }
        public bool Granted { get; set; }
        public bool Inherited { get { return false; } }
        public bool Owner { get { return ( ID & 0x20000000 ) != 0; } }
    }

    public partial class SecurityLimits : IEnumerable
    {
        readonly List<SecurityLimit> m_items = new List<SecurityLimit>();

        public int Count { get { return m_items.Count; } }

        public SecurityLimit Add( int id, int value )
        {
            SecurityLimit l = new SecurityLimit { ID = id, Value = value };
            m_items.Add( l );
            return l;
        }

        public IEnumerator GetEnumerator() { return m_items.GetEnumerator(); }
    }

    public partial class SecurityLimit
    {
        public int ID { get; internal set; }
        public int Value { get; internal set; }
        public bool Inherited { get { return false; } }
    }
}
