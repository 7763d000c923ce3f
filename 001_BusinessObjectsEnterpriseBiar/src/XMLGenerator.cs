/*
 * Serializes one InfoObject into an XML element for a BIAR archive, guided by the plugin schema
 * that the DefinitionSpace holds for the object's kind and major version. Generate first turns the
 * object's properties into a main PropertyBag and a processing PropertyBag, rewrites file data and
 * adds security data. It then walks the schema elements, writing each matched property as a tag
 * and deleting it from its bag, and writes whatever is left as typed custom properties. The body
 * goes to XMLOutput; the opening InfoObject tag goes to XMLHeader, built last so it can carry an
 * MD5 key over the values and closing tag names mirrored into a digest stream. Referenced CUIDs
 * and GUIDs are added to the caller's dependency set, and attached files can be streamed into a
 * zip entry or a directory. Generate closes the body writer, so it runs once per instance.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Collections;
using System.Security.Cryptography;

using BusinessObjects.Enterprise.Lib.Misc.Utils;
using BusinessObjects.Enterprise.Lib.Properties;
using BusinessObjects.Enterprise.Lib.Encryption;
using BusinessObjects.Foundation.Logging;
using BrateviaCESDK = CrystalDecisions.Enterprise;

using DateTime = System.DateTime;
using Set = BusinessObjects.Enterprise.Lib.Collections.Set;
using ZipOutputStream = BusinessObjects.Enterprise.ZipLib.ZipOutputStream;
using ZipEntry = BusinessObjects.Enterprise.ZipLib.ZipEntry;
using Convert = System.Convert;

namespace BusinessObjects.Enterprise.Biar
{
    internal class XMLGenerator
    {
        /// <summary>
        /// Builds a generator whose attached files, when FileExportOn holds, are written as entries
        /// of the given zip stream by generateFiles. The stream is neither opened nor closed here,
        /// so the caller owns its lifetime and must keep it open until Generate returns.
        /// </summary>
        internal XMLGenerator(BrateviaCESDK.InfoObject infoObject,
                            RelationResolver relationR,
                            DefinitionSpace defnSpace,
                            Set dependencies,
                            BiarOptions options,
                            byte majorVersion,
                            ZipOutputStream zipFile)
            : this(infoObject, relationR, defnSpace, dependencies, majorVersion, options)
        {
            m_ZipOutput = zipFile;
        }

        /// <summary>
        /// Builds a generator whose attached files, when FileExportOn holds, are copied into the
        /// directory named by fileLoc. A null fileLoc leaves both destinations unset, so
        /// FileExportOn is false and only the XML is produced.
        /// </summary>
        internal XMLGenerator(BrateviaCESDK.InfoObject infoObject,
                            RelationResolver relationR,
                            DefinitionSpace defnSpace,
                            Set dependencies,
                            BiarOptions options,
                            byte majorVersion,
                            string fileLoc)
            : this(infoObject, relationR, defnSpace, dependencies, majorVersion, options)
        {
            m_fileLocation = fileLoc;

            // A trailing slash is added so that generateFiles can form each target path by plain
            // concatenation. For example, "out" becomes "out/", and a local file name "f" then
            // yields "out/f" rather than "outf".
            if (m_fileLocation != null && !m_fileLocation.EndsWith("/"))
                m_fileLocation += "/";
        }

        /// <summary>
        /// Both internal constructors chain here. In this signature majorVersion comes before
        /// options, which is the reverse of the public ones. It sets up all shared state, so every
        /// field except the output destination and m_ioPrefix is ready before Generate runs.
        /// </summary>
        private XMLGenerator(BrateviaCESDK.InfoObject infoObject,
                            RelationResolver relationR,
                            DefinitionSpace defnSpace,
                            Set dependencies,
                            byte majorVersion,
                            BiarOptions options)
        {
            m_infoObject = infoObject;
            relations = relationR;
      
            m_options = options;
            m_dependencies = dependencies;
            m_defnSpace = defnSpace;
            m_majorVersion = majorVersion;

            // m_baOut collects the body text through m_writer, and m_Header receives only the
            // opening tag. When the hash option is on, the digest writer gets a parallel stream of
            // values and closing tag names. That stream feeds the MD5 key and is never part of the
            // output.
            m_baOut = new StringBuilder();
            m_Header = new StringBuilder();
            m_digestOutput = new MemoryStream(); //Potentially huge, memory hungry. Consider base64 encoding as Header and appending to main body as a last step instead.
            // The parameterless UTF8Encoding constructor emits no byte order mark, so the digest
            // bytes start with the first mirrored value and the key depends only on the written
            // text.
            m_digestWriter = new StreamWriter(m_digestOutput, new UTF8Encoding());
            try
            {
                m_writer = new StringWriter(m_baOut);
            }
            catch (System.IO.IOException ioe)
            {
                throw new XSDException.InputOutputException(ioe);
            }
            // The exported object is handed to the relation resolver while the generator is being
            // built, before any property reaches the resolver through GetIdProperty or the
            // security rights lookup.
            relations.addCuid(infoObject);
        }

        private static readonly ILogger LOG = LoggerManager.GetLogger(typeof(XMLGenerator));

        /// <summary>
        /// True only when there is somewhere to put attachments, a directory or a zip stream, and
        /// the options ask for files to be exported. When it is true, generateFiles streams the
        /// file contents and leaves out the Path element.
        /// </summary>
        private bool FileExportOn
        {
            get
            {
                return ((m_fileLocation != null || m_ZipOutput != null) && XMLOptions.isExportFileFromFRS(m_options));
            }
        }

        /// <summary>
        /// The body starts with the InfoObject's child elements and ends with its closing tag. The
        /// opening tag is kept apart in XMLHeader because it can only be built once the digest is
        /// known. Callers join the two, header first. Both stay empty until Generate has run.
        /// </summary>
        internal StringBuilder XMLOutput
        {
            get { return m_baOut; }
        }

        internal StringBuilder XMLHeader
        {
            get { return m_Header; }
        }

        /// <summary>
        /// Runs the whole export in a fixed order. The bags are built, files and security are
        /// adjusted, the schema is walked, the custom properties are written, the body is closed
        /// and the header is written. Each step depends on the bag contents the previous one leaves
        /// behind.
        /// </summary>
        internal void Generate()
        {
            // getPluginMetaData falls back to the generic InfoObject type when the kind has no
            // schema or is unknown. The assertion therefore expects a type derived from InfoObject
            // in every case.
            XSDType pluginMetaData = getPluginMetaData(m_infoObject);
            LOG.AssertTrue(pluginMetaData.IsDerivedFrom(XSDType.INFOOBJECT_ID));

            // m_ioPrefix is the prefix of the InfoObject schema. It qualifies every core element
            // written by this class, such as Id, File, Name and the closing InfoObject tag,
            // whatever plugin schema the object itself uses.
            m_ioPrefix = m_defnSpace.GetPrefixForXSD(m_defnSpace.GetPluginXSD("InfoObject"));

            try
            {
                //Write body first, so as to populate digest if necessary
                if (pluginMetaData == null)
                    return;
                // Fills m_infoObjectPropBag and possibly m_processingPropBag. Every later step
                // reads from these two bags and deletes what it has written, so their contents
                // shrink as generation proceeds.
                serializeFromInfoObjectProperties();

                // Rewrites the processing Files bag into a plain integer before the schema walk,
                // so the walk and the custom pass see the rewritten form.
                convertProcessingFiles(m_processingPropBag, m_infoObject.ID);

                // Security data is added to the main bag as an ordinary property, so the schema
                // walk or the custom-property pass writes it like any other property.
                convertSecurityInfo(m_infoObjectPropBag);

                // With export-as-custom, the schema walk is skipped entirely, and every property,
                // including security, falls through to the CustomProperties block below.
                if (!XMLOptions.isExportAsCustom(m_options))
                {
                    // Elements with a property name map to one bag entry, and the schema type's
                    // processing attribute picks which bag it is read from. Elements without a
                    // name are structural containers whose children may come from either bag, so
                    // both bags are passed on.
                    foreach (XSDElement propMetaDataInfo in pluginMetaData)
                    {
                        if (propMetaDataInfo.PropertyName != null)
                            if (isProcessingPropertyFromAttribute(propMetaDataInfo))
                                generateInfo(propMetaDataInfo, m_processingPropBag);
                            else
                                generateInfo(propMetaDataInfo, m_infoObjectPropBag);
                        else
                            GeneratePlaceholderContainerTag(propMetaDataInfo, m_infoObjectPropBag, m_processingPropBag);
                    }
                }

                //Custom properties are properties that are present
                //in the propertyBag but could not be matched against
                //plugin interface definition i.e. metadata defined in 
                //the Compliant space.
                generateCustomProperties(m_infoObjectPropBag, m_processingPropBag, m_defnSpace.GetPrefixForXSD(pluginMetaData.DeclaringXSD));

                //End the InfoObjTag at this point
                WriteEnd(QualifiedName.ToString(m_ioPrefix, "InfoObject"));

                // Closing the StringWriter leaves m_baOut intact and readable through XMLOutput.
                // Any later write through m_writer would throw ObjectDisposedException, which is
                // why the header is built straight into m_Header.
                m_writer.Flush();
                m_writer.Close();

                //Once body is written, we can put header in place
                WriteHeader(pluginMetaData.GetQualifiedName(m_defnSpace));
            }
            catch (System.IO.IOException ioe)
            {
                throw new XSDException.InputOutputException(ioe);
            }
        }

        /// <summary>
        /// Prefers the object's serialized wire form when its interface supports it. The string is
        /// unpacked into a PropertyBag and the processing info is split off into its own bag.
        /// Otherwise the bags are copied property by property from the SDK collections.
        /// </summary>
        private void serializeFromInfoObjectProperties()
        {
            BrateviaCESDK.ISInfoObjectSerial ser = m_infoObject.Interface as BrateviaCESDK.ISInfoObjectSerial;
            if (ser == null)
                copyFromInfoObjectProperties();
            else
            {
                String propBag = ser.Serialize();
                IBagUnpacker unpacker = new OcaFramework.WireOb3Unpacker(); 
                unpacker.initialize(propBag);

                m_infoObjectPropBag = new PropertyBag();
                m_infoObjectPropBag.unpack(unpacker);

                // When the serialized bag has no processing info, m_processingPropBag stays null.
                // generateInfo then skips processing elements, and generateCustomProperties writes
                // only the main bag.
                PropertyBag procInfoBag = m_infoObjectPropBag.GetPropertyBag(InfoObjectPropertyList.processingInfo_i);
                if (procInfoBag != null)
                {
                    m_processingPropBag = procInfoBag;
                    m_infoObjectPropBag.delete(InfoObjectPropertyList.processingInfo_i); //Delete from main propBag, we already have a reference to it in m_processingPropBag
                }
            }
        }

        /// <summary>
        /// Builds the bags from the SDK property collections. Scheduling properties are nested into
        /// the main bag under schedulingInfo_i, and processing properties get their own bag. A
        /// collection with no properties is treated as absent, so an empty processing info leaves
        /// m_processingPropBag null.
        /// </summary>
        private void copyFromInfoObjectProperties()
        {
            BrateviaCESDK.Properties schedProps = null;
            // The SchedulingInfo and ProcessingInfo wrappers are disposed at once. Only their
            // Properties collections are kept, and those are disposed later by their own using
            // blocks after conversion.
            using (BrateviaCESDK.SchedulingInfo schedInfo = m_infoObject.SchedulingInfo)
            {
                if (schedInfo != null && schedInfo.Properties.Count > 0)
                    schedProps = schedInfo.Properties;
            }
            BrateviaCESDK.Properties procProps = null;
            using (BrateviaCESDK.ProcessingInfo procInfo = m_infoObject.ProcessingInfo)
            {
                if (procInfo != null && procInfo.Properties.Count > 0)
                    procProps = procInfo.Properties;
            }
            using (BrateviaCESDK.Properties infoObjProps = m_infoObject.Properties)
            {
                m_infoObjectPropBag = convertFromPropertiesToPropBag(infoObjProps);
            }
            // procProps may be null. A using block accepts null, and
            // convertFromPropertiesToPropBag returns null for it, so m_processingPropBag is then
            // null.
            using (BrateviaCESDK.Properties procPropsTemp = procProps)
            {
                m_processingPropBag = convertFromPropertiesToPropBag(procPropsTemp);
            }
            // Scheduling properties become a nested bag inside the main bag, so the schema walk
            // finds them as a container like any other property.
            if (schedProps != null && m_infoObjectPropBag != null)
            {
                using (BrateviaCESDK.Properties schedPropsTemp = schedProps)
                {
                    PropertyBag schedPropBag = convertFromPropertiesToPropBag(schedPropsTemp);

                    m_infoObjectPropBag.SetProperty(InfoObjectPropertyList.schedulingInfo_i, schedPropBag);
                }
            }
        }

        /// <summary>
        /// Builds the opening InfoObject tag, with the plugin type as xsi:type and, when hashing is
        /// on, a key attribute holding the hex MD5 of the digest bytes. Without a hash the tag ends
        /// with a space before '&gt;', as in &lt;p:InfoObject xsi:type="p:T" &gt;.
        /// </summary>
        private void WriteHeader(string fullTypeName)
        {
            string hash = null;
            if (XMLOptions.isIncludeHash(m_options))
            {
                // StreamWriter buffers its text, and without the flush the stream length and bytes
                // would miss the last values written.
                m_digestWriter.Flush();
                byte[] byteArray = new byte[m_digestOutput.Length];
                int noOfBytes = (int)m_digestOutput.Length;

                // The stream position sits at the end after writing, so it is rewound before the
                // whole content is read into the array that is hashed.
                m_digestOutput.Seek(0, SeekOrigin.Begin);
                m_digestOutput.Read(byteArray, 0, noOfBytes);
                using (MD5 _md5 = new MD5CryptoServiceProvider())
                {
                    byte[] md5val = _md5.ComputeHash(byteArray,
                                                     0, /*Offset*/
                                                     byteArray.Length);
                    hash = HexAsciiConverter.BinToHexString(md5val);
                }
            }
            // Closing the writer also closes m_digestOutput. It happens whether or not a hash was
            // computed, so the digest cannot be read again afterwards.
            m_digestWriter.Close();

            m_Header.Append("<");
            m_Header.Append(QualifiedName.ToString(m_ioPrefix, "InfoObject"));
            m_Header.Append(" ");
            m_Header.Append("xsi:type");
            m_Header.Append("=\"");
            m_Header.Append(fullTypeName);
            m_Header.Append("\" ");
            if (hash != null)
            {
                m_Header.Append("key");
                m_Header.Append("=\"");
                m_Header.Append(hash);
                m_Header.Append("\"");
            }
            m_Header.Append(">\n");
        }



        /// <summary>
        /// Opening tags go only to the body and never into the digest. Attributes such as flags,
        /// nameID or xsi:type therefore do not change the key; only values and closing tag names
        /// do.
        /// </summary>
        private void WriteStart(string name) { m_writer.Write("<" + name + ">"); }
        private void WriteStartNL(string name) { m_writer.Write("<" + name + ">\n"); }
        /// <summary>
        /// The closing tag name is mirrored into the digest, so the key also reflects the element
        /// structure and not only the values.
        /// </summary>
        private void WriteEnd(string name)
        {
            m_writer.Write("</" + name + ">\n");
            if (XMLOptions.isIncludeHash(m_options))
                m_digestWriter.Write(name);
        }


        /// <summary>
        /// The string overload is chosen because ToString returns a string. The value is written as
        /// ToString gives it, with no culture applied and no escaping.
        /// </summary>
        private void WriteValue(object val) { WriteValue(val.ToString()); }
        /// <summary>
        /// The escaped text goes into the body, while the digest gets the raw text, so the key is
        /// computed over the original values. For example, "a&lt;b" writes "a&amp;lt;b" to the body
        /// and "a&lt;b" to the digest.
        /// </summary>
        private void WriteValueProcessString(Object val)
        {
            string stringvalue = val.ToString();
            WriteValue(ProcessString(stringvalue), stringvalue);
        }
        /// <summary>
        /// Formats with the invariant culture, so a double 1.5 writes "1.5" on every machine. When
        /// hashPropVal is given, usually the unescaped form of a string, the digest gets that
        /// instead of the escaped body text.
        /// </summary>
        private void WriteValue(object val, object hashPropVal)
        {
            string stringvalue = Convert.ToString(val, CultureInfo.InvariantCulture);
            if (hashPropVal == null)
                WriteValue(stringvalue, stringvalue);
            else
                WriteValue(stringvalue, hashPropVal.ToString());
        }
        private void WriteValue(string val)
        {
            WriteValue(val, val);
        }
        /// <summary>
        /// The one place where body text is written and mirrored into the digest. All the other
        /// WriteValue overloads end here.
        /// </summary>
        private void WriteValue(string val, string valForHash)
        {
            m_writer.Write(val);
            if (XMLOptions.isIncludeHash(m_options))
                m_digestWriter.Write(valForHash);
        }


        /// <summary>
        /// Writes the entries of a relation bag as a list. Container entries become an
        /// AttributedItem holding an Id and an Attributes bag, and simple entries become an Item
        /// holding the resolved id. Entries whose names contain no digit, such as a count like
        /// "SI_TOTAL", are skipped.
        /// </summary>
        private void GenerateCustomRelation(PropertyBag propBag)
        {
            foreach (Property prop in propBag)
            {
                string propName = IDHelper.idToName(prop.ID);
                if (ContainsNumber(propName))
                    if (prop.IsContainer)
                    {
                        PropertyBag bag = prop.PropertyBag;

                        //Write as an attributed item
                        string attItemName = QualifiedName.ToString(m_ioPrefix, "AttributedItem");
                        WriteStart(attItemName);

                        string idname = QualifiedName.ToString(m_ioPrefix, "Id");
                        WriteStart(idname);
                        WriteValue(GetIdProperty(bag.getItem(InfoObjectPropertyList.id_i)));
                        WriteEnd(idname);
                        // The id is deleted before WriteDataBag, so the Attributes element lists
                        // only the remaining properties and does not repeat the Id written just
                        // above.
                        bag.delete(InfoObjectPropertyList.id_i);
                        WriteDataBag(QualifiedName.ToString(m_ioPrefix, "Attributes"), bag, null);

                        WriteEnd(attItemName);
                    }
                    else
                    //Write as an item
                    {
                        string itemName = QualifiedName.ToString(m_ioPrefix, "Item");
                        WriteStart(itemName);
                        WriteValue(GetIdProperty(prop));
                        WriteEnd(itemName);
                    }
                //else: Ignore this property, as it doesn't have a valid number in its name
            }
        }

        /// <summary>
        /// Writes each property of a bag as an element whose type name comes from the runtime type
        /// of its value, in ascending ID order so that the output does not depend on how the bag
        /// enumerates. For example, an int 5 named SI_X writes &lt;p:Integer
        /// nameID="SI_X"&gt;5&lt;/p:Integer&gt;. Strings are escaped, dates are formatted in UTC,
        /// and nested bags recurse.
        /// </summary>
        private void GenerateCustomPropertyBag(PropertyBag propBag, bool isProcessing)
        {
            // A SortedList keyed by property ID gives the ascending order. The values are unused
            // placeholders, and each property is looked up again by ID below.
            SortedList IDs = new SortedList(propBag.Count);
            foreach (Property prop in propBag)
                IDs.Add(prop.ID, null);

            foreach (int id in IDs.Keys)
            {
                Property prop = propBag[id];
                object propValue = prop.Value;
                object propValueForDigest = null;

                string propName = IDHelper.idToName(prop.ID);

                int propFlags = prop.Flags;

                bool isRelationChild = false;
                bool skipCheck = false;
                bool needsValueTag = false;

                System.Text.StringBuilder typeStr = new System.Text.StringBuilder(m_ioPrefix).Append(':'); //generate prefix
                // The order of the checks matters. The relation test is reached only for values
                // that are not int, bool, double, DateTime or string, and a relation is checked
                // before the plain container case, so a relation bag is never written as an
                // ordinary Bag.
                if (propValue is int)
                    typeStr.Append("Integer");
                else if (propValue is bool)
                {
                    typeStr.Append("Bool");
                    // A bool's ToString gives "True" or "False", and lower-casing turns that into
                    // the XML Schema form "true" or "false".
                    propValue = propValue.ToString().ToLower();
                }
                else if (propValue is double)
                    typeStr.Append("Double");
                else if (propValue is DateTime)
                {
                    typeStr.Append("Date");
                    propValue = ProcessDateTime(propValue);
                    // When the definition space marks custom dates as a complex type, the date is
                    // wrapped in an extra Value element inside the Date element.
                    needsValueTag = m_defnSpace.IsCustomDateComplexType;
                }
                else if (propValue is string)
                {
                    typeStr.Append("String");
                    // The raw string is kept for the digest, while the escaped form goes to the
                    // body, matching what WriteValueProcessString does.
                    propValueForDigest = propValue;
                    propValue = ProcessString(propValue);
                }
                else if (relations.isRelationProperty(propName))
                {
                    // A relation bag with exactly one entry is not written at all: no tag and no
                    // value. Larger relation bags are written as CustomRelation.
                    if (prop.PropertyBag.Count == 1)
                    {
                        skipCheck = true;
                    }
                    else
                    {
                        typeStr.Append("CustomRelation");
                        propFlags &= ~0x200000; //Remove Ohub Bit if its present, since a relation property will be exported as infoobject
                        isRelationChild = true;
                    }
                }
                else if (prop.IsContainer)
                    typeStr.Append("Bag");
                else //Default to string in the absence of any better logic
                {
                    typeStr.Append("String");
                    propValueForDigest = propValue;
                    propValue = ProcessString(propValue);
                }
                if (skipCheck)
                {
                }
                else
                {
                    // The bare type name is saved before the attributes are appended, so the
                    // closing tag is for example "p:Bool" while the opening tag reads "p:Bool
                    // nameID=\"SI_F\" flags=\"4\"".
                    string type = typeStr.ToString();
                    typeStr.Append(" ");
                    typeStr.Append("nameID");
                    typeStr.Append("=\"");
                    typeStr.Append(propName);
                    typeStr.Append("\"");

                    // Marks properties that came from the processing bag, so that they can be told
                    // apart from main-bag properties with the same name. Nested bags are always
                    // written with isProcessing false.
                    if (isProcessing)
                        typeStr.Append(" ").Append("processingProp").Append("=\"").Append("true").Append("\"");

                    //Remove owner and ohub bits from custom properties
                    propFlags &= ~0x38000000;
                    // The flags attribute appears only when bits other than the owner and ohub
                    // ones remain. For example, 0x10000004 becomes 4 and writes flags="4", while
                    // 0x10000000 writes no flags attribute.
                    if (propFlags != 0)
                        typeStr.Append(" ").Append("flags").Append("=\"").Append(propFlags).Append("\"");

                    WriteStart(typeStr.ToString());

                    if (needsValueTag)
                        WriteStart(QualifiedName.ToString(m_ioPrefix, "Value"));

                    // A relation bag is written as Items and AttributedItems through
                    // GenerateCustomRelation, and any other bag recurses into this method, giving
                    // nested typed elements.
                    if (prop.IsContainer)
                        if (isRelationChild)
                            GenerateCustomRelation(prop.PropertyBag);
                        else
                            GenerateCustomPropertyBag(prop.PropertyBag, false);
                    else if (XMLOptions.isEncrypted(propFlags)) //The value was decrypted on the way in; write no secret
                        WriteValue("");
                    else if (propValue != null)
                        WriteValue(propValue, propValueForDigest);

                    if (needsValueTag)
                        WriteEnd(QualifiedName.ToString(m_ioPrefix, "Value"));

                    WriteEnd(type);
                }
            }
        }

        /// <summary>
        /// Writes nothing when the main bag is empty and the processing bag is null or empty.
        /// Otherwise both bags are written inside one CustomProperties element qualified with the
        /// plugin schema's prefix rather than the InfoObject prefix.
        /// </summary>
        private void generateCustomProperties(PropertyBag infoObjectPropBag, PropertyBag processingPropBag, string plgNamespace)
        {
            if (infoObjectPropBag.isEmpty())
                if (processingPropBag == null || processingPropBag.isEmpty())
                    return;

            string ppTag = QualifiedName.ToString(plgNamespace, "CustomProperties");
            WriteStartNL(ppTag);

            GenerateCustomPropertyBag(infoObjectPropBag, false);
            if (processingPropBag != null)
                GenerateCustomPropertyBag(processingPropBag, true);

            WriteEnd(ppTag);
        }

        /// <summary>
        /// Walks the elements of a CustomData type in order. Each matched property is written and
        /// its ID recorded, and required but missing elements get a default-valued placeholder. The
        /// walk stops at the first missing element with unbounded maxOccurs, which then serves as a
        /// catch-all: after the written IDs are deleted, every remaining bag entry is written under
        /// that element's name.
        /// </summary>
        private void GenerateCustomData(string parentTypeName, XSDType typeMetaData, PropertyBag propBag)
        {
            Set visitedIDs = new Set(); //Holds IDs of properties that have been exported and should be deleted later
            XSDElement discoveredCustomBag = null;
            foreach (XSDElement propMetaDataInfo in typeMetaData)
            {
                // Handle UsernamePasswordEntry: There is different logic required for generating password for passwordEntry.
                if (!IsToBeExported(propMetaDataInfo, propBag))
                    propBag.delete(propMetaDataInfo.PropertyName);
                else
                {
                    Property prop = GetProperty(propBag, propMetaDataInfo);
                    if (prop == null)
                    {
                        if (propMetaDataInfo.MinOccurs > 0)
                        {
                            string pName = propMetaDataInfo.GetQualifiedName(m_defnSpace);
                            WritePropertyElementTag(pName, 0, propMetaDataInfo.PropertyName);
                            object out_propValue = SetNullValue(propMetaDataInfo.Type);
                            WriteValue(out_propValue);
                            WriteEnd(pName);
                        }
                        else if (propMetaDataInfo.MaxOccurs < 0) //Encountered a maxOccurs = unbounded, discovered the CustomBag
                        {
                            discoveredCustomBag = propMetaDataInfo; //CustomBag / CustomCollection
                            break; //End the loop now
                        }
                    } //End If-else
                    else //prop != null
                    {
                        if (isBitCollection(propMetaDataInfo))
                            generateBitCollectionTag(propMetaDataInfo, propBag);
                        else if (prop.IsContainer)
                            generateContainerTag(propMetaDataInfo, propBag);
                        else
                            generateSimpleTag(propMetaDataInfo, propBag, prop, false);

                        visitedIDs.Add(prop.ID);
                    }
                }
            } //End For

            // The deletion runs after the walk, so the catch-all loops below see only the
            // properties that no schema element claimed.
            deleteProperties(propBag, visitedIDs); //Delete the visited IDs, as they have been processed

            if (discoveredCustomBag != null)
            {
                // A CustomBag element takes only container entries, each written through
                // WriteDataBag with its name as nameID, and simple entries are skipped. Any other
                // catch-all type writes every remaining entry as a simple value.
                if (discoveredCustomBag.Type.ID == XSDType.CUSTOM_BAG_ID)
                {
                    foreach (Property prop in propBag)
                        if (prop.IsContainer)
                            WriteDataBag(discoveredCustomBag.GetQualifiedName(m_defnSpace), prop.PropertyBag, IDHelper.idToName(prop.ID));
                }
                else
                {
                    foreach (Property prop in propBag)
                        WriteDataProperty(discoveredCustomBag.GetQualifiedName(m_defnSpace), prop.Value, IDHelper.idToName(prop.ID), prop.Flags);
                }
            }
        }

        /// <summary>
        /// Writes straight to the writer. The value goes out in the invariant culture and escaped,
        /// or empty when it is marked encrypted, and is not added to the digest.
        /// </summary>
        private void WriteDataProperty(string propName, object val, string nameId, int flags)
        {
            // For example, propName "p:Item", nameId "SI_A", flags 0 and value 3 produce <p:Item
            // nameID="SI_A">3</p:Item> followed by a newline.
            System.Text.StringBuilder buff = new System.Text.StringBuilder("<");
            buff.Append(propName).Append(" ").Append("nameID").Append("=\"").Append(nameId).Append("\"");

            //Remove owner and ohub bits from custom properties
            flags &= ~0x38000000;

            // The flags are tested after the owner and ohub bits are cleared, so a property
            // carrying only those bits gets no flags attribute.
            if (flags != 0)
                buff.Append(" ").Append("flags").Append("=\"").Append(flags).Append("\"");

            buff.Append(">")
               .Append(XMLOptions.isEncrypted(flags) ? "" : ProcessString(Convert.ToString(val, CultureInfo.InvariantCulture)))
               .Append("</").Append(propName).Append(">\n");

            m_writer.Write(buff);
        }

        /// <summary>
        /// The opening tag is written directly, so it never reaches the digest. An empty bag gives
        /// a self-closing tag with nothing mirrored. A non-empty bag recurses through
        /// GenerateCustomPropertyBag and closes with WriteEnd, which mirrors the closing name.
        /// </summary>
        private void WriteDataBag(string propName, PropertyBag bag, string nameId)
        {
            m_writer.Write("<" + propName);

            if (nameId != null)
            {
                m_writer.Write(" ");
                m_writer.Write("nameID");
                m_writer.Write("=\"");
                m_writer.Write(nameId);
                m_writer.Write("\"");
            }

            if (bag.Count > 0)
            {
                m_writer.Write(">");
                GenerateCustomPropertyBag(bag, false);
                WriteEnd(propName);
            }
            else
                m_writer.Write("/>");
        }

        /// <summary>
        /// Copies the object's explicit security settings into the main bag under securityInfo_i.
        /// The result is an array of principal items, each with its CUID and either a role or
        /// inheritance flags plus explicit rights, and with any explicit limits. The outer array is
        /// created only when the first principal appears, so an object without principals gets no
        /// security property.
        /// </summary>
        private void convertSecurityInfo(PropertyBag parentBag)
        {
            if (!XMLOptions.isIncludeSecurity(m_options))
            {
                return;
            }

            // If the Security Data are not available on the object, don't build the <SI_SECURITY> tag.
            try
            {
                bool SecDataLevelExist = true;
                // The security data is skipped only when the flags property exists and has bit 4
                // clear. For example, flags 3 gives 3 & 4 == 0 and returns, while flags 4
                // continues; a bag without flags also continues.
                if (parentBag.containsKey(InfoObjectPropertyList.flags_i) && ((parentBag.GetInt(InfoObjectPropertyList.flags_i) & 4) == 0))
                {
                    SecDataLevelExist = false;
                }
                if (!SecDataLevelExist)
                {
                    return;
                }
                PropertyArrayHelper secUserHelper = null;
                BrateviaCESDK.ObjectPrincipals enterprise = m_infoObject.SecurityInfo.GetObjectPrincipalsEx(BrateviaCESDK.CeRightsMode.READ_ONLY_CURENT_OBJECT);
                foreach (BrateviaCESDK.ObjectPrincipal principal in enterprise)
                {
                    // The helper is created lazily, so an object with no principals adds no empty
                    // securityInfo_i entry to the bag.
                    if (secUserHelper == null)
                    {
                        PropertyBag outerSecSeq = parentBag.addItem(InfoObjectPropertyList.securityInfo_i, null, 0x08000000).PropertyBag;
                        secUserHelper = new PropertyArrayHelper(outerSecSeq, InfoObjectPropertyList.total_i);
                    }
                    BrateviaCESDK.CeRole role = principal.Role;
                    PropertyBag userItem = secUserHelper.Add(null, 0x08000000).PropertyBag;
                    userItem.addItem(InfoObjectPropertyList.cuid_i, principal.ID, 0);

                    // Three cases. A principal that inherits from both folders and groups and has
                    // no rights keeps only its CUID. A principal with a role and no advanced
                    // inheritance stores the role as an integer. Every other principal stores its
                    // inheritance flags and its explicit rights.
                    if (principal.AdvancedInheritFolders && principal.AdvancedInheritGroups && principal.Rights.Count == 0)
                    // do nothing because the principal is always inherited, so its rights are always inherited
                    {
                    }
                    else if (role != BrateviaCESDK.CeRole.NONE && !principal.AdvancedInheritFolders && !principal.AdvancedInheritGroups)
                          userItem.addItem(InfoObjectPropertyList.role_i, (int)role, 0);
                    else
                    {
                        if (principal.AdvancedInheritGroups)
                            userItem.addItem(InfoObjectPropertyList.advancedInheritGroups_i, true, 0);
                        if (principal.AdvancedInheritFolders)
                            userItem.addItem(InfoObjectPropertyList.advancedInheritFolders_i, true, 0);

                        PropertyBag secAuthSeq = userItem.addItem(InfoObjectPropertyList.rights_i, null, 0x08000000).PropertyBag;
                        PropertyArrayHelper secAuthHelper = new PropertyArrayHelper(secAuthSeq, InfoObjectPropertyList.total_i);

                        foreach (BrateviaCESDK.SecurityRight right in principal.Rights)
                        {
                            // Inherited rights are skipped, so only rights set directly on this
                            // object are exported.
                            if (right.Inherited)
                                continue;

                            String kind = null;
                            // The right ID packs an object kind in bits 16 to 28 and the right
                            // number in the low 16 bits. For example, 0x00030005 gives objectKind
                            // 3 and rightID 5, and an objectKind of 0 means no kind attribute is
                            // added.
                            int objectKind = (right.ID & 0x1FFF0000) >> 16;
                            if (objectKind > 0) //if kind == 0, then this right doesn't support the new kind semantic. so we don't add the kind attribute.
                                //Else, we add it.
                                kind = relations.findObjectType(objectKind);

                            int rightID = (right.ID & 0xFFFF);

                            object value;
                            // Rights are written either as the bare number or as the item name of
                            // the right enum for that kind. The plugin schema for the kind is
                            // loaded first, so that its right enum can be found.
                            if (m_defnSpace.IsRightIDInteger)
                                value = rightID;
                            else
                            {
                                if (kind != null)
                                    m_defnSpace.EnsurePluginXSD(kind, selectVersion(kind));
                                string enumName = m_defnSpace.GetRightEnumName(kind);
                                try
                                {
                                    value = m_defnSpace.GetEnumItemName(enumName, rightID);
                                }
                                catch (XSDException.InvalidEnumItemException)
                                {
                                    // When the enum has no item for the number, a token made from
                                    // the prefix followed by the number is written, for example
                                    // the prefix plus "5" for right 5.
                                    value = Constants.RightsMapping.SI_RIGHT_TOKEN_PREFIX + rightID;
                                }
                            }

                            PropertyBag secAuthItem = secAuthHelper.Add(null, 0x08000000).PropertyBag;

                            secAuthItem.addItem(InfoObjectPropertyList.id_i, value, 0);
                            // Granted rights are written without a disabled entry, and only denied
                            // rights and owner rights carry the extra boolean flags.
                            if (!right.Granted)
                                secAuthItem.addItem(InfoObjectPropertyList.disabled_i, true, 0);

                            if (right.Owner)
                                secAuthItem.addItem(InfoObjectPropertyList.owner_i, true, 0);

                            if (objectKind > 0)
                                secAuthItem.addItem(InfoObjectPropertyList.kind_i, kind, 0);
                        }
                    } // end else

                    //adding the limits for the user item
                    if (principal.Limits.Count > 0)
                    {
                        PropertyArrayHelper limitArrayHelper = null;
                        foreach (BrateviaCESDK.SecurityLimit limit in principal.Limits)
                        {
                            if (!limit.Inherited)
                            {
                                string enumName = QualifiedName.ToString(m_ioPrefix, "SystemLimitEnum");
                                // The limit ID is mapped through the SystemLimitEnum of the
                                // InfoObject schema. Unlike the rights above, this lookup has no
                                // fallback, so an unknown ID propagates out of this method.
                                string enumItemName = m_defnSpace.GetEnumItemName(enumName, limit.ID);

                                if (limitArrayHelper == null)
                                {
                                    PropertyBag limitSeq = userItem.addItem(InfoObjectPropertyList.limits_i, null, 0x08000000).PropertyBag;
                                    limitArrayHelper = new PropertyArrayHelper(limitSeq, InfoObjectPropertyList.total_i);
                                }

                                PropertyBag limitItem = limitArrayHelper.Add(null, 0x08000000).PropertyBag;
                                limitItem.addItem(InfoObjectPropertyList.id_i, enumItemName, 0);
                                limitItem.addItem(InfoObjectPropertyList.value_i, limit.Value, 0);
                            }
                        }
                    }
                }
            }
            catch (System.Runtime.InteropServices.COMException ce)
            {
                throw new XSDException.CESDKException(ce);
            }
        }

        /**
         * Writes an empty element for the property.
         * @param propName
         * @param nameId
         */
        private void WritePropertyElementTag(string propName, string nameId)
        {
            m_writer.Write("<" + propName + "/>");
        }

        /// <summary>
        /// Opens a property element with optional flags and xsi:type. Besides the owner and ohub
        /// bits, bits 0x200000 and 0x400000 are also cleared, so for example 0x10400004 becomes 4.
        /// It is written through WriteStart, so no attribute reaches the digest.
        /// </summary>
        private void WritePropertyElementTag(string propName, int flags, string nameId, string xsiType)
        {
            System.Text.StringBuilder tagBuff = new System.Text.StringBuilder(propName);

            //Remove owner, ohub and related bits
            flags &= ~0x38600000;

            if (flags != 0)
                tagBuff.Append(" ").Append("flags").Append("=\"").Append(flags).Append("\"");

            if (xsiType != null)
                tagBuff.Append(" xsi:type=\"").Append(xsiType).Append("\"");

            WriteStart(tagBuff.ToString());
        }
        private void WritePropertyElementTag(string propName, int flags, string nameId)
        {
            WritePropertyElementTag(propName, flags, nameId, null);
        }

        /// <summary>
        /// Removes the bag entry matching the element's property name. An element with no name, or
        /// a missing entry, changes nothing.
        /// </summary>
        private void deleteProperty(XSDElement pluginMetaDataInfo, PropertyBag propBag)
        {
            Property prop = GetProperty(propBag, pluginMetaDataInfo);
            if (prop != null)
                propBag.delete(prop.ID);
        }

        private void deleteProperties(PropertyBag propBag, Set idsToDelete)
        {
            foreach (int id in idsToDelete)
                propBag.delete(id);
        }

        /// <summary>
        /// Without strict export every element is exported. In strict mode the schema type's fixed
        /// EXPORT attribute decides, defaulting to true, and when SUPPRESSIFREADONLY is set a
        /// read-only property in parentBag is suppressed. With a null parentBag the read-only check
        /// is skipped.
        /// </summary>
        private bool IsToBeExported(XSDElement propMetaDataInfo, PropertyBag parentBag)
        {
            if (!XMLOptions.isExportStrict(m_options))
                return true;
            PropertyBag attrPropBag = propMetaDataInfo.Type.Attributes;
            bool flag = PluginMetaDataAttribute.GetFixedValueBoolean(attrPropBag, Constants.Attribute.EXPORT_ID, true);
            if (flag)
            {
                if (parentBag == null)
                    return true;

                if (PluginMetaDataAttribute.GetFixedValueBoolean(attrPropBag, Constants.Attribute.SUPPRESSIFREADONLY_ID, false))
                {
                    Property prop = GetProperty(parentBag, propMetaDataInfo.PropertyName);
                    if (prop != null)
                        if (XMLOptions.isReadOnly(prop.getFlags()))
                            flag = false;
                }
            }
            return flag;
        }

        /// <summary>
        /// Tells whether a container holds nothing worth keeping: a null or empty bag, or one whose
        /// single entry is iTotal or the count property named by the schema's COUNTNAMEID
        /// attribute. For example, a bag holding only SI_TOTAL returns true, so
        /// generateContainerTag drops the container from its parent.
        /// </summary>
        private bool IsOnlyCountPropertyOrEmpty(PropertyBag nestedPropBag, XSDElement propMetaData)
        {
            if (nestedPropBag == null)
                return true;
            if (nestedPropBag.Count < 1)
                return true;
            if (nestedPropBag.Count > 1)
                return false;
            // Reached only with exactly one entry, so the first MoveNext always succeeds.
            IEnumerator iter = nestedPropBag.GetEnumerator();
            iter.MoveNext();
            Property prop = (Property)iter.Current;

            int id = prop.ID;

            if (id == InfoObjectPropertyList.iTotal)
                return true;
            else
            {
                string countNameId = PluginMetaDataAttribute.GetFixedValue(propMetaData.Type.Attributes, Constants.Attribute.COUNTNAMEID_ID);
                if (countNameId == null)
                    return false;
                int countId = IDHelper.object2Integer(countNameId);
                return id == countId;
            }
        }

        /// <summary>
        /// These predicates classify an element by how its schema type derives from the InfoObject
        /// base types. generateSimpleTag and generateCollectionTag use them to pick between id
        /// resolution, alias resolution, binary encoding and enum naming.
        /// </summary>
        private static bool IsIdProperty(XSDElement propMetaDataInfo)
        {
            return propMetaDataInfo.Type.IsDerivedFrom(XSDType.ID_PROPERTY_ID);
        }
        private static bool IsGuidProperty(XSDElement propMetaDataInfo)
        {
            return propMetaDataInfo.Type.IsDerivedFrom(XSDType.GUID_PROPERTY_ID);
        }
        private static bool IsAliasIdProperty(XSDElement propMetaDataInfo)
        {
            return propMetaDataInfo.Type.IsDerivedFrom(XSDType.ALIAS_ID_PROPERTY_ID);
        }
        private static bool IsBinaryProperty(XSDElement propMetaDataInfo)
        {
            return propMetaDataInfo.Type.IsDerivedFrom(XSDType.BINARY_PROPERTY_ID);
        }
        private static bool IsEnumProperty(XSDElement propMetaDataInfo)
        {
            return propMetaDataInfo.Type.IsEnumeration;
        }

        /// <summary>
        /// Turns a stored enum value into its item name. An int is looked up directly, and a
        /// numeric string such as "3" is parsed first. A non-numeric string is taken to be a name
        /// already and is only checked against the enum before being returned unchanged.
        /// </summary>
        private string GetEnumItemName(XSDElement propMetaDataInfo,
                            Object propValue)
        {
            XSDType type = propMetaDataInfo.Type;
            if (type == null)
                return null;

            int value = -1;
            if (propValue is int)
                value = (int)propValue;
            else
            {
                String valStr = propValue.ToString();
                try
                {
                    value = Int32.Parse(valStr);
                }
                catch (System.FormatException)
                {
                    //If "valStr" is a (non-numeric) string, then it is already an enumerated name value, just return
                    type.GetEnumItemValue(valStr); //this call is just for validation, whether the itemName is valid or not, if it doesn't throw exception, then it is indeed valid name
                    return valStr;
                }
            }
            return type.GetEnumItemName(value);
        }

        /// <summary>
        /// Without strict export the raw stored value is written, escaped. In strict mode the
        /// resolver maps the property to a CUID, and the CUID is added to the dependency set when
        /// dependencies are exported; that CUID is not escaped.
        /// </summary>
        private string GetIdProperty(Property idProp)
        {
            if (!XMLOptions.isExportStrict(m_options))
            {
                Object cuidVal = idProp.Value;
                return ProcessString(cuidVal.ToString());
            }

            // Handle cuid dependency
            string depCuid = relations.getCuid(idProp);
            if (XMLOptions.isExportDependencies(m_options))
                m_dependencies.Add(depCuid);
            return depCuid;
        }

        /// <summary>
        /// The same split as GetIdProperty, except that strict mode resolves an alias CUID and
        /// never records a dependency. Both paths escape the value.
        /// </summary>
        private void WriteAliasIdProperty(Property idProp)
        {
            if (!XMLOptions.isExportStrict(m_options))
            {
                Object cuidVal = idProp.Value;
                WriteValueProcessString(cuidVal);
            }
            else
                WriteValueProcessString(relations.getAliasCuid(idProp));
        }

        /// <summary>
        /// A null bag happens for processing elements when the object has no processing info. A
        /// suppressed element is deleted so that it does not resurface in CustomProperties.
        /// </summary>
        private void generateInfo(XSDElement propMetaDataInfo, PropertyBag propBag)
        {
            if (propBag == null)
                return;

            if (!IsToBeExported(propMetaDataInfo, propBag))
                deleteProperty(propMetaDataInfo, propBag);
            else
                generateTag(propMetaDataInfo, propBag);
        }

        /// <summary>
        /// The schema type, not the stored property, decides between container and simple handling,
        /// so a container element is routed to the container writers even when the stored value is
        /// simple.
        /// </summary>
        private void generateTag(XSDElement propMetaDataInfo, PropertyBag propBag)
        {
            // Generate xml tag propMetaDataInfo type property from the propBag
            if (propMetaDataInfo.Type.IsContainer)
                if (isBitCollection(propMetaDataInfo)) // a bit collection is a container but all its subproperties are simple types
                    generateBitCollectionTag(propMetaDataInfo, propBag);
                else // for a simple container always call generateContainerTag()
                    generateContainerTag(propMetaDataInfo, propBag);
            else
            {
                Property prop = GetProperty(propBag, propMetaDataInfo);
                generateSimpleTag(propMetaDataInfo, propBag, prop, false);
            }
        }

        /// <summary>
        /// Writes one simple element. The property is deleted from its bag first, so it counts as
        /// consumed even if no tag follows. A missing property writes a default-valued placeholder
        /// only when required. Ids and alias ids are resolved, and other values are converted by
        /// schema type before being written.
        /// </summary>
        private void generateSimpleTag(XSDElement propMetaDataInfo, PropertyBag parentBag, Property prop, bool isTrimNum)
        {
            string propName = propMetaDataInfo.GetQualifiedName(m_defnSpace);
            XSDType propMetaData = propMetaDataInfo.Type;
            object propValue = null;
            object hashValue = null;
            string attrName = propMetaData.PropertyName;
            bool writeEnd = true;
            if (prop != null)
                parentBag.delete(prop.ID);

            if (prop == null)
            {
                if (propMetaDataInfo.MinOccurs == 0)
                    return;
                if (isTrimNum)
                    attrName = TrimNumFromName(attrName);

                WritePropertyElementTag(propName, 0, attrName);
                propValue = SetNullValue(propMetaData);
                WriteValue(propValue);
            }
            else if (IsIdProperty(propMetaDataInfo))
            {
                string cuid = GetIdProperty(prop);
                // An empty resolved CUID writes neither an opening nor a closing tag, so the
                // element is left out completely.
                if (cuid.Length > 0)
                {
                    WritePropertyElementTag(propName, 0, attrName);
                    WriteValue(cuid);
                }
                else
                    writeEnd = false;
            }
            else if (IsAliasIdProperty(propMetaDataInfo))
            {
                WritePropertyElementTag(propName, 0, attrName);
                WriteAliasIdProperty(prop);
            }
            else
            {
                propValue = prop.Value;

                if (propValue == null)
                {
                    if (propMetaDataInfo.MinOccurs == 0)
                        return;
                    propValue = SetNullValue(propMetaData);
                }

                if (isTrimNum)
                    attrName = TrimNumFromName(attrName);

                // Enum values are converted to item names before the type-specific conversion, so
                // an enum derived from string is then escaped like any string.
                if (IsEnumProperty(propMetaDataInfo))
                    propValue = GetEnumItemName(propMetaDataInfo, propValue);

                // Flags fixed in the schema's FLAGS attribute are removed from the stored flags
                // before the tag is written.
                int flags = calculateFlagsFromAttribute(prop.Flags, propMetaData.Attributes);
                WritePropertyElementTag(propName, flags, attrName);

                // When bit 0x800000 remains, which convertFromPropertiesToPropBag treats as
                // marking a decrypted secret, the type's null value is written instead, for
                // example "" for a string or "0" for an integer.
                if ((flags & 0x800000) != 0)
                    propValue = SetNullValue(propMetaData);
                else if (propMetaData.IsDerivedFrom(XSDType.INTEGER))
                    propValue = ProcessInteger(propValue);
                else if (propMetaData.IsDerivedFrom(XSDType.DATETIME))
                    propValue = ProcessDateTime(propValue);
                else if (propMetaData.IsDerivedFrom(XSDType.BOOLEAN))
                    propValue = ProcessBoolean(propValue);
                else if (propMetaData.IsDerivedFrom(XSDType.STRING))
                {
                    // Binary or base64-marked strings are written as base64 of the raw bytes, or
                    // of the UTF-8 bytes of a string. For example, "AB" becomes "QUI=".
                    if (IsBinaryProperty(propMetaDataInfo) || IsBase64Encoded(propMetaData.Attributes))
                    {
                        byte[] buffer;
                        if (propValue is byte[])
                            buffer = (byte[])propValue;
                        else
                            buffer = Encoding.UTF8.GetBytes((string)propValue);
                        propValue = System.Convert.ToBase64String(buffer);
                    }
                    else
                    {
                        // Only escaped strings keep a separate raw value for the digest. Every
                        // other conversion mirrors exactly the text written to the body.
                        hashValue = propValue;
                        propValue = ProcessString(propValue);
                    }
                }
                else if (propMetaData.IsDerivedFrom(XSDType.DOUBLE))
                    propValue = ProcessDouble(propValue);
                WriteValue(propValue, hashValue);

                //Handle processinfo.srcID dependency
                if (XMLOptions.isExportDependencies(m_options) && IsGuidProperty(propMetaDataInfo) && !propName.Equals(QualifiedName.ToString(m_ioPrefix, "Ruid")))
                    m_dependencies.Add(propValue.ToString());
            }

            if (writeEnd)
                WriteEnd(propName);
        }

        /// <summary>
        /// Handles schema containers that have no property of their own. Their children live
        /// directly in the main or processing bag. The tag is opened when the element is required
        /// or when at least one child property exists and is exported; non-exported children found
        /// while probing are deleted. Each child is then written from the bag its processing
        /// attribute selects.
        /// </summary>
        private void GeneratePlaceholderContainerTag(XSDElement propMetaDataInfo, PropertyBag infoPropBag, PropertyBag procPropBag)
        {
            // A null parentBag skips the read-only check, so only the schema's EXPORT attribute
            // decides for the placeholder itself.
            if (!IsToBeExported(propMetaDataInfo, null))
                return;
            XSDType type = propMetaDataInfo.Type;
            if (!type.IsContainer) // something is wrong.
                return;
            string containerTagName = propMetaDataInfo.GetQualifiedName(m_defnSpace);
            // generate the container tag if there is schema is mandatory or if it has sub-properties stored in the propBag
            bool generateContainerTag = false;
            if (propMetaDataInfo.MinOccurs > 0)
                generateContainerTag = true;
            else
                foreach (XSDElement subPropInfo in type)
                {
                    //Editing processingInfo property, select property bag: info or proc
                    PropertyBag propBag = (isProcessingPropertyFromAttribute(subPropInfo)) ? procPropBag : infoPropBag;

                    Property subProp = GetProperty(propBag, subPropInfo);
                    if (subProp != null)
                        if (!IsToBeExported(subPropInfo, propBag))
                            propBag.delete(subProp.ID);
                        else
                        {
                            generateContainerTag = true;
                            break; // breaks from the foreach
                        }
                }
            if (generateContainerTag)
            {
                WritePropertyElementTag(containerTagName, 0, "");

                foreach (XSDElement subPropInfo in type)
                {
                    //Special assignment of propBag, again revolving around processing properties
                    PropertyBag propBag = (isProcessingPropertyFromAttribute(subPropInfo)) ? procPropBag : infoPropBag;

                    Property subProp = GetProperty(propBag, subPropInfo);

                    if (!IsToBeExported(subPropInfo, propBag))
                    {
                        //If it is not null, delete it
                        if (subProp != null)
                            propBag.delete(subProp.ID);
                    }
                    else if (subPropInfo.PropertyName == null)
                    {
                        // A nested placeholder gets the bag chosen for it as its main bag and no
                        // processing bag, so its processing-flagged children look missing.
                        GeneratePlaceholderContainerTag(subPropInfo, propBag, null);
                    }
                    else if (subProp == null)
                    {
                        if (subPropInfo.MinOccurs > 0)
                        {
                            string name = subPropInfo.GetQualifiedName(m_defnSpace);
                            WritePropertyElementTag(name, 0, "");
                            Object out_value = SetNullValue(subPropInfo.Type);
                            WriteValue(out_value);
                            WriteEnd(name);
                        }
                    } //breaks the if-else
                    else //if(subProp != null)
                    {
                        if (isBitCollection(subPropInfo))
                            generateBitCollectionTag(subPropInfo, propBag);
                        else if (subProp.IsContainer)
                            this.generateContainerTag(subPropInfo, propBag);
                        else
                            generateSimpleTag(subPropInfo, propBag, subProp, false);
                    }
                }
                WriteEnd(containerTagName);
            }
        }

        /// <summary>
        /// Writes one container element. A type substitution is applied first when the schema names
        /// one. A missing property gives a placeholder, while an optional simple property is
        /// dropped. Files, Path, CustomData and CustomProperties types each have a dedicated
        /// writer, and other types walk their child elements. Afterwards the container is deleted
        /// from its parent when nothing but a count, or nothing at all, is left.
        /// </summary>
        private void generateContainerTag(XSDElement propMetaData,
                          PropertyBag parentBag)
        {
            string propName = propMetaData.GetQualifiedName(m_defnSpace);

            XSDType propMetaDataType = propMetaData.Type;

            PropertyBag attrPropBag = propMetaDataType.Attributes;

            Property prop = GetProperty(parentBag, propMetaData.PropertyName);

            //SubstituteType is now be restricted to be top-level type, thus further XSI:type for child element in the type substituted is unnecessary.
            //If a use case for an XSI:type for child element in a substitted type emerges, we can always add a XSI:type attribute to the element declaration.
            // Need substitute type now in order to customize normalized implementation
            //Adding new logic to replace the xsi:type by previous substitution logic using new XSE meta-data.
            string xsiTypeAttVal = null;
            // When the schema names a property holding a progid and that progid maps to a kind,
            // the element's type is replaced by the type with the same base in that kind's plugin
            // schema, and the name of the new type goes out as xsi:type.
            String kindForExt = getKindForExternalBaseType(attrPropBag, parentBag);
            if (kindForExt != null)
            {
                XSDType newType = findSubstitutionType(kindForExt, propMetaDataType.BaseType);
                if (newType != null)
                {
                    propMetaDataType = newType;
                    xsiTypeAttVal = propMetaDataType.GetQualifiedName(m_defnSpace);
                }
            }

            if (propMetaDataType == null)
                return;

            //A special handling is needed here since the data model is not totally normalized, ie., for just
            //the root node, this is the pattern:
            //<!-- Here we have a bag, but there are really no children nodes! -->
            //<cRpt:Report nameID="Data">
            //			<cRpt:Report nameID="SceData">  /

            //In such cases, the only difference between a simple property and container property is that the container has the nameID, so we check for that.
            if (prop == null || (!propMetaDataType.HasChildren && prop.IsContainer))
            {
                if (propMetaData.MinOccurs == 0)
                    return;
                WritePropertyElementTag(propName, 0, propMetaData.PropertyName);
                Object propValue = SetNullValue(propMetaDataType);
                WriteValue(propValue);
                WriteEnd(propName);
            }
            // If no data to write, just omit it.
            else if (!prop.IsContainer && propMetaData.MinOccurs == 0)
            {
                parentBag.delete(prop.ID);
            }
            else
            {
                PropertyBag nestedPropBag = null;
                if (prop != null)
                    nestedPropBag = prop.PropertyBag;

                if (propMetaDataType.HasChildren)
                {
                    int flags = calculateFlagsFromAttribute(prop.Flags, attrPropBag);
                    WritePropertyElementTag(propName, flags, IDHelper.idToName(prop.ID), xsiTypeAttVal);
                    // Each of these four types consumes the whole stored container, so it is
                    // deleted from the parent right after its dedicated writer has run.
                    if (propMetaDataType.ID == XSDType.FILES_ID)
                    {
                        generateFiles(nestedPropBag);
                        parentBag.delete(prop.ID);
                    }
                    else if (propMetaDataType.ID == XSDType.PATH_ID)
                    {
                        generatePath(nestedPropBag);
                        parentBag.delete(prop.ID);
                    }
                    else if (propMetaDataType.IsDerivedFrom(XSDType.CUSTOM_DATA_ID))
                    {
                        GenerateCustomData(propName, propMetaDataType, nestedPropBag);
                        parentBag.delete(prop.ID);
                    }
                    else if (propMetaDataType.IsDerivedFrom(XSDType.CUSTOM_PROPERTIES_ID))
                    {
                        GenerateCustomPropertyBag(nestedPropBag, false);
                        parentBag.delete(prop.ID);
                    }
                    else
                    {
                        foreach (XSDElement propMetaDataInfo in propMetaDataType)
                        {
                            if (!IsToBeExported(propMetaDataInfo, nestedPropBag))
                                parentBag.delete(prop.ID);
                            else if (IsCollection(propMetaDataType) && propMetaData.Type.IsContainer && propMetaDataInfo.MaxOccurs != 1)
                                generateCollectionTag(propMetaData, propMetaDataInfo, nestedPropBag /* child is part of parent xml tag */, propMetaDataType.IsDerivedFrom(XSDType.NONCOMPLIANT_COLLECTION_ID));
                            // for NonCompliantCollection, first item is allowed to begin from index 0, such as SI_FILE0 instead of SI_FILE1
                            else
                            {
                                Property property = GetProperty(nestedPropBag, propMetaDataInfo);
                                if (property == null)
                                {
                                    if (propMetaDataInfo.MinOccurs > 0)
                                    {
                                        string property_tag_name = propMetaDataInfo.GetQualifiedName(m_defnSpace);
                                        WritePropertyElementTag(property_tag_name, 0, propMetaDataInfo.PropertyName);
                                        Object property_value = SetNullValue(propMetaDataInfo.Type);
                                        WriteValue(property_value);
                                        WriteEnd(property_tag_name);
                                    }
                                }
                                else if (isBitCollection(propMetaDataInfo))// a bit collection is a container but all its subproperties are simple types
                                    generateBitCollectionTag(propMetaDataInfo, nestedPropBag);
                                else if (property.IsContainer) // for a simple container always call generateContainerTag()
                                    generateContainerTag(propMetaDataInfo, nestedPropBag);
                                else
                                    generateSimpleTag(propMetaDataInfo, nestedPropBag, property, false);
                            }
                        }
                    }
                    WriteEnd(propName);
                }
                else
                {
                    // A childless type stores its value on the container property itself. The
                    // value is escaped, and it is replaced by the type's null value when bit
                    // 0x800000 remains after the schema flags are removed.
                    int flags = calculateFlagsFromAttribute(prop.Flags, attrPropBag);
                    WritePropertyElementTag(propName, flags, IDHelper.idToName(prop.ID));
                    object val = prop.Value;
                    if ((flags & 0x800000) != 0)
                        val = SetNullValue(propMetaDataType);
                    WriteValueProcessString(val);
                    WriteEnd(propName);
                }
                // The container stays in the parent while it still holds unwritten children, so
                // the custom-property pass can still write them.
                if (prop != null && IsOnlyCountPropertyOrEmpty(nestedPropBag, propMetaData))
                    parentBag.delete(prop.ID);
            }
        }

        /// <summary>
        /// Writes the items of a collection, whose bag entries are named by the schema's
        /// ELEMENTBASEID followed by a number. A compliant collection reads indices 1 to the count
        /// property, for example names ending 1, 2 and 3 for a count of 3. A non-compliant one
        /// starts at 0 and continues until an index is missing. The loop also stops early at any
        /// missing index.
        /// </summary>
        private void generateCollectionTag(XSDElement propMetaData,
                           XSDElement childMetaData,
                           PropertyBag propBag /* This is already pointing to infoObject's children, e.g. SI_SCHEDULING_INFO for recurring. */,
                           bool isNonCompliant) //true for NonCompliantCollection as the baseType.
        {
            Set deleteIDs = new Set();

            int startIndex = 1;
            if (isNonCompliant)
                startIndex = 0; // for NonCompliantCollection, first item is allowed to begin from index 0, such as SI_FILE0 instead of SI_FILE1

            int stopIndex = Int32.MaxValue;
            if (isNonCompliant == false)
                stopIndex = getCollectionCount(propMetaData, propBag); // for NonCompliantCollection, do not depend on the SI_TOTAL

            string baseNodeId = PluginMetaDataAttribute.GetFixedValue(propMetaData.Type.Attributes, Constants.Attribute.ELEMENTBASEID_ID);//for child of collection, not include the count
            if (baseNodeId == null)
                baseNodeId = "";
            string childName = childMetaData.GetQualifiedName(m_defnSpace);

            for (int i = startIndex; i <= stopIndex; i++)
            {
                string childNodeId = baseNodeId + i; //Identifies child within collection with its number
                Property prop = null;
                try
                {
                    // A lookup of a missing name raises a COMException, which is the only way the
                    // loop learns that a non-compliant collection has ended.
                    prop = propBag[childNodeId];
                }
                catch (System.Runtime.InteropServices.COMException) // due to getItem() not have this child in the set
                {
                    break; //for NonCompliantCollection, does not know how many children, so just break out when encounter the first child that does not exist
                }

                WriteStart(childName);
                if (!prop.IsContainer)
                {
                    if (IsIdProperty(childMetaData))
                        WriteValue(GetIdProperty(prop));
                    else
                    {
                        object val = prop.Value;
                        WriteValueProcessString(val);
                        //Add this property to the dependency if it hasn't been already added
                        if ((XMLOptions.isExportDependencies(m_options)) && IsGuidProperty(childMetaData))
                            m_dependencies.Add(val.ToString());
                    }
                    // Simple items are collected and deleted after the loop, so the lookups by
                    // name are not disturbed while the loop runs.
                    deleteIDs.Add(prop.ID); //Delete this child after its count property is also deleted
                }
                else
                {
                    PropertyBag childBag = prop.PropertyBag;
                    foreach (XSDElement childPropMetaData in childMetaData.Type)
                        generateTag(childPropMetaData, childBag);

                    // A container item is deleted only when generateTag has consumed all of its
                    // properties; anything left stays for later passes.
                    if (childBag.isEmpty())
                        deleteIDs.Add(prop.ID);
                }
                WriteEnd(childName);
            } //End For Loop

            deleteProperties(propBag, deleteIDs);
        }

        /// <summary>
        /// Expands an integer bit mask into one child element per enum value whose bits are all
        /// set. For example, a selection of 5 with enum values 1, 2 and 4 writes the names for 1
        /// and 4. An enum value of 0 always matches. The schema must have exactly one enum child
        /// element, and any other shape throws InvalidXSDException.
        /// </summary>
        private void generateBitCollectionTag(XSDElement propMetaData, PropertyBag parentBag)
        {
            Property prop = GetProperty(parentBag, propMetaData.PropertyName);
            if (prop == null)
                return;
            string propName = propMetaData.GetQualifiedName(m_defnSpace);
            WriteStart(propName);

            IEnumerator iter = propMetaData.Type.GetEnumerator();
            if (!iter.MoveNext())
            {
                LOG.Error("generateBitCollectionTag: expected one item in the sequence", null);
                throw new XSDException.InvalidXSDException();
            }
            XSDElement childMetaDataInfo = (XSDElement)iter.Current;
            if (iter.MoveNext())
            {
                LOG.Error("generateBitCollectionTag: expected only one item in the sequence", null);
                throw new XSDException.InvalidXSDException();
            }

            XSDType childType = childMetaDataInfo.Type;
            if (!childType.IsEnumeration)
            {
                LOG.Error("generateBitCollectionTag: expected enum", null);
                throw new XSDException.InvalidXSDException();
            }
            string childName = childMetaDataInfo.GetQualifiedName(m_defnSpace);

            int selection = prop.Int;
            foreach (int value in childType.EnumValues)
                if ((selection & value) == value)
                {
                    WriteStart(childName);
                    WriteValue(childType.GetEnumItemName(value));
                    WriteEnd(childName);
                }

            parentBag.delete(prop.ID);
            WriteEnd(propName);
        }

        /// <summary>
        /// The item count comes from total_i unless the schema's COUNTNAMEID attribute names
        /// another property. The count property must be present in the bag for GetInt to supply it.
        /// </summary>
        private int getCollectionCount(XSDElement propMetaData, PropertyBag propBag)
        {
            int cNameId = InfoObjectPropertyList.total_i;

            string cNameIdValue = PluginMetaDataAttribute.GetFixedValue(propMetaData.Type.Attributes, Constants.Attribute.COUNTNAMEID_ID);
            if (cNameIdValue != null)
                cNameId = IDHelper.nameToID(cNameIdValue);
            return propBag.GetInt(cNameId);
        }

        //UploadHandler makes incorrect assumptions: because File element is virtual, has a minoccur of 0 (no path), so it is sometimes written out as empty instead of the path
        private void convertProcessingFiles(PropertyBag processingBag, int infoObId)
        {
            if (XMLOptions.isExportAsCustom(m_options))
                return;

            if (processingBag != null)
            {
                PropertyBag fileBag = processingBag.GetPropertyBag(InfoObjectPropertyList.files_i);
                if (fileBag != null)
                {
                    string pathVal = fileBag.GetString(InfoObjectPropertyList.path_i);
                    if (pathVal != null)
                    {
                        int lastIndex = pathVal.LastIndexOf('/', pathVal.Length - 2);
                        string idString = pathVal.Substring(lastIndex + 1, pathVal.Length - 1 - (lastIndex + 1));
                        int pathId = Int32.Parse(idString);

                        processingBag.delete(InfoObjectPropertyList.files_i); //Replace it with Int Value, from a path

                        //If this id is no longer pointing to the same object, don't write it out as path
                        if (infoObId != pathId || !XMLOptions.isExportStrict(m_options))
                            processingBag.addItem(InfoObjectPropertyList.files_i, pathId, 0);
                    }
                    else
                    {
                        // A Files bag without a path is removed, so neither the schema walk nor
                        // the custom pass writes it.
                        processingBag.delete(InfoObjectPropertyList.files_i);
                    }
                }
            }
        }

        /// <summary>
        /// Collects the numbered file entries into FileValue slots. Names are 1-based, so SI_FILE2
        /// goes to slot 1. The Path element is written unless file export is on, then one File
        /// element with Name and Size per slot, and finally, with file export on, the file contents
        /// are streamed out.
        /// </summary>
        private void generateFiles(PropertyBag nestedPropBag)
        {
            // Without a file count there is nothing to size the slot array from, so the method
            // returns and writes nothing.
            Property prop_temp = nestedPropBag.getItem(InfoObjectPropertyList.numFiles_i);
            if (prop_temp == null)
                return;

            int numOfFiles = nestedPropBag.GetInt(InfoObjectPropertyList.numFiles_i);
            FileValue[] files = new FileValue[numOfFiles];
            for (int i = 0; i < files.Length; i++)
                files[i] = new FileValue();

            foreach (Property prop in nestedPropBag)
                // PathID disappears after exporting/importing published objects. Duplicate Path Name exists.
                //The Path part is skipped here, so that the path name is written out properly in the FileField later on.
                if (prop.ID != InfoObjectPropertyList.path_i && prop.ID != InfoObjectPropertyList.numFiles_i)
                {
                    string fileprop_name = IDHelper.idToName(prop.ID);
                    int ord = ParseNumberFromPropName(fileprop_name);
                    fileprop_name = TrimNumFromName(fileprop_name);

                    FileValue file_temp = files[ord - 1];
                    if (fileprop_name.Equals("SI_FILE")) file_temp.Name = prop.Value;
                    else if (fileprop_name.Equals("SI_VALUE")) file_temp.Size = prop.Value;
                } //End Foreach loop

            //Check to see if Path is supposed to exist, check XSD for it
            XSDElement pathDataEle = m_defnSpace.GetType(QualifiedName.ToString(m_ioPrefix, "Files")).GetDeclaredElement("Path");
            // The Path element is looked up by name in the InfoObject schema's Files type, so
            // whether to write it follows that schema's export rules.
            if (IsToBeExported(pathDataEle, nestedPropBag))
            {
                string pathDataEle_name = pathDataEle.PropertyName;
                Property pathDataEle_prop = GetProperty(nestedPropBag, pathDataEle_name);
                if (pathDataEle_prop == null)
                {
                    if (pathDataEle.MinOccurs > 0)
                        WritePropertyElementTag(pathDataEle.GetQualifiedName(m_defnSpace), pathDataEle_name);
                }
                else if (!FileExportOn)
                    generateSimpleTag(pathDataEle, nestedPropBag, pathDataEle_prop, false);
            }

            if (numOfFiles > 0)
            {
                // Write real file property
                for (int index = 0; index < files.Length; ++index)
                {
                    FileValue file_temp = files[index];
                    string file_ele_name = QualifiedName.ToString(m_ioPrefix, "File");
                    WriteStartNL(file_ele_name);

                    string prop_ele_name = QualifiedName.ToString(m_ioPrefix, "Name");
                    WritePropertyElementTag(prop_ele_name, 0, "SI_FILE");
                    WriteValue(ProcessString(file_temp.Name));
                    WriteEnd(prop_ele_name);

                    prop_ele_name = QualifiedName.ToString(m_ioPrefix, "Size");
                    WritePropertyElementTag(prop_ele_name, 0, "SI_VALUE");
                    WriteValue(ProcessInteger(file_temp.Size));
                    WriteEnd(prop_ele_name);
                    WriteEnd(file_ele_name);
                }
            }

            try
            {
                // Getting the actual file streams
                if (FileExportOn)
                {
                    //FRS- External extract part of the output
                    BrateviaCESDK.Properties rootProps = m_infoObject.Properties;
                    BrateviaCESDK.Properties fileProps = rootProps[InfoObjectPropertyList.files].Properties;

                    if (fileProps.Count > 1)
                    {
                        /** Streaming Implementation
                         * Note: Don't need this object to dispose explicitly. Disposal was 
                         * causing problems (only for files > 64 KB): NextChunk was being returned
                         * as null after the initial call to it */
                        BrateviaCESDK.Files cede_files = m_infoObject.Files;
                        if (cede_files != null)
                        {
                            for (int index = 0; index < cede_files.Count; index++)
                            {
                                // The SDK Files collection is 1-based, hence index + 1. The same
                                // position names the local file, together with the object's CUID.
                                BrateviaCESDK.File cede_file = cede_files[index + 1];
                                String newFileName = CrystalDecisions.Enterprise.Files.GetNthLocalFilename(m_infoObject.CUID, index + 1);

                                if (m_ZipOutput != null)
                                {
                                    //Add to the compressed archive
                                    m_ZipOutput.PutNextEntry(new ZipEntry(newFileName));

                                    //Feed the file buffer by buffer
                                    BrateviaCESDK.StreamingFile srcSfile = cede_file.StreamingFile;

                                    srcSfile.OpenFile();
                                    // The file is copied chunk by chunk until a null or empty
                                    // chunk is returned, so the whole file is never held in memory
                                    // at once.
                                    while (true)
                                    {
                                        byte[] buffer = (byte[])srcSfile.NextChunk;
                                        if (buffer == null || buffer.LongLength == 0)
                                            break;
                                        m_ZipOutput.Write(buffer, 0, buffer.Length);
                                    }
                                    m_ZipOutput.CloseEntry();

                                    srcSfile.CloseFile();
                                    /** End Of Streaming Code */
                                }
                                else
                                {
                                    //Extract to a file
                                    string fQPathName = m_fileLocation + newFileName;
                                    // The target directory is created from m_fileLocation before
                                    // copying. Directory.CreateDirectory does nothing when the
                                    // directory already exists.
                                    FileInfo fileLoc = new FileInfo(m_fileLocation);
                                    Directory.CreateDirectory(fileLoc.FullName);
                                    object fileNamePathObj = fQPathName;
                                    cede_file.CopyTo(ref fileNamePathObj);
                                }
                            } //End Writing loop
                        } //End of check of (cede_files != null)
                    } //End of if of (fileProps.Count > 1)
                } //End of check for FileExport option
            }

            catch (System.Runtime.InteropServices.COMException ce)
            {
                throw new XSDException.CESDKException(ce);
            }
        }

        /// <summary>
        /// Works like generateFiles for the folder path. Entries such as SI_FOLDER_NAME2 go to slot
        /// 1. Each slot is written as a PathFolder holding ObjectType, Name and Id, in that order.
        /// Unlike generateFiles, the folder count is read without first checking that it exists.
        /// </summary>
        private void generatePath(PropertyBag nestedPropBag)
        {
            int numOfFolders = nestedPropBag.GetInt(InfoObjectPropertyList.numFolders_i);
            PathValue[] paths = new PathValue[numOfFolders];

            for (int i = 0; i < paths.Length; i++)
                paths[i] = new PathValue();

            foreach (Property prop in nestedPropBag)
                // PathID disappears after exporting/importing published objects. Duplicate Path Name exists.
                if (prop.ID != InfoObjectPropertyList.numFolders_i)
                {
                    string pathprop_name = IDHelper.idToName(prop.ID);
                    int ord = ParseNumberFromPropName(pathprop_name);
                    pathprop_name = TrimNumFromName(pathprop_name);

                    PathValue path_temp = paths[ord - 1];
                    if (pathprop_name.Equals("SI_FOLDER_ID")) path_temp.FolderID = prop.Value;
                    else if (pathprop_name.Equals("SI_FOLDER_OBTYPE")) path_temp.FolderType = prop.Value;
                    else if (pathprop_name.Equals("SI_FOLDER_NAME")) path_temp.FolderName = prop.Value;
                }

            for (int i = 0; i < paths.Length; i++)
            {
                PathValue path_temp = paths[i];
                string path_folder_elem = QualifiedName.ToString(m_ioPrefix, "PathFolder");
                WriteStartNL(path_folder_elem);

                string path_prop_elem_name = QualifiedName.ToString(m_ioPrefix, "ObjectType");
                WritePropertyElementTag(path_prop_elem_name, 0, "SI_FOLDER_OBTYPE");
                WriteValue(ProcessInteger(path_temp.FolderType));
                WriteEnd(path_prop_elem_name);

                path_prop_elem_name = QualifiedName.ToString(m_ioPrefix, "Name");
                WritePropertyElementTag(path_prop_elem_name, 0, "SI_FOLDER_NAME");
                WriteValue(ProcessString(path_temp.FolderName));
                WriteEnd(path_prop_elem_name);

                path_prop_elem_name = QualifiedName.ToString(m_ioPrefix, "Id");
                WritePropertyElementTag(path_prop_elem_name, 0, "SI_FOLDER_ID");
                WriteValue(ProcessInteger(path_temp.FolderID));
                WriteEnd(path_prop_elem_name);

                WriteEnd(path_folder_elem);

            }
        }

        private string ProcessDateTime(object theValue)
        {
            try
            {
                DateTime d;
                // A double is read as an OLE Automation date, in which 0.0 is the start of that
                // epoch and the fraction is the time of day. Any other type goes through
                // Convert.ToDateTime.
                if (theValue is DateTime)
                    d = (DateTime)theValue;
                else if (theValue is Double)
                    d = DateTime.FromOADate((Double)theValue);
                else
                    d = Convert.ToDateTime(theValue);

                // The time is written in UTC, marked by the 'Z'. For example, 7 Mar 2005 14:05:09
                // UTC gives "2005-03-07T14:05:09.000Z".
                return d.ToUniversalTime().ToString("yyyy-MM-dd\\THH:mm:ss.fffZ");
            }
            catch (System.Exception)
            {
                BiarEngine.writeWarn("processDateTime(): cannot format date object, writing default date", null);
                return "2000-01-01T00:00:00.000";
            }
        }

        /// <summary>
        /// Ints and shorts pass through unchanged, and other values are converted with
        /// Convert.ToInt32. For example, "42" becomes 42, and 2.5 becomes 2 because Convert rounds
        /// half to even. Only a FormatException falls back to 0, so overflow and cast failures
        /// propagate.
        /// </summary>
        private object ProcessInteger(object propValue)
        {
            if (propValue is int || propValue is short)
                return propValue;
            else //types like System.Object
            {
                try
                {
                    return Convert.ToInt32(propValue);
                }
                catch (System.FormatException)
                {
                    BiarEngine.writeWarn("processInteger(): value not an integer, writing default=0", null);
                    return 0;
                }
            }
        }

        /// <summary>
        /// Returns the lower-case text "true" or "false". Numbers convert by being non-zero, so 0
        /// gives "false", and strings must read True or False in any case. Any other string raises
        /// FormatException and gives "false".
        /// </summary>
        private object ProcessBoolean(object propValue)
        {
            if (!(propValue is bool))
            {
                try
                {
                    propValue = Convert.ToBoolean(propValue);
                }
                catch (System.FormatException)
                {
                    BiarEngine.writeWarn("processBoolean(): value not boolean or number, writing default=false", null);
                    propValue = false;
                }
            }
            return propValue.ToString().ToLower();
        }

        /// <summary>
        /// A double passes through. A DateTime becomes its OLE Automation number, and everything
        /// else is converted with the invariant culture, so "1.5" parses the same on every machine.
        /// Only a FormatException falls back to 0.0.
        /// </summary>
        private object ProcessDouble(object propValue)
        {
            // Changes done to avoid casting issues later
            //Consequtively, changes were needed to promote recognition where double notation
            //was used for min/max values, also outputting doubles should be Locale independent
            if (propValue is Double)
                return propValue;
            else
            {
                try
                {
                    if (propValue is DateTime)
                        return ((DateTime)propValue).ToOADate();
                    return System.Convert.ToDouble(propValue,CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                    BiarEngine.writeWarn("processDouble(): value not a double, writing default=0", null);
                    return 0.0;
                }
            }
        }

        /// <summary>
        /// Escapes &amp;, &lt;, &gt; and ", and writes each control character below 0x20 as a
        /// decimal reference such as "&amp;#9;". The apostrophe is left as it is. After each
        /// replacement the index skips past the inserted text, so the '&amp;' of a reference is not
        /// escaped again. For example, "a&amp;b" becomes "a&amp;amp;b" and scanning resumes at 'b'.
        /// </summary>
        private string ProcessString(object propValue)
        {
            StringBuilder buff = new StringBuilder(propValue.ToString());

            for (int i = 0; i < buff.Length; i++)
            {
                char chr = buff[i];

                if (chr == '&')
                {
                    buff.Replace(buff.ToString(i, (i + 1) - i), "&amp;", i, (i + 1) - i);
                    i += 4;
                }
                if (chr == '<')
                {
                    buff.Replace(buff.ToString(i, (i + 1) - i), "&lt;", i, (i + 1) - i);
                    i += 3;
                }
                if (chr == '>')
                {
                    buff.Replace(buff.ToString(i, (i + 1) - i), "&gt;", i, (i + 1) - i);
                    i += 3;
                }
                if (chr == '"')
                {
                    buff.Replace(buff.ToString(i, (i + 1) - i), "&quot;", i, (i + 1) - i);
                    i += 5;
                }
                if (chr < 0x20)
                {
                    string hex = "&#" + Convert.ToString((int)chr) + ";";
                    buff.Replace(buff.ToString(i, (i + 1) - i), hex, i, (i + 1) - i);
                    // A reference can be four or five characters long, for example "&#9;" or
                    // "&#13;", so the skip is taken from the built string.
                    i += hex.Length - 1;
                }
            }

            return buff.ToString();
        }

        /// <summary>
        /// Reads the trailing digits of a property name as an integer, for example 12 from
        /// "SI_FILE12". A name with no trailing digit leaves the number empty, and Int32.Parse then
        /// throws FormatException.
        /// </summary>
        private static int ParseNumberFromPropName(string propName)
        {
            int index = propName.Length;
            string substr = propName;

            StringBuilder number = new StringBuilder();
            char character = substr[index - 1];
            while (index > 0 && IsNumber(character))
            {
                number = new StringBuilder().Append(character).Append(number);

                substr = substr.Substring(0, index - 1);
                index = substr.Length;
                character = substr[index - 1];
            }
            return Int32.Parse(number.ToString());
        }

        /// <summary>
        /// The placeholder text used for required elements that have no value: "false" for
        /// booleans, "0" for integers, and an empty string for every other type.
        /// </summary>
        private static string SetNullValue(XSDType type)
        {
            if (type.IsDerivedFrom(XSDType.BOOLEAN))
                return "false";
            else if (type.IsDerivedFrom(XSDType.INTEGER))
                return "0";
            else
                return "";
        }

        /// <summary>
        /// Converts SDK properties into a PropertyBag recursively, keyed by the ID of each property
        /// name. Encrypted values are decrypted with the default encryption but keep their flags,
        /// so later writers can recognise them and write an empty value. Arrays flagged with
        /// 0x400000 are copied into byte arrays. A null collection returns null.
        /// </summary>
        private static PropertyBag convertFromPropertiesToPropBag(BrateviaCESDK.Properties props)
        {
            if (props == null) return null;
            PropertyBag bag = new PropertyBag();
            foreach (BrateviaCESDK.Property tempProp in props)
            {
                using (BrateviaCESDK.Property prop = tempProp)
                {
                    int name_id = IDHelper.nameToID(tempProp.Name);
                    if (tempProp.Container)
                    {
                        using (BrateviaCESDK.Properties subProps = tempProp.Properties)
                        {
                            PropertyBag subPropBag = convertFromPropertiesToPropBag(subProps);
                            bag.addItem(name_id, subPropBag, 0);
                        }
                    }
                    else
                    {
                        object propvalue = prop.Value;
                        if (((int)prop.Flags & 0x800000) != 0)
                        { //The value is encrypted, decrypt it
                            // The encrypter is attached to the bag the first time an encrypted
                            // value is met, and is reused for the rest of that bag.
                            if (bag.Encrypter == null)
                                bag.Encrypter = EncryptionFactory.DefaultEncryption;
                            propvalue = bag.Encrypter.decrypt(propvalue.ToString());
                        }
                        // Arrays of a type other than byte[] are copied element by element into a
                        // new byte[], so later base64 encoding in generateSimpleTag receives a
                        // byte[].
                        if (((int)prop.Flags & 0x400000) != 0 && propvalue is System.Array && !(propvalue is byte[]))
                        {
                            System.Array val = (System.Array)propvalue;
                            byte[] bvalue = new byte[val.Length];
                            val.CopyTo(bvalue, 0);
                            propvalue = bvalue;
                        }
                        bag.addItem(name_id, propvalue, (int)prop.Flags);
                    }
                }
            }
            return bag;
        }

        /// <summary>
        /// The schema attribute names a property of the object whose value is a progid. The
        /// resolver maps that progid to a kind. No attribute, or no mapping, returns null and
        /// leaves the type unchanged.
        /// </summary>
        private string getKindForExternalBaseType(PropertyBag attrProps, PropertyBag objectPropertyBag)
        {
            String substtype_prop_val = PluginMetaDataAttribute.GetFixedValue(attrProps, Constants.Attribute.SUBSTTYPE_PROP_ID);
            if (substtype_prop_val == null)
                return null;

            //Get the corresponding object name and it's kind for the substtype_prop_name
            string objName = objectPropertyBag.GetString(IDHelper.define(substtype_prop_val)); /*progId*/
            String kindForExternal = relations.getKindForProgid(objName);
            if (kindForExternal != null)
                return kindForExternal;
            else //if no external level type is found, may be it is some XI 3.x plugin for which this logic is no longer required.
                return null;
        }

        /// <summary>
        /// Loads the plugin schema for the kind, falling back to the generic type, and returns the
        /// first element type that is == to baseType. When nothing matches, the caller keeps its
        /// original type and writes no xsi:type.
        /// </summary>
        private XSDType findSubstitutionType(string kindForExt, XSDType baseType)
        {
            XSDType type = getPluginMetaData(kindForExt);

            foreach (XSDElement prop_meta_data in type)
                if (prop_meta_data.Type == baseType)
                    return prop_meta_data.Type;

            //No substitution candidate found
            return null;
        }

        /// <summary>
        /// Clears the bits fixed in the schema's FLAGS attribute. For example, flags 6 with the
        /// attribute "2" gives 6 &amp; ~2 = 4. Without the attribute the flags are returned
        /// unchanged.
        /// </summary>
        private static int calculateFlagsFromAttribute(int flags, PropertyBag attrPropBag)
        {
            string flagsValue = PluginMetaDataAttribute.GetFixedValue(attrPropBag, Constants.Attribute.FLAGS_ID);
            if (flagsValue == null)
                return flags;
            return flags & (~(int.Parse(flagsValue)));
        }

        /// <summary>
        /// Walks the base-type chain and counts only base types declared in the InfoObject schema,
        /// so a plugin type that reuses one of these IDs is not taken for a collection.
        /// </summary>
        private static bool IsCollection(XSDType type)
        {
            for (XSDType current = type.BaseType; current != null; current = current.BaseType)
            {
                int baseTypeId = current.ID;
                //used to distinguish it from a specific infoObject plugin type
                if (current.DeclaringXSD.Kind.Equals("InfoObject"))
                    if (baseTypeId == XSDType.COLLECTION_ID || baseTypeId == XSDType.RELATION_ID || baseTypeId == XSDType.GUID_COLLECTION_ID || baseTypeId == XSDType.COMPLEX_COLLECTION_ID || baseTypeId == XSDType.NONCOMPLIANT_COLLECTION_ID || baseTypeId == XSDType.LEGACY_COLLECTION_ID)
                        return true;
            }
            return false;
        }

        private static bool isBitCollection(XSDElement propMetaDataInfo)
        {
            return propMetaDataInfo.Type.IsDerivedFrom(XSDType.BIT_COLLECTION_ID);
        }

        /// <summary>
        /// The fixed boolean PROCESSING attribute, defaulting to false, selects the processing bag
        /// instead of the main bag for an element.
        /// </summary>
        private static bool isProcessingPropertyFromAttribute(XSDElement propMetaDataInfo)
        {
            return PluginMetaDataAttribute.GetFixedValueBoolean(propMetaDataInfo.Type.Attributes, Constants.Attribute.PROCESSING_ID, false);
        }

        private static bool IsNeccessary(PropertyBag constraints)
        {
            if (constraints != null)
            {
                Property minOccurs = constraints.getItem(Constants.Attribute.MINOCCURS_ID);
                if (minOccurs != null)
                {
                    String value = (String)minOccurs.Value;
                    if (value.Equals("0"))
                        return false;
                }
            }
            return true;
        }
        private static bool IsBase64Encoded(PropertyBag attrPropBag)
        {
            return PluginMetaDataAttribute.GetFixedValueBoolean(attrPropBag, Constants.Attribute.BASE64ENCODED_ID, false);
        }

        /// <summary>
        /// A missing or empty property name, or a null bag, yields null. Schema elements without a
        /// name therefore always look absent, and processing elements look absent when there is no
        /// processing bag.
        /// </summary>
        private static Property GetProperty(PropertyBag propBag, XSDElement element) { return GetProperty(propBag, element.PropertyName); }
        private static Property GetProperty(PropertyBag propBag, string nameInDB)
        {
            if (nameInDB == null || nameInDB.Equals(String.Empty) || propBag == null) return null;
            return propBag.getItem(nameInDB);
        }

        /** Omit Historical plugin ID suffixes **/
        internal static string TrimNumFromName(string name)
        {
            // Strips the trailing digits from a name, so "SI_FILE3" becomes "SI_FILE", while a
            // name that ends in a letter is returned as it is.
            string tempName = name;
            int length = name.Length;
            char character = name[length - 1];

            while (length > 0 && IsNumber(character))
            {
                tempName = tempName.Substring(0, (length - 1));
                length = tempName.Length;
                character = tempName[length - 1];
            }
            if (length == 0)
                return name;
            return tempName;
        }

        internal static bool ContainsNumber(string name)
        {
            // Once a digit has been seen, later characters are no longer examined, so "SI_TOTAL"
            // gives false and "A1B" gives true.
            bool number = false;
            int length = name.Length;
            for (int index = 0; index < length; ++index)
                if (!number)
                {
                    char character = name[index];
                    number = IsNumber(character);
                }
            return number;
        }

        internal static bool IsNumber(char character)
        {
            // Only the ASCII digits 0 to 9 count. Other Unicode digits are not treated as numbers.
            return (character >= (char)0x30) && (character <= 0x39);
        }

        private static bool Compare(string a, string b)
        {
            return string.Compare(a, b, true) == 0;
        }

        /// <summary>
        /// Loads the schema version that best matches the kind and the requested major version. A
        /// kind with no schema, or an unknown kind, falls back to the generic InfoObject type, so
        /// the export can go on with generic handling.
        /// </summary>
        private XSDType getPluginMetaData(string kind)
        {
            XSDType res;
            try
            {
                res = m_defnSpace.EnsurePluginXSD(kind, selectVersion(kind)).PluginType;
            }
            catch (XSDException.XSDNotFoundException)
            {
                res = getGenericMetaData();//For both cases return the generic infoobject.
            }
            catch (XSDException.UnknownKindException)
            {
                res = getGenericMetaData();//For both cases return the generic infoobject.
            }
            return res;
        }
        /// <summary>
        /// The GenericInfoObject type, under the prefix that the InfoObject schema has here.
        /// </summary>
        private XSDType getGenericMetaData()
        {
            // The InfoObject schema is loaded first, so that its prefix can be looked up and the
            // generic type is resolved under that prefix.
            getPluginMetaData("InfoObject"); //check whether the whole set of xsds loaded is valid
            return m_defnSpace.GetType(QualifiedName.ToString(m_defnSpace.GetPrefixForXSD(m_defnSpace.GetPluginXSD("InfoObject")), Constants.Type.GENERIC_INFOOBJECT));
        }
        /// <summary>
        /// The object's Kind is read through COM, so a COM failure is wrapped as CESDKException
        /// like the other SDK errors in this class.
        /// </summary>
        private XSDType getPluginMetaData(BrateviaCESDK.InfoObject obj)
        {
            try
            {
                return getPluginMetaData(obj.Kind);
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                throw new XSDException.CESDKException(e);
            }
        }
        /// <summary>
        /// Throws XSDNotFoundException when no schema version of the kind exists for the major
        /// version. getPluginMetaData catches it and falls back, while the security rights lookup
        /// does not.
        /// </summary>
        private XSDVersion selectVersion(string kind)
        {
            XSDVersion version = m_defnSpace.Manager.GetBestOfRelease(kind, m_majorVersion);
            if (version == null)
                throw new XSDException.XSDNotFoundException(kind, m_majorVersion.ToString());
            return version;
        }

        //Start Member Decls

        private BrateviaCESDK.InfoObject m_infoObject;
        /// <summary>
        /// Resolves CUIDs, alias CUIDs, relation names, object kinds and progids for this export,
        /// and records the exported object at construction.
        /// </summary>
        private RelationResolver relations;

        private StringBuilder m_baOut;
        private StringBuilder m_Header; //Header content - needed because we don't know the md5Hash yet

        /// <summary>
        /// Writes into m_baOut. It is closed at the end of Generate, after which no more body text
        /// can be added.
        /// </summary>
        private StringWriter m_writer;

        private BiarOptions m_options;
        private string m_fileLocation;
        private ZipOutputStream m_ZipOutput;
        /// <summary>
        /// Owned by the caller and only added to here: CUIDs from strict id resolution, and GUID
        /// values when dependency export is on.
        /// </summary>
        private Set m_dependencies;

        /// <summary>
        /// Filled only when the hash option is set, and closed in WriteHeader together with
        /// m_digestWriter.
        /// </summary>
        private MemoryStream m_digestOutput; //redirecting output for the purpose of generating message digest
        private StreamWriter m_digestWriter;

        /// <summary>
        /// Both bags are consumed destructively: every writer deletes what it has written, and what
        /// remains becomes CustomProperties. The processing bag can be null.
        /// </summary>
        private PropertyBag m_infoObjectPropBag;
        private PropertyBag m_processingPropBag;

        private DefinitionSpace m_defnSpace;
        private byte m_majorVersion;
        /// <summary>
        /// Set at the start of Generate; every core element name built elsewhere in this class
        /// depends on it.
        /// </summary>
        private String m_ioPrefix;
    }
}//end of namespace
