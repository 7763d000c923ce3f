// Stand-in for the SDK's set: a Hashtable whose keys are the elements.
using System.Collections;

namespace BusinessObjects.Enterprise.Lib.Collections
{
    public partial class Set : Hashtable, IEnumerable
    {
        public Set() { }

        public Set( int capacity ) : base( capacity ) { }

        /// <summary>adds an element; false where it is there already</summary>
        public virtual bool Add( object element )
        {
            if ( Contains( element ) )
                return false;
            base.Add( element, element );
            return true;
        }

        /// <summary>the elements</summary>
        public new virtual IEnumerator GetEnumerator() { return Keys.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        /// <summary>copies the elements</summary>
        public override void CopyTo( System.Array array, int index )
        {
            foreach ( object element in this )
                array.SetValue( element, index++ );
        }
    }
}
