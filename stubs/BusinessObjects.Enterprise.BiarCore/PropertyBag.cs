// Stand-in for the platform SDK's property bag: an ordered, in-memory bag of properties keyed by property id,
// whose values are plain values or nested bags (held by reference).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace BusinessObjects.Enterprise.Lib.Properties
{
    public class PropertyBag : IEnumerable
    {
        const int ContainerFlag = 0x08000000;
        readonly List<Property> m_items = new List<Property>();

        public PropertyBag() { }

        public Encryption.Encryption Encrypter { get; set; }

        public int Count { get { return m_items.Count; } }

        public bool isEmpty() { return m_items.Count == 0; }

        static int ToId( object id ) { return IDHelper.object2Integer( id ); }

        /// <summary>the property of that id or name, or null</summary>
        public Property getItem( object id )
        {
            int key = ToId( id );
            return m_items.Find( p => p.ID == key );
        }

        /// <summary>the property of that id or name; a missing one throws, as the SDK does</summary>
        public Property this[int id] { get { return Get( id ); } }

        public Property this[string name] { get { return Get( name ); } }

        Property Get( object id )
        {
            Property p = getItem( id );
            if ( p == null )
                throw new COMException( "The property " + id + " was not found." );
            return p;
        }

        public bool containsKey( object id ) { return getItem( id ) != null; }

        /// <summary>adds a property, or replaces the one of that id in its place; a container flag with no value adds an empty bag</summary>
        public Property addItem( object id, object value, int flags )
        {
            if ( ( flags & ContainerFlag ) != 0 && ( value == null || "".Equals( value ) ) )
                value = new PropertyBag { Encrypter = Encrypter };
            Property p = getItem( id );
            if ( p == null )
                m_items.Add( p = new Property( ToId( id ) ) );
            p.Value = value;
            p.Flags = flags;
            return p;
        }

        public void SetProperty( object id, object value )
        {
            Property p = getItem( id );
            if ( p == null )
                addItem( id, value, 0 );
            else
                p.Value = value;
        }

        public void delete( object id ) { Remove( id ); }

        public void Remove( object id )
        {
            int key = ToId( id );
            m_items.RemoveAll( p => p.ID == key );
        }

        public string GetString( object id )
        {
            Property p = getItem( id );
            return p == null || p.Value == null ? null : p.String;
        }

        public int GetInt( object id )
        {
            Property p = getItem( id );
            return p == null || p.Value == null ? 0 : p.Int;
        }

        public bool GetBoolean( object id )
        {
            Property p = getItem( id );
            return p != null && p.Value != null && Convert.ToBoolean( p.Value, CultureInfo.InvariantCulture );
        }

        public DateTime GetDate( object id )
        {
            Property p = getItem( id );
            return p == null || p.Value == null ? DateTime.MinValue : Convert.ToDateTime( p.Value, CultureInfo.InvariantCulture );
        }

        public PropertyBag GetPropertyBag( object id )
        {
            Property p = getItem( id );
            return p == null ? null : p.PropertyBag;
        }

        /// <summary>takes the properties that an unpacker read from the wire format</summary>
        public void unpack( IBagUnpacker unpacker )
        {
            throw new NotSupportedException( "The wire format of the CMS is not available here." );
        }

        public IEnumerator GetEnumerator() { return new List<Property>( m_items ).GetEnumerator(); }
    }

    public class Property
    {
        internal Property( int id ) { ID = id; }

        public int ID { get; private set; }

        public object Value { get; set; }

        public int Flags { get; set; }

        public int getFlags() { return Flags; }

        public bool IsContainer { get { return Value is PropertyBag; } }

        public PropertyBag PropertyBag { get { return Value as PropertyBag; } }

        public string String { get { return Convert.ToString( Value, CultureInfo.InvariantCulture ); } }

        public int Int { get { return Convert.ToInt32( Value, CultureInfo.InvariantCulture ); } }

        public override string ToString() { return IDHelper.idToName( ID ) + "=" + Value; }
    }

    /// <summary>a list kept in a bag: the count under countId, item i (from 0) under baseElementId + i + 1</summary>
    public class PropertyArrayHelper : IEnumerable
    {
        readonly PropertyBag m_bag;
        readonly int m_countId, m_baseId;

        public PropertyArrayHelper( PropertyBag bag, int countId ) : this( bag, countId, 0 ) { }

        public PropertyArrayHelper( PropertyBag bag, int countId, int baseElementId )
        {
            m_bag = bag;
            m_countId = countId;
            m_baseId = baseElementId;
        }

        public int Count { get { return m_bag.GetInt( m_countId ); } }

        public int size() { return Count; }

        public object get( int index ) { return m_bag[m_baseId + index + 1].Value; }

        /// <summary>appends an item; a container flag with no value appends an empty bag</summary>
        public Property Add( object value, int flags )
        {
            int n = Count + 1;
            Property p = m_bag.addItem( m_baseId + n, value, flags );
            m_bag.SetProperty( m_countId, n );
            return p;
        }

        /// <summary>removes item index (from 0); the items after it move up</summary>
        public void Remove( int index )
        {
            int n = Count;
            for ( int i = index + 1; i < n; i++ )
            {
                Property next = m_bag[m_baseId + i + 1];
                m_bag.addItem( m_baseId + i, next.Value, next.Flags );
            }
            m_bag.Remove( m_baseId + n );
            m_bag.SetProperty( m_countId, n - 1 );
        }

        public IEnumerator GetEnumerator()
        {
            for ( int i = 0; i < Count; i++ )
                yield return get( i );
        }
    }
}
