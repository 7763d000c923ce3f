// Stand-in for the platform SDK's collection of InfoObjects (1-based, as the SDK's).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Cms;

namespace CrystalDecisions.Enterprise
{
    /// <summary>the collection's own object, as the plug-ins see it</summary>
    public partial interface ISInfoObjects
    {
    }

    public partial class InfoObjects : IEnumerable, IDisposable
    {
        readonly List<InfoObject> m_objects = new List<InfoObject>();

        internal InfoObjects( InfoStore store ) { InfoStore = store; Interface = new Impl( this ); }

        /// <summary>the collection that an ISInfoObjects stands for</summary>
        public InfoObjects( ISInfoObjects impl ) : this( ( (Impl)impl ).Owner.InfoStore ) { m_objects.AddRange( ( (Impl)impl ).Owner.m_objects ); }

        internal InfoStore InfoStore { get; private set; }

        public ISInfoObjects Interface { get; private set; }

        public int Count { get { return m_objects.Count; } }

        /// <summary>how many objects matched the query, before TOP and EVERY</summary>
        public int ResultCount { get; internal set; }

        /// <summary>the object at a 1-based position</summary>
        public InfoObject this[int index]
        {
            get
            {
                if ( index < 1 || index > m_objects.Count )
                    throw new COMException( "The index " + index + " is out of range.", unchecked( (int)0x8002000B ) );
                return m_objects[index - 1];
            }
        }

        /// <summary>"#id" finds an object by its id, any other text by its CUID</summary>
        public InfoObject this[string key]
        {
            get
            {
                InfoObject found = m_objects.Find( o => key.StartsWith( "#" ) ? "#" + o.ID == key : o.CUID == key );
                if ( found == null )
                    throw new COMException( "No object " + key + " in the collection." );
                return found;
            }
        }

        /// <summary>a new object of a kind (or ProgID), with a new id, committed with the collection</summary>
        public InfoObject AddEx( string kindOrProgId )
        {
            string kind = kindOrProgId.Substring( kindOrProgId.LastIndexOf( '.' ) + 1 );
            InfoObject o = InfoObject.Create( CmsServer.Instance.New( kind, 0 ), this );
            o.Record["SI_PROGID"] = kindOrProgId.Contains( "." ) ? kindOrProgId : "CrystalEnterprise." + kind;
            AddObject( o );
            return o;
        }

        public InfoObject Add( string kindOrProgId ) { return AddEx( kindOrProgId ); }

        internal void AddObject( InfoObject o ) { m_objects.Add( o ); }

        public void Delete( InfoObject o )
        {
            m_objects.Remove( o );
            CmsServer.Instance.Delete( o.ID );
        }

        public IEnumerator GetEnumerator() { return m_objects.GetEnumerator(); }

        public void Dispose() { }

        partial class Impl : ISInfoObjects
        {
            internal readonly InfoObjects Owner;
            internal Impl( InfoObjects owner ) { Owner = owner; }
        }
    }
}
