// Stand-in for the CMS server's object records: a property bag whose values are plain values or nested bags.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cms
{
    /// <summary>
    /// Ordered property bag; names ignore case. A value is a string, number, bool, DateTime, byte[] or a nested CmsBag.
    /// Each property keeps the flags the SDK gave it.
    /// </summary>
    public partial class CmsBag : IEnumerable<KeyValuePair<string, object>>
    {
        readonly List<string> m_names = new List<string>();
        readonly Dictionary<string, object> m_values = new Dictionary<string, object>( StringComparer.OrdinalIgnoreCase );
        readonly Dictionary<string, int> m_flags = new Dictionary<string, int>( StringComparer.OrdinalIgnoreCase );

        public int Count { get { return m_names.Count; } }

        public IList<string> Names { get { return m_names.AsReadOnly(); } }

        public bool Contains( string name ) { return m_values.ContainsKey( name ); }

        /// <summary>the name as the bag spells it, or null where it has no property of that name</summary>
        public string NameOf( string name )
        {
            return m_names.Find( n => string.Equals( n, name, StringComparison.OrdinalIgnoreCase ) );
        }

        /// <summary>
        /// value of a property, or null where it is missing; a dotted name reaches into nested bags
        /// </summary>
        public object this[string name]
        {
            get
            {
                object v;
                if ( m_values.TryGetValue( name, out v ) )
                    return v;
                int dot = name.IndexOf( '.' );
                if ( dot > 0 )
                {
                    CmsBag inner = this[name.Substring( 0, dot )] as CmsBag;
                    return inner == null ? null : inner[name.Substring( dot + 1 )];
                }
                return null;
            }
            set { Set( name, value, GetFlags( name ) ); }
        }

        public void Set( string name, object value, int flags )
        {
            string existing = NameOf( name );
            if ( existing == null )
                m_names.Add( name );
            else
                name = existing;
            m_values[name] = value;
            m_flags[name] = flags;
        }

        public int GetFlags( string name )
        {
            int f;
            return m_flags.TryGetValue( name, out f ) ? f : 0;
        }

        public bool Remove( string name )
        {
            if ( !m_values.ContainsKey( name ) )
                return false;
            m_names.RemoveAll( n => string.Equals( n, name, StringComparison.OrdinalIgnoreCase ) );
            m_values.Remove( name );
            m_flags.Remove( name );
            return true;
        }

        /// <summary>
        /// the nested bag of that name, made when missing
        /// </summary>
        public CmsBag Bag( string name )
        {
            CmsBag inner = this[name] as CmsBag;
            if ( inner == null )
            {
                inner = new CmsBag();
                Set( name, inner, GetFlags( name ) );
            }
            return inner;
        }

        public CmsBag Clone()
        {
            CmsBag copy = new CmsBag();
            foreach ( string n in m_names )
            {
                object v = m_values[n];
                if ( v is CmsBag )
                    v = ( (CmsBag)v ).Clone();
                else if ( v is byte[] )
                    v = ( (byte[])v ).Clone();
                copy.Set( n, v, m_flags[n] );
            }
            return copy;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            foreach ( string n in new List<string>( m_names ) )
                yield return new KeyValuePair<string, object>( n, m_values[n] );
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
