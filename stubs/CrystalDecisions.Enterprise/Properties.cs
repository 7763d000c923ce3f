// Stand-in for the platform SDK's property collections: a view of a record (or a nested bag) of the stand-in CMS.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Cms;

namespace CrystalDecisions.Enterprise
{
    [Flags]
    public enum CePropFlags
    {
        cePropFlagNone = 0,
        cePropFlagContainer = 0x08000000,
        cePropFlagReadOnly = unchecked( (int)0x80000000 ),
    }

    public partial class Properties : IEnumerable<Property>, IDisposable
    {
        readonly CmsBag m_bag;
        readonly string[] m_hidden;

        internal Properties( CmsBag bag, params string[] hidden ) { m_bag = bag; m_hidden = hidden; }

        internal CmsBag Bag { get { return m_bag; } }

        bool Hidden( string name ) { return Array.Exists( m_hidden, h => string.Equals( h, name, StringComparison.OrdinalIgnoreCase ) ); }

        public int Count { get { int n = 0; foreach ( Property p in this ) n++; return n; } }

        /// <summary>the property of that name (ignoring case); a missing one throws, as the SDK does</summary>
        public Property this[object name]
        {
            get
            {
                string key = Convert.ToString( name );
                if ( !m_bag.Contains( key ) || Hidden( key ) )
                    throw new COMException( "The property " + key + " was not found.", unchecked( (int)0x80042a6b ) );
                return new Property( m_bag, key );
            }
        }

        /// <summary>adds a property, or replaces the one of that name; a container flag or a null value makes a nested bag</summary>
        public Property Add( string name, object value, CePropFlags flags )
        {
            if ( ( flags & CePropFlags.cePropFlagContainer ) != 0 || value == null )
                value = value as CmsBag ?? new CmsBag();
            m_bag.Set( name, value, (int)flags );
            return new Property( m_bag, name );
        }

        public Property Add( string name, object value ) { return Add( name, value, CePropFlags.cePropFlagNone ); }

        public void Delete( string name ) { m_bag.Remove( name ); }

        public IEnumerator<Property> GetEnumerator()
        {
            foreach ( KeyValuePair<string, object> p in m_bag )
                if ( !Hidden( p.Key ) )
                    yield return new Property( m_bag, p.Key );
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public void Dispose() { }
    }

    public partial class Property : IDisposable
    {
        readonly CmsBag m_bag;
        readonly string m_name;

        internal Property( CmsBag bag, string name )
        {
            m_bag = bag;
            m_name = bag.NameOf( name ) ?? name;
        }

        public string Name { get { return m_name; } }

        public bool Container { get { return m_bag[m_name] is CmsBag; } }

        /// <summary>the value; a container's value is its nested properties</summary>
        public object Value
        {
            get { return Container ? (object)Properties : m_bag[m_name]; }
            set { m_bag[m_name] = value; }
        }

        public Properties Properties { get { return Container ? new Properties( (CmsBag)m_bag[m_name] ) : null; } }

        public CePropFlags Flags
        {
            get { return (CePropFlags)m_bag.GetFlags( m_name ) | ( Container ? CePropFlags.cePropFlagContainer : 0 ); }
        }

        public void Dispose() { }
    }
}
