// Stand-in for the report engine's data definition model: fields, groups, rowset metadata, filters, records, cursors.
using System;
using System.Collections.Generic;

namespace CrystalDecisions.ReportAppServer.DataDefModel
{
    public enum CeLocale
    {
        ceLocaleUserDefault = 1024,
    }

    public enum CrFieldDisplayNameTypeEnum
    {
        crFieldDisplayNameFormula = 2,
    }

    public enum CrFieldValueTypeEnum
    {
        crFieldValueTypeInt8s, crFieldValueTypeInt8u, crFieldValueTypeInt16s, crFieldValueTypeInt16u, crFieldValueTypeInt32s,
        crFieldValueTypeInt32u, crFieldValueTypeNumber, crFieldValueTypeCurrency, crFieldValueTypeBoolean, crFieldValueTypeDate,
        crFieldValueTypeTime, crFieldValueTypeAnsiString, crFieldValueTypeNHeapID, crFieldValueTypeStringHeapID,
        crFieldValueTypeBytearrayPtr, crFieldValueTypeStringPtr, crFieldValueTypeDateTime, crFieldValueTypeBLOB,
        crFieldValueTypeBLOBHeapID, crFieldValueTypeBLOBPtr, crFieldValueTypeBLOBPtrHeapID, crFieldValueTypeOLE,
        crFieldValueTypeWString, crFieldValueTypeWStringPtr, crFieldValueTypeNoValue, crFieldValueTypeUnknown,
        crFieldValueTypeUnusedMax,
    }

    /// <summary>a database field of a report, named Table.Field</summary>
    public class Field
    {
        public Field( string name, CrFieldValueTypeEnum type, int length )
        {
            Name = name;
            Type = type;
            Length = length;
            HeadingText = name.Substring( name.LastIndexOf( '.' ) + 1 );
        }

        public string Name { get; private set; }

        public CrFieldValueTypeEnum Type { get; private set; }

        public int Length { get; private set; }

        public string HeadingText { get; set; }

        public string FormulaForm { get { return "{" + Name + "}"; } }

        /// <summary>
        /// Both arguments are ignored in this stub, so every display-name type gives the formula
        /// form, such as {Orders.Amount}. The library's Field gives a name that depends on the
        /// display-name type asked for.
        /// </summary>
        public string get_DisplayName( CrFieldDisplayNameTypeEnum type, CeLocale locale ) { return FormulaForm; }

        /// <summary>a name given with or without its braces, in any case</summary>
        internal bool IsNamed( string name )
        {
            return name != null && string.Equals( name.Trim().TrimStart( '{' ).TrimEnd( '}' ), Name, StringComparison.OrdinalIgnoreCase );
        }
    }

    public interface ISCRFields
    {
        Fields Clone( bool deep );
        int FindIndexOf( Field field );
        void Add( Field field );
    }

    public class Fields : ISCRFields
    {
        readonly List<Field> m_fields = new List<Field>();

        public int Count { get { return m_fields.Count; } }

        public Field this[int index] { get { return m_fields[index]; } }

        /// <summary>the 0-based index of the field of that display name, or -1</summary>
        public int Find( string name, CrFieldDisplayNameTypeEnum type, CeLocale locale ) { return m_fields.FindIndex( f => f.IsNamed( name ) ); }

        /// <summary>
        /// This stub ignores the display-name type and locale and matches the name with or without
        /// braces, in any case. The library compares against the display name of the type given.
        /// </summary>
        public object FindField( string name, CrFieldDisplayNameTypeEnum type, CeLocale locale ) { return m_fields.Find( f => f.IsNamed( name ) ); }

        public Fields Clone( bool deep )
        {
            Fields copy = new Fields();
            foreach ( Field f in m_fields )
                copy.Add( deep ? new Field( f.Name, f.Type, f.Length ) { HeadingText = f.HeadingText } : f );
            return copy;
        }

        public int FindIndexOf( Field field ) { return field == null ? -1 : Find( field.Name, CrFieldDisplayNameTypeEnum.crFieldDisplayNameFormula, 0 ); }

        public void Add( Field field ) { m_fields.Add( field ); }
    }

    public class Group
    {
        public object ConditionField { get; set; }
    }

    public interface ISCRGroups
    {
        int Count { get; }
        Group this[int index] { get; }
    }

    public class Groups : List<Group>, ISCRGroups
    {
    }

    public class DataDefinition
    {
        public Fields ResultFields { get; internal set; }

        public Groups Groups { get; internal set; }
    }

    /// <summary>the fields whose values a cursor's records hold, in that order</summary>
    public class RowsetMetaData
    {
        public Fields DataFields { get; set; }
    }

    public class RowsetMetaDataClass : RowsetMetaData
    {
    }

    /// <summary>a record filter written in the formula language</summary>
    public class Filter
    {
        public string FreeEditingText { get; set; }
    }

    public class FilterClass : Filter
    {
    }

    public class FormulaField
    {
        public string Name { get; set; }

        public string Text { get; set; }
    }

    public class FormulaFieldClass : FormulaField
    {
    }

    /// <summary>one row of a cursor: the values of its fields, 0-based</summary>
    public class Record
    {
        readonly object[] m_values;

        internal Record( object[] values ) { m_values = values; }

        public object this[int index] { get { return m_values[index]; } }
    }

    public interface ISCRCursor
    {
        Record CurrentRecord { get; }
        int CurrentRecordNumber { get; }
        bool IsTotalRecordKnown { get; }
        int RecordCount { get; }
        bool IsEOF { get; }
        void MoveFirst();
        void MoveLast();
        bool MoveNext();
        bool MovePrevious();
        void MoveTo( int index, int reserved );
        void AddNew();
        void Delete();
    }
}
