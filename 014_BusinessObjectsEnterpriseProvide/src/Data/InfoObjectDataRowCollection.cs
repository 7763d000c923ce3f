/*
 * Keeps a typed list of InfoObjectDataRow objects on top of CollectionBase. The typed members
 * forward to the base List, whose OnValidate hook runs before every insert or set and rejects any
 * other type. For data binding, ITypedList takes the column set from the first row's
 * ICustomTypeDescriptor, so every row is treated as having the first row's properties.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Security.Permissions;
using System.Globalization;

namespace BusinessObjects.Enterprise.Providers.Data
{
    /// <summary>
    /// Summary description for InfoObjectDataRowCollection.
    /// </summary>
    [Serializable()]
    class InfoObjectDataRowCollection : CollectionBase, ITypedList
    {
        #region InfoObjectDataRowCollection public functions.

        /// <summary>
        /// Constructor. Create an Instance of InfoObjectDataRowCollection class.
        /// </summary>
        public InfoObjectDataRowCollection( int capacity ) : base( capacity )
        {
        }

        public InfoObjectDataRow this[int index] 
        {
            get 
            {
                // This cast holds for anything stored through List, because OnValidate only admits
                // InfoObjectDataRow.
                return (InfoObjectDataRow) List[index];
            }
            set 
            {
                // Setting through List rather than InnerList makes the new value pass OnValidate
                // first.
                List[index] = value;
            }
        }

        public int Add( InfoObjectDataRow value ) 
        {
            return List.Add( value );
        }

        public int IndexOf( InfoObjectDataRow value ) 
        {
            return List.IndexOf( value );
        }

        public void Insert( int index, InfoObjectDataRow value ) 
        {
            List.Insert( index, value );
        }

        public void Remove( InfoObjectDataRow value ) 
        {
            List.Remove( value );
        }

        public bool Contains( InfoObjectDataRow value ) 
        {
            return List.Contains( value );
        }

        #region Overrides

        protected override void OnValidate( Object value )
        {
            // This compares exact runtime types, so a subclass of InfoObjectDataRow is rejected as
            // well.
            if ( value.GetType() != typeof( InfoObjectDataRow ) )
                throw new ArgumentException( 
                    string.Format( CultureInfo.CurrentCulture, 
                    ResourceMgr.GetString("IDS_ERR_INVALID_TYPE") ,
                    typeof( InfoObjectDataRow ).ToString()), "value"  );
        }

        PropertyDescriptorCollection ITypedList.GetItemProperties( 
            PropertyDescriptor[] listAccessors )
        {
            // With no rows there is no descriptor to ask, so a bound control sees no columns until
            // a row is added.
            if( List.Count == 0 ) 
            {
                return PropertyDescriptorCollection.Empty;
            }
            
            ICustomTypeDescriptor descriptor = this[0];
            return descriptor.GetProperties();
        }

        string ITypedList.GetListName( PropertyDescriptor[] listAccessors )
        {
            return String.Empty;
        }
        #endregion
        #endregion

    }
}
