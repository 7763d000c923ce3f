/*
 * Exposes a Crystal report cursor, held through CursorWrapper, as a row reader with typed getters
 * addressed by 1-based column numbers. Every getter goes through GetCurrentRecordValue, which
 * reads the cursor's current record and notes whether the value was null; the navigation methods
 * move that same cursor. Column names are resolved through CRResultSetMetaData once and then
 * cached in a name-to-index table. The schema DataTable is built from the metadata on first
 * request and kept. Cursor and lookup errors are passed to ExceptionHandler with resource keys and
 * the reader's locale.
 */
using System;
using System.Data;
using CrystalDecisions.ReportAppServer.DataDefModel;
using System.Collections;
using System.Globalization;
using CrystalDecisions.ReportAppServer.ClientDoc;

namespace BusinessObjects.Publisher.DynamicRecipients.CrystalReports
{
    /// <summary>
    /// Implements <see cref="IDataReader"/>. Represents the result set of a cursor created
    /// on the rowset or search controller of a Crystal report document.
    /// This is the result of <see cref="CRDataProvider.GetRecipients"/> 
    /// when the recipient datasource points to a valid Crystal Report object.
    /// </summary>
    public partial class CRResultSet : IUREDataReader
    {
        /// <summary>
        /// Column indexes are 1-based for the public getters, which subtract 1.
        /// </summary>
        private CRResultSetMetaData metaData = null;
        /// <summary>
        /// Null after Close; MoveTo, MovePrevious, MoveNext, AfterLast and BeforeFirst check it
        /// before touching the cursor.
        /// </summary>
        private CursorWrapper cursorWrapper = null;
        private System.Globalization.CultureInfo locale = null;
        private System.Collections.Hashtable columnNameIndexMap = null;
        private System.Data.DataTable dtSchemaTable = null;
        /// <summary>
        /// Set on every GetCurrentRecordValue call to tell whether the value just read was null.
        /// </summary>
        private bool lastValueNull = false;

        public CRResultSet(CRResultSetMetaData metaData, CursorWrapper cursorWrapper, CultureInfo locale)
        {
            this.metaData = metaData;
            this.cursorWrapper = cursorWrapper;
            this.locale = locale;
        }

        #region IDataReader implementation

        public bool MoveTo(int row)
        {
            if (cursorWrapper == null)
                return false;
            try
            {
                // A negative row counts back from the end. With 10 records, MoveTo(-1) moves to
                // the last row, then goes to row 9.
                if (row < 0)
                {
                    cursorWrapper.MoveLast();
                    int rowCount = cursorWrapper.RecordCount;
                    row = rowCount + row;
                }
                // Non-negative rows pass straight to the cursor. Any cursor failure goes to
                // ExceptionHandler with ERR_RESULTSET_MOVETO.
                cursorWrapper.MoveTo(row, 0);
                return true;
            }
            catch (Exception cex)
            {
                ExceptionHandler.ThrowSQLException(cex, ExceptionHandler.ERR_RESULTSET_MOVETO);
                return false;
            }
        }

        public bool MoveFirst()
        {
            try
            {
                // An empty cursor returns false without moving; otherwise the method returns true
                // after moving.
                if (cursorWrapper != null && !cursorWrapper.HasRecords)
                    return false;
                cursorWrapper.MoveFirst();
            }
            catch (Exception cex)
            {
                ExceptionHandler.ThrowSQLException(cex, ExceptionHandler.ERR_RESULTSET_MOVETO);
            }
            return true;
        }

        public bool MoveLast()
        {
            try
            {
                if (cursorWrapper != null && !cursorWrapper.HasRecords)
                    return false;
                cursorWrapper.MoveLast();
            }
            catch (Exception cex)
            {
                ExceptionHandler.ThrowSQLException(cex, ExceptionHandler.ERR_RESULTSET_MOVETO);
            }
            return true;
        }

        public bool MovePrevious()
        {
            try
            {
                // Returns the cursor's own result; a null cursor gives false.
                if (cursorWrapper != null)
                    return cursorWrapper.MovePrevious();
            }
            catch (Exception cex)
            {
                ExceptionHandler.ThrowSQLException(cex,
                    ExceptionHandler.ERR_RESULTSET_MOVETO);
            }
            return false;
        }

        public bool MoveNext()
        {
            try
            {
                if (cursorWrapper != null)
                    return cursorWrapper.MoveNext();
            }
            catch (Exception cex)
            {
                ExceptionHandler.ThrowSQLException(cex,
                    ExceptionHandler.ERR_RESULTSET_MOVETO);
            }
            return false;
        }

        /// <summary>
        /// Advances to the next row, exactly as Read and MoveNext do.
        /// </summary>
        public bool NextResult()
        {
            return MoveNext();
        }

        public bool Read()
        {
            return MoveNext();
        }


        /// <summary>
        /// Takes a 0-based index. The public getters convert from 1-based by subtracting 1, so
        /// column 1 reads currentRecord[0]. A missing current record is reported as
        /// Error_ResultSetInvalidRow.
        /// </summary>
        private object GetCurrentRecordValue(int columnIndex)
        {
            Record currentRecord = null;
            try
            {
                currentRecord = cursorWrapper.CurrentRecord;
                if (currentRecord == null)
                    ExceptionHandler.ThrowSQLException
                        ("Error_ResultSetInvalidRow", ExceptionHandler.ERR_RESULTSET_INVALID_ROW, this.locale, null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ThrowSQLException(ex, ExceptionHandler.ERR_ROWSET_NOT_FETCHED);
            }
           object value =  currentRecord[columnIndex];
            // Reset before every check, so the flag reflects only the most recent value.
            lastValueNull = false;
            if (value == null)
                lastValueNull = true;

            return value;
        }

        /// <summary>
        /// Doubles keep at least one decimal place, so 3 becomes "3.0" and 7.25 stays "7.25"; null
        /// values come back as null.
        /// </summary>
        public string GetString(int columnIndex)
        {
            object value = GetCurrentRecordValue(columnIndex - 1);
            if (value != null)
                if (value is double)
                    return String.Format("{0:0.0##############}", value);
                else
                    return value.ToString();
            else
                return null;
        }

        /// <summary>
        /// Returns the raw record value, null included.
        /// </summary>
        public object GetValue( int columnIndex)
        {
            return GetCurrentRecordValue(columnIndex-1);
        }

        public int FieldCount
        {
            get
            {
                return metaData.FieldCount;
            }
        }

        /// <summary>
        /// Only drops the references to the cursor and the metadata; the cached schema table and
        /// the column map remain.
        /// </summary>
        public void Close()
        {
            cursorWrapper = null;
            metaData = null;
        }

        public int Depth
        {
            get
            {
                return 0;
            }
        }

        public void Dispose()
        {
            this.Close();
            GC.KeepAlive(this);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Built on the first call and reused; later calls return the same DataTable.
        /// </summary>
        public DataTable GetSchemaTable()
        {
            if (dtSchemaTable == null)
                BuildSchemaTable();
            return dtSchemaTable;
        }

        /// <summary>
        /// Each name goes to the metadata once; found indexes are cached, and lookups are
        /// case-sensitive under Hashtable's default comparer. An unknown name is reported as
        /// Error_ResultSetInvalidColumn with the name as parameter. The returned index is 1-based
        /// like the getters, which is why the string indexer subtracts 1.
        /// </summary>
        public int FindColumn(string columnName)
        {
            System.Collections.Hashtable hash = ColumnNameIndexMap;
            object cachedIndex = hash[columnName];
            int index = (cachedIndex == null) ? -1 : (int)cachedIndex;
            if (index != -1)
            {
                return index;
            }
            int columnIndex = metaData.FindColumn(columnName);
            if (columnIndex == -1)
            {
                object[] args = { columnName };
                ExceptionHandler.ThrowSQLException("Error_ResultSetInvalidColumn",
                    ExceptionHandler.ERR_RESULTSET_INVALID_COLUMN, locale, args);
            }
            hash.Add(columnName, columnIndex);
            return columnIndex;
        }

        public bool GetBoolean(int columnIndex)
        {
            // Tries Convert.ToBoolean first, so Boolean text and numeric types convert directly.
            // Text it rejects is parsed as a number, where non-zero means true: "2" gives true,
            // "0.0" gives false, and "yes" is a type mismatch. A null value gives false.
            object value = GetCurrentRecordValue(columnIndex - 1);
            if (value != null)
            {
                bool boolValue = false;
                try
                {
                    boolValue = Convert.ToBoolean(value);
                    return boolValue;
                }
                catch (FormatException)
                {
                    try
                    {
                        double d = Convert.ToDouble(value.ToString().Trim());
                        bool rv = (d==0)?false:true;
                        return rv;
                    }
                    catch (FormatException )
                    {
                        ExceptionHandler.ThrowSQLException("Error_ResultSetDataTypeMismatch",
                            ExceptionHandler.ERR_RESULTSET_DATA_TYPE_MISMATCH, locale,
                            null);
                    }
                }
            }
            return false;
        }


        public byte GetByte(int columnIndex)
        {
            object value = GetCurrentRecordValue(columnIndex - 1);
            if (value != null)
            {
                try
                {
                    // The value's trimmed text is parsed, so " 12 " gives 12, and a null value
                    // gives 0. Text outside 0 to 255 raises OverflowException, which this catch
                    // does not handle.
                    return Convert.ToByte(value.ToString().Trim());
                }
                catch (FormatException )
                {
                    ExceptionHandler.ThrowSQLException("Error_ResultSetDataTypeMismatch",
                        ExceptionHandler.ERR_RESULTSET_DATA_TYPE_MISMATCH, locale,
                        null);
                }
            }
            return 0;
        }

        public char GetChar(int columnIndex)
        {
            object value = GetCurrentRecordValue(columnIndex - 1);
            if (value == null)
                return '\0';
            try
            {
                // The trimmed text must be exactly one character. For example, "a " gives 'a',
                // "ab" is a type mismatch, and a null value gives '\0'.
                return Convert.ToChar(value.ToString().Trim());
            }
            catch (FormatException )
            {
                ExceptionHandler.ThrowSQLException("Error_ResultSetDataTypeMismatch",
                    ExceptionHandler.ERR_RESULTSET_DATA_TYPE_MISMATCH, locale,
                    null);
            }
            return '\0';
        }

        public void BuildSchemaTable()
        {
            // The table is named after metadata table 0 and gets one row per field, with an
            // ordinal equal to the 1-based column number the getters use.
            System.Data.DataTable schemaTbl = new DataTable(metaData.GetTableName(0));
            schemaTbl.MinimumCapacity = this.FieldCount;
            DataColumn colColumnName = new DataColumn("ColumnName", typeof(System.String));
            DataColumn colColumnOrdinal = new DataColumn("ColumnOrdinal", typeof(System.Int32));
            DataColumn colColumnSize = new DataColumn("ColumnSize", typeof(System.Int32));
            DataColumn colDataType = new DataColumn("DataType", typeof(System.String));
            DataColumn colProviderType = new DataColumn("ProviderType", typeof(System.String));
            DataColumn colIsNullable = new DataColumn("AllowDBNull", typeof(bool));
            DataColumn colIsReadonly = new DataColumn("IsReadOnly", typeof(bool));
            DataColumn colCatalogName = new DataColumn("BaseCatalogName", typeof(System.String));


            colColumnOrdinal.DefaultValue = 0;

            colCatalogName.DefaultValue = false;
            DataColumnCollection colCollection = schemaTbl.Columns;

            colCollection.Add(colColumnName);
            colCollection.Add(colColumnOrdinal);
            colCollection.Add(colColumnSize);
            colCollection.Add(colDataType);
            colCollection.Add(colProviderType);
            colCollection.Add(colIsNullable);
            colCollection.Add(colIsReadonly);
            colCollection.Add(colCatalogName);

            for (int colIndex = 1; colIndex <= this.FieldCount; colIndex++)
            {
                System.Data.DataRow rowInstance = schemaTbl.NewRow();
                rowInstance[colColumnName] = metaData.GetColumnName(colIndex);
                rowInstance[colColumnOrdinal] = colIndex;
                rowInstance[colColumnSize] = metaData.GetColumnDisplaySize(colIndex);
                // DataType holds a type-name string converted from the metadata's column type,
                // while ProviderType holds the metadata's own type name.
                rowInstance[colDataType] = CRResultSetMetaData.ConvertSQLTypesToString(metaData.GetColumnType(colIndex));
                rowInstance[colProviderType] = metaData.GetColumnTypeName(colIndex);
                rowInstance[colIsNullable] = metaData.IsNullable(colIndex);
                rowInstance[colIsReadonly] = metaData.IsReadOnly(colIndex);
                rowInstance[colCatalogName] = metaData.GetCatalogName(colIndex);
                schemaTbl.Rows.Add(rowInstance);
                rowInstance.AcceptChanges();
            }

            // Make every field in the schema table read only
            for (int colIndex = 0; colIndex < colCollection.Count; colIndex++)
            {
                colCollection[colIndex].ReadOnly = true;
            }

            dtSchemaTable = schemaTbl;
        }

        #endregion

        #region Properties

        public bool IsClosed
        {
            get { return false; }
        }

        /// <summary>
        /// Resolves the name through FindColumn, so an unknown name is reported before any record
        /// is read.
        /// </summary>
        public object this[string name]
        {
            get
            {
                return GetCurrentRecordValue(FindColumn(name)-1);
            }
        }

        public object this[int columnIndex]
        {
            get
            {
                return GetCurrentRecordValue(columnIndex-1);
            }
        }

        /// <summary>
        /// Reports the cursor's record count, not a count of changed rows.
        /// </summary>
        public int RecordsAffected
        {
            get
            {
                return cursorWrapper.RecordCount;
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Passes Int32.MaxValue as the row, so the cursor is asked for a position beyond any real
        /// row.
        /// </summary>
        private void AfterLast()
        {
            if (cursorWrapper == null)
                return;
            try
            {
                cursorWrapper.MoveTo(Int32.MaxValue, 0);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ThrowSQLException(ex, ExceptionHandler.ERR_RESULTSET_MOVETO);
            }
        }

        /// <summary>
        /// Moves to row 0, the same position that MoveTo(0) uses.
        /// </summary>
        private void BeforeFirst()
        {
            if (cursorWrapper == null)
                return;
            try
            {
                cursorWrapper.MoveTo(0, 0);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ThrowSQLException(ex, ExceptionHandler.ERR_RESULTSET_MOVETO);
            }
        }

        /// <summary>
        /// Created on first use, so a reader that never looks up a name by text never allocates the
        /// table.
        /// </summary>
        private System.Collections.Hashtable ColumnNameIndexMap
        {
            get
            {
                if (columnNameIndexMap == null)
                    columnNameIndexMap = new System.Collections.Hashtable();
                return columnNameIndexMap;
            }
        }

        #endregion
    }
}
