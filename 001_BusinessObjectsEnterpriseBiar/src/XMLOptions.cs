/*
 * Decodes bit flags. Each BiarOptions test masks the value with one import or export option and
 * reports whether the result is nonzero. The int tests do the same for fixed masks on a raw
 * integer. All members are static and keep no state, so any set of flags can be tested in turn on
 * one value.
 */
using System;
using BusinessObjects.Enterprise.Lib.InfoObjects;
using BusinessObjects.Enterprise.Lib.Query.SqlGeneration;

namespace BusinessObjects.Enterprise.Biar
{
    /// ------------------------------------------------------------------
    /// Name:		      XMLOptions

    /// Description:	XMLOptions class for controlling the biar report import and export   
    /// ------------------------------------------------------------------
    public class XMLOptions
    {
        #region Properties
        public static Boolean isExportAsCustom(BiarOptions option) { return ((option & BiarOptions.EXPORT_AS_CUSTOM) != 0); }
        public static Boolean isImportCallPlugins(BiarOptions option) { return ((option & BiarOptions.IMPORT_CALL_PLUGINS) != 0); }
        public static Boolean isImportRelationsNotDelta(BiarOptions option) { return ((option & BiarOptions.IMPORT_RELATIONS_NOT_DELTA) != 0); }
        public static Boolean isIncludeHash(BiarOptions option) { return ((option & BiarOptions.INCLUDE_HASH) != 0); }
        public static Boolean isIncludeSecurity(BiarOptions option) { return ((option & BiarOptions.INCLUDE_SECURITY) != 0); }
        /// <summary>
        /// Import and export of FRS files share the INCLUDE_FRS_FILES flag, so this method and
        /// isExportFileFromFRS always give the same answer for one value.
        /// </summary>
        public static Boolean isImportFileIntoFRS(BiarOptions option) { return ((option & BiarOptions.INCLUDE_FRS_FILES) != 0); }
        public static Boolean isExportFileFromFRS(BiarOptions option) { return ((option & BiarOptions.INCLUDE_FRS_FILES) != 0); }
        public static Boolean isExportStrict(BiarOptions option) { return ((option & BiarOptions.EXPORT_STRICT) != 0); }
        public static Boolean isExportDependencies(BiarOptions option) { return ((option & BiarOptions.EXPORT_DEPENDENCIES) != 0); }
        public static Boolean isOutputIds(BiarOptions option) { return ((option & BiarOptions.OUTPUT_IDS) != 0); }
        public static Boolean isDebug(BiarOptions option) { return ((option & BiarOptions.DEBUG) != 0); }

        /// <summary>
        /// Each int test checks a single bit. For example, an option of 0x08800000 makes
        /// isEncrypted and isBag true and the other three false.
        /// </summary>
        public static bool isEncrypted(int option) { return ((option & 0x00800000) != 0); }
        /// <summary>
        /// int.MinValue is the sign bit alone, so any negative option counts as read-only.
        /// </summary>
        public static bool isReadOnly(int option) { return ((option & int.MinValue) != 0); }
        public static bool isIndex(int option) { return ((option & 0x40000000) != 0); }
        public static bool isDatetime(int option) { return ((option & 0x10000000) != 0); }
        public static bool isBag(int option) { return ((option & 0x08000000) != 0); }
        #endregion
    }
}
