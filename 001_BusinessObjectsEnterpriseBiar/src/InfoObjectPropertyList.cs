/*
 * Collects the property identifiers that BIAR code looks up: a few raw SI_ name strings, integer
 * IDs taken from PropertyIds or registered through IDHelper.define, and string names derived back
 * from those integers with IDHelper.idToName. Every member is static and read-only, so the class
 * keeps no per-instance state.
 */
using System;
using BusinessObjects.Enterprise.Lib.Properties;
namespace BusinessObjects.Enterprise.Biar
{
	/// <summary>
	/// This class contains the Ids (in String format) of properties that BIAR may need to 
	/// refer to.  This is essentially just a list of constants with their interpretation.
	/// </summary>
	/// <remarks>Modifications to this class should only result from specific properties being referenced.</remarks>
	internal class InfoObjectPropertyList
	{
		/// <summary>
		/// Plain string constants used directly as names, with no integer ID behind them in this
		/// class.
		/// </summary>
		internal const String file = "SI_FILE";
		internal const String folderObjType = "SI_FOLDER_OBTYPE";
		internal const String folderName = "SI_FOLDER_NAME";
		internal const String folderID = "SI_FOLDER_ID";
		internal const String svalue = "SI_VALUE";

		/// <summary>
		/// Aliases of PropertyIds values kept under BIAR's own names; the _i suffix marks integer
		/// IDs, as opposed to the string names further down.
		/// </summary>
		internal static readonly int id_i = PropertyIds.SI_ID;
		internal static readonly int cuid_i = PropertyIds.SI_CUID;
		internal static readonly int owner_i = PropertyIds.SI_OWNER;
		internal static readonly int parentcuid_i = PropertyIds.SI_PARENT_CUID;
		internal static readonly int kind_i = PropertyIds.SI_KIND;
		internal static readonly int progid_i = PropertyIds.SI_PROGID;
		internal static readonly int children_i = PropertyIds.SI_CHILDREN;
		internal static readonly int files_i = PropertyIds.SI_FILES;
		internal static readonly int processingInfo_i = PropertyIds.SI_PROCESSINFO;
		internal static readonly int schedulingInfo_i = PropertyIds.SI_SCHEDULEINFO;
		internal static readonly int path_i = PropertyIds.SI_PATH;
		internal static readonly int instanceobject_i = PropertyIds.SI_INSTANCE_OBJECT;
		internal static readonly int instance_i = PropertyIds.SI_INSTANCE;
		internal static readonly int updatets_i = PropertyIds.SI_UPDATE_TS;
		internal static readonly int rights_i = PropertyIds.SI_RIGHTS;
        /// <summary>
        /// Registered by name through IDHelper.define rather than read from PropertyIds;
        /// SI_SECURITYINFO and SI_ROLE below are obtained the same way.
        /// </summary>
        internal static readonly int limits_i = IDHelper.define("SI_LIMITS");
		internal static readonly int value_i = PropertyIds.SI_VALUE;
		internal static readonly int disabled_i = PropertyIds.SI_DISABLED;
		internal static readonly int advancedInheritFolders_i = PropertyIds.SI_PARENT_FOLDER;
		internal static readonly int advancedInheritGroups_i = PropertyIds.SI_USERGROUPS;
        internal static readonly int securityInfo_i = IDHelper.define ("SI_SECURITYINFO");
        internal static readonly int role_i = IDHelper.define("SI_ROLE");
		internal static readonly int total_i = PropertyIds.SI_TOTAL;
		internal static readonly int numFiles_i = PropertyIds.SI_NUM_FILES;
		internal static readonly int numValues_i = PropertyIds.SI_NUM_VALUES;
		internal static readonly int numPrompts_i = PropertyIds.SI_NUM_PROMPTS;
		internal static readonly int numRunTemplate_i = PropertyIds.SI_NUM_TEMPLATE_DAYS;
		internal static readonly int numLogons_i = PropertyIds.SI_NUM_LOGONS;
		internal static readonly int numAlerts_i = PropertyIds.SI_NUM_ALERTS;
		internal static readonly int numFolders_i = PropertyIds.SI_NUM_FOLDERS;
		internal static readonly int flags_i = PropertyIds.SI_FLAGS;

		/// <summary>
		/// Static readonly initializers run in textual order, so these names depend on the integer
		/// fields above already being set; moving this block above them would hand idToName unset
		/// zero IDs. xsdimport is the only literal in the group.
		/// </summary>
		internal static readonly String
			cuid = IDHelper.idToName (cuid_i),
			kind = IDHelper.idToName (kind_i),
			progid = IDHelper.idToName (progid_i),
			children = IDHelper.idToName (children_i),

			instance = IDHelper.idToName (instance_i),
            xsdimport = "SI_XSD_IMPORT",

			files = IDHelper.idToName (files_i),
			path = IDHelper.idToName (path_i),

			numFiles = IDHelper.idToName (numFiles_i)
			;

		/// <summary>
		/// The same order rule applies here: iTotal copies total_i, so it must stay below it.
		/// iNumFolders reads PropertyIds directly and holds the same value as numFolders_i.
		/// </summary>
		internal static readonly int iTotal = total_i;
		internal static readonly int iNumFolders = PropertyIds.SI_NUM_FOLDERS;

		//define "SI_NAME" as the instance name
		internal static readonly int name_i = PropertyIds.SI_NAME;
		internal static readonly int ownerid_i = PropertyIds.SI_OWNERID;
		//end "SI_NAME" as instance name
	}
}
