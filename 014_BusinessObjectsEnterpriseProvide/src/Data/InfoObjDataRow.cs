/*
 * Stores a row of property values in a hashtable keyed by column name and lets data-binding code
 * treat it like a record. Through ICustomTypeDescriptor the row reports its owning table's columns
 * as read-only property descriptors, and each descriptor's GetValue reads the row by name.
 * Enumerating a row walks the table's column list in order and yields each column's value, which
 * is null where the row has no entry. A row serializes together with its table under short keys.
 */
#region References

using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Security.Permissions;

#endregion

namespace BusinessObjects.Enterprise.Providers.Data
{
    //represents property name and its type
    internal class InfoObjectDataRowPropertyDescriptor : PropertyDescriptor
    {
        private Type m_propertyType;

        public InfoObjectDataRowPropertyDescriptor(string name, Type type)
            : base(name, new Attribute[0])
        {
            m_propertyType = type;
        }

        public override Type ComponentType
        {
            get { return typeof(InfoObjectDataRow); }
        }

        public override bool IsReadOnly
        {
            // The property is read-only: SetValue and ResetValue do nothing, so edits made through
            // binding are dropped.
            get { return true; }
        }

        public override Type PropertyType
        {
            get { return m_propertyType; }
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override object GetValue(object component)
        {
            InfoObjectDataRow row = (InfoObjectDataRow)component;
            // The value is read through the string indexer, so a column the row never received
            // yields null. A component that is not an InfoObjectDataRow throws
            // InvalidCastException.
            return row[Name];
        }

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }
    }

    /// <summary>
    /// Values come back in the table's column order, not in the order they were added to the row.
    /// </summary>
    internal class InfoObjectDataRowEnumerator : IEnumerator
    {
        private IEnumerator m_propNameEnumerator;
        private InfoObjectDataRow m_row;

        public InfoObjectDataRowEnumerator(InfoObjectDataRow row)
        {
            // The column list enumerator is captured here, so adding a column during enumeration
            // makes MoveNext throw, as List enumerators do.
            m_propNameEnumerator = row.Table.Columns.GetEnumerator();
            m_row = row;
        }

        public object Current
        {
            get
            {
                // This is valid only after MoveNext has returned true. Before the first call, or
                // after the end, the underlying Current throws.
                InfoObjectDataColumn column = (InfoObjectDataColumn)m_propNameEnumerator.Current;
                return m_row[column.ColumnName];
            }
        }

        public bool MoveNext()
        {
            return m_propNameEnumerator.MoveNext();
        }

        public void Reset()
        {
            m_propNameEnumerator.Reset();
        }
    }


    /// <summary>
    /// Columns belong to the owning table and values to the row, so a row holds only the names it
    /// was given and every other column reads as null.
    /// </summary>
    [Serializable]
    internal class InfoObjectDataRow : ICustomTypeDescriptor, IEnumerable, ISerializable
    {
        // Need this section becauses NonSerializedAttribute is broken under
        // .NET CF, and causes suprious "type SerializableBlah is
        // abstract nor does implement GetObjectData" errors.
        [NonSerialized]
        private const string SER_TABLE = "a";

        [NonSerialized]
        private const string SER_ROW_VALUES = "b";

        private InfoObjectDataTable m_table;
        /// <summary>
        /// Keyed by the full column name, and both indexers and Add write here.
        /// </summary>
        private Hashtable m_rowValues;

        public InfoObjectDataRow(InfoObjectDataTable table)
        {
            m_table = table;
            m_rowValues = new Hashtable();
        }

        public object this[int index]
        {
            // The ordinal goes through the table's column list, so index 2 reads the value stored
            // under Columns[2].ColumnName. An index outside the column list throws
            // ArgumentOutOfRangeException.
            set { m_rowValues[m_table.Columns[index].ColumnName] = value; }
            get { return m_rowValues[m_table.Columns[index].ColumnName]; }
        }

        public object this[string propertyName]
        {
            // Setting adds a new name or overwrites an existing one without throwing, unlike Add.
            set { m_rowValues[propertyName] = value; }
            get { return m_rowValues[propertyName]; }
        }

        [SuppressMessage("Microsoft.Design", "CA1059:MembersShouldNotExposeCertainConcreteTypes", MessageId = "BusinessObjects.Enterprise.Providers.Data.InfoObjectDataTable.Table")]
        internal InfoObjectDataTable Table
        {
            get { return m_table; }
        }

        public void Add(string propertyName, object value)
        {
            // Adding a name that is already present throws ArgumentException, so each property can
            // be added only once per row.
            m_rowValues.Add(propertyName, value);
        }

        public bool Contains(string propertyName)
        {
            return m_rowValues.Contains(propertyName);
        }

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public IEnumerator GetEnumerator()
        {
            return new InfoObjectDataRowEnumerator(this);
        }

        #region ICustomTypeDescriptor Members

        AttributeCollection ICustomTypeDescriptor.GetAttributes()
        {
            return AttributeCollection.Empty;
        }

        string ICustomTypeDescriptor.GetClassName()
        {
            return GetType().FullName;
        }


        string ICustomTypeDescriptor.GetComponentName()
        {
            return GetType().FullName;
        }

        /// <summary>
        /// The converter, editor, default event and default property all return null, so designers
        /// fall back to plain per-property access.
        /// </summary>
        TypeConverter ICustomTypeDescriptor.GetConverter()
        {
            return null;
        }

        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
        {
            return null;
        }

        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
        {
            return null;
        }

        object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
        {
            return null;
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
        {
            return EventDescriptorCollection.Empty;
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
        {
            return EventDescriptorCollection.Empty;
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            // Attribute filters are ignored and every column is returned.
            return ((ICustomTypeDescriptor)this).GetProperties();
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            System.Collections.Generic.List<InfoObjectDataColumn> dataColumns = m_table.Columns;

            // A fresh descriptor is built for each column on every call, in column order, so a
            // column added to the table later shows up on the next call.
            PropertyDescriptor[] pds = new PropertyDescriptor[dataColumns.Count];
            for (int i = 0; i < pds.Length; ++i)
            {
                pds[i] = new InfoObjectDataRowPropertyDescriptor(dataColumns[i].ColumnName, dataColumns[i].DataType);
            }

            return new PropertyDescriptorCollection(pds);
        }

        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
        {
            // The row itself owns every property, which matches the cast done in the descriptor's
            // GetValue.
            return this;
        }

        #endregion

        #region Serialization
        // -- SERIALIZATION/DESERIALIZATION --

        // This constructor is required for successful deserialization of an
        // instance of this class; without it, an exception will be thrown.
        private InfoObjectDataRow(SerializationInfo info, StreamingContext context)
        {
            // These keys match the ones written in GetObjectData, and the table rebuilds itself
            // through its own serialization constructor.
            m_table = (InfoObjectDataTable)info.GetValue(SER_TABLE, typeof(InfoObjectDataTable));
            m_rowValues = (Hashtable)info.GetValue(SER_ROW_VALUES, typeof(Hashtable));
        }

        [SecurityPermissionAttribute(SecurityAction.LinkDemand, SerializationFormatter = true)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The explicit interface method forwards to the private one, which also demands the
            // serialization formatter permission.
            GetObjectData(info, context);
        }

        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        private void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Each row stores its table, and the table stores its columns and rows, so serializing
            // one row also writes the whole table.
            info.AddValue(SER_TABLE, m_table);
            info.AddValue(SER_ROW_VALUES, m_rowValues);
        }

        #endregion
    }
}
