// Stand-in for the SDK's list view of a bag: items 1..n of the bag, the count under the id given (SI_TOTAL).
using System;
using System.Collections;

namespace BusinessObjects.Enterprise.Lib.Properties
{
    public partial class PropertyArrayHelper : ICollection
    {
        readonly PropertyBag m_bag;
        readonly int m_totalId;

        public PropertyArrayHelper( PropertyBag bag, int totalId )
        {
            m_bag = bag;
            m_totalId = totalId;
        }

        public int Count
        {
            get
            {
                Property total = m_bag.getItem( m_totalId );
                return total == null || total.Value == null ? 0 : total.Int;
            }
        }

        /// <summary>the value of item index (from 0)</summary>
        public object get( int index )
        {
            if ( index < 0 || index >= Count )
                throw new ArgumentOutOfRangeException( "index" );
            return m_bag.getItem( index + 1 ).Value;
        }

        public void Add( object value ) { Add( value, 0 ); }

        /// <summary>appends an item; a null value appends an empty nested bag</summary>
        public Property Add( object value, int flags )
        {
            int n = Count + 1;
            Property p = m_bag.addItem( n, value, flags );
            m_bag.SetProperty( m_totalId, n );
            return p;
        }

        public Property[] AddAll( object[] values, int flags )
        {
            Property[] added = new Property[values.Length];
            for ( int i = 0; i < values.Length; i++ )
                added[i] = Add( values[i], flags );
            return added;
        }

        /// <summary>removes item index (from 0); the items after it move up</summary>
        public void Remove( int index )
        {
            int n = Count;
            for ( int i = index + 1; i < n; i++ )
            {
                Property next = m_bag.getItem( i + 1 );
                m_bag.Record.Set( ( i ).ToString(), m_bag.Record[( i + 1 ).ToString()], next.Flags );
            }
            m_bag.Remove( n );
            m_bag.SetProperty( m_totalId, n - 1 );
        }

        public IEnumerator GetEnumerator()
        {
            for ( int i = 0; i < Count; i++ )
                yield return get( i );
        }

        public void CopyTo( Array array, int index )
        {
            for ( int i = 0; i < Count; i++ )
                array.SetValue( get( i ), index + i );
        }

        public bool IsSynchronized { get { return false; } }
        public object SyncRoot { get { return this; } }
    }
}
