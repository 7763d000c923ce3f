using System;
using System.Collections;
using System.IO;
using BusinessObjects.Foundation.Logging;
using BusinessObjects.Enterprise.Biar;
using System.Xml;
using BusinessObjects.Enterprise.Biar.Support;


using BusinessObjects.Enterprise.Lib.Properties;
namespace BusinessObjects.Enterprise.Biar
{
/// <summary>
///  * This class is responsible for parsing the plug-in object XSD. The data
///  * in the XSD is stored in memory using a collection of
///  * {@link XSDType} instances.
///  *</summary>
public class XSDDOMParser
{
    /// <summary> Constructor for the class.
    /// 
    /// </summary>
    /// <param name="kind">        the kind of object described by the XSD
    /// </param>
    /// <param name="inReader">    the reader containing the XML contents
    /// </param>
    /// <param name="xsdMgr">      an instance of {@link XSDManager} that contains
    /// the mapping between namespaces and corresponding
    /// meta-data.
    /// </param>
    /// <exception cref="XSDException.InputOutputException">if the XSD can not be accessed
    /// </exception>
    /// <exception cref="XSDException.XSDParsingException">if the XSD is not well formed.
    /// </exception>
    internal XSDDOMParser(System.String kind, System.IO.StreamReader inReader, XSDManager xsdMgr)
    {
        try
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            m_XSDDocument = XmlParserSupportClass.ParseDocument(doc, new XmlSourceSupport(inReader));
        }
        catch (System.Xml.XmlException ex)
        {
            throw new XSDException.XSDParsingException(ex);
        }
        catch (System.IO.IOException ex)
        {
            throw new XSDException.InputOutputException(ex);
        }
        m_kind = kind;
        m_defnSpace = new DefinitionSpace(xsdMgr);
    }
    
	/// <summary>string comparison for XML constants ignoring case is appropriate since <br />
	/// b is always an XML node.<br />
	/// </summary>
	private static bool  Compare(System.String a, System.String b)
	{
		// Ignores case, so "XS:ELEMENT" matches "xs:element". The prefix text itself must still
		// match.
		return System.String.Compare(a, b, true) == 0;
	}
	
	/// <summary> Get the target namespace for the given schema node.
	/// 
	/// </summary>
	/// <param name="firstChild">
	/// </param>
	/// <returns>
	/// </returns>
	private System.String GetSchemaTargetNameSpace(System.Xml.XmlNode firstChild)
	{
		System.Xml.XmlNamedNodeMap attribs = firstChild.Attributes;
		// The schema element must carry a targetNamespace attribute.
		System.String targetNS = attribs.GetNamedItem("targetNamespace").Value;
		return targetNS;
	}
	
	/// <summary>
	/// Builds the reverse of the xmlns declarations, from namespace URI to prefix:
	/// xmlns:pos="urn:a" gives map["urn:a"] = "pos". A default xmlns with no prefix is not
	/// recorded. A URI bound to two prefixes is rejected because each lookup must yield one prefix.
	/// </summary>
	private System.Collections.IDictionary GetNameSpaceMap(System.Xml.XmlNode firstChild)
	{
		System.Collections.IDictionary prefixMap = new Hashtable();
		System.Xml.XmlNamedNodeMap attribs = firstChild.Attributes;
		for (int i = 0; i < attribs.Count; i++)
		{
			System.Xml.XmlNode node = attribs.Item(i);
			System.String name = node.Name;
            {
                if (name.StartsWith("xmlns:"))
                {
                    if (prefixMap.Contains(node.Value))
                        throw new XSDException.XSDParsingException("Multiple prefixes for a single namespace are not allowed in plug-in XSD.");
                    prefixMap[node.Value] = name.Substring("xmlns:".Length);
                }
            }
		}
		return prefixMap;
	}
	
	/// <summary>Default method that parses the XSD schema and creates the
	/// XSDType instance.
	/// </summary>
	internal virtual XSDFile ParseXSD()
	{
		// Move to the xs:schema child node of the doc.
		System.Xml.XmlNode firstChild = m_XSDDocument.FirstChild;
		// The schema element must be named exactly "xs:schema". Unlike Compare, this test is
		// case-sensitive and fixes the prefix. Nodes before it, such as the XML declaration or
		// comments, are passed over.
		while (firstChild.Name != NODE_XS_SCHEMA)
		{
			firstChild = firstChild.NextSibling;
		}
		// firstChild is now the xs:schema element.
		
		System.Collections.IDictionary prefixMap = GetNameSpaceMap(firstChild);
        
		// Find the schema attribute that has a prefix of xmlsns.
		// Retrieve the target namespace, which will be associated with the plug-ins
		// Add a made XSD file with the corresponding prefix.  This is the prefix
		// that will be used for all references in this schema to the target namespace.
		System.String targetNamespace;
		try
		{
			targetNamespace = GetSchemaTargetNameSpace(firstChild);
			// The preferred prefix is the one bound to the target namespace, and it is null when
			// no xmlns: declaration names that namespace. XSDFile parses the namespace too, so a
			// malformed namespace surfaces as a parsing error here.
			m_xsdFile = new XSDFile(m_kind, (System.String) prefixMap[targetNamespace], targetNamespace);
		}
		catch (XSDException.NameSpaceURIFormatException ex)
		{
			throw new XSDException.XSDParsingException(ex);
		}
		// Every handler writes into this table, so it must exist before the loop runs. It is
		// handed to the file afterwards as the file's type index.
		m_indexedMetaData = new Hashtable();
		
		// Now iterate over the rest of the children of this node.
		System.Xml.XmlNodeList children = firstChild.ChildNodes;
		// Children are handled in one pass in document order, and FindType sees only types already
		// indexed or imported. A type, attribute group or import must appear before anything that
		// refers to it, or the lookup fails with "Could not find type meta-data". The only
		// exception is an element that refers to its own enclosing type.
		for (int i = 0; i < children.Count; i++)
		{
			System.Xml.XmlNode currentNode = children.Item(i);
			
			// At this level only xs:import, xs:complexType, xs:attributeGroup and xs:simpleType
			// are acted on. Any other child, including a top-level xs:element, is skipped.
			System.String name = currentNode.Name;
			if (Compare(name, NODE_XS_IMPORT))
			{
				System.Xml.XmlNamedNodeMap attribs = currentNode.Attributes;
				System.Xml.XmlNode uri = attribs.GetNamedItem("namespace");
				if (uri == null)
					throw new XSDException.XSDParsingException("xs:import element must contain a namespace attribute.");
				
				System.String importURI = uri.Value;
				// An imported namespace needs its own xmlns: prefix, because FindType routes
				// references by prefix.
				System.String prefix = (System.String) prefixMap[importURI];
				if (prefix == null)
					throw new XSDException.XSDParsingException("Imported namespace " + importURI + " must be mapped to a prefix.");
                
				XSDFile f = null;
				try
				{
					f = m_defnSpace.AddPluginXSD(new PluginNameSpaceURI(importURI), prefix);
				}
				catch (XSDException ex)
				{
					LOG.Error("Exception occured while processing import: " + importURI);
					throw new XSDException.XSDParsingException(ex);
				}
			}
			else if (Compare(name, NODE_XS_COMPLEX_TYPE) || Compare(name, NODE_XS_ATTRIBUTEGROUP) || Compare(name, NODE_XS_SIMPLE_TYPE))
				ParseXSDNode(null, null, currentNode);
            
		}
		// The plug-in type is looked up in this table by kind.
		m_xsdFile.SetPluginObjectMetaDataInfo(m_indexedMetaData);
		return m_xsdFile;
	}
	
	/// <summary>Ensures that the given type is in the form prefix:name or name.
	/// If the prefix is omitted, then the prefix for the file containing
	/// the schema (ex "pos:CrystalResport") will be added to the given type
	/// name.
	/// </summary>
	private System.String QualifyName(System.String type)
	{
		// With preferred prefix "pos", "Report" becomes the pos-qualified form of Report, while
		// "xs:string" is returned unchanged.
		if (type.IndexOf(':') >= 0)
			return type;
		else
			return QualifiedName.ToString(m_xsdFile.PreferredPrefix, type);
	}
	
	/// <summary>Validates that the local name of the qualified name is n the form
	/// [prefix:]localName.  The supplied prefix must be either empty or
	/// match that of the schema.  If this is the case, the given name is
	/// returned (which would have been the same as the local name computed by this
	/// method.  If the prefixes do not match, an exception is raised.
	/// *
	/// </summary>
	private System.String ToLocalName(System.String name)
	{
		try
		{
			QualifiedName qName = new QualifiedName(name);
			// Only simple type names pass through this check. Complex type and attribute group
			// names are indexed as written.
			if (qName.Prefix.Length != 0)
			{
				if (!qName.Prefix.Equals(m_xsdFile.PreferredPrefix))
					throw new XSDException.XSDParsingException("Invalid entity name: " + name);
			}
			return qName.LocalName;
		}
		catch (System.ArgumentException)
		{
			throw new XSDException.XSDParsingException("Invalid entity name: " + name);
		}
	}
	
	private void  ParseXSDNode(XSDType plgObj, XSDElement plgProp, System.Xml.XmlNode currentNode)
	{
		// Text and comment nodes carry no schema meaning.
		if ((currentNode.NodeType == System.Xml.XmlNodeType.Text) || (currentNode.NodeType == System.Xml.XmlNodeType.Comment))
		// This is possible due to pretty indenting of the XML doc
			return ;
		
		// A node matching none of the names below, such as xs:annotation, is ignored.
		System.String currentNodeName = currentNode.Name;
        
		// Handle attributes
		if (Compare(currentNodeName, NODE_XS_ATTRIBUTEGROUP))
			HandleAttributeGroup(plgObj, currentNode);
		else if (Compare(currentNodeName, NODE_XS_ATTRIBUTE))
			HandleAttribute(plgObj, currentNode);
        
		// Handle meta-data
		else if (Compare(currentNodeName, NODE_XS_COMPLEX_TYPE))
			HandleComplexType(plgProp, currentNode);
		else if (Compare(currentNodeName, NODE_XS_SIMPLECONTENT))
			HandleSimpleContent(plgObj, currentNode);
		else if (Compare(currentNodeName, NODE_XS_COMPLEXCONTENT))
			HandleComplexContent(plgObj, currentNode);
		else if (Compare(currentNodeName, NODE_XS_SEQUENCE) || Compare(currentNodeName, NODE_XS_ALL) || Compare(currentNodeName, NODE_XS_CHOICE))
			HandleSequence(plgObj, currentNode);
		else if (Compare(currentNodeName, NODE_XS_ELEMENT))
			HandleElement(plgObj, currentNode);
		else if (Compare(currentNodeName, NODE_XS_EXTENSION))
			HandleExtension(plgObj, currentNode);
		else if (Compare(currentNodeName, NODE_XS_RESTRICTION))
			HandleRestriction(plgObj, currentNode);
		else if (Compare(currentNodeName, NODE_XS_SIMPLE_TYPE))
			HandleSimpleType(plgProp, currentNode);
		else if (Compare(currentNodeName, NODE_XS_ENUMERATION))
			HandleEnumeration(plgObj, plgProp, currentNode);
	}
	
	/// <summary>Descend the node to handle the children of the given node.
	/// </summary>
	private void  ParseChildren(XSDType plgObj, XSDElement plgProp, System.Xml.XmlNode currentNode)
	{
		System.Xml.XmlNodeList children = currentNode.ChildNodes;
		for (int i = 0; i < children.Count; i++)
			ParseXSDNode(plgObj, plgProp, children[i]);
	}
	
	private void  HandleAttributeGroup(XSDType plgObj, System.Xml.XmlNode currentNode)
	{
		System.Xml.XmlNamedNodeMap attrs = currentNode.Attributes;
		System.Xml.XmlNode refName = attrs.GetNamedItem("ref");
		// A ref merges the attributes of an already indexed group into the enclosing type.
		if (refName != null)
		{
			System.String type = refName.Value;
			XSDType t = FindType(type);
			if (t == null)
				throw new XSDException.XSDParsingException("Could not find type meta-data: " + type);
			plgObj.AddAttributes(t.Attributes);
		}
		else
		{
			System.Xml.XmlNode name = attrs.GetNamedItem("name");
			XSDType t = new XSDType(m_xsdFile, name == null?null:name.Value);
			// Attribute groups share the index with types, so a group and a type with the same
			// local name overwrite each other and the later one wins.
			m_indexedMetaData[t.LocalName] = t;
			ParseChildren(t, null, currentNode);
			if (plgObj != null)
				plgObj.AddAttributes(t.Attributes);
		}
	}
	
	/// <summary>
	/// Name and type become fields. Every other attribute, such as use or default, is kept as a
	/// constraint keyed by its IDHelper ID.
	/// </summary>
	private void  HandleAttribute(XSDType plgObj, System.Xml.XmlNode currentNode)
	{
		System.Xml.XmlNamedNodeMap attrs = currentNode.Attributes;
		PluginMetaDataAttribute plgAttr = new PluginMetaDataAttribute();
		
		int len = attrs.Count;
		for (int i = 0; i < len; i++)
		{
			System.Xml.XmlNode node = attrs.Item(i);
			int id = IDHelper.define(node.Name);
			System.String val = node.Value;
			if (id == Constants.Attribute.NAME_ID)
				plgAttr.Name = val;
			else if (id == Constants.Attribute.TYPE_ID)
				plgAttr.Type = val;
			else
				plgAttr.AddConstraint(ref id, val);
		}
		
		// The key is taken after the loop, so the order of the name and type attributes does not
		// matter.
		int key = IDHelper.define(plgAttr.Name);
		plgObj.AddAttribute(key, plgAttr);
	}
	
	private void  HandleComplexType(XSDElement plgProp, System.Xml.XmlNode currentNode)
	{
		System.Xml.XmlNamedNodeMap attr = currentNode.Attributes;
		System.Xml.XmlNode nameNode = attr.GetNamedItem("name");
		XSDType t;
		if (nameNode != null)
		{
			t = new XSDType(m_xsdFile, nameNode.Value);
			// A named type is indexed before its children are parsed, so a nested element can
			// refer to it by name.
			m_indexedMetaData[t.LocalName] = t;
		}
		else
			t = new XSDType(m_xsdFile, null);
		
		// An anonymous type is never indexed and is reachable only through the element it is
		// nested in.
		ParseChildren(t, null, currentNode);
		if (plgProp != null)
			plgProp.Type = t;
	}
	
	private void  HandleSimpleContent(XSDType plgObj, System.Xml.XmlNode currentNode)
	{
		LOG.AssertNotNull(plgObj);
		ParseChildren(plgObj, null, currentNode);
	}
	
	private void  HandleComplexContent(XSDType plgObj, System.Xml.XmlNode currentNode)
	{
		LOG.AssertNotNull(plgObj);
		// complexContent, sequence, all and choice only mark the type as a container. The
		// difference between them is not kept.
		plgObj.IsContainer = true;
		ParseChildren(plgObj, null, currentNode);
	}
	
	private void  HandleSequence(XSDType plgObj, System.Xml.XmlNode currentNode)
	{
		LOG.AssertNotNull(plgObj);
		plgObj.IsContainer = true;
		ParseChildren(plgObj, null, currentNode);
	}
	
	private void  HandleElement(XSDType plgObj, System.Xml.XmlNode currentNode)
	{
		System.Xml.XmlNamedNodeMap attrs = currentNode.Attributes;
		// Every element must have a name attribute.
		XSDElement plgProp = new XSDElement(plgObj, attrs.GetNamedItem("name").Value);
		
		int len = attrs.Count;
		for (int i = 0; i < len; i++)
		{
			System.Xml.XmlNode node = attrs.Item(i);
			int key = IDHelper.define(node.Name);
			System.String val = node.Value;
			if (key == Constants.Attribute.TYPE_ID)
			{
				// An unprefixed type name is qualified with the schema's own prefix before lookup.
				System.String qName = QualifyName(val);
				XSDType t = FindType(qName);
				if (t == null)
				{
					// if t == null then it could be that t is a reference to itself.
					if (qName.Equals(QualifyName(plgObj.LocalName)))
						t = plgObj;
					else
						throw new XSDException.XSDParsingException("Could not find type meta-data: " + val);
				}
				
				plgProp.Type = t;
			}
			else if (key != Constants.Attribute.NAME_ID)
				plgProp.AddConstraint(key, val);
		}
		
		// Children are parsed with no owning type and this element as the target. A nested
		// complexType or simpleType therefore becomes the element's type and replaces any type
		// given by attribute.
		ParseChildren(null, plgProp, currentNode);
		
		// Finally add the property
		plgObj.AddElement(plgProp);
	}
	
	private void  HandleExtension(XSDType plgObj, System.Xml.XmlNode currentNode)
	{
		System.Xml.XmlNamedNodeMap attrs = currentNode.Attributes;
		System.Xml.XmlNode nodeBase = attrs.GetNamedItem("base");
		
		if (nodeBase == null)
			throw new XSDException.XSDParsingException("Extension is missing base type.");
		
		// Here children are parsed before the base type is set. HandleRestriction does the reverse
		// and sets the base before its facets and enumerations are parsed.
		ParseChildren(plgObj, null, currentNode);
		
		System.String type = nodeBase.Value;
		XSDType t = FindType(type);
		if (t == null)
			throw new XSDException.XSDParsingException("Could not find type meta-data: " + type);
		
		plgObj.SetBaseType(t, XSDType.DerivationType.Extension);
	}
	
	private void  HandleRestriction(XSDType plgObj, System.Xml.XmlNode currentNode)
	{
		System.Xml.XmlNamedNodeMap attrs = currentNode.Attributes;
		System.Xml.XmlNode nodeBase = attrs.GetNamedItem("base");
		if (nodeBase == null)
			throw new XSDException.XSDParsingException("Restriction is missing base type.");
		
		XSDType t = FindType(nodeBase.Value);
		if (t == null)
			throw new XSDException.XSDParsingException("Could not find type meta-data: " + nodeBase.Value);
		
		plgObj.SetBaseType(t, XSDType.DerivationType.Restriction);
		
		ParseChildren(plgObj, null, currentNode);
	}
	
	private void  HandleSimpleType(XSDElement plgProp, System.Xml.XmlNode currentNode)
	{
		System.Xml.XmlNamedNodeMap attr = currentNode.Attributes;
		System.Xml.XmlNode nameNode = attr.GetNamedItem("name");
		XSDType t;
		
		if (nameNode != null)
		{
			t = new XSDType(m_xsdFile, ToLocalName(nameNode.Value));
			m_indexedMetaData[t.LocalName] = t;
		}
		else
			t = new XSDType(m_xsdFile, null);
		
		ParseChildren(t, null, currentNode);
		if (plgProp != null)
			plgProp.Type = t;
	}
	
	private void  HandleEnumeration(XSDType plgObj, XSDElement plgProp, System.Xml.XmlNode currentNode)
	{
		System.Xml.XmlNamedNodeMap attrs = currentNode.Attributes;
		
		System.String nsLocalName = plgObj.LocalName;
		System.Xml.XmlNode valueNode = attrs.GetNamedItem("value");
		// Every enumeration must have a value attribute.
		System.String value_Renamed = valueNode.Value;
		System.Xml.XmlNode idNode = attrs.GetNamedItem("id");
		if (idNode != null)
		{
			System.String id = idNode.Value;
			// The id must be the owning type's local name, one more character, then an integer:
			// for type "Color", id "Color_3" gives 3. That character is not checked, and a
			// non-integer tail makes Int32.Parse throw FormatException.
			id = id.Substring(nsLocalName.Length + 1);
			int idVal = System.Int32.Parse(id);
			plgObj.AddEnumItem(value_Renamed, idVal);
		}
		else
			plgObj.AddEnumItem(value_Renamed);
	}
	
	/// <summary>
	/// Resolution depends on the prefix. No prefix or the schema's own prefix searches this file's
	/// index, and the literal prefix "xs" maps to the eight built-in types listed. Any other prefix
	/// goes to the definition space with the full name. Null means not found, and each caller turns
	/// it into a parsing error.
	/// </summary>
	private XSDType FindType(System.String name)
	{
		QualifiedName qName = new QualifiedName(name);
		System.String prefix = qName.Prefix;
		System.String localName = qName.LocalName;
		XSDType t = null;
		
		// Look in the plug-in XSD file content
		if (prefix.Length == 0 || prefix.Equals(m_xsdFile.PreferredPrefix))
			t = (XSDType) m_indexedMetaData[localName];
		
		else if (prefix.Equals("xs"))
		{
			// Now look in the type system for built-in types.
			if (localName.Equals(XSDType.BOOLEAN.LocalName))
				t = XSDType.BOOLEAN;
			else if (localName.Equals(XSDType.DATETIME.LocalName))
				t = XSDType.DATETIME;
			else if (localName.Equals(XSDType.DOUBLE.LocalName))
				t = XSDType.DOUBLE;
			else if (localName.Equals(XSDType.INTEGER.LocalName))
				t = XSDType.INTEGER;
			else if (localName.Equals(XSDType.LONG.LocalName))
				t = XSDType.LONG;
			else if (localName.Equals(XSDType.SHORT.LocalName))
				t = XSDType.SHORT;
			else if (localName.Equals(XSDType.STRING.LocalName))
				t = XSDType.STRING;
			else if (localName.Equals(XSDType.BASE64BINARY.LocalName))
				t = XSDType.BASE64BINARY;
		}
        else{
            // Only namespaces already registered through xs:import can resolve here.
            t = m_defnSpace.FindType(name);
        }
        return t;
	}
	
	private static readonly ILogger LOG = LoggerManager.GetLogger(typeof(XSDDOMParser));
	/// <summary>
	/// These names are compared ignoring case, but the "xs" prefix is fixed. A schema that binds
	/// the XML Schema namespace to another prefix is not recognised.
	/// </summary>
	private static readonly System.String NODE_XS_ELEMENT = "xs:element";
	private static readonly System.String NODE_XS_EXTENSION = "xs:extension";
	private static readonly System.String NODE_XS_COMPLEX_TYPE = "xs:complexType";
	private static readonly System.String NODE_XS_SIMPLE_TYPE = "xs:simpleType";
	private static readonly System.String NODE_XS_ENUMERATION = "xs:enumeration";
	
	private static readonly System.String NODE_XS_SEQUENCE = "xs:sequence";
	private static readonly System.String NODE_XS_ALL = "xs:all";
	private static readonly System.String NODE_XS_SCHEMA = "xs:schema";
	
	private static readonly System.String NODE_XS_IMPORT = "xs:import";
	private static readonly System.String NODE_XS_RESTRICTION = "xs:restriction";
	private static readonly System.String NODE_XS_ATTRIBUTE = "xs:attribute";
	private static readonly System.String NODE_XS_SIMPLECONTENT = "xs:simpleContent";
	private static readonly System.String NODE_XS_COMPLEXCONTENT = "xs:complexContent";
	private static readonly System.String NODE_XS_ATTRIBUTEGROUP = "xs:attributeGroup";
	private static readonly System.String NODE_XS_CHOICE = "xs:choice";
	/// <summary>
    /// Represents the name space managed by this parser.
    /// </summary>
	private DefinitionSpace m_defnSpace;

    /// <summary>
    /// Represets kind which is associated with the file e.g., CrystalReport.
    /// </summary>
    private System.String m_kind;
    
    /// <summary>
    /// Represents a complete XML document.
    /// </summary>
	private System.Xml.XmlDocument m_XSDDocument;

	private XSDFile m_xsdFile;
	private System.Collections.IDictionary m_indexedMetaData;
}
}
