/*
 * Answers column metadata queries over the data fields of a Crystal Reports rowset, taking 1-based
 * column numbers and reading the field at column - 1. Type questions switch on each field's
 * Crystal value type: GetColumnClassName yields a .NET type's full name, GetColumnType yields a
 * System.TypeCode as an int, and GetColumnTypeName turns that int back into the TypeCode member
 * name. Column naming and lookup by name both use the shared static FieldDisplayNameType and the
 * instance locale, so they follow the same naming style. Catalog, schema, table and most
 * capability questions get fixed answers that ignore the column.
 */
using System;
using CrystalDecisions.ReportAppServer.Controllers;
using CrystalDecisions.ReportAppServer.DataDefModel;
using CrystalDecisions.ReportAppServer.ClientDoc;
using BusinessObjects.Publisher.DynamicRecipients;
using BOP = BusinessObjects.Publisher;

namespace BusinessObjects.Publisher.DynamicRecipients.CrystalReports
{
    public class CRResultSetMetaData
    {
        /// <summary>
        /// Reported by GetTableName for every column, whatever the field.
        /// </summary>
        private static string TABLENAME = "CrystalReport";
       
        /// <summary>
        /// Public and static, so a change affects every instance at once. GetColumnName and
        /// FindColumn both pass it, so names produced and names looked up follow the same
        /// display-name style.
        /// </summary>
        public static CrFieldDisplayNameTypeEnum FieldDisplayNameType = CrFieldDisplayNameTypeEnum.crFieldDisplayNameFormula;
        private RowsetMetaData rowsetMetaData = null;
        /// <summary>
        /// Cached from the metadata's DataFields in the constructor. Every per-column method
        /// indexes it with column - 1.
        /// </summary>
        private Fields dataFields = null;
        /// <summary>
        /// Passed together with FieldDisplayNameType whenever a field is named or found.
        /// </summary>
        private CeLocale locale;   
        
        private static int columnNoNulls = 0;
        private static int columnNullable = 1;
        private static int columnNullableUnknown = 2;   

        /// <summary>
        /// The metadata object must be non-null, because its DataFields is read here at once.
        /// </summary>
        public CRResultSetMetaData(RowsetMetaData metaData, CeLocale locale)
        {
            rowsetMetaData = metaData;
            dataFields = rowsetMetaData.DataFields;
            this.locale = locale;
        }

        public string GetCatalogName(int column)
        {
            // No catalog is known, so every column reports an empty string.
            return "";
        }

        /// <summary>
        /// Gives the same count as GetColumnCount. Valid column numbers run from 1 through this
        /// value.
        /// </summary>
        public int FieldCount
        {
            get
            {
                return dataFields.Count;
            }
        }
        /// <summary>
        /// Maps the field's Crystal value type to a .NET type full name. For example, an Int32u
        /// field gives "System.Int32" and a Currency field gives "System.Double". Column numbers
        /// are 1-based, so column 1 reads dataFields[0].
        /// </summary>
        public String GetColumnClassName(int column)
        {
            switch (dataFields[column -1].Type )
            {
                case CrFieldValueTypeEnum.crFieldValueTypeBLOB:
                case CrFieldValueTypeEnum.crFieldValueTypeBLOBHeapID:
                case CrFieldValueTypeEnum.crFieldValueTypeBLOBPtr:
                case CrFieldValueTypeEnum.crFieldValueTypeBLOBPtrHeapID:
                case CrFieldValueTypeEnum.crFieldValueTypeOLE:
                case CrFieldValueTypeEnum.crFieldValueTypeBytearrayPtr:
                    // Binary and OLE kinds have no narrower type and report System.Object.
                    return new System.Object().GetType().FullName;

                // All 8- and 16-bit integers, signed or not, report System.Int16 here, while
                // GetColumnType groups them with Int32.
                case CrFieldValueTypeEnum.crFieldValueTypeInt8s:
                case CrFieldValueTypeEnum.crFieldValueTypeInt8u:
                case CrFieldValueTypeEnum.crFieldValueTypeInt16s:
                case CrFieldValueTypeEnum.crFieldValueTypeInt16u:
                    return (new System.Int16()).GetType().FullName;
                case CrFieldValueTypeEnum.crFieldValueTypeInt32s:
                case CrFieldValueTypeEnum.crFieldValueTypeInt32u:
                    return (new System.Int32()).GetType().FullName;

                case CrFieldValueTypeEnum.crFieldValueTypeNumber:
                case CrFieldValueTypeEnum.crFieldValueTypeCurrency:
                    return (new System.Double()).GetType().FullName;
                case CrFieldValueTypeEnum.crFieldValueTypeBoolean:
                    return (new System.Boolean()).GetType().FullName;

                // Date, date-time and time fields all report System.DateTime.
                case CrFieldValueTypeEnum.crFieldValueTypeDate:
                    return (new System.DateTime()).GetType().FullName;
                case CrFieldValueTypeEnum.crFieldValueTypeDateTime:
                    return (new System.DateTime()).GetType().FullName;
                case CrFieldValueTypeEnum.crFieldValueTypeTime:
                    return (new System.DateTime()).GetType().FullName;

                case CrFieldValueTypeEnum.crFieldValueTypeAnsiString:
                case CrFieldValueTypeEnum.crFieldValueTypeWString:
                case CrFieldValueTypeEnum.crFieldValueTypeWStringPtr:
                    return "".GetType().FullName;

                // No-value, unknown and any unlisted kinds fall back to System.Object.
                case CrFieldValueTypeEnum.crFieldValueTypeNoValue:
                    return new System.Object().GetType().FullName;
                case CrFieldValueTypeEnum.crFieldValueTypeUnknown:
                    return new System.Object().GetType().FullName;
                default :
                    return new System.Object().GetType().FullName;
            }

        }

        public int GetColumnCount()
        {
            return dataFields.Count;
        }

        public int GetColumnDisplaySize(int column)
        {
            // Returns the field's Length as the display size, with no adjustment for type.
            return dataFields[column -1].Length;
        }
        public String GetColumnLabel(int column)
        {
            // Taken from HeadingText, a different property from the display name that
            // GetColumnName returns.
            return dataFields[column -1].HeadingText;
        }
        public String GetColumnName(int column)
        {
            // The result depends on the static FieldDisplayNameType, so changing that setting
            // changes what this returns for the same field.
            return dataFields[column -1].get_DisplayName(FieldDisplayNameType, locale );
        }

        /// <summary>
        /// Returns a System.TypeCode value cast to int, which GetColumnTypeName relies on to
        /// produce a name. All integer kinds up to 32 bits map to Int32 (9), and Number and
        /// Currency both map to Double (14).
        /// </summary>
        public int GetColumnType(int column)
        {
            switch (dataFields[column -1].Type )
            {
                case CrFieldValueTypeEnum.crFieldValueTypeBLOB:
                case CrFieldValueTypeEnum.crFieldValueTypeBLOBHeapID:
                case CrFieldValueTypeEnum.crFieldValueTypeBLOBPtr:
                case CrFieldValueTypeEnum.crFieldValueTypeBLOBPtrHeapID:
                case CrFieldValueTypeEnum.crFieldValueTypeOLE:
                case CrFieldValueTypeEnum.crFieldValueTypeBytearrayPtr:
                    return (int)System.TypeCode.Object;
                case CrFieldValueTypeEnum.crFieldValueTypeInt8s:
                case CrFieldValueTypeEnum.crFieldValueTypeInt8u:
                case CrFieldValueTypeEnum.crFieldValueTypeInt16s:
                case CrFieldValueTypeEnum.crFieldValueTypeInt16u:
                case CrFieldValueTypeEnum.crFieldValueTypeInt32s:
                case CrFieldValueTypeEnum.crFieldValueTypeInt32u:
                    return (int)System.TypeCode.Int32;

                case CrFieldValueTypeEnum.crFieldValueTypeNumber:
                case CrFieldValueTypeEnum.crFieldValueTypeCurrency:
                    return (int)System.TypeCode.Double;
                case CrFieldValueTypeEnum.crFieldValueTypeBoolean:
                    return (int)System.TypeCode.Boolean;

                // All three date and time kinds share TypeCode.DateTime (16).
                case CrFieldValueTypeEnum.crFieldValueTypeDate:
                    return (int)System.TypeCode.DateTime;
                case CrFieldValueTypeEnum.crFieldValueTypeDateTime:
                    return (int)System.TypeCode.DateTime;
                case CrFieldValueTypeEnum.crFieldValueTypeTime:
                    return (int)System.TypeCode.DateTime;

                case CrFieldValueTypeEnum.crFieldValueTypeWString:
                case CrFieldValueTypeEnum.crFieldValueTypeWStringPtr:
                    return (int)System.TypeCode.String;
                case CrFieldValueTypeEnum.crFieldValueTypeAnsiString:
                    return (int)System.TypeCode.String;

                // No-value, unknown and unlisted kinds fall back to TypeCode.Object (1).
                case CrFieldValueTypeEnum.crFieldValueTypeNoValue:
                    return (int)System.TypeCode.Object;
                case CrFieldValueTypeEnum.crFieldValueTypeUnknown:
                    return (int)System.TypeCode.Object;
                default :
                    return (int)System.TypeCode.Object; 
            } 

        }

        public String GetColumnTypeName(int column)
        {
            // Example: a Currency field gives TypeCode.Double, 14, which ConvertSQLTypesToString
            // turns into "Double".
            return ConvertSQLTypesToString(GetColumnType(column));
        }

        public String GetSchemaName(int column)
        {
            // No schema is known, so every column reports an empty string.
            return "";
        }
        public String GetTableName(int column)
        {
            return TABLENAME;
        }
        /// <summary>
        /// This and the other fixed capability answers ignore the column number. Only IsCurrency,
        /// IsNullable and IsSigned read the field.
        /// </summary>
        public bool IsAutoIncrement(int column)
        {
            return false;
        }
        public bool IsCaseSensitive(int column)
        {
            return false;
        }
        public bool IsCurrency(int column)
        {
            // True only for the Currency kind, even though the type methods report Currency as
            // Double.
            return dataFields[column -1].Type == CrFieldValueTypeEnum.crFieldValueTypeCurrency;
        }
        public bool IsDefinitelyWritable(int column)
        {
            return false;
        }
        /// <summary>
        /// Returns a bool rather than one of the three nullability codes held in the static fields.
        /// Numeric, boolean and date/time kinds count as never null. String, binary, heap and
        /// pointer kinds, as well as unknown and any unlisted kind, count as nullable.
        /// </summary>
        public bool IsNullable(int column)
        {
            switch (dataFields[column -1].Type )
            {
                case CrFieldValueTypeEnum.crFieldValueTypeBoolean:
                case CrFieldValueTypeEnum.crFieldValueTypeCurrency:
                case CrFieldValueTypeEnum.crFieldValueTypeDate:
                case CrFieldValueTypeEnum.crFieldValueTypeDateTime:
                case CrFieldValueTypeEnum.crFieldValueTypeInt16s:
                case CrFieldValueTypeEnum.crFieldValueTypeInt16u:
                case CrFieldValueTypeEnum.crFieldValueTypeInt32s:
                case CrFieldValueTypeEnum.crFieldValueTypeInt32u:
                case CrFieldValueTypeEnum.crFieldValueTypeInt8s:
                case CrFieldValueTypeEnum.crFieldValueTypeInt8u:
                case CrFieldValueTypeEnum.crFieldValueTypeNumber:
                case CrFieldValueTypeEnum.crFieldValueTypeTime:
                    return false;
                    
                case CrFieldValueTypeEnum.crFieldValueTypeAnsiString:
                case CrFieldValueTypeEnum.crFieldValueTypeBLOB:
                case CrFieldValueTypeEnum.crFieldValueTypeBLOBHeapID:
                case CrFieldValueTypeEnum.crFieldValueTypeBLOBPtr:
                case CrFieldValueTypeEnum.crFieldValueTypeBLOBPtrHeapID:
                case CrFieldValueTypeEnum.crFieldValueTypeBytearrayPtr:
                case CrFieldValueTypeEnum.crFieldValueTypeNHeapID:
                case CrFieldValueTypeEnum.crFieldValueTypeNoValue:
                case CrFieldValueTypeEnum.crFieldValueTypeOLE:
                case CrFieldValueTypeEnum.crFieldValueTypeStringHeapID:
                case CrFieldValueTypeEnum.crFieldValueTypeStringPtr:
                case CrFieldValueTypeEnum.crFieldValueTypeUnknown:
                case CrFieldValueTypeEnum.crFieldValueTypeUnusedMax:
                case CrFieldValueTypeEnum.crFieldValueTypeWString:
                case CrFieldValueTypeEnum.crFieldValueTypeWStringPtr:
                    return true;
                 default :
                    return true;
            }
        }

        public bool IsReadOnly(int column)
        {
            return true;
        }
        public bool IsSearchable(int column)
        {
            return true;
        }
        /// <summary>
        /// True for Currency, Number and the signed integer kinds. Unsigned integers and every
        /// other kind report false.
        /// </summary>
        public bool IsSigned(int column)
        {
            switch (dataFields[column -1].Type )
            {
                case CrFieldValueTypeEnum.crFieldValueTypeCurrency:
                case CrFieldValueTypeEnum.crFieldValueTypeInt16s:
                case CrFieldValueTypeEnum.crFieldValueTypeInt32s:
                case CrFieldValueTypeEnum.crFieldValueTypeInt8s:
                case CrFieldValueTypeEnum.crFieldValueTypeNumber:
                    return true;
                default :
                    return false;
            }
        }

        public bool IsWritable(int column)
        {
            return false;
        }

        /// <summary>
        /// Searches by display name with the same FieldDisplayNameType and locale as GetColumnName.
        /// The 0-based result is then turned into a 1-based column number: a found index 2 becomes
        /// 3, while -1 is returned unchanged rather than becoming 0.
        /// </summary>
        public int FindColumn(string columnName)
        {
            int index = dataFields.Find(columnName, FieldDisplayNameType, locale);

            //convert to 1-based index
            if (index != -1)
            {
                index ++;
            }

            return index;
        }

        /// <summary>
        /// Gives the TypeCode member name for the int, for example 9 gives "Int32". Enum.GetName
        /// returns null for a value with no named member.
        /// </summary>
        public static String ConvertSQLTypesToString(int sqlType)
        {
            return Enum.GetName(typeof(TypeCode), sqlType);
        }
    }
}
