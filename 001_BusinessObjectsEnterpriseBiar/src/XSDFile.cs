using System;
using System.Collections;
using BusinessObjects.Foundation.Logging;
namespace BusinessObjects.Enterprise.Biar
{
	
	/// <summary> * Holds the AST for a single .xsd file. Represents the missing clause in the language
	/// * <pre>
	/// * InfoObject ::= 
	/// *	&lt;version&gt;
	/// *	&lt;preferedprefix&gt;
	/// *	&lt;namespace&gt;
	/// *	InfoObjectKind ?
	/// * </pre>
	/// </summary>
	internal class XSDFile
	{
		/// <param name="kind">The type of object maintained by this XSD file (used for validation).
		/// </param>
		internal XSDFile(System.String kind, System.String preferedPrefix, System.String nameSpace)
		{
			m_kind = kind;
			m_preferredPrefix = preferedPrefix;
			m_nameSpace = nameSpace;
            // The version is encoded in the namespace
			m_version = new PluginNameSpaceURI(nameSpace).PluginVersion;
		}
		
		/// <summary>The kind is actually the name of the meta-data representing the type of object.
		/// </summary>
		internal System.String Kind
		{
			get
			{
				return m_kind;
			}
			
		}
		internal XSDVersion Version
		{
			get
			{
				return m_version;
			}
			
		}
		internal System.String PreferredPrefix
		{
			get
			{
				return m_preferredPrefix;
			}
			
		}
		internal System.String NameSpace
		{
			get
			{
				return m_nameSpace;
			}
			
		}
		
		/// <summary>
		/// Returns null for an unknown name. It is usable only after SetPluginObjectMetaDataInfo
		/// has supplied the index.
		/// </summary>
		internal XSDType LookupTypeInfo(System.String localName)
		{
			return (XSDType) m_indexedTypeInfo[localName];
		}
		
		/// <summary>
		/// Null until SetPluginObjectMetaDataInfo runs.
		/// </summary>
		internal XSDType PluginType
		{
			get
			{
				return m_pluginType;
			}
			
		}
		
		/// <summary>Indexes the XSD meta-data using the local name as the key.
		/// </summary>
		internal void  SetPluginObjectMetaDataInfo(System.Collections.IDictionary indexedTypeInfo)
		{
			// The plug-in type is the indexed type whose local name equals the kind, so the XSD
			// must define a type named after its kind. The table is held by reference, not copied.
			m_pluginType = (XSDType) indexedTypeInfo[m_kind];
			m_indexedTypeInfo = indexedTypeInfo;
			LOG.AssertNotNull(m_pluginType, "XSD file " + m_nameSpace + " does not contain a Plug-in type named " + m_kind);
		}
		
		private static readonly ILogger LOG = LoggerManager.GetLogger(typeof(XSDFile));

        /// <summary>Represents the kind for the file.</summary>
		private System.String m_kind;
		
        private XSDVersion m_version;
		private System.String m_preferredPrefix;
		private System.String m_nameSpace;
		
		private System.Collections.IDictionary m_indexedTypeInfo;
		
		private XSDType m_pluginType;
	}
}
