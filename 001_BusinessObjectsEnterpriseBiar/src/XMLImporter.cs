/*
 * Imports info objects described in an XML document into an Enterprise InfoStore. The XML comes
 * from a string, from a plain file, or from the BusinessObjects.xml entry of a zip archive.
 * ImportFromXML parses the XML into holders and nests them into a parent/child tree keyed by
 * parent CUID. It then matches CUIDs against objects already in the store and resolves missing
 * parents to the root folder. Next it creates or copies one info object per holder in m_commitCol,
 * fills owner names and properties, uploads files and links processing files. Security is applied
 * last. Shared hashtables keyed by CUID or ID carry state between the steps, so the steps must run
 * in this order.
 */
namespace BusinessObjects.Enterprise.Biar
{
	internal class XMLImporter
	{
		/// <summary>
		/// Keyed by the CUID of every parsed object. The value starts as null, becomes the matching
		/// stored object after GetExistingObjects, and becomes the object in m_commitCol after
		/// PopulateInfoObjectsCollection. ContainsKey is what tells CheckValidParent whether a
		/// parent is part of this import.
		/// </summary>
		private System.Collections.Hashtable m_importingCUIDs = new System.Collections.Hashtable();
		/// <summary>
		/// Object ID to the object in m_commitCol, filled by CopyHolderIntoIInfoObject and read by
		/// DoProcessingFiles.
		/// </summary>
		private System.Collections.Hashtable m_ObjectsById = new System.Collections.Hashtable();
		/// <summary>
		/// Object ID to its security property bag; entries are only added when the include-security
		/// option is on.
		/// </summary>
		private System.Collections.Hashtable m_SecurityInfos = new System.Collections.Hashtable();
		/// <summary>
		/// Target object ID to source object ID; the source's file properties are copied into the
		/// target's processing info.
		/// </summary>
		private System.Collections.Hashtable m_ProcessingFiles = new System.Collections.Hashtable();
		/// <summary>
		/// Object ID to the objects created in this import rather than copied from the store; it
		/// drives ancestor lookup and the choice of principals collection.
		/// </summary>
		private System.Collections.Hashtable m_NewObjects = new System.Collections.Hashtable();
		/// <summary>
		/// IDs whose files HandleFiles has already processed, so each object's files are uploaded
		/// at most once.
		/// </summary>
		private BusinessObjects.Enterprise.Lib.Collections.Set m_FilesForObject = new BusinessObjects.Enterprise.Lib.Collections.Set();
		
		private CrystalDecisions.Enterprise.InfoStore m_infoStore;
		private CrystalDecisions.Enterprise.InfoObjects m_commitCol;
		private string m_rootFolderCUID;
		/// <summary>
		/// Directory prefix for local files, always ending in "/" when set; while it is set the
		/// file name is treated as a plain XML file, not an archive.
		/// </summary>
		private string m_fileLocation;
		private string m_biarFileName;
		private string m_xmlContent;
		private System.Collections.IDictionary m_useParameters;
		private XSDManager m_xsdFileHelper;
		private DefinitionSpace m_defnSpace;
		private RelationResolver relations;
		
		/// <summary>
		/// Open only for the duration of DoImportFromXML or GetFilesForInfoObjects; each of them
		/// disposes it and resets it to null.
		/// </summary>
		private BusinessObjects.Enterprise.ZipLib.ZipFile m_zip;
		
		private BiarOptions m_options;
		
		private bool m_ObjectsVerified;
		
		private XSDType m_systemLimitEnum;

		/// <summary>
		/// Base constructor that every other overload chains to. It stores the inputs and creates
		/// the empty collection that receives every imported object.
		/// </summary>
		internal XMLImporter(CrystalDecisions.Enterprise.InfoStore infoS, XSDManager xsdHelper, string biarFileName, string rootFolderCUID, System.Collections.IDictionary useParameters, BiarOptions options)
		{
			m_infoStore = infoS;
			m_rootFolderCUID = rootFolderCUID;
			m_biarFileName = biarFileName;
			m_xsdFileHelper = xsdHelper;
			m_useParameters = useParameters;
			m_options = options;
			
			m_commitCol = m_infoStore.NewInfoObjectCollection();
		}
		
		/// <summary>
		/// Appends a trailing slash so local names can be concatenated directly; for example
		/// "C:/export" becomes "C:/export/". A null location leaves m_fileLocation null, and the
		/// file name is then opened as an archive.
		/// </summary>
		internal XMLImporter(CrystalDecisions.Enterprise.InfoStore infoS, XSDManager xsdHelper, string xmlFileName, string rootFolderCUID, System.Collections.IDictionary useParameters, BiarOptions options, string fileLocation):this(infoS, xsdHelper, xmlFileName, rootFolderCUID, useParameters, options)
		{
			if (fileLocation != null)
			{
				m_fileLocation = fileLocation;
				if (!fileLocation.EndsWith("/"))
					m_fileLocation += "/";
			}
		}
		
		/// <summary>
		/// Passes a null file name, so no archive is opened and GetXMLSource reads from
		/// m_xmlContent instead.
		/// </summary>
		internal XMLImporter(CrystalDecisions.Enterprise.InfoStore infoS, XSDManager xsdHelper, string xmlContent, string rootFolderCUID, System.Collections.IDictionary useParameters, BiarOptions options, bool isStringContent):this(infoS, xsdHelper, null, rootFolderCUID, useParameters, options)
		{
			m_xmlContent = xmlContent;
		}
		
		/// <summary>
		/// The created and copied objects; this collection is filled by ImportFromXML.
		/// </summary>
		internal CrystalDecisions.Enterprise.InfoObjects ImportedObjects
		{
			get { return m_commitCol; }
		}
		
		/// <summary>
		/// True only when the hash option is on and every holder reports Verified; with the option
		/// on and zero holders it is also true.
		/// </summary>
		internal bool ObjectsVerified
		{
			get
			{
				return m_ObjectsVerified;
			}
		}
		
		/// <summary>
		/// True only while the archive is open, so file uploads take the streaming branch only in
		/// that window.
		/// </summary>
		private bool BiarFile
		{
			get
			{
				return m_zip != null;
			}
		}
		
		private bool StringContent
		{
			get
			{
				return m_xmlContent != null;
			}
		}
		
		/// <summary>
		/// Security must run second because DoSecurityUpdate reads m_defnSpace, m_SecurityInfos and
		/// m_NewObjects, which the import step fills. The ID set returned by the import is not used
		/// here.
		/// </summary>
		internal void ImportFromXML()
		{
			DoImportFromXML();
			DoSecurityUpdate();
		}
		
		/// <summary>
		/// Parses the XML and builds the info objects, returning their IDs when the output-ids
		/// option is on. XML and IO errors are wrapped in ImportParsingException; other exceptions
		/// propagate.
		/// </summary>
		private BusinessObjects.Enterprise.Lib.Collections.Set DoImportFromXML()
		{
			BusinessObjects.Enterprise.Biar.Support.XmlSourceSupport source = null;
			
			try
			{
				// An archive is opened only when a file name is given and no local file directory
				// was supplied.
				if (m_biarFileName != null && m_fileLocation == null)
					m_zip = new BusinessObjects.Enterprise.ZipLib.ZipFile(m_biarFileName);
				relations = new RelationResolver(m_infoStore, m_options);
				XMLSAXParser parser = new XMLSAXParser(m_xsdFileHelper, relations, m_useParameters, m_options);
				BusinessObjects.Enterprise.Biar.Support.XmlSAXDocumentManager documentManager = BusinessObjects.Enterprise.Biar.Support.XmlSAXDocumentManager.NewInstance();
				
				XMLImportInfoObjects infoObjectsHolder = new XMLImportInfoObjects(m_options);
				
				// Parsing runs on a clone of a fresh document manager, with the parser receiving
				// the SAX events.
				BusinessObjects.Enterprise.Biar.Support.XmlSAXDocumentManager clonedManager = BusinessObjects.Enterprise.Biar.Support.XmlSAXDocumentManager.CloneInstance(documentManager);
				source = GetXMLSource();
				clonedManager.parse(source, parser);
				// The source is closed and set to null here, so the finally block does not close
				// it a second time on success.
				source.Close();
				source = null;
				
				// Replaces the placeholder holder with the one the parser filled.
				infoObjectsHolder = parser.InfoObjectPropertiesHolder;
				m_defnSpace = parser.DefinitionSpace;
				return BuildInfoObjects(infoObjectsHolder);
			}
			catch (System.Xml.XmlException parserException)
			{
				throw new XSDException.ImportParsingException(parserException);
			}
			catch (System.IO.IOException ioException)
			{
				throw new XSDException.ImportParsingException(ioException);
			}
			finally
			{
				if (source != null)
					source.Close();
				if (m_zip != null)
					m_zip.Dispose();
				source = null;
				m_zip = null;
			}
		}
		
		/// <summary>
		/// Uploads files for objects that are already built, forcing file reading even when the FRS
		/// option is off. A null ios means m_commitCol is used. A null objectIds processes every
		/// object; otherwise each ID is looked up as "#"+id. Each object is disposed after
		/// processing, and a COM error for one ID is ignored so the loop continues.
		/// </summary>
		public void GetFilesForInfoObjects(CrystalDecisions.Enterprise.InfoObjects ios, BusinessObjects.Enterprise.Lib.Collections.Set objectIds)
		{
			if (ios == null)
				ios = m_commitCol;
			// The archive is reopened because DoImportFromXML disposed it; the finally block
			// closes it again.
			if (m_biarFileName != null && m_fileLocation == null && m_zip == null)
				m_zip = new BusinessObjects.Enterprise.ZipLib.ZipFile(m_biarFileName);
			try
			{
				if (objectIds == null)
				{
					foreach (CrystalDecisions.Enterprise.InfoObject info in ios)
					{
						System.IDisposable _dispose = info;
						try
						{
							PostProcessInfoObjectFiles(info);
						}
						finally
						{
							if (_dispose != null)
							{
								_dispose.Dispose();
							}
						}
					}
				}
				else
				{
					System.Collections.IEnumerator i = objectIds.GetEnumerator();
					while (i.MoveNext())
					{
						int id = (int) i.Current;
						try
						{
							CrystalDecisions.Enterprise.InfoObject info = ios["#" + id];
							try
							{
								PostProcessInfoObjectFiles(info);
							}
							finally
							{
								if (info != null)
								{
									((System.IDisposable) info).Dispose();
								}
							}
						}
						catch (System.Runtime.InteropServices.COMException comException)
						{
						}
					}
				}
			}
			finally
			{
				if (m_zip != null)
				{
					m_zip.Dispose();
					m_zip = null;
				}
			}
		}
		
		/// <summary>
		/// Rebuilds a file bag from the object's stored SI_FILES container and hands it to
		/// HandleFiles with forceReadFiles set. For example, numFiles 2 gives the keys SI_FILE1 and
		/// SI_FILE2. A COM error while reading the container skips the object.
		/// </summary>
		private void PostProcessInfoObjectFiles(CrystalDecisions.Enterprise.InfoObject io)
		{
			System.IDisposable _dispose = io.Properties;
			try
			{
				CrystalDecisions.Enterprise.Properties props = (CrystalDecisions.Enterprise.Properties) _dispose;
				
				BusinessObjects.Enterprise.Lib.Properties.PropertyBag bag = new BusinessObjects.Enterprise.Lib.Properties.PropertyBag();
				try
				{
					System.String cuid = io.CUID;
					System.IDisposable _dispose_1 = props[InfoObjectPropertyList.files];
					try
					{
						CrystalDecisions.Enterprise.Property propFiles = (CrystalDecisions.Enterprise.Property) _dispose_1;
						System.IDisposable _dispose_2 = propFiles.Properties;
						try
						{
							CrystalDecisions.Enterprise.Properties propsFiles = (CrystalDecisions.Enterprise.Properties) _dispose_2;
							// Holds the count boxed as an int, so the loop bound at the for
							// statement unboxes it with an int cast.
							System.Object numFiles = 0;
							System.IDisposable _dispose_3 = propsFiles[InfoObjectPropertyList.numFiles];
							try
							{
								CrystalDecisions.Enterprise.Property propNumFiles = (CrystalDecisions.Enterprise.Property) _dispose_3;
								numFiles = (System.Object) ((int) propNumFiles.Value);
							}
							finally
							{
								if (_dispose_3 != null)
								{
									_dispose_3.Dispose();
								}
							}
							bag.addItem(InfoObjectPropertyList.numFiles_i, numFiles, 0);
							System.Int32 ii;
							for (ii = 1; ii <= ((int) numFiles); ii++)
							{
								System.String fileKey = "SI_FILE" + ii;
								System.IDisposable _dispose_4 = propsFiles[fileKey];
								try
								{
									CrystalDecisions.Enterprise.Property propFileName = (CrystalDecisions.Enterprise.Property) _dispose_4;
									bag.addItem(fileKey, propFileName.Value, 0);
								}
								finally
								{
									if (_dispose_4 != null)
									{
										_dispose_4.Dispose();
									}
								}
							}
						}
						finally
						{
							if (_dispose_2 != null)
							{
								_dispose_2.Dispose();
							}
						}
					}
					finally
					{
						if (_dispose_1 != null)
						{
							_dispose_1.Dispose();
						}
					}
					HandleFiles(io, bag, cuid, true);
				}
				catch (System.Runtime.InteropServices.COMException comex)
				{
				}
			}
			finally
			{
				if (_dispose != null)
				{
					_dispose.Dispose();
				}
			}
		}
		
		/// <summary>
		/// String content takes priority, then the BusinessObjects.xml entry of an open archive,
		/// then the plain file. Streams are decoded as UTF-8.
		/// </summary>
		private BusinessObjects.Enterprise.Biar.Support.XmlSourceSupport GetXMLSource()
		{
			if (StringContent)
			{
				return new BusinessObjects.Enterprise.Biar.Support.XmlSourceSupport(new System.IO.StringReader(m_xmlContent));
			}
			System.IO.Stream xmlContent = null;
			if (BiarFile)
			{
				xmlContent = m_zip.GetInputStream(m_zip.GetEntry("BusinessObjects.xml"));
			}
			else
			{
				xmlContent = new System.IO.FileStream(m_biarFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			}
			return new BusinessObjects.Enterprise.Biar.Support.XmlSourceSupport(new System.IO.StreamReader(xmlContent, new System.Text.UTF8Encoding()));
		}
		
		/// <summary>
		/// The order matters. Grouping fills m_importingCUIDs before GetExistingObjects queries it.
		/// Nesting happens before CheckValidParent drops the nested keys. Parents are resolved
		/// before the holders become info objects.
		/// </summary>
		private BusinessObjects.Enterprise.Lib.Collections.Set BuildInfoObjects(XMLImportInfoObjects infoObjectsHolder)
		{
			m_ObjectsVerified = CheckHashValid(infoObjectsHolder);
			System.Collections.Hashtable structure = GroupInfoObjectsByParent(infoObjectsHolder);
			
			ReOrderObjectsWithinParent(structure);
			ReOrderHolders(structure);
			
			GetExistingObjects();
			
			relations.updatePropertiesForImport();
			CheckValidParent(structure);
			
			relations.updateRelationsForImport(m_importingCUIDs);
			
			return SetupIInfoObjects(structure, infoObjectsHolder);
		}
		
		private bool CheckHashValid(XMLImportInfoObjects infoObjectsHolder)
		{
			// With the hash option off the result is always false, whatever the holders report.
			if (!XMLOptions.isIncludeHash(m_options))
			{
				return false;
			}
			bool ret = true;
			for (int i = 0; i < infoObjectsHolder.Count; i++)
			{
				InfoObjectStructureHelper holder = infoObjectsHolder.getHolder(i);
				ret &= holder.Verified;
			}
			return ret;
		}
		
		/// <summary>
		/// Maps each parent CUID to an ArrayList of its holders in parse order, and registers each
		/// holder's own CUID with a null value. A holder without a parent CUID aborts the import.
		/// </summary>
		private System.Collections.Hashtable GroupInfoObjectsByParent(XMLImportInfoObjects infoObjectsHolder)
		{
			System.Collections.Hashtable groups = new System.Collections.Hashtable();
			for (int i = 0; i < infoObjectsHolder.Count; i++)
			{
				InfoObjectStructureHelper holder = infoObjectsHolder.getHolder(i);

				string parentCuid = holder.ParentCUID;
				
				if (parentCuid == null)
				{
					throw new XSDException.ImportParsingException("Missing ParentCuid");
				}
				
				System.Collections.ArrayList list = (System.Collections.ArrayList) groups[parentCuid];
				
				if (list == null)
					list = new System.Collections.ArrayList();
					
				list.Add(holder);
				
				groups[holder.ParentCUID] = list;
				
				m_importingCUIDs[holder.MyCUID] = null;
			}
			return groups;
		}
		
		/// <summary>
		/// Within each parent group, moves instance objects to the end of the list, sorted by
		/// ascending update timestamp. For example, [A, I2 at 10:05, B, I1 at 10:00] becomes [A, B,
		/// I1, I2]. The SortedList is keyed by date, so of two instances with the same timestamp
		/// only the later one in the list is moved.
		/// </summary>
		private void ReOrderObjectsWithinParent(System.Collections.Hashtable structure)
		{
			
			foreach (System.Collections.ArrayList list in structure.Values)
			{
				System.Collections.SortedList instObjects = new System.Collections.SortedList();
				
				foreach (InfoObjectStructureHelper holder in list)
				{
					if (holder.InfoObjectProperties.GetBoolean(InfoObjectPropertyList.instanceobject_i))
					{
						System.DateTime date = holder.InfoObjectProperties.GetDate(InfoObjectPropertyList.updatets_i);
						instObjects[date] = holder;
					}
				}
				
				if (instObjects.Count > 0)
				{
					foreach (InfoObjectStructureHelper holder in instObjects.Values)
					{
						list.Remove(holder);
					}
					System.Collections.IList newObjects = instObjects.GetValueList();
					for (int i = 0; i < instObjects.Count; i++)
					{
						list.Add(newObjects[i]);
					}
				}
			}
		}
		
		/// <summary>
		/// Issues one query for all importing CUIDs and stores each stored object it finds against
		/// its CUID. CUIDs with no match keep null, which later marks them as new objects. A COM
		/// error becomes CESDKException.
		/// </summary>
		private void GetExistingObjects()
		{
			try
			{
				CrystalDecisions.Enterprise.InfoObjects objs = m_infoStore.Query(QueryHelper.getCuidMapQuery(m_importingCUIDs, false, "*"));
				foreach (CrystalDecisions.Enterprise.InfoObject info in objs)
				{
					m_importingCUIDs[info.CUID] = info;
				}
			}
			catch (System.Runtime.InteropServices.COMException comException)
			{
				throw new XSDException.CESDKException(comException);
			}
		}
		
		/// <summary>
		/// Turns the flat groups into a tree. A child holder whose CUID is also a group key gets
		/// that group as its ChildrenObjects, and the key's value is replaced by the int 0. Keys
		/// still holding lists afterwards are top-level groups. For example, {F:[A], A:[B]} ends as
		/// {F:[A with children [B]], A:0} in either key order. The keys are copied first because
		/// values are replaced during the loop.
		/// </summary>
		private void ReOrderHolders(System.Collections.Hashtable structure)
		{
			
			string[] cuids = new string[structure.Keys.Count];
			structure.Keys.CopyTo(cuids, 0);
			
			for (int i = 0; i < cuids.Length; i++)
			{
				string CUID = cuids[i];
				System.Collections.ArrayList temp = CheckIfEachElementIsParent(structure, CUID);
				// A null result means the group was already nested under another one, so it keeps
				// the 0 marker.
				if (temp == null)
					structure[CUID] = 0;
				else
					structure[CUID] = temp;
			}
		}
		
		/// <summary>
		/// Returns null for a key already marked 0. Otherwise it returns the key's own list after
		/// recursively attaching grandchild groups. The Parsed flag ensures each holder is
		/// descended into only once, even when a nested group was visited earlier as a top-level
		/// key.
		/// </summary>
		private System.Collections.ArrayList CheckIfEachElementIsParent(System.Collections.Hashtable structure, string CUID)
		{
			System.Collections.ArrayList children = null;
			System.Object o = structure[CUID];
			if (o is int)
				return null;
			
			children = (System.Collections.ArrayList) o;
			
			if (children != null)
			{
				for (int i = 0; i < children.Count; i++)
				{
					InfoObjectStructureHelper h = (InfoObjectStructureHelper) children[i];
					string elementCUID = h.MyCUID;
					if (h.Parsed == false)
						h.Parsed = true;
					else
					{
						continue;
					}
					System.Collections.ArrayList anotherSetOfChildren = (System.Collections.ArrayList) structure[elementCUID];
					if (anotherSetOfChildren != null)
					{
						System.Collections.ArrayList t = CheckIfEachElementIsParent(structure, elementCUID);
						h.ChildrenObjects = t;
						structure[elementCUID] = 0;
					}
				}
			}
			return children;
		}
		
		/// <summary>
		/// Drops the 0 markers, then resolves in one batch every top-level parent CUID that is not
		/// being imported, together with the root folder. Children of a parent that resolves to -1
		/// are re-parented to the root folder when the root resolves to an ID of 0 or more.
		/// Otherwise the import fails, naming the root CUID, or the missing parent when no root was
		/// given.
		/// </summary>
		private void CheckValidParent(System.Collections.Hashtable structure)
		{
			System.Collections.Queue q = new System.Collections.Queue();
			foreach (System.Collections.DictionaryEntry e in structure)
			{
				if (e.Value is int)
				{
					q.Enqueue(e.Key);
				}
				else
				{
					string CUID = (string) e.Key;
					if (!m_importingCUIDs.ContainsKey(CUID))
					{
						relations.addCuidToResolve(CUID);
					}
				}
			}
			// The marker keys are collected in a queue first, so they are not removed while
			// structure is being enumerated.
			foreach (string key in q)
			{
				structure.Remove(key);
			}
			if (m_rootFolderCUID != null)
				relations.addCuidToResolve(m_rootFolderCUID);
			relations.resolveCuids();
			bool isParentValid = relations.findIdFromCuid(m_rootFolderCUID) >= 0;
			foreach (System.Collections.DictionaryEntry e in structure)
			{
				string CUID = (string) e.Key;
				System.Collections.ArrayList children = (System.Collections.ArrayList) e.Value;
				if (!m_importingCUIDs.ContainsKey(CUID))
				{
					int parentId = relations.findIdFromCuid(CUID);
					if (parentId == - 1)
					{
						if (isParentValid)
						{
							for (int i = 0; i < children.Count; i++)
							{
								InfoObjectStructureHelper child = (InfoObjectStructureHelper) children[i];
								child.ParentCUID = m_rootFolderCUID;
							}
						}
						else
						{
							throw new XSDException.ImportFolderNotFoundException((m_rootFolderCUID == null)?CUID:m_rootFolderCUID);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// A first pass creates or copies every object and registers it with relations before
		/// updateAndRemovePropertiesForImport runs. Any property names that pass returns abort the
		/// import, listed space-separated. Owners are then filled, a second pass copies the holder
		/// properties, and IDs are collected if requested. Processing files are linked last,
		/// because that step needs m_ObjectsById.
		/// </summary>
		private BusinessObjects.Enterprise.Lib.Collections.Set SetupIInfoObjects(System.Collections.Hashtable structure, XMLImportInfoObjects holderList)
		{
			BusinessObjects.Enterprise.Lib.Collections.Set returnSet = new BusinessObjects.Enterprise.Lib.Collections.Set();
			
			foreach (System.Collections.DictionaryEntry e in structure)
			{
				string CUID = (string) e.Key;
				System.Collections.ArrayList children = (System.Collections.ArrayList) structure[CUID];
				PopulateInfoObjectsCollection(children);
			}
			
			BusinessObjects.Enterprise.Lib.Collections.Set removedSet = relations.updateAndRemovePropertiesForImport();
			
			if (removedSet.Count != 0)
			{
				System.Text.StringBuilder missingProps = new System.Text.StringBuilder();
				foreach (System.String missingProp in removedSet)
				{
					missingProps.Append(missingProp);
					missingProps.Append(' ');
				}
				throw new XSDException.MissingDependenciesException(missingProps.ToString());
			}
			
			SetupOwners(holderList);
			
			foreach (System.Collections.DictionaryEntry e in structure)
			{
				string CUID = (string) e.Key;
				System.Collections.ArrayList children = (System.Collections.ArrayList) structure[CUID];
				CopyIntoIInfoObjects(children);
			}
			
			if (XMLOptions.isOutputIds(m_options))
			{
				foreach (CrystalDecisions.Enterprise.InfoObject io in m_commitCol)
				{
					returnSet.Add(io.ID);
				}
			}
			DoProcessingFiles();
			return returnSet;
		}
		
		/// <summary>
		/// Builds an ID-to-name cache. It is seeded with the names of imported objects that already
		/// resolve to an ID, plus every positive owner ID with a null placeholder. Queried names
		/// then overwrite entries, and each holder whose owner name is known gets owner_i set. For
		/// example, owner 12 outside the import gets its name from the query. A null query string
		/// skips querying.
		/// </summary>
		private void SetupOwners(XMLImportInfoObjects holderList)
		{
			System.Collections.Hashtable idInfoCache = new System.Collections.Hashtable();
			for (int i = 0; i < holderList.Count; i++)
			{
				InfoObjectStructureHelper holder = holderList.getHolder(i);
				BusinessObjects.Enterprise.Lib.Properties.PropertyBag bag = holder.InfoObjectProperties;
				System.String title = bag.GetString(InfoObjectPropertyList.name_i);
				int id = relations.findIdFromCuid(holder.MyCUID);
				if (title != null && id != - 1)
				{
					idInfoCache[id] = title;
				}

				int ownerId = bag.GetInt(InfoObjectPropertyList.ownerid_i);
				if (ownerId > 0 && !idInfoCache.ContainsKey(ownerId))
				{
					idInfoCache[ownerId] = null;
				}
			}
			
			try
			{
				System.String ownerQuery = QueryHelper.getIdMapQuery(idInfoCache, true, "SI_ID, SI_NAME");
				if (ownerQuery != null)
				{
					CrystalDecisions.Enterprise.InfoObjects objs = m_infoStore.Query(ownerQuery);
					foreach (CrystalDecisions.Enterprise.InfoObject info in objs)
					{
						idInfoCache[info.ID] = info.Title;
					}
				}
			}
			catch (System.Runtime.InteropServices.COMException comException)
			{
				throw new XSDException.CESDKException(comException);
			}
			
			for (int i = 0; i < holderList.Count; i++)
			{
				BusinessObjects.Enterprise.Lib.Properties.PropertyBag bag = holderList.getHolder(i).InfoObjectProperties;
				int id = bag.GetInt(InfoObjectPropertyList.ownerid_i);
				if (id > 0)
				{
					System.String title = (System.String) idInfoCache[id];
					if (title != null)
						bag.SetProperty(InfoObjectPropertyList.owner_i, title);
				}
			}
		}
		
		/// <summary>
		/// For each target-to-source pair in m_ProcessingFiles, copies the source's SI_FILES
		/// properties into the target's processing info. Sources outside this import are read with
		/// one query, and imported sources are read from their objects. A pair is skipped when
		/// either side has no object or no file properties.
		/// </summary>
		private void DoProcessingFiles()
		{
			if (m_ProcessingFiles.Count == 0)
			{
				return ;
			}
			System.Collections.Hashtable idProcFileCache = new System.Collections.Hashtable();
			
			foreach (System.Int32 value in m_ProcessingFiles.Values)
			{
				if (!m_ObjectsById.ContainsKey(value))
				{
					idProcFileCache[value] = null;
				}
			}
			
			if (idProcFileCache.Count != 0)
			{
				try
				{
					CrystalDecisions.Enterprise.InfoObjects objs = m_infoStore.Query(QueryHelper.getIdMapQuery(idProcFileCache, InfoObjectPropertyList.files));
					foreach (CrystalDecisions.Enterprise.InfoObject info in objs)
					{
						CrystalDecisions.Enterprise.Property fileProp = info.Properties[InfoObjectPropertyList.files];
						if (fileProp != null)
						{
							CrystalDecisions.Enterprise.Properties props = fileProp.Properties;
							idProcFileCache[info.ID] = props;
						}
					}
				}
				catch (System.Runtime.InteropServices.COMException comException)
				{
					throw new XSDException.CESDKException(comException);
				}
			}
			
			foreach (System.Collections.DictionaryEntry element in m_ProcessingFiles)
			{
				int targetObjId = ((int) element.Key);
				int srcObjId = ((int) element.Value);
				CrystalDecisions.Enterprise.Properties props = (CrystalDecisions.Enterprise.Properties) idProcFileCache[srcObjId];
				if (props == null)
				{
					CrystalDecisions.Enterprise.InfoObject info = (CrystalDecisions.Enterprise.InfoObject) m_ObjectsById[srcObjId];
					if (info != null)
					{
						CrystalDecisions.Enterprise.Property fileProp = null;
						try
						{
							fileProp = info.Properties[InfoObjectPropertyList.files];
							props = fileProp.Properties;
						}
						catch (System.Exception e)
						{
						}
					}
				}
				
				CrystalDecisions.Enterprise.InfoObject targetIoj = (CrystalDecisions.Enterprise.InfoObject) m_ObjectsById[targetObjId];
				if (props == null || targetIoj == null)
				{
					continue;
				}
				
				CrystalDecisions.Enterprise.ProcessingInfo processInfoProp = targetIoj.ProcessingInfo;
				CrystalDecisions.Enterprise.Property filesProperty = null;
				try
				{
					filesProperty = processInfoProp.Properties[InfoObjectPropertyList.files];
				}
				catch (System.Exception ex)
				{
					filesProperty = processInfoProp.Properties.Add(InfoObjectPropertyList.files, "", (CrystalDecisions.Enterprise.CePropFlags) 0x08000000);
				}
				CrystalDecisions.Enterprise.Properties filesProps = filesProperty.Properties;
				
				foreach (CrystalDecisions.Enterprise.Property prop in props)
				{
					filesProps.Add(prop.Name, prop.Value);
				}
			}
		}
		
		/// <summary>
		/// Does nothing when no security bags were collected. Limit names are resolved through the
		/// SystemLimitEnum type of the InfoObject plug-in XSD. Each object's ParentID is pointed at
		/// its closest ancestor not created in this import while its security is copied, then
		/// restored. COM errors become CESDKException.
		/// </summary>
		private void DoSecurityUpdate()
		{
			try
			{
				if (m_SecurityInfos.Count == 0)
					return ;
				m_systemLimitEnum = m_defnSpace.GetType(m_defnSpace.GetPrefixForXSD(m_defnSpace.GetPluginXSD("InfoObject")) + ':' + "SystemLimitEnum");
				
				foreach (CrystalDecisions.Enterprise.InfoObject io in m_commitCol)
				{
					BusinessObjects.Enterprise.Lib.Properties.PropertyBag secInfoBag = (BusinessObjects.Enterprise.Lib.Properties.PropertyBag) m_SecurityInfos[io.ID];
					if (secInfoBag == null)
						continue;
					
					int orgparent = io.ParentID;
					io.ParentID = GetClosestExistingAncestorID(io);
					CopySecurityInfo(io, secInfoBag);
					io.ParentID = orgparent;
				}
			}
			catch (System.Runtime.InteropServices.COMException comException)
			{
				throw new XSDException.CESDKException(comException);
			}
		}
		
		/// <summary>
		/// Walks up through parents that were created in this import and returns the ParentID of
		/// the topmost one. For example, new C under new B under stored A returns A's ID. When the
		/// direct parent is not new, the object's own ParentID is returned.
		/// </summary>
		private int GetClosestExistingAncestorID(CrystalDecisions.Enterprise.InfoObject infoObj)
		{
			for (CrystalDecisions.Enterprise.InfoObject parentInfoObj = (CrystalDecisions.Enterprise.InfoObject) m_NewObjects[infoObj.ParentID]; parentInfoObj != null; parentInfoObj = (CrystalDecisions.Enterprise.InfoObject) m_NewObjects[infoObj.ParentID])
			{
				infoObj = parentInfoObj;
			}
			return infoObj.ParentID;
		}
		
		/// <summary>
		/// New objects receive principals in NewObjectPrincipals and copied objects in
		/// ObjectPrincipals. A non-zero role is set directly. Otherwise, when rights are present,
		/// role 0 is used with the two inherit flags and each listed right. Limits are added
		/// whenever present, independent of the role.
		/// </summary>
		private void CopySecurityInfo(CrystalDecisions.Enterprise.InfoObject infoObj, BusinessObjects.Enterprise.Lib.Properties.PropertyBag secInfoBag)
		{
			CrystalDecisions.Enterprise.ObjectPrincipals principals;
			if (m_NewObjects.ContainsKey(infoObj.ID))
				principals = infoObj.SecurityInfo.NewObjectPrincipals;
			else
				principals = infoObj.SecurityInfo.ObjectPrincipals;

			BusinessObjects.Enterprise.Lib.Properties.PropertyArrayHelper principalsHelper = new BusinessObjects.Enterprise.Lib.Properties.PropertyArrayHelper(secInfoBag, InfoObjectPropertyList.total_i);
			
			for (int i = 0; i < principalsHelper.Count; i++)
			{
				BusinessObjects.Enterprise.Lib.Properties.PropertyBag principalBag = (BusinessObjects.Enterprise.Lib.Properties.PropertyBag) principalsHelper.get(i);
				int cuid = principalBag.GetInt(InfoObjectPropertyList.cuid_i);
				CrystalDecisions.Enterprise.ObjectPrincipal principal = principals.Add(cuid);
				int role = principalBag.GetInt(InfoObjectPropertyList.role_i);
				if (role != 0)
					principal.Role = (CrystalDecisions.Enterprise.CeRole) role;
				else if (principalBag.containsKey(InfoObjectPropertyList.rights_i))
				{
					principal.Role = ((CrystalDecisions.Enterprise.CeRole) 0);
					principal.AdvancedInheritFolders = principalBag.GetBoolean(InfoObjectPropertyList.advancedInheritFolders_i);
					principal.AdvancedInheritGroups = principalBag.GetBoolean(InfoObjectPropertyList.advancedInheritGroups_i);
					CrystalDecisions.Enterprise.SecurityRights rights = principal.Rights;
					BusinessObjects.Enterprise.Lib.Properties.PropertyArrayHelper rightsHelper = new BusinessObjects.Enterprise.Lib.Properties.PropertyArrayHelper(principalBag.GetPropertyBag(InfoObjectPropertyList.rights_i), InfoObjectPropertyList.total_i);
					for (int ii = 0; ii < rightsHelper.Count; ii++)
					{
						BusinessObjects.Enterprise.Lib.Properties.PropertyBag rightBag = (BusinessObjects.Enterprise.Lib.Properties.PropertyBag) rightsHelper.get(ii);
						
						bool isDisabled = rightBag.GetBoolean(InfoObjectPropertyList.disabled_i);
						bool isOwner = rightBag.GetBoolean(InfoObjectPropertyList.owner_i);
						string kind = rightBag.GetString(InfoObjectPropertyList.kind_i);
						int rightId = GetRightIdFromBag(rightBag, kind);
						CrystalDecisions.Enterprise.SecurityRight right = null;
						// Owner rights get bit 0x20000000 ORed into the ID; for example, right 3
						// with owner set becomes 0x20000003.
						rightId |= isOwner?0x20000000:0;
						
						// A null kind adds a system right, and any other kind adds a custom right
						// of that kind.
						if (kind == null)
							right = rights.AddSystemRight(rightId);
						else
							right = rights.AddCustomRight(rightId, kind);
						
						right.Granted = !isDisabled;
					}
				}
				if (principalBag.containsKey(InfoObjectPropertyList.limits_i))
				{
					CrystalDecisions.Enterprise.SecurityLimits limits = principal.Limits;
					BusinessObjects.Enterprise.Lib.Properties.PropertyArrayHelper limitsHelper = new BusinessObjects.Enterprise.Lib.Properties.PropertyArrayHelper(principalBag.GetPropertyBag(InfoObjectPropertyList.limits_i), InfoObjectPropertyList.total_i);
					for (int ii = 0; ii < limitsHelper.Count; ii++)
					{
						BusinessObjects.Enterprise.Lib.Properties.PropertyBag limitBag = (BusinessObjects.Enterprise.Lib.Properties.PropertyBag) limitsHelper.get(ii);
						int theId = m_systemLimitEnum.GetEnumItemValue(limitBag.GetString(InfoObjectPropertyList.id_i));
						int theValue = limitBag.GetInt(InfoObjectPropertyList.value_i);
						limits.Add(theId, theValue);
					}
				}
			}
		}
		
		/// <summary>
		/// Uses the integer ID directly when the definition space says right IDs are integers.
		/// Otherwise the string is looked up in the enum for the right's kind. A string that is not
		/// an enum item is parsed as a number, so "42" gives 42. If parsing also fails, the
		/// original enum exception is thrown.
		/// </summary>
		private int GetRightIdFromBag(BusinessObjects.Enterprise.Lib.Properties.PropertyBag rightBag, string kind)
		{
			if (m_defnSpace.IsRightIDInteger)
				return rightBag.GetInt(InfoObjectPropertyList.id_i);
			string rightIdStr = rightBag.GetString(InfoObjectPropertyList.id_i);
			string enumName = m_defnSpace.GetRightEnumName(kind);
			try
			{
				return m_defnSpace.GetEnumItemValue(enumName, rightIdStr);
			}
			catch (XSDException.InvalidEnumItemException thrown)
			{
				try
				{
					return System.Int32.Parse(rightIdStr);
				}
				catch (System.FormatException fe)
				{
					throw thrown;
				}
			}
		}
		
		private void DumpObjects(CrystalDecisions.Enterprise.InfoObjects infoObjs)
		{
			foreach (CrystalDecisions.Enterprise.InfoObject info in infoObjs)
			{
				System.Console.Error.WriteLine("---------" + info.ID);
				CrystalDecisions.Enterprise.Properties props = info.Properties;
				DumpBag(props);
			}
		}
		
		private void DumpBag(CrystalDecisions.Enterprise.Properties bag)
		{
			foreach (CrystalDecisions.Enterprise.Property prop in bag)
			{
				System.String name = prop.Name;
				if (prop.Container)
				{
					System.Console.Error.WriteLine(name);
					DumpBag(prop.Properties);
				}
				else
					System.Console.Error.WriteLine(name + " - " + prop.Value.ToString());
			}
		}
		
		/// <summary>
		/// Walks the holder tree depth-first, parents before children. A CUID with no stored object
		/// gets a new object of the holder's kind with its CUID set, and is flagged NewObject. A
		/// stored object is copied into m_commitCol and the queried original is disposed. The
		/// commit-collection object then replaces the entry under the CUID and is registered with
		/// relations.
		/// </summary>
		private void PopulateInfoObjectsCollection(System.Collections.ArrayList list)
		{
			try
			{
				for (int i = 0; i < list.Count; i++)
				{
					InfoObjectStructureHelper holder = (InfoObjectStructureHelper) list[i];
					string cuid = holder.MyCUID;
					CrystalDecisions.Enterprise.InfoObject ifo = (CrystalDecisions.Enterprise.InfoObject) m_importingCUIDs[cuid];
					if (ifo == null)
					{
						ifo = m_commitCol.AddEx(holder.Kind);
						System.IDisposable _dispose = ifo.Properties;
						try
						{
							{
								CrystalDecisions.Enterprise.Properties properties = (CrystalDecisions.Enterprise.Properties) _dispose;
								properties.Add(InfoObjectPropertyList.cuid, cuid, (CrystalDecisions.Enterprise.CePropFlags) 0).Dispose();
							}
						}
						finally
						{
							if (_dispose != null)
							{
								_dispose.Dispose();
							}
						}
						holder.NewObject = true;
					}
					else
					{
						System.IDisposable _dispose_1 = ifo;
						try
						{
							{
								CrystalDecisions.Enterprise.InfoObject infoObjectToCopy = (CrystalDecisions.Enterprise.InfoObject) _dispose_1;
								ifo = m_commitCol.Copy(infoObjectToCopy, (CrystalDecisions.Enterprise.CeCopyObject) 0);
							}
						}
						finally
						{
							if (_dispose_1 != null)
							{
								_dispose_1.Dispose();
							}
						}
					}
					m_importingCUIDs[cuid] = ifo;
					relations.addId(ifo);
					System.Collections.ArrayList children = holder.ChildrenObjects;

					if (children != null)
						PopulateInfoObjectsCollection(children);
				}
			}
			catch (System.Runtime.InteropServices.COMException comException)
			{
				throw new XSDException.CESDKException(comException);
			}
		}
		
		/// <summary>
		/// Copies holder data in the same depth-first, parent-first order used to create the
		/// objects.
		/// </summary>
		private void CopyIntoIInfoObjects(System.Collections.ArrayList list)
		{
			for (int i = 0; i < list.Count; i++)
			{
				InfoObjectStructureHelper holder = (InfoObjectStructureHelper) list[i];
				CopyHolderIntoIInfoObject(holder);
				System.Collections.ArrayList children = holder.ChildrenObjects;
				if (children != null)
					CopyIntoIInfoObjects(children);
			}
		}
		
		/// <summary>
		/// Records the object by ID, and as new when applicable, along with its security bag and
		/// processing-file source; a source ID of 0 means none. When HandleFiles uploads the files,
		/// SI_FILES is removed from the bag before CopyToIInfoObject runs, so it is not passed on
		/// as a property.
		/// </summary>
		private void CopyHolderIntoIInfoObject(InfoObjectStructureHelper holder)
		{
			CrystalDecisions.Enterprise.InfoObject ifo = (CrystalDecisions.Enterprise.InfoObject) m_importingCUIDs[holder.MyCUID];
			int id = ifo.ID;
			m_ObjectsById[id] = ifo;
			if (holder.NewObject)
				m_NewObjects[ifo.ID] = ifo;
			BusinessObjects.Enterprise.Lib.Properties.PropertyBag secInfoBag = holder.ExtractSecurityInfo();
			if (secInfoBag != null && XMLOptions.isIncludeSecurity(m_options))
				m_SecurityInfos[id] = secInfoBag;
			int processInfofiles = holder.ExtractProcessingFiles();
			if (processInfofiles != 0)
				m_ProcessingFiles[id] = processInfofiles;
			BusinessObjects.Enterprise.Lib.Properties.Property filesProp = holder.InfoObjectProperties.getItem(InfoObjectPropertyList.files_i);
			if (filesProp != null && HandleFiles(ifo, (BusinessObjects.Enterprise.Lib.Properties.PropertyBag) filesProp.Value, holder.MyCUID, false))
				holder.InfoObjectProperties.Remove(InfoObjectPropertyList.files_i);
			bool usedSerial = holder.CopyToIInfoObject(ifo);
			SetUnimportedProperties(holder, usedSerial);
		}
		
		/// <summary>
		/// Sets ParentID from the resolved parent CUID. For new objects only, it adds progid, the
		/// child count and an instance flag. The flag is skipped only when the serial copy was used
		/// and the bag already has instance. Otherwise its value comes from the bag when present,
		/// else false.
		/// </summary>
		private void SetUnimportedProperties(InfoObjectStructureHelper holder, bool usedSerial)
		{
			CrystalDecisions.Enterprise.InfoObject ifo = (CrystalDecisions.Enterprise.InfoObject) m_importingCUIDs[holder.MyCUID];
			ifo.ParentID = relations.findIdFromCuid(holder.ParentCUID);
			if (holder.NewObject)
			{
				System.IDisposable _dispose = ifo.Properties;
				try
				{
					CrystalDecisions.Enterprise.Properties properties = (CrystalDecisions.Enterprise.Properties) _dispose;
					int numChildren = 0;
					if (holder.ChildrenObjects != null)
						numChildren = holder.ChildrenObjects.Count;
					properties.Add(InfoObjectPropertyList.progid, relations.getProgidForKind(holder.Kind), (CrystalDecisions.Enterprise.CePropFlags) (- 0x80000000)).Dispose();
					properties.Add(InfoObjectPropertyList.children, numChildren, (CrystalDecisions.Enterprise.CePropFlags) (- 0x80000000)).Dispose();
					System.Boolean isInstance = holder.InfoObjectProperties.containsKey(InfoObjectPropertyList.instance_i);
					System.Boolean instanceValue = false;
					if (!usedSerial || !isInstance)
					{
						if (isInstance)
							instanceValue = holder.InfoObjectProperties.GetBoolean(InfoObjectPropertyList.instance_i);
						properties.Add(InfoObjectPropertyList.instance, instanceValue, (CrystalDecisions.Enterprise.CePropFlags) (- 0x80000000)).Dispose();
					}
				}
				finally
				{
					if (_dispose != null)
					{
						_dispose.Dispose();
					}
				}
			}
		}
		
		/// <summary>
		/// Returns true when files were handled or there were none, and false when the FRS option
		/// is off or the content is a string, unless forceReadFiles is set. Each object ID is
		/// handled once. Existing stored files are marked for deletion, and each listed file is
		/// uploaded and unmarked when it overwrote a match. The files still marked are then
		/// deleted.
		/// </summary>
		private bool HandleFiles(CrystalDecisions.Enterprise.InfoObject infoObj, BusinessObjects.Enterprise.Lib.Properties.PropertyBag fileBag, string cuid, bool forceReadFiles)
		{
			if (!XMLOptions.isImportFileIntoFRS(m_options) || StringContent)
				if (!forceReadFiles)
					return false;
			
			int numFiles = fileBag.GetInt(InfoObjectPropertyList.numFiles_i);
			if (numFiles == 0)
				return true;
			if (m_FilesForObject.Contains(infoObj.ID))
				return true;
			m_FilesForObject.Add(infoObj.ID);
			// xsdimport is set while files are being changed and is deleted only after every
			// upload and deletion succeeds.
			infoObj.Properties.Add(InfoObjectPropertyList.xsdimport, true);
			try
			{
				CrystalDecisions.Enterprise.Files filesObject = infoObj.Files;
				int numberOfFiles = filesObject.Count;
				bool[] filesToBeDeleted = new bool[numberOfFiles];
				for (int i = 0; i < numberOfFiles; i++)
				{
					filesToBeDeleted[i] = true;
				}
				for (int i = 1; i <= numFiles; i++)
				{
					System.String fileKey = "SI_FILE" + System.Convert.ToString(i);
					System.String fileName = fileBag.GetString(fileKey);
					// The local name is built from the CUID and the file's 1-based position,
					// matching SI_FILE1 to SI_FILEn.
					int index = CopyFileIntoFRS(filesObject, Files.GetNthLocalFilename(cuid, i), fileName);
					if (index != - 1)
						filesToBeDeleted[index - 1] = false;
				}
				
				// Deletes from the highest index down, because Files is 1-based and removing a
				// lower index first would shift the later ones. For example, with three files
				// where 1 and 3 matched, file 2 is deleted.
				for (int i = numberOfFiles - 1; i >= 0; i--)
				{
					if (filesToBeDeleted[i])
						filesObject.Delete(i + 1);
				}
			}
			catch (System.IO.IOException ex)
			{
				throw new XSDException.InputOutputException(ex);
			}
			catch (System.Runtime.InteropServices.COMException comException)
			{
				throw new XSDException.CESDKException(comException);
			}
			infoObj.Properties.Delete(InfoObjectPropertyList.xsdimport);
			return true;
		}
		
		/// <summary>
		/// Finds the first stored file whose name contains remoteFilePath and records its 1-based
		/// index, or -1. That file is then overwritten; with no match, a new file is added. The
		/// return value lets HandleFiles keep overwritten files; added files return -1.
		/// </summary>
		private int CopyFileIntoFRS(CrystalDecisions.Enterprise.Files files, System.String localFileName, System.String remoteFilePath)
		{
			int index = - 1;
			int i;
			for (i = 1; i <= files.Count; i++)
			{
				System.IDisposable _dispose = files[i];
				try
				{
					CrystalDecisions.Enterprise.File fileObject = (CrystalDecisions.Enterprise.File) _dispose;
					string remoteName = fileObject.Name;
					if (remoteName.IndexOf(remoteFilePath) != - 1)
					{
						index = i;
						break;
					}
				}
				finally
				{
					if (_dispose != null)
					{
						_dispose.Dispose();
					}
				}
			}

			int i_separatorindex = remoteFilePath.LastIndexOf('/');
			System.IDisposable _dispose_1 = new CrystalDecisions.Enterprise.FileOpOptionalInfo();
			try
			{
				CrystalDecisions.Enterprise.FileOpOptionalInfo foi = (CrystalDecisions.Enterprise.FileOpOptionalInfo) _dispose_1;
				// The destination name is the text after the last '/', so "a/b/report.rpt" gives
				// "report.rpt". A name without '/' is used whole, because the index -1 plus 1 is
				// 0.
				foi.DestFileName = remoteFilePath.Substring(i_separatorindex + 1);
				// Archive mode streams the entry into the upload, while folder mode passes a local
				// path to Overwrite or Add.
				if (BiarFile)
				{
					foi.UseUniqueName = false;
					BusinessObjects.Enterprise.ZipLib.ZipEntry file = m_zip.GetEntry(localFileName);
					long filesize = file.Size;
					System.Int32 bufferSize = 65536;
					CrystalDecisions.Enterprise.StreamingUploadFile su = null;
					
					if (index >= 1)
					{
						System.IDisposable _dispose_2 = files[index];
						try
						{
							CrystalDecisions.Enterprise.File oldFile = (CrystalDecisions.Enterprise.File) _dispose_2;
							su = oldFile.StreamingOverwrite((int) filesize, foi);
						}
						finally
						{
							if (_dispose_2 != null)
							{
								_dispose_2.Dispose();
							}
						}
					}
					else
					{
						System.IDisposable _dispose_3 = files.Add(1, files.Count + 1, foi);
						try
						{
							CrystalDecisions.Enterprise.File newFile = (CrystalDecisions.Enterprise.File) _dispose_3;
							su = newFile.StreamingUpload;
						}
						finally
						{
							if (_dispose_3 != null)
							{
								_dispose_3.Dispose();
							}
						}
					}
					System.IDisposable _dispose_4 = su;
					try
					{
						System.Byte[] buffer = new System.Byte[bufferSize];
						System.Int32 offset = 0;
						System.IDisposable _dispose_5 = m_zip.GetInputStream(file);
						try
						{
							System.IO.Stream fileInputStream = (System.IO.Stream) _dispose_5;
							while (offset < filesize)
							{
								// Never asks for more than remains, so reading stops at the entry
								// size. For example, 150000 bytes arrive as 65536, 65536 and
								// 18928.
								int toRead = (int) System.Math.Min((long) bufferSize, filesize - offset);
								int read = fileInputStream.Read(buffer, 0, toRead);
								if (read <= 0)
									break;
								byte[] chunk = buffer;
								// A short read is copied into an exact-length array, so PutContent
								// never receives stale bytes from the reused buffer.
								if (read != bufferSize)
								{
									chunk = new byte[read];
									System.Array.Copy(buffer, chunk, read);
								}
								su.PutContent(chunk);
								offset += read;
							}
						}
						finally
						{
							if (_dispose_5 != null)
							{
								_dispose_5.Dispose();
							}
						}
					}
					finally
					{
						if (_dispose_4 != null)
						{
							_dispose_4.Dispose();
						}
					}
					return index;
				}
				// In folder mode the path is the directory prefix plus the local name; a path that
				// is neither a file nor a directory throws ImportFileNotFoundException.
				string localFile = m_fileLocation + localFileName;
				System.IO.FileInfo file_0 = new System.IO.FileInfo(localFile);
				if (System.IO.File.Exists(file_0.FullName) || System.IO.Directory.Exists(file_0.FullName))
				{
					if (index >= 1)
					{
						System.IDisposable _dispose_6 = files[index];
						try
						{
							{
								CrystalDecisions.Enterprise.File file_dispsable = (CrystalDecisions.Enterprise.File) _dispose_6;
								file_dispsable.Overwrite(file_0.FullName, foi);
							}
						}
						finally
						{
							if (_dispose_6 != null)
							{
								_dispose_6.Dispose();
							}
						}
					}
					else
					{
						files.Add(file_0.FullName, files.Count + 1, foi).Dispose();
					}
				}
				else
				{
					throw new XSDException.ImportFileNotFoundException((localFile));
				}
			}
			finally
			{
				if (_dispose_1 != null)
				{
					_dispose_1.Dispose();
				}
			}
			return index;
		}
	}
}
