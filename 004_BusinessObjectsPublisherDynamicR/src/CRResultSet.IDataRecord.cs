using System;
using System.Data;

namespace BusinessObjects.Publisher.DynamicRecipients.CrystalReports
{
    /// <summary>
    /// The typed getters of <see cref="IDataRecord"/>. Column indexes are 1-based, as in the other getters;
    /// a null value gives the type's default, a value that does not convert raises a type mismatch.
    /// </summary>
    public partial class CRResultSet
    {
        private T GetConvertedValue<T>(int columnIndex, Func<object, T> convert)
        {
            object value = GetCurrentRecordValue(columnIndex - 1);
            if (value != null)
            {
                try
                {
                    return convert(value);
                }
                catch (Exception e) when (e is FormatException || e is InvalidCastException)
                {
                    ExceptionHandler.ThrowSQLException("Error_ResultSetDataTypeMismatch",
                        ExceptionHandler.ERR_RESULTSET_DATA_TYPE_MISMATCH, locale, null);
                }
            }
            return default(T);
        }

        public DateTime GetDateTime(int columnIndex)
        {
            return GetConvertedValue(columnIndex, v => Convert.ToDateTime(v, locale));
        }

        public decimal GetDecimal(int columnIndex)
        {
            return GetConvertedValue(columnIndex, v => Convert.ToDecimal(v, locale));
        }

        public double GetDouble(int columnIndex)
        {
            return GetConvertedValue(columnIndex, v => Convert.ToDouble(v, locale));
        }

        public float GetFloat(int columnIndex)
        {
            return GetConvertedValue(columnIndex, v => Convert.ToSingle(v, locale));
        }

        public Guid GetGuid(int columnIndex)
        {
            return GetConvertedValue(columnIndex, v => new Guid(v.ToString().Trim()));
        }

        public short GetInt16(int columnIndex)
        {
            return GetConvertedValue(columnIndex, v => Convert.ToInt16(v, locale));
        }

        public int GetInt32(int columnIndex)
        {
            return GetConvertedValue(columnIndex, v => Convert.ToInt32(v, locale));
        }

        public long GetInt64(int columnIndex)
        {
            return GetConvertedValue(columnIndex, v => Convert.ToInt64(v, locale));
        }

        /// <summary>
        /// Copies bytes of a binary value, or of the text of any other value, from fieldOffset; with no
        /// buffer it returns the whole length.
        /// </summary>
        public long GetBytes(int columnIndex, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            object value = GetCurrentRecordValue(columnIndex - 1);
            byte[] bytes = value as byte[] ?? System.Text.Encoding.UTF8.GetBytes(value == null ? "" : value.ToString());
            if (buffer == null)
                return bytes.Length;
            int count = (int)Math.Max(0, Math.Min(length, bytes.Length - fieldOffset));
            Array.Copy(bytes, fieldOffset, buffer, bufferoffset, count);
            return count;
        }

        public long GetChars(int columnIndex, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            string text = GetString(columnIndex) ?? "";
            if (buffer == null)
                return text.Length;
            int count = (int)Math.Max(0, Math.Min(length, text.Length - fieldoffset));
            text.CopyTo((int)fieldoffset, buffer, bufferoffset, count);
            return count;
        }

        /// <summary>
        /// Report rows hold no nested result sets.
        /// </summary>
        public IDataReader GetData(int columnIndex)
        {
            throw new NotSupportedException();
        }

        public string GetDataTypeName(int columnIndex)
        {
            return metaData.GetColumnTypeName(columnIndex);
        }

        public Type GetFieldType(int columnIndex)
        {
            return Type.GetType(metaData.GetColumnClassName(columnIndex));
        }

        public string GetName(int columnIndex)
        {
            return metaData.GetColumnName(columnIndex);
        }

        public int GetOrdinal(string name)
        {
            return FindColumn(name);
        }

        /// <summary>
        /// Fills values from its first element with the row's columns 1, 2, ... and returns how many it filled.
        /// </summary>
        public int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++)
                values[i] = GetValue(i + 1);
            return count;
        }

        public bool IsDBNull(int columnIndex)
        {
            return GetValue(columnIndex) == null;
        }
    }
}
