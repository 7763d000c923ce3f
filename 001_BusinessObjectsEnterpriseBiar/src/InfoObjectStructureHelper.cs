/*
 * Holds one info object's properties in a PropertyBag during BIAR import and copies them onto an
 * Enterprise InfoObject. When no setters are registered and the object exposes ISInfoObjectSerial,
 * CopyToIInfoObject packs the bag into the serial string form. New objects are replaced outright,
 * and existing objects have the bag merged into their current state. Otherwise each property is
 * written through the COM Properties collection, calling registered setter and getter methods
 * through DynamicCaller. When the options ask for a hash, element names and values are streamed
 * into a UTF-8 buffer, and VerifyHash compares its MD5 digest with an expected hex string.
 */
using System;
using System.Collections;				// For ArrayList, IEnumberator
using System.IO;						// For MemoryStream, StreamWriter
using System.Text;						// For UTF8Encoding
using System.Xml;						// For XmlAttribute
using System.Security;					// For Permissions
using System.Security.Cryptography;		// For MD5CryptoServiceProvider
using System.Runtime.InteropServices;	// For Marshal

using BusinessObjects.Enterprise.Lib;
using BusinessObjects.Enterprise.Lib.Collections;
using BusinessObjects.Enterprise.Lib.Properties;		// For PropertyBag, Property, etc...
using BusinessObjects.Enterprise.Lib.Misc.Utils;		// For HexAsciiConverter
using BusinessObjects.Enterprise.Lib.Encryption;		// For Encryption
using BusinessObjects.Enterprise.OcaFramework;			// For BagPackerManager (reading/writing ISinfoObjectSerial strings)

namespace BusinessObjects.Enterprise.Biar
{
	public class InfoObjectStructureHelper
	{
		internal virtual ArrayList ChildrenObjects
		{
			set
			{
				m_childrenObjects = value;
			}
			get
			{
				return m_childrenObjects;
			}
		}

		internal virtual PropertyBag InfoObjectProperties
		{
			get
			{
				return m_infoObjectProperties;
			}

		}

		/// <summary>
		/// Cached on first read; while the bag has no CUID the cache stays null and every read asks
		/// the bag again.
		/// </summary>
		internal virtual string MyCUID
		{
			get
			{
				if (m_myCUID == null)
					m_myCUID = m_infoObjectProperties.GetString(InfoObjectPropertyList.cuid_i);
				return m_myCUID;
			}

		}

		internal virtual string ParentCUID
		{
			get
			{
				if (m_parentCUID == null)
					m_parentCUID = m_infoObjectProperties.GetString(InfoObjectPropertyList.parentcuid_i);
				return m_parentCUID;
			}

			// Writes the cache and the bag together, so later reads and the copied properties
			// agree.
			set
			{
				m_parentCUID = value;
				m_infoObjectProperties.SetProperty(InfoObjectPropertyList.parentcuid_i, value);
			}

		}
		internal virtual bool Parsed
		{
			set
			{
				m_parsed = value;
			}
			get
			{
				return m_parsed;
			}
		}
		internal virtual bool NewObject 
		{
			set
			{
				m_newObject = value;
			}
			get
			{
				return m_newObject;
			}
		}

		internal virtual string Kind 
		{
			get
			{
				return m_infoObjectProperties.GetString(InfoObjectPropertyList.kind_i);
			}

		}

		private string m_myCUID = null;
		private string m_parentCUID = null;
		private PropertyBag m_infoObjectProperties = new PropertyBag();
		private ArrayList m_childrenObjects = null;
		private bool m_parsed = false;
		private bool m_newObject = false;

		/// <summary>
		/// Set only by VerifyHash; stays false when hashing is disabled or VerifyHash has not run.
		/// </summary>
		private bool m_Verified = false;

		private Set dependencies = new Set();

		/// <summary>
		/// Both stay null unless the constructor saw the include-hash option; AddElementForHash and
		/// VerifyHash do nothing while the writer is null.
		/// </summary>
		private MemoryStream m_digestOutput = null;
		private StreamWriter m_digestWriter = null;

		/// <summary>
		/// Describes how a property reaches the target object through a method. nParameter is -1
		/// for a one-argument setter; otherwise it is the parameter position (for setters) or the
		/// collection element key (for getters) passed to DynamicCaller.
		/// </summary>
		private class MethodAccess
		{
			private const int minus = -1;
			internal string methodName;
			internal int nParameter;
			internal string parentInterfaceGetter = null;

			/// <summary>
			/// A null position means a single-argument setter. Any other text goes to Int32.Parse,
			/// which throws on non-numeric input; the text "-1" also counts as single.
			/// </summary>
			internal MethodAccess(string metName, string nthParameter)
			{
				methodName = metName;
				if (nthParameter == null)
					this.nParameter = minus;
				else
					this.nParameter = Int32.Parse(nthParameter);
			}
			internal MethodAccess(string metName, int nthElementInColl)
			{
				methodName = metName;
				this.nParameter = nthElementInColl;
			}
			internal bool IsSingleSetParameter
			{
				get
				{
					return this.nParameter == minus;
				}
			}

		}

		/// <summary>
		/// Keyed by the bag's Property instances rather than by ID, so a replaced Property must be
		/// re-keyed through UpdateSetterProp or its method is lost. Any entry in m_setters switches
		/// CopyToIInfoObject off the serial route.
		/// </summary>
		private Hashtable m_setters = new Hashtable();
		private Hashtable m_getters = new Hashtable();
		/// <summary>
		/// Created on first use by the DynamicCaller property; CopyToIInfoObject flushes queued
		/// multi-parameter calls only when it exists.
		/// </summary>
		private DynamicCaller m_dynCaller = null;
		private Encryption m_encrypter = null;


		//  -------------    Constructor stuff    ----------------

		public InfoObjectStructureHelper(BiarOptions opts)
		{
			if (XMLOptions.isIncludeHash(opts))
			{
				m_digestOutput = new MemoryStream();
				m_digestWriter = new StreamWriter(m_digestOutput, new UTF8Encoding());
			}
		}

		//  ------------------------------------------------------------------------

		//  ---------------    Utility public methods    -----------------

		internal virtual PropertyBag ExtractSecurityInfo()
		{
			PropertyBag secInfo = null;
			if (m_infoObjectProperties != null)
			{
                // The security info bag is removed after being read, so it is not copied onto the
                // target with the other properties; the result is null when there is none.
                secInfo = m_infoObjectProperties.GetPropertyBag(InfoObjectPropertyList.securityInfo_i);
                m_infoObjectProperties.delete(InfoObjectPropertyList.securityInfo_i);
			}
			return secInfo;
		}

		internal virtual int ExtractProcessingFiles()
		{
			if (m_infoObjectProperties != null)
			{
				PropertyBag procInfo =
					m_infoObjectProperties.GetPropertyBag(InfoObjectPropertyList.processingInfo_i);
				if (procInfo != null)
				{
					Property pFiles = procInfo.getItem(InfoObjectPropertyList.files_i);
					if (pFiles != null)
					{
						Object o = pFiles.Value;
						// Only a boxed int count is removed and returned; any other value type, or
						// a missing entry, leaves the bag alone and yields 0.
						if (o is int)
						{
							procInfo.delete(InfoObjectPropertyList.files_i);
							return (int) o;
						}
					}	 // end if-pFiles	
				}	// end if-procInfo
			}	// end if-m_infoObjectProperties
			return 0;
		}

		internal virtual void AddDependency(string cuid)
		{
			dependencies.Add(cuid);
		}

		/// <summary>
		/// Writes the value before the element name; the digest depends on this order and on the
		/// order of calls.
		/// </summary>
		internal void AddElementForHash(String element, String val)
		{
			if (m_digestWriter != null)
			{
				m_digestWriter.Write(val);
				m_digestWriter.Write(element);
			}
		}

		/// <summary>
		/// Appends the closing element, reads the whole buffer back and hashes it with MD5, then
		/// converts the digest to hex. Verified becomes true only when that string equals hash
		/// under an ordinal comparison, character for character.
		/// </summary>
		internal void VerifyHash(String lastElement, String hash)
		{
			if (m_digestWriter != null)
			{
				m_digestWriter.Write(lastElement);
				// Flush must come before the length is read, or bytes still buffered in the writer
				// would be left out of the digest.
				m_digestWriter.Flush();

				Byte[] b = new byte[(int)m_digestOutput.Length];
				int length = (int)m_digestOutput.Length;
				m_digestOutput.Seek(0, SeekOrigin.Begin);
				m_digestOutput.Read(b, 0, length);

				using (MD5 md5 = new MD5CryptoServiceProvider())
				{
					byte[] encDigest = md5.ComputeHash(b, 0, b.Length);
					String encResult = HexAsciiConverter.BinToHexString(encDigest);

					m_Verified = (encResult == hash);
				}
			}
		}

		internal bool Verified
		{
			get
			{
				return m_Verified;
			}
		}

		//  ------------------------------------------------------------------------

		internal static void CopyToIInfoObjectSerial(ISInfoObjectSerial infoObSerial, PropertyBag source)
		{
			// Packs the whole source bag with the default mask into the wire string and hands it
			// to Deserialize, so the serial object takes the bag's content as given.
			IBagPacker packer = new WireOb3Packer();
			int defaultmask = IBagPacker_Fields.DEFAULT_MASK;
			String sIob2 = (String)packer.pack(source, defaultmask, defaultmask, false);
			infoObSerial.Deserialize(sIob2);
		}

		/// <summary>
		/// Reads the object's current state into temp1, merges this helper's properties into it
		/// under the top-level rules of UpdateCopyPropBagSerialTop, and writes the merged bag back.
		/// </summary>
		internal void MergeToIInfoObjectSerial(ISInfoObjectSerial infoObSerial)
		{
			String xmlForm = infoObSerial.Serialize();
			IBagUnpacker unpacker = new WireOb3Unpacker();
			unpacker.initialize(xmlForm);
			PropertyBag temp1 = new PropertyBag();
			temp1.unpack(unpacker);
			UpdateCopyPropBagSerialTop(temp1, this.InfoObjectProperties);
			CopyToIInfoObjectSerial(infoObSerial, temp1);
		}

		internal bool CopyToIInfoObject(CrystalDecisions.Enterprise.InfoObject infoObj)
		{
			ISInfoObjectSerial iS;
			// The serial route, taken only with no registered setters, releases the COM interface
			// and returns true. If the cast fails or setters exist, the per-property COM route
			// below runs and the method returns false.
			if (!IsUsingSetters)
			{
				iS = infoObj.Interface as ISInfoObjectSerial;
				if (iS != null)
				{
					if (NewObject)
						CopyToIInfoObjectSerial(iS, InfoObjectProperties);
					else
						MergeToIInfoObjectSerial(iS);
					Marshal.ReleaseComObject(iS);
					return true;
				}
			}

			CrystalDecisions.Enterprise.Properties destBag = infoObj.Properties;
			try
			{
				foreach (Property sourceProp in InfoObjectProperties)
				{
					int propid = sourceProp.ID;
					Object sourceValue = sourceProp.Value;

					// Processing info is written into ProcessingInfo's own Properties with infoObj
					// as the setter owner; scheduling info below uses the SchedulingInfo object
					// itself as owner.
					if (propid.Equals(InfoObjectPropertyList.processingInfo_i))
					{
						CrystalDecisions.Enterprise.ProcessingInfo pi = infoObj.ProcessingInfo;
						try
						{
							using (CrystalDecisions.Enterprise.Properties piProps = pi.Properties)
							{
								UpdateCopyPropBag(piProps, infoObj, (PropertyBag)sourceValue);
							}
						}
						finally
						{
							if (pi != null)
								pi.Dispose();
						}
					}
					else if (propid.Equals(InfoObjectPropertyList.schedulingInfo_i))
					{
						CrystalDecisions.Enterprise.SchedulingInfo si = infoObj.SchedulingInfo;
						try
						{
							using (CrystalDecisions.Enterprise.Properties siProps = si.Properties)
							{
								UpdateCopyPropBag(siProps, si, (PropertyBag)sourceValue);
							}
						}
						finally
						{
							if (si != null)
								si.Dispose();
						}
					}
					else
						UpdatePropIfNeeded(destBag, infoObj, sourceProp);
				}
			}
			finally
			{
				if (destBag != null)
					destBag.Dispose();
			}
			// Setters that take several parameters are only queued by AddParameter during copying;
			// this call runs them once every property has been visited.
			if (m_dynCaller != null)
				m_dynCaller.CallMethodsWithParameters();
			return false;
		}

		/// <summary>
		/// Visits every property in the source bag and returns true if any of them reported an
		/// update.
		/// </summary>
		private bool UpdateCopyPropBag(CrystalDecisions.Enterprise.Properties destChildBag, Object ownerObject, PropertyBag sourceBag)
		{
			bool result = false;
			foreach (Property prop in sourceBag)
			{
				result |= UpdatePropIfNeeded(destChildBag, ownerObject, prop);
			}
			return result;
		}

		/// <summary>
		/// Ensures the destination holds a container named after propid, reusing an existing
		/// container or adding one with an empty value. A missing name makes the indexer throw
		/// COMException, which counts as not a container. Collections go to UpdateCopyCollection.
		/// Other bags recurse after a registered getter moves ownerObject to the child object, so
		/// nested setters act on it.
		/// </summary>
		private bool UpdatePropBagIfNeeded(CrystalDecisions.Enterprise.Properties destParentBag, Object ownerObject, int propid, Property sourceProp)
		{
			String propName = IDHelper.idToName(propid);
			XMLImportPropertyBag propData = (XMLImportPropertyBag)sourceProp.Value;
			bool isContainer = false;
			try
			{
				using (CrystalDecisions.Enterprise.Property destProp = destParentBag[(System.Object)propName])
				{
					if (destProp.Container)
						isContainer = true;
				}
			}
			catch (System.Runtime.InteropServices.COMException)
			{
			}
			CrystalDecisions.Enterprise.Property child = isContainer ? destParentBag[(System.Object)propName] : destParentBag.Add(propName, "", (CrystalDecisions.Enterprise.CePropFlags.cePropFlagContainer));
			using (child)
			{
				using (CrystalDecisions.Enterprise.Properties childBag = child.Properties)
				{
					if (propData.IsCollection)
						return UpdateCopyCollection(childBag, ownerObject, propData, sourceProp);
					if (IsUsingSetters)
					{
						MethodAccess access = (MethodAccess)m_getters[sourceProp];
						if (access != null)
							ownerObject = this.DynamicCaller.GetChildObject(ownerObject, access.methodName, access.nParameter);
					}
					return UpdateCopyPropBag(childBag, ownerObject, propData);
				}
			}
		}
		
		/// <summary>
		/// Skips null values and values equal to the existing one, returning false; bag values
		/// recurse. Otherwise a registered setter is tried. The bag is written directly only if no
		/// setter ran and the destination is absent or has flag bit 31 (int.MinValue) clear,
		/// decrypting encrypted values first. Every path past the equality check returns true, even
		/// when the flag bit blocks the write.
		/// </summary>
		private bool UpdatePropIfNeeded(CrystalDecisions.Enterprise.Properties bag, Object ownerObject, Property prop)
		{
			int propid = prop.ID;
			Object value_ = prop.Value;
			String name = IDHelper.idToName(propid);
			bool destPropExists = false;
			// Existence is tested by indexing and catching COMException; the property is fetched
			// again below because this one is disposed at once.
			try
			{
				using (CrystalDecisions.Enterprise.Property destProp = bag[(System.Object)name])
				{
					destPropExists = true;
				}
			}
			catch (COMException)
			{
			}

			using (CrystalDecisions.Enterprise.Property destProp = destPropExists ? bag[(System.Object)name] : null)
			{
				if (value_ == null || (destPropExists && destProp.Value.Equals(value_)))
					return false;
				if (value_ is PropertyBag)
					return UpdatePropBagIfNeeded(bag, ownerObject, propid, prop);

				MethodAccess setterMethod = (MethodAccess)m_setters[prop];
				bool setterCalled = false;
				if (setterMethod != null)
					if (setterMethod.IsSingleSetParameter)
						setterCalled = this.DynamicCaller.Call(ownerObject, setterMethod.methodName, value_);
					else
						setterCalled = this.DynamicCaller.AddParameter(ownerObject, setterMethod.methodName, setterMethod.nParameter, value_);
				if ((!setterCalled) &&
					 (!destPropExists ||
					  ((destPropExists && (((int)destProp.Flags & int.MinValue) == 0)))))
				{
					int flags = prop.getFlags();
					if (XMLOptions.isEncrypted(flags))
					{
						if (m_encrypter == null)
							m_encrypter = EncryptionFactory.DefaultEncryption;
						value_ = m_encrypter.decrypt(value_.ToString());
					}
					bag.Add(name, value_, (CrystalDecisions.Enterprise.CePropFlags)(prop.Flags)).Dispose();
				}
			}		// end using destProp
			return true;
		}

		/// <summary>
		/// Mirrors a collection. If the destination's count differs from the source size, elements
		/// 1 to the old count are deleted, the count is rewritten and placeholders are added, as
		/// empty containers when the first source element is a bag. For example, old count 2 and
		/// size 3 deletes base1 and base2, writes 3 and adds base1 to base3.
		/// </summary>
		private bool UpdateCopyCollection(CrystalDecisions.Enterprise.Properties destBag, Object ownerObject, XMLImportPropertyBag sourceBag, Property sourceProp)
		{
			PropertyArrayHelper sourceArray = new PropertyArrayHelper(sourceBag, sourceBag.CollectionCountId, sourceBag.CollectionBaseElementId);
			String propName = IDHelper.idToName(sourceBag.CollectionCountId);
			String basename = IDHelper.idToName(sourceBag.CollectionBaseElementId);
			// The element base name loses its last character so that 1-based indexes can be
			// appended to it.
			basename = basename.Substring(0, basename.Length - 1);
			bool isArrayOfArray = false;
			if (sourceArray.size() >= 1)
				isArrayOfArray = (sourceArray.get(0) is PropertyBag);

			int size = 0;
			try
			{
				using (CrystalDecisions.Enterprise.Property destProp = destBag[(System.Object)propName])
				{
					size = (Int32)destProp.Value;
				}
			}
			catch (System.Runtime.InteropServices.COMException)
			{
			}
			if (size != sourceArray.size())
			{
				// remove everything (don't assume order is as in sourceArray)
				for (int i = 1; i <= size; i++)
				{
					try
					{
						destBag.Delete(basename + i);
					}
					catch (Exception) { }
				}
				destBag.Add(propName, sourceArray.size(), (CrystalDecisions.Enterprise.CePropFlags.cePropFlagNone)).Dispose();
				for (int i = 1; i <= sourceArray.size(); i++)
				{
					if (isArrayOfArray)
						destBag.Add(basename + i, "", (CrystalDecisions.Enterprise.CePropFlags.cePropFlagContainer)).Dispose();
					else
						destBag.Add(basename + i, sourceArray.get(i - 1), (CrystalDecisions.Enterprise.CePropFlags.cePropFlagNone)).Dispose();
				}
			}
			if (IsUsingSetters)
			{
				MethodAccess access = (MethodAccess)m_getters[sourceProp];
				if (access != null)
					ownerObject = this.DynamicCaller.GetChildObject(ownerObject, access.methodName, access.nParameter);
			}
			bool shouldCopy = false;
			// For complex or legacy collections, each copied element and then the count are
			// removed from the source bag in place. Whatever remains is copied as ordinary
			// properties of the collection bag.
			bool legacyComplexFmt = sourceBag.IsComplexCollection || sourceBag.IsLegacyCollection;
			int basenum = sourceBag.CollectionBaseElementId;
			for (int i = 1; i <= sourceArray.size(); i++)
			{
				int currid = basenum + i;
				shouldCopy |= UpdatePropIfNeeded(destBag, ownerObject, sourceBag.getItem(currid));
				if (legacyComplexFmt)
					sourceBag.Remove(currid);
			}
			// An empty source that still carries a count entry writes an explicit count of 0.
			if (sourceArray.size() == 0 && (sourceBag.containsKey(sourceBag.CollectionCountId)))
				destBag.Add(propName, 0).Dispose();
			if (legacyComplexFmt)
			{
				sourceBag.Remove(sourceBag.CollectionCountId);
				shouldCopy |= UpdateCopyPropBag(destBag, ownerObject, sourceBag);
			}
			return shouldCopy;
		}

		//  ------------------------------------------------------------------------


		//  ---------------    Through ISInfoObjectSerial    ------------------

		private bool UpdateCopyPropBagSerialTop(PropertyBag destBag, PropertyBag sourceBag)
		{
			// Scheduling and processing info recurse under these same rules. Any other source
			// property that UpdatePropIfNeededSerial reports as unchanged or null is deleted from
			// the destination, as is any destination property the source lacks. Deletions are
			// collected and applied after both loops, because the bag is being enumerated.
			bool result = false;
			ArrayList remove = new ArrayList();
			foreach (Property sourceProp in sourceBag)
			{
				if (sourceProp.ID == InfoObjectPropertyList.schedulingInfo_i ||
					sourceProp.ID == InfoObjectPropertyList.processingInfo_i)
					result |= UpdatePropBagIfNeededSerial(destBag, sourceProp.ID, sourceProp, true);
				else if (!UpdatePropIfNeededSerial(destBag, sourceProp))
					remove.Add(sourceProp.ID);
				else
					result = true;
			}
			foreach (Property destProp in destBag)
			{
				if (!sourceBag.containsKey(destProp.ID))
					remove.Add(destProp.ID);
			}
			foreach (int id in remove)
				destBag.delete(id);
			return result;
		}

		private bool UpdateCopyPropBagSerial(PropertyBag destBag, PropertyBag sourceBag)
		{
			bool result = false;
			foreach (Property sourceProp in sourceBag)
			{
				result |= UpdatePropIfNeededSerial(destBag, sourceProp);
			}
			return result;
		}

		/// <summary>
		/// Creates a container under propid when the destination has none, then dispatches to the
		/// collection copy, the top-level merge (for scheduling and processing info) or a plain
		/// recursive copy.
		/// </summary>
		private bool UpdatePropBagIfNeededSerial(PropertyBag destParentBag, int propid, Property sourceProp, bool isLikeTop)
		{
			XMLImportPropertyBag propData = (XMLImportPropertyBag)sourceProp.Value;
			PropertyBag child = destParentBag.GetPropertyBag(propid);
			if (child == null)
			{
				destParentBag.addItem(propid, "", (int)(CrystalDecisions.Enterprise.CePropFlags.cePropFlagContainer));
				child = destParentBag.GetPropertyBag(propid);
			}
			if (propData.IsCollection)
				return UpdateCopyCollectionSerial(child, propData);
			if (isLikeTop)
				return UpdateCopyPropBagSerialTop(child, propData);
			return UpdateCopyPropBagSerial(child, propData);
		}

		private bool UpdatePropIfNeededSerial(PropertyBag destBag, Property prop)
		{
			Object value_ = prop.Value;
			int propid = prop.ID;
			if (value_ is PropertyBag)
				return UpdatePropBagIfNeededSerial(destBag, propid, prop, false);

			Property destProp = destBag.getItem(propid);
			if (value_ == null || (destProp != null && destProp.Value.Equals(value_)))
				return false;
			// Uses the same write rule as the COM route: the value is written only when the
			// destination is missing or its flag bit 31 is clear.
			if ((destProp == null) || ((destProp.Flags & 0x80000000) == 0))
			{
				int flags = prop.getFlags();
				if (XMLOptions.isEncrypted(flags))
				{
					if (m_encrypter == null)
						m_encrypter = EncryptionFactory.DefaultEncryption;
					value_ = m_encrypter.decrypt(value_.ToString());
					// Equality is checked again after decryption, since the first comparison saw
					// the encrypted text; the bag also receives the encrypter.
					if (destProp != null && (value_.Equals(destProp.Value)))
						return false;
					destBag.Encrypter = m_encrypter;
				}
				destBag.addItem(propid, value_, prop.Flags);
			}
			return true;
		}

		private bool UpdateCopyCollectionSerial(PropertyBag destBag, XMLImportPropertyBag sourceBag)
		{
			PropertyArrayHelper sourceArray = new PropertyArrayHelper(sourceBag, sourceBag.CollectionCountId, sourceBag.CollectionBaseElementId);
			PropertyArrayHelper destArray = new PropertyArrayHelper(destBag, sourceBag.CollectionCountId, sourceBag.CollectionBaseElementId);
			String propName = IDHelper.idToName(sourceBag.CollectionCountId);
			bool isArrayOfArray = false;
			if (sourceArray.size() >= 1)
				isArrayOfArray = (sourceArray.get(0) is PropertyBag);

			// When the counts differ, every destination element is removed from the end backwards
			// and placeholders are added, as containers if the first source element is a bag. For
			// example, 3 old and 2 new removes indexes 2, 1 and 0, then adds two.
			if (destArray.size() != sourceArray.size())
			{
				int oldSize = destArray.size();
				for (int i = 0; i < oldSize; i++)
					destArray.Remove(oldSize - i - 1);
				for (int i = 0; i < sourceArray.size(); i++)
					destArray.Add("", isArrayOfArray ? (int)CrystalDecisions.Enterprise.CePropFlags.cePropFlagContainer : 0);
			}
			bool shouldCopy = false;
			bool legacyComplexFmt = sourceBag.IsComplexCollection || sourceBag.IsLegacyCollection;
			int basenum = sourceBag.CollectionBaseElementId;
			for (int i = 1; i <= sourceArray.size(); i++)
			{
				int currid = basenum + i;
				shouldCopy |= UpdatePropIfNeededSerial(destBag, sourceBag.getItem(currid));
				if (legacyComplexFmt)
					sourceBag.Remove(currid);
			}
			if (sourceArray.size() == 0 && (sourceBag.containsKey(sourceBag.CollectionCountId)))
				destBag.addItem(propName, 0, 0);
			if (legacyComplexFmt)
			{
				sourceBag.Remove(sourceBag.CollectionCountId);
				shouldCopy |= UpdateCopyPropBagSerial(destBag, sourceBag);
			}
			return shouldCopy;
		}

		//  ------------------------------------------------------------------------
		private bool IsUsingSetters
		{
			get
			{
				return m_setters.Count > 0;
			}
		}

		private DynamicCaller DynamicCaller
		{
			get
			{
				if (m_dynCaller == null)
					m_dynCaller = new DynamicCaller();
				return m_dynCaller;
			}
		}

		/// <summary>
		/// Registers a setter under the Property instance currently stored at elementNameIDInt in
		/// parentBag; that same object must be the one met later while copying.
		/// </summary>
		internal void AddPropertySetter(PropertyBag parentBag, int elementNameIDInt, string elementSetMethod, string elementSetParam)
		{
			m_setters[parentBag.getItem(elementNameIDInt)] = new MethodAccess(elementSetMethod, elementSetParam);
		}

		/// <summary>
		/// Registers a getter leading from the owner object to the child object whose properties
		/// the nested bag holds; collectionItemKey is passed on as the element key.
		/// </summary>
		internal void AddPropertyGetter(PropertyBag parentBag, int elementNameIDInt, string elementGetMethod, int collectionItemKey)
		{
			m_getters[parentBag.getItem(elementNameIDInt)] = new MethodAccess(elementGetMethod, collectionItemKey);
		}

		/// <summary>
		/// Moves any setter and getter registered for oldProp to newProp and records
		/// parentGetterName on them, keeping registrations valid when a Property is replaced.
		/// </summary>
		internal void UpdateSetterProp(Property oldProp, Property newProp, string parentGetterName)
		{
			object tempAccess = m_setters[oldProp];
			if (tempAccess != null)
			{
				((MethodAccess)tempAccess).parentInterfaceGetter = parentGetterName;
				m_setters.Remove(oldProp);
				m_setters[newProp] = tempAccess;
			}
			tempAccess = m_getters[oldProp];
			if (tempAccess != null)
			{
				((MethodAccess)tempAccess).parentInterfaceGetter = parentGetterName;
				m_getters.Remove(oldProp);
				m_getters[newProp] = tempAccess;
			}
		}
	}
}
