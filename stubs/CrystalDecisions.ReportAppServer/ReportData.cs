// Stand-in for the report engine's data access: a report is a CMS object of kind CrystalReport whose first file is a
// small table (CSV). Lines before the header may declare a parameter ("?Name", "?Name=value") or the database user
// the report logs on as ("!user", matched against the object's SI_PROCESSINFO.SI_LOGON_INFO.SI_LOGON1.SI_USER).
// The header names the fields "Table.Field[:string|number|boolean|date][:group]"; a group field is the condition of
// a group and not a result field. Record filters are formulas of the form {Field} like "pattern" or ...
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Cms;
using CrystalDecisions.ReportAppServer.DataDefModel;

namespace CrystalDecisions.ReportAppServer
{
    class ReportData
    {
        const int ParameterError = -2147217394, LogonError = -2147217393;

        readonly int m_id;
        readonly List<Field> m_columns = new List<Field>();
        List<object[]> m_rows;

        internal DataDefinition Definition { get; private set; }

        ReportData( int id ) { m_id = id; }

        /// <summary>the report's definition, read from the header of its table</summary>
        internal static ReportData Open( int id )
        {
            CmsBag o = CmsServer.Instance.Get( id );
            if ( o == null || !string.Equals( (string)o["SI_KIND"], "CrystalReport", StringComparison.OrdinalIgnoreCase ) )
                throw new COMException( "The object " + id + " is not a report.", unchecked( (int)0x80043004 ) );
            ReportData report = new ReportData( id );
            report.Definition = new DataDefinition { ResultFields = new Fields(), Groups = new Groups() };
            foreach ( string cell in report.Lines( o ).First( l => !l.StartsWith( "?" ) && !l.StartsWith( "!" ) ).Split( ',' ) )
            {
                string[] parts = cell.Trim().Split( ':' );
                string type = parts.Length > 1 && parts[1] != "" ? parts[1].ToLowerInvariant() : "string";
                Field f = type == "number" ? new Field( parts[0], CrFieldValueTypeEnum.crFieldValueTypeNumber, 8 )
                    : type == "boolean" ? new Field( parts[0], CrFieldValueTypeEnum.crFieldValueTypeBoolean, 1 )
                    : type == "date" ? new Field( parts[0], CrFieldValueTypeEnum.crFieldValueTypeDateTime, 8 )
                    : new Field( parts[0], CrFieldValueTypeEnum.crFieldValueTypeAnsiString, 255 );
                report.m_columns.Add( f );
                if ( parts.Length > 2 && parts[2] == "group" )
                    report.Definition.Groups.Add( new DataDefModel.Group { ConditionField = f } );
                else
                    report.Definition.ResultFields.Add( f );
            }
            return report;
        }

        List<string> Lines( CmsBag o )
        {
            byte[] file = CmsServer.Instance.GetFile( m_id, (string)o["SI_FILES.SI_FILE1"] ?? "" );
            if ( file == null )
                throw new COMException( "The report " + m_id + " has no file.", unchecked( (int)0x80043004 ) );
            return Encoding.UTF8.GetString( file ).Split( '\n' ).Select( l => l.TrimEnd( '\r' ) ).Where( l => l != "" ).ToList();
        }

        internal void Refresh() { m_rows = null; }

        /// <summary>the rows that the filter keeps (all where it is null), holding the values of the metadata's fields</summary>
        internal ISCRCursor CreateCursor( RowsetMetaData metaData, string filter )
        {
            if ( m_rows == null )
                m_rows = ReadRows();
            Func<object[], bool> keep = filter == null ? r => true : ParseFilter( filter );
            List<int> columns = new List<int>();
            for ( int i = 0; i < metaData.DataFields.Count; i++ )
                columns.Add( m_columns.FindIndex( c => c.IsNamed( metaData.DataFields[i].Name ) ) );
            return new Cursor( m_rows.Where( keep ).Select( r => new Record( columns.Select( c => c < 0 ? null : r[c] ).ToArray() ) ).ToList() );
        }

        /// <summary>the table's rows, once every parameter has a value and the database logon is the one the report needs</summary>
        List<object[]> ReadRows()
        {
            CmsBag o = CmsServer.Instance.Get( m_id );
            List<string> lines = Lines( o );
            foreach ( string l in lines.Where( l => l.StartsWith( "?" ) && !l.Contains( "=" ) ) )
                throw new COMException( "Missing parameter values: " + l.Substring( 1 ) + ".", ParameterError );
            foreach ( string l in lines.Where( l => l.StartsWith( "!" ) ) )
                if ( (string)o["SI_PROCESSINFO.SI_LOGON_INFO.SI_LOGON1.SI_USER"] != l.Substring( 1 ) )
                    throw new COMException( "Logon failed: the database user " + l.Substring( 1 ) + " has no logon.", LogonError );
            return lines.SkipWhile( l => l.StartsWith( "?" ) || l.StartsWith( "!" ) ).Skip( 1 ).Select( l =>
            {
                string[] cells = l.Split( ',' );
                object[] row = new object[m_columns.Count];
                for ( int i = 0; i < row.Length && i < cells.Length; i++ )
                    row[i] = cells[i] == "" ? null : Value( m_columns[i].Type, cells[i] );
                return row;
            } ).ToList();
        }

        static object Value( CrFieldValueTypeEnum type, string text )
        {
            switch ( type )
            {
                case CrFieldValueTypeEnum.crFieldValueTypeNumber: return double.Parse( text, CultureInfo.InvariantCulture );
                case CrFieldValueTypeEnum.crFieldValueTypeBoolean: return bool.Parse( text );
                case CrFieldValueTypeEnum.crFieldValueTypeDateTime: return DateTime.Parse( text, CultureInfo.InvariantCulture );
            }
            return text;
        }

        /// <summary>
        /// a record filter: clauses {Field} like "pattern" joined by or; in a pattern * is any run of characters, ? one
        /// character, "" a quote; the match ignores case
        /// </summary>
        Func<object[], bool> ParseFilter( string formula )
        {
            Regex clause = new Regex( @"\G\s*\{([^}]*)\}\s+like\s+""((?:[^""]|"""")*)""\s*(?:(or)\s+|$)", RegexOptions.IgnoreCase );
            List<KeyValuePair<int, Regex>> clauses = new List<KeyValuePair<int, Regex>>();
            Match m;
            for ( int at = 0; ; at = m.Index + m.Length )
            {
                m = clause.Match( formula, at );
                int column = m.Success ? m_columns.FindIndex( c => c.IsNamed( m.Groups[1].Value ) ) : -1;
                if ( column < 0 )
                    throw new COMException( "The formula is not valid here: " + formula.Substring( at ), unchecked( (int)0x80004005 ) );
                string pattern = Regex.Escape( m.Groups[2].Value.Replace( "\"\"", "\"" ) ).Replace( @"\*", ".*" ).Replace( @"\?", "." );
                clauses.Add( new KeyValuePair<int, Regex>( column, new Regex( "^" + pattern + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline ) ) );
                if ( !m.Groups[3].Success )
                    break;
            }
            return r => clauses.Exists( c => c.Value.IsMatch( Convert.ToString( r[c.Key], CultureInfo.InvariantCulture ) ?? "" ) );
        }

        class Cursor : ISCRCursor
        {
            readonly List<Record> m_records;
            int m_pos;

            internal Cursor( List<Record> records ) { m_records = records; }

            public Record CurrentRecord { get { return IsEOF ? null : m_records[m_pos]; } }

            public int CurrentRecordNumber { get { return m_pos; } }

            public bool IsTotalRecordKnown { get { return true; } }

            public int RecordCount { get { return m_records.Count; } }

            public bool IsEOF { get { return m_pos < 0 || m_pos >= m_records.Count; } }

            public void MoveFirst() { m_pos = 0; }

            public void MoveLast() { m_pos = m_records.Count - 1; }

            public bool MoveNext()
            {
                m_pos = Math.Min( m_pos + 1, m_records.Count );
                return !IsEOF;
            }

            public bool MovePrevious()
            {
                m_pos = Math.Max( m_pos - 1, -1 );
                return !IsEOF;
            }

            /// <summary>a 0-based move; an index past either end leaves the cursor at the end</summary>
            public void MoveTo( int index, int reserved ) { m_pos = index < 0 || index > m_records.Count ? m_records.Count : index; }

            public void AddNew() { throw new COMException( "The rowset is read-only." ); }

            public void Delete() { throw new COMException( "The rowset is read-only." ); }
        }
    }
}
