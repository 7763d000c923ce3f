// Stand-in for the SDK's keyed set over a list bag: each element is a nested bag; no two share the key property.
using System;
using System.Collections;
using BusinessObjects.Enterprise.Lib.Properties;

namespace BusinessObjects.Enterprise.Properties.Internal
{
    public abstract partial class AbstractSDKSet : ISDKSet
    {
        protected PropertyArrayHelper m_bag;
        object m_keyId;

        protected AbstractSDKSet() : this( new PropertyBag(), PropertyIds.SI_TOTAL, PropertyIds.SI_ID, false ) { }

        protected AbstractSDKSet( PropertyBag bag, int totalId, object keyId, bool readOnly )
        {
            m_bag = new PropertyArrayHelper( bag, totalId );
            m_keyId = keyId;
        }

        /// <summary>the element kept in item index (from 0)</summary>
        protected abstract object createCollectionObject( int index );

        object KeyAt( int index )
        {
            IProperty p = ( (PropertyBag)m_bag.get( index ) ).GetProperty( m_keyId );
            return p == null ? null : p.Value;
        }

        static bool SameKey( object a, object b )
        {
            if ( a is string || b is string )
                return string.Equals( Convert.ToString( a ), Convert.ToString( b ), StringComparison.OrdinalIgnoreCase );
            return a != null && b != null && Convert.ToInt64( a ) == Convert.ToInt64( b );
        }

        /// <summary>adds the element as a new item; false (and nothing added) where its key is there already</summary>
        protected bool addNewObjectToCollection( object element )
        {
            int index = m_bag.Count;
            ( (ISDKElement)element ).assumeProperties( m_bag.Add( null, (int)PropertyFlags.BAG ).PropertyBag );
            object key = KeyAt( index );
            for ( int i = 0; i < index; i++ )
                if ( SameKey( KeyAt( i ), key ) )
                {
                    m_bag.Remove( index );
                    return false;
                }
            return true;
        }

        /// <summary>removes the item whose element equals the one given</summary>
        public bool remove( object element )
        {
            for ( int i = 0; i < m_bag.Count; i++ )
                if ( createCollectionObject( i ).Equals( element ) )
                {
                    m_bag.Remove( i );
                    return true;
                }
            return false;
        }

        /// <summary>the element whose key property is the one given, or null</summary>
        public object this[object key]
        {
            get
            {
                for ( int i = 0; i < m_bag.Count; i++ )
                    if ( SameKey( KeyAt( i ), key ) )
                        return createCollectionObject( i );
                return null;
            }
        }

        public int Count { get { return m_bag.Count; } }

        public IEnumerator GetEnumerator()
        {
            for ( int i = 0; i < m_bag.Count; i++ )
                yield return createCollectionObject( i );
        }

        public void CopyTo( Array array, int index )
        {
            for ( int i = 0; i < m_bag.Count; i++ )
                array.SetValue( createCollectionObject( i ), index + i );
        }

        public bool IsSynchronized { get { return false; } }
        public object SyncRoot { get { return this; } }
    }
}
