/*
 * Serves the objects stored in a BIAR archive through the ISEnterpriseImport interface, as if the
 * archive were a live source. Logon checks the session through the base class, reads the archive
 * version, creates an XMLImporter and clears all cached state. On its first run after that,
 * GetObjects loads every InfoObject through getObjectsFromBiar and builds two per-parent
 * hashtables. It then filters the objects by requested type, parent and a parsed restriction, and
 * copies each match into a new collection along with its security and limits. The get_Num*
 * counters read the per-parent count table, so they return zeros until GetObjects has run after
 * the latest Logon.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using CrystalDecisions.Enterprise;
using static CrystalDecisions.Enterprise.InfoStore;
using BusinessObjects.Enterprise.Lib.Collections;
using BusinessObjects.Foundation.Logging;

namespace BusinessObjects.Enterprise.Biar
{
	///<summary>
	///The Main Import Class Exposed through the Dll
	///</summary>

	[System.Runtime.InteropServices.ProgId("BusinessObjects.BiarImport")]
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	[System.Runtime.InteropServices.Guid("C522BDAF-747F-45b8-B296-87D7174105CE")]
	public class ImportWizardImport : ImportWizardBase, ISEnterpriseImport
	{
		#region const defines

		// Constants used in Shared Registry access
		private const int	SEC_ID_APPLICATION_FOLDER = 43;
        /// <summary>
        /// Number of GetObjects calls between forced garbage collections, used when the registry
        /// gives no usable value.
        /// </summary>
        private const int DEFAULT_CLEAN_UP_INTERVAL = 5;
        /// <summary>
        /// Sentinel passed as the GetValue default, so the constructor can tell a missing registry
        /// value from one that is set.
        /// </summary>
        private const int CLEAN_UP_INTERVAL_NOT_SET = -8448;
		
		// Constants used in read/write Registry
		private const string REG_COMPANY_NAME					= "Business Objects"	;
		private const string REG_PRODUCT_SUITE					= "Suite 12.0"	;
		private const string REG_PRODUCT_NAME					= "Enterprise"		;
		private const string REG_COMPONENT_NAME					= "Import Wizard"	;
		/// <summary>
		/// Registry value name that the constructor reads and, when absent, writes with the
		/// default.
		/// </summary>
		private const string REG_CLEANUP_INTERVAL				= "BIARCleanUpInterval";

		#endregion

		#region private member variables
		/// <summary>
		/// Created anew by each successful Logon; getObjectsFromBiar calls it, so Logon must come
		/// first.
		/// </summary>
		private XMLImporter	m_importer = null;		// BIAR Importer (Reader) Instance
		/// <summary>
		/// Stays null until the first GetObjects after Logon loads the archive. Logon sets it back
		/// to null, so the next call reads the file again.
		/// </summary>
		private InfoObjects	m_infoObjects = null;	// InfoObjects read from Biar

		/// <summary>
		/// Set by Logon; IsTitanOrLaterVersion compares against it to decide whether security is
		/// copied.
		/// </summary>
		private CeEnterpriseVersion m_cmsVersion;	// Source CMS Version

		// Various Hashtables to speed up the process

		// This Hashtable maps ParentID to ANOTHER Hashtable containing ProgIDs and Number of Objects under 
		// that ParentID. The additional fields is an special ProgID for Object Package components.
		private Hashtable ParentID2ObjectCountHash = null;

		// This Hashtable maps ParentID to ANOTHER Hashtable containing ObjID and Data
		private Hashtable ParentID2ObjIDsHash = null;

		// ID of the very Top UNIVERSES Folder (on which Webi Security Folder is created by default)
		private int topUniverseFolderID = -1; 

		// HashTable building done ?
		private bool m_bHashtableBuildingDone = false;
		#endregion

		#region Constants

		/// <summary>
		/// These are request codes rather than stored object types: GetObjects compares objectType
		/// against them to choose a filter mode.
		/// </summary>
		private string PROGID_ALL_APPLICATIONS					= "CrystalEnterprise.AllApplications";
		private string PROGID_ALL_TYPES_INSTANCE				= "CrystalEnterprise.AllTypesInstance";
		private string PROGID_ALL_TYPES_CHILDREN				= "CrystalEnterprise.AllTypesChildren";
		private string PROGID_ALL_TYPES_REPORT					= "CrystalEnterprise.AllTypesReport";
		private string PROGID_FOLDERCONTENTS					= "CrystalEnterprise.FolderContents";
		private string PROGID_APPFOLDERCONTENTS					= "CrystalEnterprise.AppFolderContents";
		private string PROGID_UNIVERSE_DOMAIN					= "CrystalEnterprise.UniverseDomain";
		private string PROGID_GENERIC_APPLICATION_TABLE_OBJECTS	= "CrystalEnterprise.GenericApplicationTableObjects";
		private string PROGID_GENERIC_APPLICATION_TABLE_FOLDERS	= "CrystalEnterprise.GenericApplicationTableFolders";		
		/// <summary>
		/// Pseudo type that asks for notes below a set of ancestors; compared with objectType
		/// exactly as written.
		/// </summary>
		private string PROGID_BIAR_FIND_BY_ANCESTOR_ALL_NOTE	= "BIAR_ONLY_ANCESOTRY_ID_PLUS_TYPE_NOTE";		

		// PROGID constants for four object types
		private string PROGID_FOLDER							= "CrystalEnterprise.Folder";
		private string PROGID_SHORTCUT							= "CrystalEnterprise.Shortcut";
		private string PROGID_OBJECTPACKAGE						= "CrystalEnterprise.ObjectPackage";
		/// <summary>
		/// Never an object's own ProgID here: GetObjects uses it as a key in each parent's count
		/// table to hold the sum of package component counts.
		/// </summary>
		private string PROGID_OBJECTPACKAGE_COMP				= "CrystalEnterprise.ObjectPackage.Component";
		private string PROGID_FAVORITESF						= "CrystalEnterprise.FavoritesFolder";
		private string PROGID_NOTE								= "CrystalEnterprise.Note";
		private string PROGID_UNIVERSE							= "CrystalEnterprise.Universe";
		private string PROGID_METADATA_DATACONNECTION			= "CrystalEnterprise.MetaData.DataConnection";		
		private string PROGID_BIMODELER							= "CrystalEnterprise.SLMetaDataInfoObject";

		// Publications
		private string PROGID_PUBLICATION						= "CrystalEnterprise.Publication";
		/// <summary>
		/// Used only as request codes in GetObjects, compared directly with objectType.
		/// </summary>
		private string PROGID_PUBLICATION_INSTANCE				= "PublicationInstance";
		private string PROGID_PUBLICATION_DOCUMENT				= "PublicationDocument";

		// "available objects" restriction
		private string PROGID_WEBI                              = "CrystalEnterprise.Webi";
		/// <summary>
		/// Together with PROGID_WEBI, these form the allow set when publication documents are
		/// requested.
		/// </summary>
		private string PROGID_REPORT                            = "CrystalEnterprise.Report";
		private string PROGID_FULLCLIENT                        = "CrystalEnterprise.FullClient";

		#endregion

        /// <summary>
        /// Counts GetObjects calls; it only advances while cleanUpInterval is positive.
        /// </summary>
        private int getObjectsCallCount = 0;
        /// <summary>
        /// Overwritten by the constructor; a value of zero or less turns the forced collections
        /// off.
        /// </summary>
        private int cleanUpInterval	    = DEFAULT_CLEAN_UP_INTERVAL;

		/// <summary>
		/// Walks from HKLM\SOFTWARE down to the product key, read-only except the last level, which
		/// is opened writable so the component subkey can be created. A missing key makes
		/// OpenSubKey return null, and the next call on it throws. A stored value that is not an
		/// int makes the cast throw. Either way the catch keeps the default interval.
		/// </summary>
		public ImportWizardImport()
		{
			// Get the registry settings
			try
			{
                using (Microsoft.Win32.RegistryKey localMachineKey = Microsoft.Win32.Registry.LocalMachine)
                {
                    using (Microsoft.Win32.RegistryKey localMachineSubKey_SOFTWARE = localMachineKey.OpenSubKey("SOFTWARE", false))
                    {
                        using (Microsoft.Win32.RegistryKey localMachineSubKey_SOFTWARE_BO = localMachineSubKey_SOFTWARE.OpenSubKey(REG_COMPANY_NAME, false))
                        {
                            using (Microsoft.Win32.RegistryKey localMachineSubKey_SOFTWARE_BO_EnterPrise = localMachineSubKey_SOFTWARE_BO.OpenSubKey(REG_PRODUCT_SUITE, false))
                            {
                                using (Microsoft.Win32.RegistryKey localMachineSubKey_SOFTWARE_BO_EnterPrise_Backup = localMachineSubKey_SOFTWARE_BO_EnterPrise.OpenSubKey(REG_PRODUCT_NAME, true))
                                {
                                    //create the key if it doesn't exist
                                    Microsoft.Win32.RegistryKey localMachineSubKey_SOFTWARE_BO_EnterPrise_Backup_Restore = localMachineSubKey_SOFTWARE_BO_EnterPrise_Backup.OpenSubKey(REG_COMPONENT_NAME, true);
                                    // The subkey is created when missing, so the first run leaves
                                    // a default value in the registry for later edits.
                                    if (localMachineSubKey_SOFTWARE_BO_EnterPrise_Backup_Restore == null) localMachineSubKey_SOFTWARE_BO_EnterPrise_Backup_Restore = localMachineSubKey_SOFTWARE_BO_EnterPrise_Backup.CreateSubKey(REG_COMPONENT_NAME);

                                    // The unboxing cast succeeds only for a DWORD-style int value;
                                    // any other kind throws and falls through to the catch.
                                    int cleanUpInt = (int)localMachineSubKey_SOFTWARE_BO_EnterPrise_Backup_Restore.GetValue(REG_CLEANUP_INTERVAL, CLEAN_UP_INTERVAL_NOT_SET);       // some unlikely value by default

                                    if (cleanUpInt == CLEAN_UP_INTERVAL_NOT_SET)
                                    {
                                        // Writes the default back, so later runs find an explicit
                                        // value.
                                        localMachineSubKey_SOFTWARE_BO_EnterPrise_Backup_Restore.SetValue(REG_CLEANUP_INTERVAL, DEFAULT_CLEAN_UP_INTERVAL);
                                        cleanUpInt = DEFAULT_CLEAN_UP_INTERVAL;
                                    }
                                    cleanUpInterval = cleanUpInt;
                                }
                            }
                        }
                    }
                }
			}
			catch (Exception)
			{
                // Any failure along the registry chain leaves the default interval.
                cleanUpInterval = DEFAULT_CLEAN_UP_INTERVAL;
			}
		}

		#region ISEnterpriseImport Members

		/// <summary>
		/// Null before a session exists; otherwise it passes through the session's CMS name.
		/// </summary>
		public string CMSName
		{
			get
			{
				if (m_session == null)
					return null;
				return m_session.CMSName;
			}
		} // public string CMSName

		public string Description
		{
			get { return "BIAR File";}
		} // public string Description()

		/// <summary>
		/// The UserInfo is disposed in finally after the name is read, so it is released even when
		/// the getter throws.
		/// </summary>
		public string UserName
		{
			get
			{
				if (m_session == null)
					return null;

				UserInfo userInfo = m_session.UserInfo;
				try
				{
					return userInfo.UserName;
				}
				finally
				{
					if (userInfo != null)
						((IDisposable)userInfo).Dispose();
				}
			}
		} // public string UserName()
	
		/// <summary>
		/// If the base logon fails, the out version is 0 and no state changes. Otherwise it reads
		/// the archive header version through BiarEngine and creates a fresh importer rooted at the
		/// root folder CUID with Unicode support. It also clears every cache, so the next
		/// GetObjects rereads the file and rebuilds the per-parent tables.
		/// </summary>
		public bool Logon(string connectionString, out CrystalDecisions.Enterprise.CeEnterpriseVersion cmsVersion)
		{
			if ( !Logon(connectionString) )
			{
				cmsVersion =(CrystalDecisions.Enterprise.CeEnterpriseVersion)0;
				return false;
			}
			
			// Creat a BiarEngine and use it to read the Version from the Biar
			BiarEngine engine = new BiarEngine(m_session);
			BiarInfo biarInfo = engine.getBiarInfo(m_BiarFile);

			long version = biarInfo.Version;
			// A header version of 0 maps to cmsVersion115; any other value is cast straight to the
			// enum.
			if ( version == 0 )			// version 0 mean pre 10g BIAR, return Consolidated Version (if not set)
				cmsVersion = CeEnterpriseVersion.cmsVersion115;
			else
				cmsVersion = (CrystalDecisions.Enterprise.CeEnterpriseVersion)(int)version;
			m_cmsVersion = cmsVersion;

			// Creat XMLImporter that does actual import of info objects
			BiarOptions impOptions = BiarOptions.UnicodeSupport;
			// Only constructs the importer; the file is read later, in getObjectsFromBiar.
			m_importer = new XMLImporter(m_infoStore, m_xsdManager, m_BiarFile,
				CeSecurityCUID.RootFolder.ROOT_FOLDER,
				null, impOptions);

			// Reset info-objects
			m_infoObjects = null;
			// These resets go with the new importer; without them, counts and IDs from an archive
			// opened earlier would still be served.
			ParentID2ObjectCountHash = null;
			ParentID2ObjIDsHash = null;
			topUniverseFolderID = -1;
			m_bHashtableBuildingDone = false; 

			return true;
		}

		/// <summary>
		/// Works in four stages: decode objectType into mode flags, turn the restriction into
		/// filter sets, load and index the archive on first use, then test each InfoObject and copy
		/// the matches. An array restriction is taken as a list of object IDs; any other
		/// restriction is parsed as a query string. A negative parentID turns the parent check off.
		/// When one object throws, writeAssert reports it and the scan goes on with the next
		/// object.
		/// </summary>
		public ISInfoObjects GetObjects(string objectType, bool skeleton, int parentID, 
			object restriction, ISEnterpriseImportCollector collector)
		{
			// map PROGIDs to the limited system defined ones
			bool getAllApplications				= (objectType == PROGID_ALL_APPLICATIONS);
			bool getAllInstance					= (objectType == PROGID_ALL_TYPES_INSTANCE);
			bool getAllChildren					= (objectType == PROGID_ALL_TYPES_CHILDREN);
			bool getAllTypesReport				= (objectType == PROGID_ALL_TYPES_REPORT);
			bool getFolderContents				= (objectType == PROGID_FOLDERCONTENTS);
			bool getAppFolderContents			= (objectType == PROGID_APPFOLDERCONTENTS);
			bool getUniverses					= (objectType == PROGID_UNIVERSE_DOMAIN);
			bool getObjectsFromGenericApp		= (objectType == PROGID_GENERIC_APPLICATION_TABLE_OBJECTS);
			bool getFoldersFromGenericApp		= (objectType == PROGID_GENERIC_APPLICATION_TABLE_FOLDERS);
			bool getFIND_BY_ANCESTOR_ALL_NOTES	= (objectType == PROGID_BIAR_FIND_BY_ANCESTOR_ALL_NOTE);
			bool getUniverse					= (objectType == PROGID_UNIVERSE);
			bool getDataConnection				= (objectType == PROGID_METADATA_DATACONNECTION);
			bool getPublications				= (objectType == PROGID_PUBLICATION);			// Added for Publications
			bool getPublicationInstances		= (objectType == PROGID_PUBLICATION_INSTANCE);	// Added for Publications
			bool getPublicationDocs				= (objectType == PROGID_PUBLICATION_DOCUMENT);	// Added for Publications

			// Output flags of ParseRestrictionString; bFormatValueListAsString receives the
			// SI_INSTANCE result, and bGetObjectsWithRealChildren the SI_CHILDREN > 0 result.
			bool bGetObjectsWithRealChildren	= false;	
			bool bValueListIsParentIDs			= false;
			bool bFormatValueListAsString		= false;
			Hashtable includeList               = new Hashtable();
			Hashtable excludeList               = new Hashtable();			
			string fieldName						= string.Empty;
			Hashtable valueList					= new Hashtable();
			bool bParseRestriction				= false;
			bool bValueListIsAncestors			= false;
			Hashtable ancestorList				= null;
			Hashtable parentCUIDList			= null;
			Hashtable cuidList					= null;

			// ParentIDList to be used with AllChildernIDS
			if ( restriction != null )
			{
				// Each array element becomes a key with a null value, forming an ID set. Example:
				// {12, 15} lets through only the objects with ID 12 or 15.
				if ( restriction.GetType().IsArray )
				{
					Array restAsArray		= (Array) restriction ;
					ancestorList				= new Hashtable( restAsArray.Length ) ;
					System.Collections.IEnumerator thisEnumerator = restAsArray.GetEnumerator() ;
					while ( thisEnumerator.MoveNext() )
						ancestorList[ thisEnumerator.Current ] = null;
				}
				else // parse restriction pseudo-T-SQL where restriction...
				{
					bParseRestriction = ParseRestrictionString( restriction, 
						ref bFormatValueListAsString, ref bGetObjectsWithRealChildren,
						ref includeList, ref excludeList, ref fieldName, ref valueList );
					if ( bParseRestriction ) 
					{
						// SI_ANCESTOR values move to ancestorList and fieldName is cleared, so the
						// generic field filter below is skipped; the IDs are expanded into
						// descendants later.
						if ( "SI_ANCESTOR".CompareTo(fieldName) == 0 )
						{
							bValueListIsAncestors = true;
							fieldName = string.Empty;
							ancestorList = valueList;
						}
						else if ( "SI_PARENT_CUID".CompareTo(fieldName) == 0 )
						{
							parentCUIDList = valueList;
						}
						else if ( "SI_CUID".CompareTo(fieldName) == 0 )
						{
							cuidList = valueList;
						}
					}
				}
			}

			// Build useful porgid list for selection
			Hashtable restictedProgIDList1 = new Hashtable();
			// List1 is an exclusion set and List2 an allow set. In the general type filter, a
			// non-empty List1 wins and List2 is not consulted.
			Hashtable restictedProgIDList2 = new Hashtable();
			
			string ParentCUIDStr = string.Empty;
			string excludedParentCUIDStr = string.Empty;
			// An all-applications request is turned into a parent filter on the application folder
			// ID.
			if ( getAllApplications )
				parentID = SEC_ID_APPLICATION_FOLDER;
			else if ( getAllChildren )
			{
				restictedProgIDList1.Add(PROGID_FOLDER, null);
				restictedProgIDList1.Add(PROGID_NOTE, null);
				restictedProgIDList1.Add(PROGID_FAVORITESF, null);
			}
			else if ( getFolderContents || getAllTypesReport )
			{
				// A report-type request also excludes shortcuts and packages. A folder-contents
				// request with parentID 0 is instead pinned to children of the root folder by
				// CUID.
				if ( !getFolderContents )
				{
					restictedProgIDList1.Add(PROGID_SHORTCUT, null);
					restictedProgIDList1.Add(PROGID_OBJECTPACKAGE, null);
				} 
				else
				{
					if ( parentID == 0 )
						ParentCUIDStr = CeSecurityCUID.RootFolder.ROOT_FOLDER;
				}

				restictedProgIDList1.Add(PROGID_FOLDER, null);
				restictedProgIDList1.Add(PROGID_FAVORITESF, null);
				restictedProgIDList1.Add(PROGID_NOTE, null);
			}
			else if ( getUniverses )
			{
				restictedProgIDList2.Add(PROGID_FOLDER, null);
				restictedProgIDList2.Add(PROGID_UNIVERSE, null);
				ParentCUIDStr = CeSecurityCUID.RootFolder.UNIVERSE;
			}
			else if ( getAppFolderContents )
			{
				restictedProgIDList1.Add(PROGID_FOLDER, null) ;
			}
			else if ( getFoldersFromGenericApp  )
			{
				// objectType is rewritten, so the final type test keeps only folders.
				objectType = PROGID_FOLDER;
			}
			else if ( getDataConnection )
			{
				// parentID -1 selects connections directly under the connection root;
				// -SEC_ID_APPLICATION_FOLDER selects objects whose parent is anything but that
				// root.
				if ( parentID == -1 )
					ParentCUIDStr = CeSecurityCUID.RootFolder.CONNECTION;
				else if ( parentID == -SEC_ID_APPLICATION_FOLDER )
					excludedParentCUIDStr = CeSecurityCUID.RootFolder.CONNECTION;
			}
			else if ( getPublications || getPublicationInstances )
			{
				// Web Publishing
				restictedProgIDList2.Add(PROGID_PUBLICATION, null);
			}
			else if ( getPublicationDocs )
			{
				// Web Publishing
				restictedProgIDList2.Add(PROGID_WEBI, null);
				restictedProgIDList2.Add(PROGID_REPORT, null);
				restictedProgIDList2.Add(PROGID_FULLCLIENT, null);
			}

			if ( bParseRestriction && includeList.Count > 0 )
			{
				foreach(string key in includeList.Keys)
				{
					// SI_PROGID = values join the allow set, which only takes effect while the
					// exclusion set is empty.
					restictedProgIDList2.Add(key, null);
				}
			}

			if ( bParseRestriction && excludeList.Count > 0 )
			{
				foreach(string key in excludeList.Keys)
				{
					// SI_PROGID != values join the exclusion set; the indexer accepts a ProgID
					// that is already present.
					restictedProgIDList1[key] = null;
				}
			}

			// Ancestor-note requests allow only notes.
			if ( getFIND_BY_ANCESTOR_ALL_NOTES && objectType == PROGID_BIAR_FIND_BY_ANCESTOR_ALL_NOTE)
			{
				restictedProgIDList2.Add(PROGID_NOTE, null);
			}


			// Result collection; it stays empty if the archive can't be read or the restriction
			// can match nothing.
			InfoObjects retObjects = m_infoStore.NewInfoObjectCollection();
            bool bValid = true;

            // An SI_ANCESTOR IN list with no parsed values could match nothing, so the whole scan
            // is skipped.
            if (bValueListIsAncestors == true && ancestorList != null && ancestorList.Count == 0)
                bValid = false;

            if (bValid && getObjectsFromBiar() == true)
			{
				// The index is built once per Logon. For each object it adds 1 to the ProgID count
				// under the object's parent, adds the object's package component total, and puts
				// the object's ID in the parent's ID set. It also remembers the parent ID of any
				// object that sits directly in the universe root.
				if (!m_bHashtableBuildingDone)
				{
					foreach (InfoObject iObj in m_infoObjects)
					{
						try
						{
							// Find the number of components for an object package
							int  objPkgComp = 0;
							// Only object packages are read for SI_PACKAGE_COMPONENTS.SI_TOTAL; a
							// missing property or a failed read counts as 0.
							if (iObj.ProgID.CompareTo(PROGID_OBJECTPACKAGE) == 0)
							{
								Property compProps = null;
								Property compCount = null;
								try
								{
									compProps = iObj.Properties["SI_PACKAGE_COMPONENTS"];
									if (compProps != null)
									{
										compCount = compProps.Properties["SI_TOTAL"];
										if (compCount != null)
											objPkgComp = (int)compCount.Value;
									}
								}
								catch
								{
									objPkgComp = 0;
								}

							}

							// if the hashtable is built, we should be ok and dandy
							if (ParentID2ObjectCountHash != null)
							{
                                // Count table of this object's parent; created the first time that
                                // parent is seen.
                                Hashtable objCountHash = (Hashtable)ParentID2ObjectCountHash[iObj.ParentID];

								int count = 0;
								if (objCountHash != null && objCountHash.ContainsKey(iObj.ProgID))
									count = (int)objCountHash[iObj.ProgID];
								else if (objCountHash == null)
                                    objCountHash = new Hashtable();


								// Example: the third report seen under parent 20 moves its count
								// from 2 to 3.
								objCountHash[iObj.ProgID] = count + 1;

								int objPkgCompCount = 0;
								if (objCountHash.ContainsKey(PROGID_OBJECTPACKAGE_COMP))
									objPkgCompCount = (int)objCountHash[PROGID_OBJECTPACKAGE_COMP];

								// Package components accumulate per parent under a pseudo-ProgID.
								// Example: two packages with 3 and 4 components in one folder give
								// 7. Every other object adds 0.
								objCountHash[PROGID_OBJECTPACKAGE_COMP] = objPkgCompCount + objPkgComp;

								ParentID2ObjectCountHash[iObj.ParentID] = objCountHash;
							}
							else
							{
                                // First object overall: the outer table is created here. This
                                // branch stores the component key only when the total is positive,
                                // while the branch above always writes it.
                                Hashtable curObjTypesHash = new Hashtable();
								curObjTypesHash.Add(iObj.ProgID, 1);
								if (objPkgComp > 0)
									curObjTypesHash[PROGID_OBJECTPACKAGE_COMP] = objPkgComp;
                                ParentID2ObjectCountHash = new Hashtable();
								ParentID2ObjectCountHash[iObj.ParentID] = (object)curObjTypesHash; 
							}

							// Build mapping of parentID to object IDs under it
							if (ParentID2ObjIDsHash != null)
							{
                                // Per-parent ID sets form the parent-to-children map that
                                // GetAllDescendents walks.
                                Hashtable objIDsList = (Hashtable)ParentID2ObjIDsHash[iObj.ParentID];
								if (objIDsList == null)
								{
                                    objIDsList = new Hashtable();
									objIDsList.Add(iObj.ID, null); // null value: this hash is just used as a set.
									ParentID2ObjIDsHash.Add(iObj.ParentID, objIDsList);
								}
								else if (!objIDsList.ContainsKey(iObj.ID))
								{
									objIDsList.Add(iObj.ID, null); // null value: this hash is just used as a set.
									ParentID2ObjIDsHash[iObj.ParentID] = (object)objIDsList;
								}
							}
							else
							{
                                Hashtable curObjID2ObjData = new Hashtable();
								curObjID2ObjData.Add(iObj.ID, null);
                                ParentID2ObjIDsHash = new Hashtable();
								ParentID2ObjIDsHash.Add(iObj.ParentID, (object)curObjID2ObjData);
							}

							// remember what the id of the top universe folder was.
							if (iObj.ParentCUID == CeSecurityCUID.RootFolder.UNIVERSE)
								topUniverseFolderID = iObj.ParentID;
						}
						catch
						{
                            // An object whose properties throw is reported and left out of the
                            // index, and the loop continues.
                            BiarEngine.writeAssert(false, "Object with CUID" + iObj.CUID + " failed to import.");
						}
					}

					// Set even when some objects failed, so later calls reuse the index instead of
					// rebuilding it.
					m_bHashtableBuildingDone = true;
				}

                // IDs reachable from the start nodes; null means nothing was found.
                Hashtable descendants = null;
				
				// if we are looking at the ancestors, calculate the ids of them
				if (getFIND_BY_ANCESTOR_ALL_NOTES || bValueListIsAncestors)
				{
					if ( ParentID2ObjIDsHash != null )
					{
						// For each ancestor ID, its child set is expanded through
						// GetAllDescendents, so the ancestor itself is not included. Example:
						// ancestor 5 with child 8, which has child 9, gives {8, 9}.
						IEnumerator curAncestorIDs = ancestorList.Keys.GetEnumerator();
                        descendants = new Hashtable();
						while ( curAncestorIDs.MoveNext())
						{
							int curID = ((int)curAncestorIDs.Current);
                            Hashtable curNodeList = (Hashtable)ParentID2ObjIDsHash[curID];

							descendants = MergeHashtables(descendants, GetAllDescendents(curNodeList));
						}
					}
				}
				else if (getUniverses && topUniverseFolderID != -1)
				{
                    // Universe mode starts from the top universe folder itself, so that folder is
                    // in the result along with everything below it.
                    Hashtable curNodeList = new Hashtable();
					curNodeList.Add(topUniverseFolderID, null);
                    descendants = new Hashtable();
					descendants = GetAllDescendents(curNodeList);
				}

				// Second pass: every object is tested against the mode and filters, and matches
				// are copied.
				foreach (InfoObject iObj in m_infoObjects)
				{
					try
					{
						bool bToBeAdded = true;
						if (getUniverses)
						{
							// Keeps folders anywhere under the universe tree, and universes only
							// when they sit directly in the top universe folder.
							bToBeAdded = false;
							if (descendants != null && descendants.ContainsKey(iObj.ID))
								bToBeAdded = (iObj.ProgID==PROGID_FOLDER || (iObj.ProgID == PROGID_UNIVERSE && iObj.ParentID == topUniverseFolderID));
						}
						else if (getFIND_BY_ANCESTOR_ALL_NOTES)
						{
							// A descendant passes only if its ProgID is in the allow set and not
							// in the exclusion set.
							bToBeAdded = false;
							if (descendants != null && descendants.ContainsKey(iObj.ID))
								if (restictedProgIDList2.ContainsKey(iObj.ProgID) && !restictedProgIDList1.ContainsKey(iObj.ProgID))
									bToBeAdded = true;
						}
						else
						{
							// A negative parentID matches any parent.
							bToBeAdded &= (parentID < 0 || (parentID >= 0 && iObj.ParentID == parentID));
							if (parentCUIDList != null && parentCUIDList.Count > 0)
								bToBeAdded &= parentCUIDList.ContainsKey(iObj.ParentCUID);
							if (ParentCUIDStr != null && ParentCUIDStr.Length > 0)
								bToBeAdded &= (iObj.ParentCUID == ParentCUIDStr);
							if (excludedParentCUIDStr != null && excludedParentCUIDStr.Length > 0)
								bToBeAdded &= (iObj.ParentCUID != excludedParentCUIDStr);

							// Only one of these branches applies, in this order: an ID or ancestor
							// list, a CUID list, the instance filters, then the application-object
							// filter. A restriction that hits an earlier branch skips the later ones.
							// The children and field filters below apply on top of them.
							if (ancestorList != null)
								if (bValueListIsAncestors)
									bToBeAdded &= descendants!=null ? descendants.Contains(iObj.ID) : false;
								else
									bToBeAdded &= ancestorList.ContainsKey(iObj.ID);
							else if (cuidList != null)
								bToBeAdded &= cuidList.ContainsKey(iObj.CUID);
							else if (getAllInstance || (bParseRestriction && bFormatValueListAsString != false) || getPublicationInstances)
								bToBeAdded &= iObj.Instance;
							else if (getAllChildren || (bParseRestriction && bFormatValueListAsString == false) || getPublications)
								bToBeAdded &= iObj.Instance==false;
							else if (getAppFolderContents || getFoldersFromGenericApp || getUniverses || getObjectsFromGenericApp || parentID == -SEC_ID_APPLICATION_FOLDER)
							{
								// Application-object modes keep only objects whose
								// SI_APPLICATION_OBJECT is true; objects without the property are
								// dropped.
								Property appobj = null;
								try {appobj = iObj.Properties["SI_APPLICATION_OBJECT"];}catch{appobj = null;};
								if (appobj != null)
									bToBeAdded &= (bool)appobj.Value;
								else bToBeAdded = false;
								// The application-folder request also leaves out objects directly
								// under the connection root.
								if (parentID == -SEC_ID_APPLICATION_FOLDER)
									bToBeAdded &= iObj.ParentCUID != CeSecurityCUID.RootFolder.CONNECTION; 
							}

							// With SI_CHILDREN > 0 in the restriction, objects need a positive
							// SI_CHILDREN; objects without that property are not filtered by it.
							if (bParseRestriction && bGetObjectsWithRealChildren != false)
							{
								Property children = null;
								try {children = iObj.Properties["SI_CHILDREN"];}catch{children = null;};
								if (children != null)
									bToBeAdded &= (int)children.Value > 0;
							}

							// Generic field test. Example: SI_OWNERID = 12 keeps objects whose
							// SI_OWNERID value equals the stored key 12, so a boxed int matches
							// only an int key. Objects without the property are dropped.
							if (bParseRestriction && fieldName != null && fieldName.Length != 0)
							{
								Property fieldProps = null;
								try {fieldProps = iObj.Properties[fieldName];}catch{fieldProps = null;};
								bToBeAdded &= fieldProps!=null ? valueList.ContainsKey(fieldProps.Value) : false;
							}

							// Type filter order: the exclusion set, else the allow set, else the
							// default rule. The default drops notes and requires an exact
							// objectType match, or, for generic-app objects, any non-folder.
							// All-applications and all-instance requests skip the default rule.
							if (bToBeAdded)
								if (restictedProgIDList1.Count > 0)
									bToBeAdded &= !restictedProgIDList1.ContainsKey(iObj.ProgID);
								else if (restictedProgIDList2.Count > 0)
									bToBeAdded &= restictedProgIDList2.ContainsKey(iObj.ProgID);
								else if (!(getAllApplications || getAllInstance))
								{
									if (!getFIND_BY_ANCESTOR_ALL_NOTES)
										bToBeAdded &= (iObj.ProgID != PROGID_NOTE);

									if (getObjectsFromGenericApp)
										bToBeAdded &= (iObj.ProgID != PROGID_FOLDER);
									else
										bToBeAdded &= (iObj.ProgID == objectType);
								}
						}
						if (bToBeAdded == true)
						{
							// Unless a skeleton is requested, the importer fetches the files for
							// just this object's ID before the copy is taken.
							if ((!skeleton) && (m_infoObjects.Count > 0))
							{
								Set idSet = new Set(1);
								idSet.Add(iObj.ID);
								m_importer.GetFilesForInfoObjects(m_infoObjects, idSet);
							}
							// The copy goes into the result collection, apart from the archive's
							// own collection.
							InfoObject infoObj = retObjects.Copy(iObj, CeCopyObject.None);

							// We must read SI_FILES.SI_COPY_FILETX from the original BIAR file,
							// cause otherwise it'll return a LOCAL temp path. 
							infoObj.Properties.Add("SI_COPY_FILETX", "", CePropFlags.cePropFlagReadOnly);

							// Update security and limits after copy has completed succesfully (Info Objects are copied by value).
							// Root cause of hierarchy checking security via NUL_OBJECT (SEC_ID_OBJECTLIMIT) issue
							try 
							{ 
								if (infoObj != null)
								{
									// SI_NEWOBJECT decides which of the source's principal sets is
									// copied; a missing property counts as false.
									bool isNewObj = false;
									try {Property newObjProp = infoObj.Properties["SI_NEWOBJECT"]; isNewObj = (bool)newObjProp.Value;} 
									catch {isNewObj = false;}
									UpdateSecurityAndLimits(iObj, infoObj, isNewObj); 
								}
							}
							catch (Exception ex)
							{
								// A failed security update is discarded, and the copied object
								// stays in the result.
								string thrStr = ex.ToString();
							}
						}
					}
					catch
					{
						BiarEngine.writeAssert(false, "Object with CUID" + iObj.CUID + " failed to import.");
					}
				}
			}

			// Every cleanUpInterval-th call forces two rounds of finalize and collect. Example:
			// with interval 5, this happens on calls 5, 10, 15 and so on. The second round can
			// reclaim objects whose finalizers ran in the first.
			if (cleanUpInterval > 0)
			{
				++getObjectsCallCount;
				if (getObjectsCallCount % cleanUpInterval == 0)
				{
					GC.WaitForPendingFinalizers();
					GC.Collect();
					GC.WaitForPendingFinalizers();
					GC.Collect();
				}
			}

			// Returns the collection's interface object rather than the wrapper.
			return retObjects.Interface;
		} // public object GetObjects

		/// <summary>
		/// For archives at cmsBI20000 or later, nothing is copied and only an assert is logged.
		/// Otherwise the source's new-object principals (when SI_NEWOBJECT is set) or its object
		/// principals are copied into the copy's NewObjectPrincipals.
		/// </summary>
		private void UpdateSecurityAndLimits(InfoObject io, InfoObject newObj, bool isNewObj)
		{
			if (IsTitanOrLaterVersion()) BiarEngine.writeAssert(false, "Security update after Titan isn't properly handled"); 
			else
			{
				ObjectPrincipals toPrincipals = newObj.SecurityInfo.NewObjectPrincipals;
				ObjectPrincipals fromPrincipals;
				if (isNewObj)
					fromPrincipals = io.SecurityInfo.NewObjectPrincipals;
				else
					fromPrincipals = io.SecurityInfo.ObjectPrincipals;

				DoUpdateSecurityAndLimits(fromPrincipals, toPrincipals);
			}
		}
		
		/// <summary>
		/// For each source principal, it adds a target principal only when the entry is not all
		/// default. It then copies the named role, or rebuilds the entry from explicit rights.
		/// Non-inherited limits are copied in every case, and a limit creates the target principal
		/// if it doesn't exist yet.
		/// </summary>
		private void DoUpdateSecurityAndLimits(ObjectPrincipals fromPrincipals, ObjectPrincipals toPrincipals)
		{
			foreach (ObjectPrincipal tp in fromPrincipals)
			{
				// Check whether the security is entirely default: 
				// unset inherited and advanced flags, unset role, and
				// no non-default rights. If all these are the default, 
				// there's no need to change security. This will get
				// us back to where an import doesn't set permissions,
				// then finds out it couldn't set certain permissions and
				// creates a Object_Limits row.
				
				bool defaultSecurity =
					!tp.Inherited &&
					!tp.AdvancedInheritFolders && 
					!tp.AdvancedInheritGroups &&
					tp.Role == CeRole.none &&
					tp.Rights.Count == 0;
				
				// Stays null for default principals unless a non-inherited limit needs a target
				// entry.
				ObjectPrincipal newPrincipal = null;
				if (!defaultSecurity)
				{
					newPrincipal = toPrincipals.Add(tp.ID);

					// The "none" and "custom" roles are rebuilt from the explicit rights.
					bool rebuildFromRights = tp.Role == CrystalDecisions.Enterprise.CeRole.none 
						|| CrystalDecisions.Enterprise.CeRole.custom == tp.Role;

					// A named role is assigned directly; if the assignment throws, the code falls
					// back to rebuilding from rights.
					if (!rebuildFromRights)
					{
						// Old BIARs don't have the roles stored, and we can't count
						// on Biar being able to see that the rights are set
						// as "custom." Use a try/catch for this operation.
						
						try
						{
							newPrincipal.Role = tp.Role;
						}
						catch
						{
							rebuildFromRights = true;
						}
					}

					if (rebuildFromRights)
					{
						// The rebuild starts from no role and keeps the advanced inheritance
						// flags.
						newPrincipal.Role = CeRole.none;
						newPrincipal.AdvancedInheritFolders = tp.AdvancedInheritFolders;
						newPrincipal.AdvancedInheritGroups = tp.AdvancedInheritGroups;
						
						// Use the row-level inherited flag first to make
						// sure there's nothing explicit. 
						
						if (!tp.Inherited)
						{
							// Each explicit right is copied with its granted flag.
							bool sawExplicit = false;
							foreach (CrystalDecisions.Enterprise.SecurityRight right in tp.Rights)
							{
								SecurityRight newRight = newPrincipal.Rights.Add(right.ID);
								newRight.Granted = right.Granted;
								sawExplicit = true;
							}

							if (sawExplicit)
								newPrincipal.Role = CeRole.none;
							else
							{
								// With no explicit rights and no advanced inheritance, it tries
								// the custom role. If that is rejected, the entry is reset to no
								// role with all inheritance flags cleared.
								if (!newPrincipal.AdvancedInheritFolders 
									&& !newPrincipal.AdvancedInheritGroups)
								{
									try
									{
										newPrincipal.Role = CeRole.custom;
									}
									catch
									{
										newPrincipal.AdvancedInheritFolders = false;
										newPrincipal.AdvancedInheritGroups = false;
										newPrincipal.Inherited = false;
										newPrincipal.Role = CeRole.none;
									}
								}
							}
						}
					}
				}
			
				foreach (SecurityLimit l in tp.Limits)
				{
					// Inherited limits are left as they are.
					if (!l.Inherited)
					{
						if (newPrincipal == null)
							newPrincipal = toPrincipals.Add(tp.ID);
						
						// A limit is copied by ID and value.
						SecurityLimit newLimit = newPrincipal.Limits.Add(l.ID, l.Value);
					}
				}
			}
		}
		/// <summary>
		/// Recursive depth-first walk through ParentID2ObjIDsHash. It returns the given IDs plus
		/// every ID below them, or null for null or empty input. Example: {5}, where 5 has children
		/// {8} and 8 has {9}, gives {9, 8, 5}.
		/// </summary>
		private Hashtable GetAllDescendents(Hashtable curNodeList)
		{
			if (curNodeList == null || curNodeList.Count == 0) return null;
			
            Hashtable children = new Hashtable();

			foreach (int curNodeID in curNodeList.Keys)
			{
                Hashtable childList = (Hashtable)ParentID2ObjIDsHash[curNodeID];

				Hashtable descendents = GetAllDescendents(childList);
						
				if (descendents != null)
					children = MergeHashtables(children, descendents);

				children.Add(curNodeID, null);
			}
			return children;
		}
		/// <summary>
		/// Copies the right keys into the left table in place and returns it. If either side is
		/// null, the other is returned, so the result may be one of the inputs itself.
		/// </summary>
		private Hashtable MergeHashtables(Hashtable lTable, Hashtable rTable)
		{
			if (lTable == null) return rTable;
			if (rTable == null) return lTable;

            Hashtable retHashTable = lTable;
			foreach (object key in rTable.Keys)
			{
				retHashTable[key] = rTable[key];
			}
			return retHashTable;
		}
		/// <summary>
		/// Always reports a root administrator with empty extra info.
		/// </summary>
		public bool get_UserIsRootAdministrator(bool getExtraInfo, out string extraInfo )
		{
		    extraInfo = "";
			return true;
		} // public bool get_UserIsRootAdministrator()

		/// <summary>
		/// Sums the counts of every ProgID except folders, favorites folders, packages and the
		/// component pseudo key, and reports shortcuts on their own. Example: {Report:3, Webi:2,
		/// Shortcut:1, Folder:4} gives rptCount 5 and pSCCount 1. The restriction is ignored, and
		/// both counts are zero before indexing.
		/// </summary>
		public void get_NumObjectsInFolder(int parentID, object restriction, out int rptCount, out int pSCCount)
		{
			rptCount	= 0;
			pSCCount	= 0;

			if ( ParentID2ObjectCountHash != null )
			{
                Hashtable curObjTypesHash = (Hashtable)ParentID2ObjectCountHash[parentID];
				if ( curObjTypesHash != null )
				{
					foreach( string progID in curObjTypesHash.Keys )
					{
						if (progID.CompareTo(PROGID_FOLDER)  == 0 || 
							progID.CompareTo(PROGID_FAVORITESF)  == 0 ||
							progID.CompareTo(PROGID_OBJECTPACKAGE) == 0 ||
							progID.CompareTo(PROGID_OBJECTPACKAGE_COMP) == 0)
							continue;

						else if (progID.CompareTo(PROGID_SHORTCUT) == 0 )
							pSCCount = (int)curObjTypesHash[progID];
						else
							rptCount += (int)curObjTypesHash[progID];
					}
				}
			}
		} // public void get_NumObjectsInFolder()

		/// <summary>
		/// Returns the package count and the summed component count for the parent's table.
		/// </summary>
		public void get_NumObjectPackagesInFolder(int parentID, out int objPkgCount, out int subRptCount)
		{
			objPkgCount = 0;
			subRptCount = 0;
			if ( ParentID2ObjectCountHash != null )
			{
                Hashtable curObjTypesHash = (Hashtable)ParentID2ObjectCountHash[parentID];
				if ( curObjTypesHash != null )
				{
					if (curObjTypesHash.ContainsKey(PROGID_OBJECTPACKAGE_COMP))
						subRptCount = (int)curObjTypesHash[PROGID_OBJECTPACKAGE_COMP];
					if (curObjTypesHash.ContainsKey(PROGID_OBJECTPACKAGE))
						objPkgCount = (int)curObjTypesHash[PROGID_OBJECTPACKAGE];
				}
			}
		} // public void get_NumObjectPackages()

		/// <summary>
		/// Uses the same two keys of the parent's table as get_NumObjectPackagesInFolder, so it
		/// returns the same values.
		/// </summary>
		public void get_NumInstancesInObjectPackage(int parentID, out int objPkgInstCount, out int subRptInstCount)
		{
			objPkgInstCount = 0;
			subRptInstCount = 0;
			if ( ParentID2ObjectCountHash != null )
			{
                Hashtable curObjTypesHash = (Hashtable)ParentID2ObjectCountHash[parentID];
				if ( curObjTypesHash != null )
				{
					if (curObjTypesHash.ContainsKey(PROGID_OBJECTPACKAGE_COMP))
						subRptInstCount = (int)curObjTypesHash[PROGID_OBJECTPACKAGE_COMP];
					if (curObjTypesHash.ContainsKey(PROGID_OBJECTPACKAGE))
						objPkgInstCount = (int)curObjTypesHash[PROGID_OBJECTPACKAGE];
				}
			}
		} // public void get_NumObjectPackages()

		public void get_NumUniversesInFolder(int parentID, out int universeCount)
		{
			universeCount = 0;
			if ( ParentID2ObjectCountHash != null )
			{
                Hashtable curObjTypesHash = (Hashtable)ParentID2ObjectCountHash[parentID];
				if ( curObjTypesHash != null )
				{
					if (curObjTypesHash.ContainsKey(PROGID_UNIVERSE))
						universeCount = (int)curObjTypesHash[PROGID_UNIVERSE];
				}
			}
		} // public void get_NumUniversesInFolder()

		/// <summary>
		/// Always reports zero, whatever the filter.
		/// </summary>
		public void get_NumObjects(string fFilter, out int count)
		{
			count = 0;
		} // public void get_NumObjects()

		/// <summary>
		/// selTable and restriction are ignored. Every key except folders and favorites folders is
		/// summed, including the component pseudo key. Example: {Report:3, ObjectPackage:1,
		/// ObjectPackage.Component:4} gives 8.
		/// </summary>
		public void get_NumObjectsInFolderFromTable(int selTable, int parentID, 
			object restriction, out int objCount)
		{
			objCount = 0;
			if ( ParentID2ObjectCountHash != null )
			{
                Hashtable curObjTypesHash = (Hashtable)ParentID2ObjectCountHash[parentID];
				if ( curObjTypesHash != null )
				{
					foreach( string progID in curObjTypesHash.Keys )
					{
						if (progID.CompareTo(PROGID_FOLDER)  == 0 || 
							progID.CompareTo(PROGID_FAVORITESF)  == 0)
							continue;
						objCount += (int)curObjTypesHash[progID];
					}
				}
			}
		} // public void get_NumObjectsInFolderFromTable()

		public void get_NumBIModelerObjectsInFolder(int parentID, out int BIModelerCount)
		{
			BIModelerCount = 0 ;
			if ( ParentID2ObjectCountHash != null )
			{
                Hashtable curObjTypesHash = (Hashtable)ParentID2ObjectCountHash[parentID];
				if ( curObjTypesHash != null )
				{
					if (curObjTypesHash.ContainsKey(PROGID_BIMODELER))
						BIModelerCount = (int)curObjTypesHash[PROGID_BIMODELER];
				}
			}
		} // public void get_NumBIModelerObjectsInFolder()

		public void get_NumPublicationsInFolder(int parentID, out int PublicationCount)
		{
			PublicationCount = 0 ;
			if ( ParentID2ObjectCountHash != null )
			{
                Hashtable curObjTypesHash = (Hashtable)ParentID2ObjectCountHash[parentID];
				if ( curObjTypesHash != null )
				{
					if (curObjTypesHash.ContainsKey(PROGID_PUBLICATION)) // Publications
						PublicationCount = (int)curObjTypesHash[PROGID_PUBLICATION];
				}
			}
		} //public void get_NumPublicationsInFolder
		
		/// <summary>
		/// Always returns an empty string.
		/// </summary>
		public string GetLastImportError()
		{
			return string.Empty;
		} // public string GetLastImportError()
		#endregion ISEnterpriseImport

		#region Private Methods

		// This method returns true if m_infoObjects are set succesfully
		private bool getObjectsFromBiar()
		{

			// Loads the archive only once per Logon. If the read throws, it returns false and
			// m_infoObjects stays null, so the next call tries again.
			try
			{
				if (m_infoObjects == null)
				{
					// make the XMLImporter read the Objects from the file
					m_importer.ImportFromXML();
					m_infoObjects = m_importer.ImportedObjects;
				}
			}
			catch (System.Exception)
			{
				return false;
			}

			return m_infoObjects != null;
		}

		// This method parses the query string for various FilterText parameters
		// It retuns a bool value on its own success or failure
		// out parameters determine what follows in query string
		private bool ParseRestrictionString(object restriction,
			ref bool bIncludeInstance,
			ref bool bIncludeOnlyWithChildren,
			ref Hashtable Includelist,
			ref Hashtable Excludelist,
			ref string	fieldName,
			ref Hashtable valueList)
		{
			// Splits the restriction on single spaces and compares keywords after upper-casing
			// them. It recognizes SI_INSTANCE = n, SI_PROGID = or != x, SI_CHILDREN > n, and field
			// = value or field IN (...). Other tokens, such as AND, are skipped. A clause cut
			// short returns false. Example: "SI_PROGID != CrystalEnterprise.Folder AND SI_INSTANCE
			// = 0" excludes folders and leaves the instance flag false.
			bIncludeInstance				= false;
			bIncludeOnlyWithChildren	= false;

			if ( Includelist == null ) 
                Includelist = new Hashtable(); 
			else 
				Includelist.Clear();
			if ( Excludelist == null ) 
                Excludelist = new Hashtable(); 
			else 
				Excludelist.Clear();

			if ( restriction == null )
				return false;

			string restrictionString = "";
			try
			{
				// A restriction that is not a string fails the cast, and parsing reports failure.
				restrictionString = (string)restriction;
			}
			catch
			{
				return false;
			}

			string[] tokens = restrictionString.Split(' ');
			int tokencount = tokens.Length;

			for (int i = 0; i < tokencount; i ++)
			{
				string token = tokens[i];
				token = token.ToUpper();
				if ( token.CompareTo("SI_INSTANCE") == 0 )
				{
					i++;
					if ( i >= tokencount )
						return false;
					token = tokens[i];
					if ( token.CompareTo("=") == 0)
					{
						i++;
						if ( i >= tokencount )
							return false;
						token = tokens[i];
						// Any value other than "0", such as "1", sets the instance flag.
						bIncludeInstance = (token.CompareTo("0") != 0);
					}
					else return false;
				}
				else if ( token.CompareTo("SI_PROGID") == 0)
				{
					i++;
					if ( i >= tokencount )
						return false;
					token = tokens[i];
					if ( token.CompareTo("=") == 0)
					{
						i++;
						if ( i >= tokencount )
							return false;
						token = tokens[i];
						Includelist[token] = null;
					}
					else if ( token.CompareTo("!=") == 0)
					{
						i++;
						if ( i >= tokencount )
							return false;
						token = tokens[i];
						Excludelist[token] = null;
					}
					else return false;
				}
				else if ( token.CompareTo("SI_CHILDREN") == 0)
				{
					i++;
					if ( i >= tokencount )
						return false;
					token = tokens[i];
					if ( token.CompareTo(">") == 0)
					{
						i++;
						if ( i >= tokencount )
							return false;
						token = tokens[i];
						try
						{
							// Only "> 0" turns on the children filter; other numbers are accepted
							// and ignored, and text that isn't a number fails the parse.
							int nChildCount = System.Convert.ToInt32(token, 10);
							if ( nChildCount == 0 )
								bIncludeOnlyWithChildren = true;
						}
						catch
						{
							return false;
						}
					}
				}
				else if ((token.CompareTo("SI_OWNERID") == 0) ||
						(token.CompareTo("SI_ANCESTOR")  == 0) ||
						(token.CompareTo("SI_PARENT_CUID") == 0) ||
						(token.CompareTo("SI_CUID") == 0))
				{
					// fieldName holds the upper-cased keyword, and a later field clause replaces
					// it, while values from all field clauses pile up in the one valueList.
					fieldName = token;
					// Jumps over the operator, so tokens[i-1] is the operator and tokens[i] the
					// value.
					i+= 2;
					if ( i >= tokencount )
						return false;
					if ( valueList == null ) 
                        valueList = new Hashtable();
					string tokenComp = tokens[i-1];
					string tokenValue = tokens[i];
					if ( tokenComp == "=" )
					{
						try{
							// Integers are stored as int keys. Anything else has its first and
							// last characters stripped as quotes, so 'abc' becomes abc.
							int intVal = System.Int32.Parse(tokenValue);
							valueList[intVal] = null;
						}
						catch
						{
							string tempStr = tokenValue.Substring(1, tokenValue.Length-2);
							valueList[tempStr] = null;
						}
					}
					else if (tokenComp.ToUpper() == "IN")
					{
						// An IN list broken up by spaces is joined back until a token ends with
						// ')'. Example: "(1," and "2)" become "(1,2)".
						while (tokenValue[tokenValue.Length-1] != ')' && i + 1 < tokencount)
							tokenValue += tokens[++i];
						if (ParseInCondition(tokenValue, valueList) == false)
							return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// The text must start with '(' and end with ')'. Quoted entries are stored as strings,
		/// with each doubled quote turned into one. Other entries are parsed as int, and any that
		/// fail are ignored. Example: "('a''b',7,x)" yields a'b and 7.
		/// </summary>
		private bool ParseInCondition(string conditionStr, Hashtable valueList)
		{
			if (conditionStr == null || valueList == null)
				return false;
			int strLen = conditionStr.Length;
			if (conditionStr[0]!='(' || conditionStr[strLen-1]!=')')
				return false;

			conditionStr = conditionStr.Substring(1, strLen-2);

			string[] valueStrings = conditionStr.Split(',');
			foreach (string valueEntry in valueStrings)
			{
				string trimVal = valueEntry.Trim();
				if (trimVal == null || trimVal.Length == 0) continue;
				if (trimVal[0]=='\'' && trimVal[trimVal.Length-1]=='\'')
				{
					string strVal = trimVal.Substring(1, trimVal.Length-2);
					strVal = strVal.Replace("''", "'");
					valueList[strVal] = null;
				}
				else
				{
					try
					{
						int intVal = System.Int32.Parse(trimVal);
						valueList[intVal] = null;
					}
					catch
					{
					}
				}
			}

			return true;
		}

		private bool IsTitanOrLaterVersion()
		{
			// Relies on enum order: any version at or after cmsBI20000 counts as Titan or later.
			return (CeEnterpriseVersion.cmsBI20000 <= m_cmsVersion);
		}
		#endregion
	} // public class ImportWizardImport
} // namespace BusinessObjects.Enterprise.Biar
