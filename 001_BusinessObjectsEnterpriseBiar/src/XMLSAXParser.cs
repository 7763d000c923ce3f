/*
 * Turns an XML stream of info objects into property bags, driven as a SAX-style handler.
 * startElement first applies any xmlns: declarations and then pushes one XMLElementContent for
 * each element, resolving its XSD definition from the parent's type through the DefinitionSpace.
 * characters appends text to the top node. endElement pops the node, feeds it to the hash check
 * and folds it into the parent's bag via AddToParentPropertyBag, which dispatches on the XSD root
 * type to typed handlers. Results accumulate in one XMLImportInfoObjects, whose last entry is the
 * current info object; IDs, aliases and relations are registered with the RelationResolver.
 */
namespace BusinessObjects.Enterprise.Biar {
    using System;
    using System.IO;
    using System.Xml;
    using System.Collections;
    using BusinessObjects.Foundation.Logging;
    using BusinessObjects.Enterprise.Biar.Support;
    using BusinessObjects.Enterprise.Lib.Properties;
    using BusinessObjects.Enterprise.Lib.Encryption;
    using System.Globalization;
    using System.Text;
    internal class XMLSAXParser : XmlSaxDefaultHandler
    {

        private static readonly ILogger LOG = LoggerManager.GetLogger(typeof(XMLSAXParser));
        /// <summary>
        /// Case-insensitive match against bool.TrueString, so "true" and "TRUE" both pass; a null
        /// value compares unequal and gives false.
        /// </summary>
        private static bool IsTrue(string value)
        {
            return string.Compare(bool.TrueString, value, true) == 0;
        }
        /// <summary>
        /// Same check against bool.FalseString; a missing (null) attribute is not false, which is
        /// why an absent "import" attribute still imports.
        /// </summary>
        private static bool IsFalse(string value)
        {
            return string.Compare(bool.FalseString, value, true) == 0;
        }

        /// <summary>
        /// Holds one entry per root info object; handlers always write into the last entry, so
        /// results depend on the order in which root elements close.
        /// </summary>
        internal virtual XMLImportInfoObjects InfoObjectPropertiesHolder
        {
            get { return m_infoObjectProperties; }
        }
        private XSDManager m_xsdMgr;
        private DefinitionSpace m_defnSpace;
        private RelationResolver m_relations;
        /// <summary>
        /// Set when the InfoObjects wrapper opens and cleared when it closes; outside it, once the
        /// prefix is known, start elements only process namespace declarations.
        /// </summary>
        private bool m_isInsideInfoObjects = false;
        private string m_pluginType;
        private BiarOptions m_options;
        /// <summary>
        /// Taken from the root element's "key" attribute and checked against the collected element
        /// text when that root element closes.
        /// </summary>
        private string m_currentHash = null;
        /// <summary>
        /// Optional map from parameter name to replacement text; when null, element text is always
        /// used as written.
        /// </summary>
        private IDictionary m_useParameters;
        private XMLImportInfoObjects m_infoObjectProperties;
        /// <summary>
        /// One node per open element below the InfoObjects wrapper; a count of 1 means only the
        /// root info object element is open.
        /// </summary>
        private Stack m_nodes;
        /// <summary>
        /// Depths of m_nodes at which a definition scope was pushed for a namespace declaration,
        /// stored as boxed ints so endElement can pop the scope when the stack returns to that
        /// depth.
        /// </summary>
        private Stack m_storedPops;
        /// <summary>
        /// Prefix bound to the XSD whose Kind is "InfoObject"; re-derived from the outer scope
        /// whenever a pushed definition scope is popped.
        /// </summary>
        private string m_ioPrefix;
        /// <summary>
        /// Format provider passed to DateTime.Parse in the date and double handlers; its full
        /// pattern describes a date, a literal T, the time and milliseconds.
        /// </summary>
        private static DateTimeFormatInfo s_dtFormat;
        /// <summary>
        /// Declaration of the InfoObject element inside the InfoObjects type; each root node is
        /// built on it so its children resolve against that declaration.
        /// </summary>
        private XSDElement m_ioElement;

        internal DefinitionSpace DefinitionSpace
        {
            get { return m_defnSpace; }
        }

        static XMLSAXParser()
        {
            s_dtFormat = new DateTimeFormatInfo();
            s_dtFormat.FullDateTimePattern = "yyyy-MM-dd\\THH:mm:ss.fff";
        }


        /// <summary>
        /// The definition space is created here from the XSD manager and starts empty; plugin XSDs
        /// are added to it as namespace declarations are met during parsing.
        /// </summary>
        internal XMLSAXParser(XSDManager xsdMgr, RelationResolver rel, IDictionary useParameters, BiarOptions options)
        {
            m_xsdMgr = xsdMgr;
            m_defnSpace = new DefinitionSpace(m_xsdMgr);
            m_relations = rel;
            m_options = options;
            m_nodes = new Stack();
            m_infoObjectProperties = new XMLImportInfoObjects(m_options);
            m_useParameters = useParameters;
            m_storedPops = new Stack();
        }




        public override void startElement(string namespaceURI, string sElementName, string qElementName, SaxAttributesSupport attrs)
        {
            // Falls back to the qualified name when the parser supplies no local name.
            string localName = sElementName;
            if (localName.Equals(""))
                localName = qElementName;

            // Runs before the wrapper check so that a namespace declared on the InfoObjects
            // element itself sets m_ioPrefix in time for the comparison below.
            ProcessPrefixMap(attrs);

            if (!m_isInsideInfoObjects && m_ioPrefix != null)
            {
                // The wrapper name is compared with the current info-object prefix applied; any
                // other element before the wrapper is ignored and nothing is pushed.
                if (localName.Equals(QualifiedName.ToString(m_ioPrefix, "InfoObjects")))
                {
                    m_isInsideInfoObjects = true;
                    m_ioElement = m_defnSpace.GetType(QualifiedName.ToString(m_ioPrefix, "InfoObjects")).GetDeclaredElement("InfoObject");
                }
                return;
            }
            // Without attributes nothing is pushed for this element.
            if (attrs == null)
                return;

            // An empty stack means this is a root info object element: its xsi:type picks the
            // plugin type and its key is kept for the hash check at its end.
            if (m_nodes.Count == 0)
            {
                // Entering the root element
                LOG.AssertNotNull(m_ioPrefix, "InfoObject namespace is not mapped to a prefix.");

                string type = attrs.GetValue("xsi:type");
                m_currentHash = attrs.GetValue("key");
                if (type != null)
                {
                    // Only the local part of xsi:type is registered as the plugin type, which also
                    // adds a new entry to the holder for this info object.
                    m_pluginType = new QualifiedName(type).LocalName;
                    // Unknown plugin types fall back to the generic info object type, so a root
                    // element still gets a type to resolve children against.
                    XSDType typeInfo = GetPluginMetaDataInfo(type);
                    m_nodes.Push(new XMLElementContent(m_ioElement, GetPBagFromAttributes(attrs), typeInfo));
                    m_infoObjectProperties.add(m_pluginType);
                }
                else {
                    LOG.Error("startElement(): couldn't get xsi:type for " + localName, null);
                    throw new XmlException("No type was given for element " + localName);
                }
                return;
            }

            // Normal start element handling
            string xsdType = attrs.GetValue("xsi:type");
            // An empty xsi:type is treated the same as none, so the derived-type lookup below is
            // skipped.
            if (String.Empty.Equals(xsdType))
                xsdType = null;

            XMLElementContent parent = (XMLElementContent)m_nodes.Peek();
            XSDType parentTypeInfo = parent.Type;
            XMLElementContent node = null;

            // When the parent carries no type, no definition is looked up and a bare node is
            // pushed, so the child's subtree adds nothing.
            if (parent.Type != null)
            {
                if (parentTypeInfo.HasChildren == false)
                    throw new XmlException("Type info incomplete");

                // This gets the XSD definition of the element from the parent
                XSDElement element = null;
                // A missing type in the definition chain is handled the same as an element the
                // parent type does not declare.
                try
                {
                    element = parentTypeInfo.GetElement(localName, m_defnSpace);
                }
                catch (XSDException.MissingTypeInfoException)
                {
                }
                if (element == null)
                {
                    LOG.Warn("Element " + localName + " was not found in the parent type info.");

                    // Code added to support derived custom info classes (seems dumb, but whatever).. 
                    // probably a bad idea.
                    XSDType customParentType = null;
                    // Fallback for undeclared elements: if the element names a known type in
                    // xsi:type, a definition is synthesised under the parent type with that type;
                    // otherwise the element is skipped.
                    if (xsdType != null && ((customParentType = m_defnSpace.FindType(xsdType)) != null))
                    {
                        QualifiedName name = new QualifiedName(qElementName);
                        element = new XSDElement(parentTypeInfo, name.LocalName);
                        element.Type = customParentType;

                        // No derived type is passed here because the synthesised definition
                        // already carries the xsi:type.
                        node = new XMLElementContent(element, GetPBagFromAttributes(attrs), null);
                    }
                    else
                    {
                        // Skip dis element.
                        LOG.Warn("Skipping element " + localName);
                    }
                }
                else
                {
                    // Adds the XSD definition into the current node,
                    // and pushes it onto the stack
                    XSDType derivedClass = (xsdType == null) ? null : m_defnSpace.GetType(xsdType);
                    // Unlike the fallback above, GetType is used for the derived type, so an
                    // xsi:type here is looked up rather than searched for.
                    node = new XMLElementContent(element, GetPBagFromAttributes(attrs), derivedClass);
                }
            }

            // A bare node is pushed for skipped elements so that each element below the root still
            // gets one push and endElement's pop stays paired with it.
            if (node == null)
                node = new XMLElementContent();

            m_nodes.Push(node);
        }

        public override void endElement(string namespaceURI, string sElementName, string qElementName)
        {
            string localName = sElementName;
            if (localName.Equals(""))
                localName = qElementName;

            // IO failures during the end-of-element work are rethrown wrapped as XSD input/output
            // exceptions.
            try
            {
                if (m_isInsideInfoObjects)
                {
                    // An empty stack plus the wrapper's name means the InfoObjects element itself
                    // is closing.
                    if (m_nodes.Count == 0 && localName.Equals(QualifiedName.ToString(m_ioPrefix, "InfoObjects")))
                        // Just exited the infoobject, 
                        m_isInsideInfoObjects = false;
                    else if (m_nodes.Count == 1)
                    {
                        // The root element is closing: the hash built from its children's text is
                        // checked against its key attribute before the node is popped.
                        InfoObjectStructureHelper ih = m_infoObjectProperties.getHolder(m_infoObjectProperties.Count - 1);
                        ih.VerifyHash(localName, m_currentHash);

                        // Root element ending.. all done.
                        m_nodes.Pop();
                    }
                    else
                    {
                        // We are done with the current node
                        XMLElementContent node = (XMLElementContent)m_nodes.Pop();
                        // Each child's name and text are fed to the hash in closing order, before
                        // the node is merged into its parent.
                        InfoObjectStructureHelper ih = m_infoObjectProperties.getHolder(m_infoObjectProperties.Count - 1);
                        ih.AddElementForHash(localName, node.StringValue);
                        // Peeking after the pop yields the parent; nodes with no element
                        // definition, such as skipped elements, add nothing to it.
                        XMLElementContent parent = (XMLElementContent)m_nodes.Peek();

                        // It should have been added to the parent
                        if (node.ElementDefinition != null)
                            AddToParentPropertyBag(parent, node);
                    }
                    // Restores the definition scope opened by a namespace declaration. A
                    // declaration on the root element is met when the stack is empty, so depth 0
                    // is stored; popping the root brings the count back to 0, which pops that
                    // scope and recomputes m_ioPrefix from the outer scope.
                    if (m_storedPops.Count > 0 && ((int)m_storedPops.Peek() == m_nodes.Count))
                    {
                        m_storedPops.Pop();
                        m_defnSpace.Pop();
                        m_ioPrefix = m_defnSpace.GetPrefixForXSD(m_defnSpace.GetPluginXSD("InfoObject"));
                    }

                }
            }
            catch (IOException ioe)
            {
                throw new XSDException.InputOutputException(ioe);
            }
        }

        /// <summary>
        /// Only attributes whose full name starts with "xmlns:" are treated as declarations; a
        /// default namespace written as plain "xmlns" is not mapped.
        /// </summary>
        private void ProcessPrefixMap(SaxAttributesSupport attributes)
        {
            if (attributes == null)
                return;

            int attsLength = attributes.GetLength();
            for (int i = 0; i < attsLength; i++)
            {
                string qName = attributes.GetFullName(i);
                if (qName.StartsWith("xmlns:"))
                    StartPrefixMapping(qName.Substring("xmlns:".Length), attributes.GetValue(i));
            }
        }

        /// <summary>
        /// Only plugin namespace URIs are processed; any other URI is ignored.
        /// </summary>
        public void StartPrefixMapping(string prefix, string uri)
        {
            if (PluginNameSpaceURI.IsPluginNamespaceURI(uri))
            {
                try
                {
                    // Inside InfoObjects a new definition scope opens at most once per element: a
                    // second declaration on the same element finds its depth already on top of
                    // m_storedPops and reuses that scope.
                    if (m_isInsideInfoObjects && (m_storedPops.Count == 0 || ((int)m_storedPops.Peek()) < m_nodes.Count))
                    {
                        m_defnSpace.Push();
                        m_storedPops.Push(m_nodes.Count);
                    }
                    XSDFile xsd = m_defnSpace.AddPluginXSD(new PluginNameSpaceURI(uri), prefix);

                    // A declaration whose XSD is of kind InfoObject rebinds the info-object prefix
                    // used to recognise wrapper and generic types.
                    if ("InfoObject".Equals(xsd.Kind))
                        m_ioPrefix = prefix;
                }
                catch (XSDException.XSDNotFoundException e)
                {
                    // Ignore.. shoudn't happen.
                    LOG.Warn("Exception while attempting to load XSD: " + uri + '.', e);
                }
                catch (XSDException.UnknownKindException e)
                {
                    // Ignore.. shoudn't happen.
                    LOG.Warn("Exception while attempting to load XSD: " + uri + '.', e);
                }
            }
        }

        public override void characters(char[] buf, int offset, int len)
        {
            string str = new string(buf, offset, len);
            str.Replace("&amp;", "&");
            str.Replace("&lt;", "<");
            str.Replace("&gt;", ">");
            str.Replace("&quot;", "\"");

            // Text is collected only for nodes below the root element, and chunks are appended
            // because text, including whitespace between children, may arrive in several calls.
            if (m_nodes.Count > 1)
            {
                XMLElementContent node = (XMLElementContent)m_nodes.Peek();
                node.StringValue = node.StringValue + str;
            }
        }

        /// <summary>
        /// Adds a simple value to a numbered collection and returns its number, taken from the
        /// bag's size. A compliant collection starts at 1 and keeps a total entry, so with the
        /// total and item 1 present Count gives 2 next. A non-compliant collection has no total, so
        /// numbering starts at 0 and n items give key n.
        /// </summary>
        private int HandleSimpleNewCollection(PropertyBag parentBag, bool isNonCompliantCollection, XMLElementContent element)
        {
            int count = parentBag.Count;
            if (count == 0 && !isNonCompliantCollection)
                count = 1;

            if (!isNonCompliantCollection)
                parentBag.addItem(InfoObjectPropertyList.total_i, count, 0);

            string key = Convert.ToString(count);
            // A value that is not a simple type cannot be numbered this way and aborts the import.
            if (!HandleSimpleTypeElement(parentBag, key, element))
                throw new XSDException.ImportParsingException(new ArgumentNullException("Expecting simple type, found " + element.Type.GetQualifiedName(m_defnSpace)));

            return count;
        }

        /// <summary>
        /// When the element names a parameter and the parameter map holds a value for it, that
        /// value replaces the element's own text; otherwise the text is kept.
        /// </summary>
        private string GetElementStringValue(XMLElementContent element)
        {
            string elementValue = element.StringValue;
            if (m_useParameters != null)
            {
                string parameterName = element.Attributes.GetString(Constants.Attribute.USEPARAMETER_ID);
                if (parameterName != null)
                {
                    string parameterValue = (string)m_useParameters[parameterName];
                    if (parameterValue != null)
                        elementValue = parameterValue;
                }
            }
            return elementValue;
        }

        /// <summary>
        /// Dispatches on the root type's ID to the typed handlers and returns false when the
        /// element is not simple, letting the caller fall back to container or plain string
        /// handling. A null key becomes "0".
        /// </summary>
        private bool HandleSimpleTypeElement(PropertyBag parentBag, string elementNameID, XMLElementContent element)
        {
            string stringValue = GetElementStringValue(element);

            if (elementNameID == null)
                elementNameID = "0";

            int flags = GetFlagsFromElement(element);

            // The root type decides the storage form; derived types are handled as their root.
            XSDType rootType = element.Type.GetRootType();

            if (rootType != null)
            {
                int typeId = rootType.ID;
                if (typeId == XSDType.STRING_PROPERTY_ID || typeId == XSDType.GUID_PROPERTY_ID)
                {
                    HandleStringElement(parentBag, elementNameID, stringValue, flags, element);
                }
                else if (typeId == XSDType.DOUBLE_PROPERTY_ID)
                {
                    HandleDoubleElement(parentBag, elementNameID, stringValue, flags);
                }
                else if (typeId == XSDType.INTEGER_PROPERTY_ID ||
                    typeId == XSDType.SHORT_PROPERTY_ID ||
                    typeId == XSDType.LONG_PROPERTY_ID)
                {
                    HandleIntegerElement(parentBag, elementNameID, stringValue, flags);
                }
                else if (typeId == XSDType.BOOL_PROPERTY_ID)
                {
                    HandleBooleanElement(parentBag, elementNameID, stringValue, flags);
                }
                else if (typeId == XSDType.DATETIME_PROPERTY_ID)
                {
                    HandleDateTimeElement(parentBag, elementNameID, stringValue, flags);
                }
                else if (typeId == XSDType.ID_PROPERTY_ID)
                {
                    HandleIdElement(parentBag, elementNameID, stringValue, flags, element);
                }
                else if (typeId == XSDType.ALIAS_ID_PROPERTY_ID)
                {
                    // Aliases are stored as strings and also registered with the relation resolver
                    // under the same key.
                    HandleStringElement(parentBag, elementNameID, stringValue, flags, element);
                    m_relations.addAliasToUpdate(parentBag, elementNameID, stringValue, false);
                }
                else if (typeId == XSDType.BINARY_PROPERTY_ID)
                {
                    HandleBinaryElement(parentBag, elementNameID, stringValue, flags);
                }

                else
                    return false;
            }
            else if (IsEnumeration(element))
            {
                HandleEnumElement(parentBag, elementNameID, stringValue, flags, element);
            }
            else return false;

            return true;
        }

        /// <summary>
        /// Checks the declared type of the element definition rather than any xsi:type override
        /// carried by the node.
        /// </summary>
        private bool IsEnumeration(XMLElementContent element)
        {
            XSDType typeInfo = element.ElementDefinition.Type;
            if (typeInfo == null)
                return false;
            return typeInfo.IsEnumeration;
        }

        /// <summary>
        /// Merges a closed child into its parent's bag. Steps run in order: an import of false
        /// stops it, a required child records a dependency, processing-info children move into a
        /// sub-bag, bit collections are handled, then either the parent is an array and the child
        /// is numbered, or the child is stored under its own key or merged as a placeholder.
        /// </summary>
        private void AddToParentPropertyBag(XMLElementContent parentElement, XMLElementContent element)
        {

            PropertyBag parentBag = parentElement.PropertyBagForInfoObject;

            /**
             * parentNameProperty is initialized when the parent has attributes 
             * specifying that the parent should be added to the cms as part of 
             * an array, without a key.
             *  
             * Right now, we only want to add properties to a parent property bag, 
             * only when we are adding it into an array.
             */
            string parentNameProperty = parentElement.Attributes.GetString(Constants.Attribute.NAMEID_ID);


            // The child's own XML attributes, gathered when the element opened.
            PropertyBag elemBag = element.Attributes;

            if (IsFalse(elemBag.GetString("import")))
                return;

            // The child's name attribute; when null the child is either an array item or a
            // placeholder whose contents merge into the parent.
            string key = elemBag.GetString(Constants.Attribute.NAMEID_ID);

            bool isProcessingInfo = IsTrue(elemBag.GetString(Constants.Attribute.PROCESSING_ID));
            bool isRequired = IsTrue(elemBag.GetString(Constants.Attribute.REQUIRED_ID));


            int fileNum = -1;

            InfoObjectStructureHelper ih = m_infoObjectProperties.getHolder(m_infoObjectProperties.Count - 1);
            // For required children the element text is the identifier of the dependency recorded
            // on the current info object.
            if (isRequired)
            {
                string identifier = element.StringValue;
                ih.AddDependency(identifier);
            }
            // At this point a count of 1 means the parent is the root node, so its properties go
            // into the holder's info object bag instead of the root node's own bag.
            if (m_nodes.Count == 1)
                parentBag = ih.InfoObjectProperties;


            if (isProcessingInfo && isProcessingInfo)
            {
                // The processing-info sub-bag is created on first use and reused by later
                // children.
                int processInfoId = InfoObjectPropertyList.processingInfo_i;
                if (!parentBag.containsKey(processInfoId))
                {
                    XMLImportPropertyBag newBag = new XMLImportPropertyBag();
                    parentBag.addItem(processInfoId, newBag, 0);
                }
                parentBag = parentBag.GetPropertyBag(processInfoId);
            }

            // Bit-collection handling comes first and ends the merge when it applies: first a
            // child of a bit collection, then a child that is itself one.
            if (HandleBitCollectionTypeElement(parentElement, parentBag, element))
                return;

            if (HandleBitCollectionType(parentElement, parentBag, element))
                return;

            XSDType cmsType = parentElement.Type.GetRootType();
            // Array case: the parent has a name attribute, the child has none, and the parent type
            // has a root type to say which numbering scheme applies.
            if (parentNameProperty != null && key == null && cmsType != null)
            {
                if (cmsType.ID == XSDType.FILES_ID)
                {
                    PropertyBag fileBag = element.PropertyBagForInfoObject;
                    fileNum = HandleFile(parentBag, fileBag);
                }
                else if (cmsType.ID == XSDType.LEGACY_COLLECTION_ID)
                {
                    // Legacy collections take the item key base and the counter name from the
                    // parent's attributes; the stored key is that base followed by the item
                    // number.
                    key = parentElement.Attributes.GetString(Constants.Attribute.ELEMENTBASEID_ID);
                    string countname = parentElement.Attributes.GetString(Constants.Attribute.COUNTNAMEID_ID);
                    int id = IDHelper.nameToID(countname);
                    fileNum = HandleOldCollection(parentBag, id, key, element.PropertyBagForInfoObject);
                    key = key + fileNum;
                }
                else
                {
                    // Non-compliant collections differ only in having no total entry and numbering
                    // from 0.
                    bool isNonCompliantCollection = cmsType.ID == XSDType.NONCOMPLIANT_COLLECTION_ID;
                    if (element.Type.IsContainer)
                    {
                        // Container children are stored as whole bags under their number; relation
                        // collections also register the item number with the child's id.
                        fileNum = HandleComplexNewCollection(parentBag,
                            element.PropertyBagForInfoObject, isNonCompliantCollection);

                        if (cmsType.ID == XSDType.RELATION_ID)
                            m_relations.addAttributesToUpdate(parentBag, fileNum.ToString(), element.PropertyBagForInfoObject.GetString(InfoObjectPropertyList.id_i));
                    }
                    else
                        fileNum = HandleSimpleNewCollection(parentBag, isNonCompliantCollection, element);
                }
            }
            else
            {
                /*
                 * Special processings for handling CustomDate CMS types,
                 * for empty custom date, this still exist. The new XSD for
                 * custom info object only defines CustomDate as String, even for
                 * the empty scenario.
                 */
                if (m_defnSpace.IsCustomDateComplexType && "Date".Equals(element.ElementDefinition.LocalName))
                    if (parentElement.Type.ID == XSDType.CUSTOM_PROPERTIES_ID ||
                        parentElement.Type.ID == XSDType.CUSTOM_BAG_ID)
                    {
                        // For custom date elements under custom properties, the first item of the
                        // child's bag is copied to the parent under the child's key, and the
                        // element is not handled further.
                        Property proper = element.PropertyBagForInfoObject.getItem(0);
                        if (proper != null)
                            parentBag.addItem(key, proper.Value, proper.getFlags());
                        else
                            LOG.Warn("CustomDate " + key + " not handled as a complexdate", null);
                        return;
                    }
                // Simple types are tried first; a non-container that is not simple is still stored
                // as a string so its value is not lost.
                if (!HandleSimpleTypeElement(parentBag, key, element))
                {
                    if (!element.Type.IsContainer)
                    {
                        LOG.Warn("Property " + element.ElementDefinition.PropertyName + " not handled as a simple type properly", null);
                        string stringValue = GetElementStringValue(element);
                        HandleStringElement(parentBag, key, stringValue, GetFlagsFromElement(element), element);
                    }
                    else
                    {
                        // Containers get collection attributes from their type and a zero count if
                        // none was written; a keyed container is stored whole, while one without a
                        // key has its contents merged into the parent bag.
                        XMLImportPropertyBag tempBag = element.PropertyBagForInfoObject;
                        tempBag.SetCollectionAttributes(element.Type);

                        // Legacy collections read their element base and count name from the
                        // child's own attributes, unlike the array case above, which reads the
                        // parent's.
                        if (tempBag.IsLegacyCollection)
                        {
                            string elementkey = elemBag.GetString(Constants.Attribute.ELEMENTBASEID_ID);
                            string countname = elemBag.GetString(Constants.Attribute.COUNTNAMEID_ID);
                            tempBag.SetLegacyCollectionAttributes(elementkey, countname);
                            HandlePossibleEmptyCollection(element.PropertyBagForInfoObject);
                        }
                        else if (tempBag.IsCollection)
                        {
                            //
                            //add the total for collections that de not contain collections inside them 
                            //(if one contain CMS common to handle them both is kind of difficult),
                            //or if it is empty
                            //
                            HandlePossibleEmptyCollection(element.PropertyBagForInfoObject);
                        }

                        //relation in placeholder, check the type for relation
                        if (key == null)
                            HandlePlaceholderContainer(parentBag, tempBag, element.Type.IsDerivedFrom(XSDType.CUSTOM_PROPERTIES_ID));
                        else
                            HandleCollection(parentBag, key, tempBag, (element.ElementDefinition.MinOccurs > 0));
                    }
                }
            }
        }

        /**
         * This function handles string CMS types.
         */
        private void HandleStringElement(PropertyBag parentBag, string key, string stringValue, int flags, XMLElementContent element)
        {
            // Encrypted values are decrypted before storing, assigning the default encrypter to
            // the bag when it has none.
            if (XMLOptions.isEncrypted(flags))
            {
                if (parentBag.Encrypter == null)
                    parentBag.Encrypter = EncryptionFactory.DefaultEncryption;
                stringValue = parentBag.Encrypter.decrypt(stringValue);
            }
            // Base64-flagged text is decoded and the bytes read as UTF-8; plain text is stored
            // only when there is a key.
            if (IsTrue(element.Attributes.GetString(Constants.Attribute.BASE64ENCODED_ID)))
            {
                char[] chars = System.Text.Encoding.UTF8.GetChars(Convert.FromBase64String(stringValue));
                parentBag.addItem(key, new string(chars), flags);
            }
            else if (key != null)
                parentBag.addItem(key, stringValue, flags);
        }

        /**
         * This function handles id CMS types.
         */
        private void HandleIdElement(PropertyBag parentBag, string key, string stringValue, int flags, XMLElementContent element)
        {
            // When the element's allow-zero attribute equals the text, the id is stored as integer
            // 0 and no relation is registered; any other id is stored as text and queued for id
            // update.
            string cuid = element.Attributes.GetString(Constants.Attribute.ALLOWZEROCUID_ID);
            if (cuid != null && cuid.Equals(stringValue))
            {
                if (key != null)
                    parentBag.addItem(key, 0, flags);
            }
            else
            {
                HandleStringElement(parentBag, key, stringValue, flags, element);
                m_relations.addIdToUpdate(parentBag, key, stringValue, false);
            }
        }

        /**
         * This function handles DateTime CMS types.
         */
        private void HandleDateTimeElement(PropertyBag parentBag, string key, string stringValue, int flags)
        {
            // Text ending in Z is converted to UTC after parsing. Text that is not a date is read
            // as an OLE Automation date number in the invariant culture, so "0.5" is noon of the
            // base day; text that is neither is logged and the property is left out.
            try
            {
                DateTime value = DateTime.Parse(stringValue, s_dtFormat);
                if (stringValue.EndsWith("Z"))
                    value = value.ToUniversalTime();
                parentBag.addItem(key, value, flags);
            }
            catch (FormatException)
            {
                try
                {
                    double val = double.Parse(stringValue, CultureInfo.InvariantCulture);
                    parentBag.addItem(key, DateTime.FromOADate(val), flags);
                }
                catch (FormatException fe)
                {
                    BiarEngine.writeError("handleDateTimeElement(): could not parse '" + stringValue + "', ignoring", fe);
                }
            }
        }

        /**
         * This function handles the Double CMS types.
         */
        private void HandleDoubleElement(PropertyBag parentBag, string key, string stringValue, int flags)
        {
            double value = 0;
            try
            {
                // The invariant culture means "1.5" parses the same on every machine.
                value = double.Parse(stringValue, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                try
                {
                    // A date string is accepted as a double by converting it to local time and
                    // then to its OLE Automation number; anything else is logged and the property
                    // is skipped.
                    value = DateTime.Parse(stringValue, s_dtFormat).ToLocalTime().ToOADate();
                }
                catch (FormatException fe)
                {
                    BiarEngine.writeError("HandleDoubleElement(): could not parse '" + stringValue + "', ignoring", fe);
                    return;
                }
            }
            parentBag.addItem(key, value, flags);
        }

        /**
         * This function handles Boolean CMS types.
         */
        private void HandleBooleanElement(PropertyBag parentBag, string key, string stringValue, int flags)
        {
            bool value = false;
            try
            {
                // bool.Parse accepts "True" or "false" in any case; otherwise an integer is tried
                // and any nonzero value, such as "2", gives true. Text that is neither is stored
                // as false.
                value = bool.Parse(stringValue);
            }
            catch (FormatException)
            {
                try
                {
                    value = int.Parse(stringValue) != 0;
                }
                catch (FormatException) { }
            }
            parentBag.addItem(key, value, flags);
        }

        /**
        * This function handles integer CMS types.
        */
        private void HandleIntegerElement(PropertyBag parentBag, string key, string stringValue, int flags)
        {
            // Parses with the current culture; text that is not an Int32, including values out of
            // that range, throws here and nothing in this class catches it.
            parentBag.addItem(key, int.Parse(stringValue), flags);
        }

        /**
         * This function handles binary CMS types.
         */
        private void HandleBinaryElement(PropertyBag parentBag, string key, string stringValue, int flags)
        {
            // The text is stored unchanged with the 0x400000 bit added to the element's flags.
            parentBag.addItem(key, stringValue, 0x400000 | flags);
        }

        /**
         * This function handles enum CMS type.  These are all funky integer values in the
         * new biar format.
         */
        private void HandleEnumElement(PropertyBag parentBag, string key, String itemName, int flags, XMLElementContent element)
        {
            XSDType enumInfo = element.Type;
            int val;
            try
            {
                // The text is first taken as an item name; if that fails it is parsed as a number
                // and checked with GetEnumItemName, whose result is discarded. Non-numeric text
                // rethrows the original exception.
                val = enumInfo.GetEnumItemValue(itemName);
            }
            catch (XSDException.InvalidEnumItemException e)
            {
                try
                {
                    val = int.Parse(itemName);
                    enumInfo.GetEnumItemName(val);
                }
                catch (FormatException)
                {
                    throw e;
                }
            }

            // The resolved value is passed as text so it takes the same path as integer elements.
            HandleIntegerElement(parentBag, key, "" + val, flags);
        }

        /**
         * This function handles creating new file collection CMS types.
         */
        private int HandleFile(PropertyBag parentBag, PropertyBag fileBag)
        {
            // Each file adds SI_FILEn and SI_VALUEn, plus the numFiles entry, so the next file
            // number is derived from the bag size, less the path. An empty bag gives 1. A bag holding
            // SI_FILE1, SI_VALUE1 and the count gives 3 / 2 + 1 = 2.
            int count = parentBag.Count - (parentBag.containsKey(InfoObjectPropertyList.path_i) ? 1 : 0);
            if (count == 0)
                count = 1;
            else
                count = count / 2 + 1;

            int num = count;

            // The file element's own bag supplies the name and value; the parent gets them under
            // numbered keys and its file count is set to that number.
            String fileName = fileBag.GetString("SI_FILE");
            int val = fileBag.GetInt("SI_VALUE");

            parentBag.addItem("SI_FILE" + num, fileName, 0);
            parentBag.addItem("SI_VALUE" + num, val, 0);

            parentBag.addItem(InfoObjectPropertyList.numFiles_i, num, 0);

            return count;
        }

        /**
         * This function makes sure that a property bag has a total.
         * No total is added when the collection is empty.
         */
        private void HandlePossibleEmptyCollection(XMLImportPropertyBag bag)
        {
            // The count ID comes from the collection attributes set on the bag; a count already
            // present is kept, and 0 is written only when none exists.
            Property colcount = bag.getItem(bag.CollectionCountId);
            if (colcount == null)
            {
                int defaultCount = 0;
                bag.addItem(bag.CollectionCountId, defaultCount, 0);
            }
        }

        /**
         * This function handles old, var collection styles.
         */
        private int HandleOldCollection(PropertyBag parentBag, int counter, string key, PropertyBag bagToAdd)
        {
            // The number is the bag's size, with 1 for an empty bag; it is written under the
            // counter ID and the item bag is stored under key plus number, so key "Item" and
            // number 2 give "Item2".
            int count = parentBag.Count;
            if (count == 0)
                count = 1;
            int outCounter = count;

            parentBag.addItem(counter, outCounter, 0);
            parentBag.addItem(key + outCounter, bagToAdd, 0);
            return count;
        }

        /**
         * This function generates new collection CMS types.
         */
        private int HandleComplexNewCollection(PropertyBag parentBag, PropertyBag bagToAdd, bool isNonCompliantCollection)
        {
            // Items are stored as whole bags under their number as a string; compliant collections
            // start at 1 and set the total to that number, non-compliant ones start at 0 and keep
            // no total.
            int count = parentBag.Count;
            if (count == 0 && !isNonCompliantCollection)
                count = 1;
            int outCounter = count;

            parentBag.addItem(outCounter.ToString(), bagToAdd, 0);

            if (!isNonCompliantCollection)
                parentBag.addItem(InfoObjectPropertyList.total_i, outCounter, 0);

            return count;
        }

        /**
         * This function, if mergeBags is false, straight copies the contents 
         * from sourceBag into parentBag.  If mergeBags is true, the subBags of 
         * sourceBag get merged with the subBags of the parentBag that exist
         * with the same ID.  This occurs for Settings collections.
         */
        private void HandlePlaceholderContainer(PropertyBag parentBag, XMLImportPropertyBag sourceBag, bool mergeBags)
        {
            // Relations pointing at the source bag are moved to the parent before the copy, so
            // they resolve against the bag that keeps the values.
            InfoObjectStructureHelper ih = m_infoObjectProperties.getHolder(m_infoObjectProperties.Count - 1);
            m_relations.updateToNewParentBag(sourceBag, parentBag, false);
            Property processingInfo = null;
            int infoBagId = InfoObjectPropertyList.processingInfo_i;
            IEnumerator it = sourceBag.GetEnumerator();
            while (it.MoveNext())
            {
                Property oldProp = (Property)it.Current;

                // Processing-info entries are held back and copied afterwards into the parent's
                // own processing-info sub-bag, which is created if missing.
                if (oldProp.ID == infoBagId)
                {
                    processingInfo = oldProp;
                    continue;
                }
                Property newProp = AddNewItem(parentBag, oldProp, mergeBags);
            }

            if (processingInfo != null)
            {
                if (!parentBag.containsKey(infoBagId))
                    parentBag.addItem(infoBagId, new XMLImportPropertyBag(), 0);
                parentBag = parentBag.GetPropertyBag(infoBagId);
                PropertyBag newInfoBag = processingInfo.PropertyBag;
                m_relations.updateToNewParentBag(newInfoBag, parentBag, false);
                it = newInfoBag.GetEnumerator();
                while (it.MoveNext())
                {
                    Property oldProp = (Property)it.Current;
                    Property newProp = AddNewItem(parentBag, oldProp, mergeBags);
                }
            }
        }

        private void HandleCollection(PropertyBag parentBag, string key, XMLImportPropertyBag sourceBag, bool isRequired)
        {
            // The bag is stored under its key; relation bags are also registered, marked required
            // when the element's MinOccurs is above zero.
            parentBag.addItem(key, sourceBag, 0);
            if (sourceBag.IsRelation)
                m_relations.addRelationToUpdate(parentBag, key, isRequired);
        }

        /**
         * This function recurses down into the current propertybag, decrypting any encrypted properties
         */
        private Property AddNewItem(PropertyBag parentBag, Property oldProp, bool mergeBags)
        {
            Property newProp = null;
            // Encrypted values are decrypted and stored with the 0x8000000 bit cleared from their
            // flags.
            if (XMLOptions.isEncrypted(oldProp.getFlags()))
            {
                if (parentBag.Encrypter == null)
                    parentBag.Encrypter = EncryptionFactory.DefaultEncryption;
                string decrypted = parentBag.Encrypter.decrypt((String)oldProp.Value);
                newProp = parentBag.addItem(oldProp.ID, decrypted, oldProp.getFlags() & ~0x8000000);
            }
            else
            {
                // When merging, a container whose ID already holds a container in the target is
                // merged item by item through recursion instead of being replaced; a non-container
                // under that ID is not merged into.
                if (mergeBags && oldProp.IsContainer)
                {
                    // findSubBag;
                    newProp = parentBag.getItem(oldProp.ID);
                    if (newProp != null && !newProp.IsContainer)
                        newProp = null;
                    if (newProp != null)
                    {
                        PropertyBag fromBag = oldProp.PropertyBag;
                        PropertyBag toBag = newProp.PropertyBag;
                        IEnumerator bagEnum = fromBag.GetEnumerator();
                        while (bagEnum.MoveNext())
                        {
                            Property bagItem = (Property)bagEnum.Current;
                            AddNewItem(toBag, bagItem, mergeBags);
                        }
                    }
                }

                // Any property not merged above is added with the 0x8000000 bit cleared.
                if (newProp == null)
                    newProp = parentBag.addItem(oldProp.ID, oldProp.Value, oldProp.getFlags() & ~0x8000000);
            }

            return newProp;
        }

        private bool HandleBitCollectionType(XMLElementContent parentElement, PropertyBag parentBag, XMLElementContent element)
        {
            // A child whose type derives from a bit collection has its value moved: the integer
            // under its name ID is read from its own bag, written to the parent with the child's
            // flags and removed from the child.
            if (!element.Type.IsDerivedFrom(XSDType.BIT_COLLECTION_ID))            
                return false;

            int flags = GetFlagsFromElement(element);
            string elementName = element.Attributes.GetString(Constants.Attribute.NAMEID_ID);
            XMLImportPropertyBag tempBag = element.PropertyBagForInfoObject;
            int tempBagValue = tempBag.GetInt(IDHelper.nameToID(elementName));
            parentBag.addItem(IDHelper.nameToID(elementName), tempBagValue, flags);
            tempBag.delete(IDHelper.nameToID(elementName));
            return true;
        }

        private bool HandleBitCollectionTypeElement(XMLElementContent parentElement, PropertyBag parentBag, XMLElementContent element)
        {
            // A child of a bit collection sets one bit in the parent's integer: the child's text
            // names an enum item whose value is ORed in.
            if (!parentElement.Type.IsDerivedFrom(XSDType.BIT_COLLECTION_ID))           
                return false;

            String elementValue = element.StringValue;
            int newFlagValue = element.Type.GetEnumItemValue(elementValue);
            string parentElementName = parentElement.Attributes.GetString(Constants.Attribute.NAMEID_ID);
            
            string defaultValue = parentElement.Attributes.GetString(Constants.Attribute.DEFAULTVALUE_ID);
            int defValue;
            try
            {
                // The parent's default value must parse as 0 or -1; anything else is an invalid
                // schema.
                defValue = int.Parse(defaultValue);
            }
            catch (FormatException)
            {
                throw new XSDException.InvalidXSDException();
            }
            if (defValue != -1 && defValue != 0)
                throw new XSDException.InvalidXSDException();

            int tempFlag = parentBag.GetInt(IDHelper.nameToID(parentElementName));

            // With default -1 and no bits set yet, the value starts as all bits except those the
            // enum defines (skipping -1). For enum values 1, 2 and 4 this gives ~0 with 1, 2 and 4
            // cleared, which is -8; a child naming 2 then yields -8 | 2 = -6.
            if (tempFlag == 0 && defValue == -1)
            {
                tempFlag = ~tempFlag;
                int[] arrEnumValues = element.Type.EnumValues;
                foreach (int arrEnumValue in arrEnumValues)
                {
                    if (arrEnumValue == -1)
                        continue;
                    tempFlag &= ~arrEnumValue;
                }
            }

            int newValue = tempFlag | newFlagValue;
            parentBag.SetProperty(IDHelper.nameToID(parentElementName), newValue);
            return true;
        }


        /// <summary>
        /// Each attribute is keyed by its local name, falling back to the full name when the local
        /// name is empty.
        /// </summary>
        private PropertyBag GetPBagFromAttributes(SaxAttributesSupport attrs)
        {
            PropertyBag bag = new PropertyBag();
            for (int i = 0; i < attrs.GetLength(); i++)
            {
                string name = attrs.GetLocalName(i);
                string val = attrs.GetValue(i);
                if (name.Equals(""))
                    name = attrs.GetFullName(i);
                bag.addItem(name, val, 0);
            }
            return bag;
        }

        /// <summary>
        /// The "flags" attribute is parsed as an integer; a missing attribute or non-numeric text
        /// gives 0.
        /// </summary>
        private int GetFlagsFromElement(XMLElementContent element)
        {
            Property flags = element.Attributes.getItem("flags");
            int output = 0;
            if (flags != null)
            {
                try
                {
                    output = int.Parse((String)flags.Value);
                }
                catch (FormatException) { }
            }

            return output;
        }

        /// <summary>
        /// Types not found in the loaded XSDs fall back to the generic info object type under the
        /// current info-object prefix.
        /// </summary>
        private XSDType GetPluginMetaDataInfo(string xsiType)
        {
            XSDType output = m_defnSpace.FindType(xsiType);
            if (output == null)
            {
                LOG.Warn("Could not find plug-in type: " + xsiType + '.');
                // Couldn't get the XSD for the plugin.. try to get it from what we know
                output = m_defnSpace.GetType(QualifiedName.ToString(m_ioPrefix, Constants.Type.GENERIC_INFOOBJECT));
            }
            return output;
        }

        /// <summary>
        /// Case-insensitive string equality.
        /// </summary>
        private static bool Compare(string a, string b)
        {
            return string.Compare(a, b, true) == 0;
        }



    }
}
