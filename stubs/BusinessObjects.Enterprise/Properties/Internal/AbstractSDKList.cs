// Stand-in for the SDK's list over a list bag: items 1..n of the bag, the count under SI_TOTAL.
using System;
using System.Collections;
using BusinessObjects.Enterprise.Lib.Properties;

namespace BusinessObjects.Enterprise.Properties.Internal
{
    public abstract partial class AbstractSDKList : IList
    {
        protected PropertyArrayHelper m_bag;

        protected AbstractSDKList() : this( new PropertyBag(), PropertyIds.SI_TOTAL, -1, false, false ) { }

        /// <summary>
        /// This stub ignores limit, readOnly and unique: the list has no size cap, IsReadOnly stays
        /// false and duplicate values are added.
        /// </summary>
        protected AbstractSDKList( PropertyBag bag, int totalId, int limit, bool readOnly, bool unique )
        {
            m_bag = new PropertyArrayHelper( bag, totalId );
        }

        /// <summary>the element kept in item index (from 0)</summary>
        protected abstract object createCollectionObject( int index );

        /// <summary>the element of the item that was added last</summary>
        protected object AddNewObjectToCollection() { return createCollectionObject( m_bag.Count - 1 ); }

        int IList.Add( object value )
        {
            m_bag.Add( value );
            return m_bag.Count - 1;
        }

        public object this[int index]
        {
            get { return createCollectionObject( index ); }
            set { throw new NotSupportedException(); }
        }

        public int IndexOf( object value )
        {
            for ( int i = 0; i < m_bag.Count; i++ )
                if ( Equals( createCollectionObject( i ), value ) )
                    return i;
            return -1;
        }

        public bool Contains( object value ) { return IndexOf( value ) >= 0; }

        public void Remove( object value )
        {
            int i = IndexOf( value );
            if ( i >= 0 )
                m_bag.Remove( i );
        }

        public void RemoveAt( int index ) { m_bag.Remove( index ); }

        public void Clear()
        {
            while ( m_bag.Count > 0 )
                m_bag.Remove( m_bag.Count - 1 );
        }

        public void Insert( int index, object value ) { throw new NotSupportedException(); }

        public bool IsFixedSize { get { return false; } }
        public bool IsReadOnly { get { return false; } }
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
