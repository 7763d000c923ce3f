/*
 * Models one type from a plug-in XSD: its base type and whether it extends or restricts it, the
 * child elements it declares, its attribute metadata and any enumeration items. Each type gets an
 * integer ID. The names registered with define take the first IDs, and a type whose file kind and
 * local name match a registered name reuses that ID. This lets IsWellKnown and GetRootType tell
 * the built-in property types apart from plug-in types. Extending a type brings in its elements
 * (through the enumerator), attributes and enumeration items. Restricting a type brings in none of
 * these.
 */
using BusinessObjects.Foundation.Logging; 
using Bits = BusinessObjects.Enterprise.Lib.Collections.BitArray;
using CASE = BusinessObjects.Enterprise.Lib.Collections.CaseInsensMap;
using PathStruct = BusinessObjects.Enterprise.Lib.Path.Path;
using IPath = BusinessObjects.Enterprise.Lib.Path.IPath;
using Properties = BusinessObjects.Enterprise.Lib.Properties;
using Strings = BusinessObjects.Enterprise.Lib.Strings;
using Interfaces = BusinessObjects.Enterprise.Lib.Interfaces;

using System;

using System.Collections;

namespace BusinessObjects.Enterprise.Biar
{
	internal class XSDType : IEnumerable
	{
		internal enum DerivationType
		{
			Extension,
			Restriction
		}
		private static readonly ILogger LOG = LoggerManager.GetLogger("BusinessObjects.Enterprise.Biar.PluginType");

		//--------------------------------------------------------------------------------------------------

		// Static members.
        private static int s_nextId;
        /// <summary>
        /// Maps "kind:typeName" to the ID handed out by define. It is also the lock used when later
        /// IDs are allocated. It must stay declared above the define calls, which write into it
        /// during static initialization.
        /// </summary>
        private static readonly IDictionary s_wellKnownIds = new System.Collections.Hashtable();

		//--------------------------------------------------------------------------------------------------

		// Well known types
		public static int ALIAS_ID_PROPERTY_ID        = define("InfoObject", "AliasIdProperty");
		public static int BINARY_PROPERTY_ID          = define("InfoObject", "BinaryProperty");
		public static int BIT_COLLECTION_ID           = define("InfoObject", "BitCollection");
		public static int BOOL_PROPERTY_ID            = define("InfoObject", "BoolProperty");
		public static int COLLECTION_ID               = define("InfoObject", "Collection");
		public static int COMPLEX_COLLECTION_ID       = define("InfoObject", "ComplexCollection");
		public static int CUSTOM_BAG_ID               = define("InfoObject", "CustomBag");
		public static int CUSTOM_DATA_ID              = define("InfoObject", "CustomData");
		public static int CUSTOM_PROPERTIES_ID        = define("InfoObject", "CustomProperties");
		public static int DATETIME_PROPERTY_ID        = define("InfoObject", "DateTimeProperty");
		public static int DOUBLE_PROPERTY_ID          = define("InfoObject", "DoubleProperty");
		public static int FILES_ID                    = define("InfoObject", "Files");
		public static int GUID_COLLECTION_ID          = define("InfoObject", "GuidCollection");
		public static int GUID_PROPERTY_ID            = define("InfoObject", "GuidProperty");
		public static int ID_PROPERTY_ID              = define("InfoObject", "IdProperty");
		public static int INFOOBJECT_ID               = define("InfoObject", "InfoObject");
		public static int INTEGER_PROPERTY_ID         = define("InfoObject", "IntegerProperty");
		public static int LEGACY_COLLECTION_ID        = define("InfoObject", "LegacyCollection");
		public static int LONG_PROPERTY_ID            = define("InfoObject", "LongProperty");
		public static int NONCOMPLIANT_COLLECTION_ID  = define("InfoObject", "NonCompliantCollection");
		public static int PATH_ID                     = define("InfoObject", "Path");
		public static int SHORT_PROPERTY_ID           = define("InfoObject", "ShortProperty");
		public static int STRING_PROPERTY_ID          = define("InfoObject", "StringProperty");
		public static int RELATION_ID					= define("InfoObject", "Relation");
		public static int BASE64BINARY_PROPERTY_ID	= define("InfoObject", "Base64BinaryProperty");
		/// <summary>
		/// Captured right after the last define, which makes it 25. Every ID below it counts as
		/// well known, so a new define must go above this line.
		/// </summary>
		private static readonly int s_firstUniqueId     = s_nextId;

		//--------------------------------------------------------------------------------------------------

		// Static XSD types
		public static readonly XSDType BOOLEAN          = new XSDType(null, "boolean");
		public static readonly XSDType DATETIME         = new XSDType(null, "dateTime");
		public static readonly XSDType DOUBLE           = new XSDType(null, "double");
		public static readonly XSDType INTEGER          = new XSDType(null, "int");
		public static readonly XSDType LONG             = new XSDType(null, "long");
		public static readonly XSDType SHORT            = new XSDType(null, "short");
		public static readonly XSDType STRING           = new XSDType(null, "string");
		public static readonly XSDType BASE64BINARY     = new XSDType(null, "base64Binary");

		//--------------------------------------------------------------------------------------------------
        
		// Static methods

		private static int define(String pluginKind, String typeName)
		{
			int newId = s_nextId++;
			s_wellKnownIds[String.Concat(pluginKind, ':', typeName)] = newId;
			return newId;
		}

		//--------------------------------------------------------------------------------------------------

		// Convenience classes

		private class ElementEnumerator: System.Collections.IEnumerator
		{
            private System.Object m_current;
            private System.Collections.IEnumerator m_thisEnumerator;
            private System.Collections.IEnumerator m_baseEnumerator = null;
            private bool m_start = true;

			/// <summary>
			/// Yields the base type's elements first, recursing through a chain of extensions, and
			/// then this type's own declared elements. A restriction base contributes nothing.
			/// </summary>
			public ElementEnumerator (XSDType type)
			{
				m_thisEnumerator = type.m_declaredElements.Values.GetEnumerator();
				if ((null != type.m_baseType) && (type.m_derivationType == DerivationType.Extension))
					m_baseEnumerator = type.m_baseType.GetEnumerator();
			}

			public bool MoveNext()
			{

				// m_current becomes null only after both sources run out, so further calls return
				// false without touching the inner enumerators.
				if ((null == m_current) && !m_start) //reached end of enumerator
				{
					return false;
				}

				m_start = false;
				//get next element
				if ((null != m_baseEnumerator) && m_baseEnumerator.MoveNext())
				{
					m_current = m_baseEnumerator.Current;
				}
				else if (m_thisEnumerator.MoveNext())
				{
					m_current = m_thisEnumerator.Current;
				}
				else
				{
					m_current = null;
					return false;
				}

				return true;
			}

			public System.Object Current
			{
				get	
				{
					// Throws before the first MoveNext and after the end, because m_current is
					// null in both cases.
					if (null == m_current)
						throw new System.InvalidOperationException();
					return m_current;
				}
			}

			public void Reset()
			{
				m_start = true;
				m_thisEnumerator.Reset();
				if (null != m_baseEnumerator)
					m_baseEnumerator.Reset();
			}
		}

		/// <summary>
		/// Two-way lookup between item names and integer values. Items added by name only map to
		/// the string NaN and have no entry in m_valuesToNames.
		/// </summary>
		private class EnumItems
		{
            public const String NaN = "NaN";
			public CASE   m_namesToValues;
			public Hashtable m_valuesToNames;

			public EnumItems()
			{
                m_namesToValues = new CASE();
                m_valuesToNames = new Hashtable();
			}

			public EnumItems(EnumItems other)
			{
				// Copies both maps, so a derived type can add items without changing its base.
				m_valuesToNames = new Hashtable(other.m_valuesToNames);
				m_namesToValues = new CASE();
				foreach ( DictionaryEntry oEntry in (Hashtable)other.m_namesToValues )
				    ((Hashtable)m_namesToValues)[oEntry.Key] = oEntry.Value;
			}
		}

		//--------------------------------------------------------------------------------------------------

		// Members

		private XSDFile         m_xsdFile;
		private String          m_localName;

		private int             m_id;
		private XSDType         m_baseType;
		/// <summary>
		/// Only Extension passes on elements, attributes and enumeration items. A type without a
		/// base keeps the default value, Extension.
		/// </summary>
		private DerivationType  m_derivationType;
		private bool            m_isContainer;
		private IDictionary     m_declaredElements;
		/// <summary>
		/// Created on the first attribute added. It stays null for a type with no attributes.
		/// </summary>
		private Properties.PropertyBag m_attributes;

		private EnumItems		m_enumItems = null;

		//--------------------------------------------------------------------------------------------------

		// Constructors

		internal XSDType(XSDFile xsdFile, String name)
		{
			this.m_xsdFile = xsdFile;
			this.m_localName = name;
			this.m_declaredElements = new System.Collections.Specialized.ListDictionary();

			// For example, a type "StringProperty" in an XSD of kind "InfoObject" gets
			// STRING_PROPERTY_ID, so types with the same kind and name share one ID. Every other
			// type takes the next number under the lock, so concurrent constructions never get the
			// same ID.
			object wellKnownId      =	null;
			if (this.m_xsdFile != null && this.m_localName != null)
			{
				wellKnownId = s_wellKnownIds[String.Concat(this.m_xsdFile.Kind, ':', this.m_localName)];
			}

			if (wellKnownId != null) this.m_id = (int)wellKnownId;
			else
			{
				lock (s_wellKnownIds)
				{
					this.m_id = s_nextId++;
				}
			}
		}

		//--------------------------------------------------------------------------------------------------

		// Exposed Properties

		internal XSDFile DeclaringXSD
		{
			get {return this.m_xsdFile;}
		}

		internal String LocalName
		{
			get {return m_localName;}
		}

		internal String GetQualifiedName(DefinitionSpace defnSpace)
		{
			// An anonymous type (one with a null local name) has no qualified name. The prefix is
			// whatever defnSpace returns for this type's file.
			if (this.m_localName == null) return null;
			return QualifiedName.ToString(defnSpace.EnsurePluginXSD(this.m_xsdFile), this.m_localName);
		}

		//for internal use
		internal int ID
		{
			get {return m_id;}
		}

		internal bool IsWellKnown
		{
			// True only for IDs handed out by define, meaning the registered InfoObject types.
			get {return this.m_id < s_firstUniqueId;}
		}

		internal XSDType BaseType
		{
			get {return m_baseType;}
		}

		/// <summary>
		/// Starts with this type itself and stops at the nearest well-known ancestor. It returns
		/// null when there is none, as for the static primitives.
		/// </summary>
		internal XSDType GetRootType()
		{
			XSDType type = this;
			while (type != null)
			{
				if (type.IsWellKnown) return type;
				type = type.m_baseType;
			}
			return null;
		}

		internal bool IsContainer
		{
			get {return m_isContainer; }
			set {m_isContainer = value; }
		}

		internal bool IsDerivedFrom(XSDType type)
		{
			return this.IsDerivedFrom(type.ID);
		}

		/// <summary>
		/// Unlike GetElement, this follows restriction bases as well as extension bases. A type
		/// counts as derived from itself.
		/// </summary>
		internal bool IsDerivedFrom(int typeId)
		{
			XSDType type = this;
			do
			{
				if (type.ID == typeId) return true;
				type = type.m_baseType;
			} while (type != null);
			return false;
		}

		internal XSDElement GetDeclaredElement(String localName)
		{
			return (XSDElement)m_declaredElements[localName];
		}

		//returns a child element with an element node that having the
		//specified name. Returns null if an element node cant be found
		//or if the child element has no element node
		internal XSDElement GetElement(String qualifiedName, DefinitionSpace defnSpace)
		{
			// Only types declared in the file that the prefix maps to are searched. The walk goes
			// up through extension links, and a restriction stops it after its own declarations.
			// An unknown prefix throws instead of returning null.
			QualifiedName qName = new QualifiedName(qualifiedName);
			XSDFile file = defnSpace.GetXSDForPrefix(qName.Prefix);
			if (file == null) throw new XSDException.MissingTypeInfoException(qualifiedName);

			XSDType type = this;
			while (type != null)
			{
				if (type.m_xsdFile == file)
				{
					XSDElement typeEl = type.GetDeclaredElement(qName.LocalName);
					if (typeEl != null) return typeEl;
				}

				if (type.m_derivationType == DerivationType.Extension)
					type = type.BaseType;
				else type = null;
			}
			return null;
		}

		//--------------------------------------------------------------------------------------------------

		// Exposed methods

		public IEnumerator GetEnumerator()
		{
			return new ElementEnumerator(this);
		}

		internal void AddElement(XSDElement child)
		{
			// A later element with the same local name replaces the earlier one.
			m_declaredElements[child.LocalName]= child;
		}

		internal bool HasChildren
		{
			get 
			{
				// Uses a new enumerator, so elements inherited from extension bases count too.
				return GetEnumerator().MoveNext();
			}
		}

		/// <summary>
		/// The base's attributes and enumeration items are copied now, not looked up later. Call
		/// this after the base is complete, or items added to the base afterwards are not seen.
		/// </summary>
		internal void SetBaseType(XSDType baseType, DerivationType derivationType)
		{
			m_baseType = baseType;
			m_derivationType = derivationType;

			//copy base type info only in the case of extension
			if (derivationType == DerivationType.Extension )
			{
				//copy base attributes *at the level of this type definition*, if base has any
				if (baseType.m_attributes != null)
					AddAttributes(baseType.m_attributes);
				// copy enumeration items if base has any
				CopyEnumerationItems(baseType);
			}
		}

		internal Properties.PropertyBag Attributes
		{
			get {return m_attributes;}
		}

		internal String PropertyName
		{
			get
			{
				return PluginMetaDataAttribute.GetFixedValue(this.m_attributes, Constants.Attribute.NAMEID_ID);
			}
		}

		internal void AddAttribute(int id, PluginMetaDataAttribute value)
		{
			if ( null == m_attributes )
			{
				m_attributes = new BusinessObjects.Enterprise.Lib.Properties.PropertyBag();
			}
			// Replaces any existing item with the same ID and stores it with PropertyFlags.Null.
			m_attributes.addItem(id, value, Properties.PropertyFlags.Null);
		}

		internal void AddAttributes (BusinessObjects.Enterprise.Lib.Properties.PropertyBag otherAttributes)
		{
			if (null == m_attributes)
				m_attributes = new BusinessObjects.Enterprise.Lib.Properties.PropertyBag();
			IEnumerator temp = otherAttributes.GetEnumerator();
			BusinessObjects.Enterprise.Lib.Properties.Property curProp;
			while (temp.MoveNext())
			{
				curProp = (BusinessObjects.Enterprise.Lib.Properties.Property)temp.Current;
				// Copies each attribute's ID, value and flags unchanged.
				m_attributes.addItem(curProp.ID, curProp.Value, curProp.Flags);
			}
		}

		/// <summary>
		/// Fills both directions. If two names share a value, m_valuesToNames keeps the last name,
		/// while both names still map to the value.
		/// </summary>
		internal void AddEnumItem(String itemName, int itemValue)
		{
			if (this.m_enumItems == null) this.m_enumItems = new EnumItems();
			((Hashtable)this.m_enumItems.m_namesToValues)[itemName] = itemValue;
			this.m_enumItems.m_valuesToNames[itemValue] = itemName;
		}

		internal void AddEnumItem(String itemName)
		{
            if (this.m_enumItems == null) this.m_enumItems = new EnumItems();
            ((Hashtable)this.m_enumItems.m_namesToValues)[itemName] = EnumItems.NaN;
		}

		internal virtual bool IsEnumeration
		{
			// Any item, with or without a value, makes the type an enumeration, and so do items
			// inherited from an extended base.
			get {return m_enumItems != null;}
		}

		internal int[] EnumValues
		{
			get
			{
				// The values come out in the Hashtable's key order, not insertion order.
				// m_enumItems must not be null, so check IsEnumeration first.
				ICollection vals = m_enumItems.m_valuesToNames.Keys;
				int[] intVals = new int[vals.Count];
				m_enumItems.m_valuesToNames.Keys.CopyTo(intVals, 0);
				return intVals;
			}
		}

		/// <summary>
		/// An unknown name, or a type with no items, throws InvalidEnumItemException instead of
		/// returning a default.
		/// </summary>
		internal int GetEnumItemValue(String itemName)
		{
			if (this.m_enumItems != null)
			{
				Object obj = ((Hashtable)this.m_enumItems.m_namesToValues)[itemName];
				if (obj != null) return (int)obj;
			}
			throw new XSDException.InvalidEnumItemException(this.m_localName, itemName);
		}

		internal String GetEnumItemName(int itemValue)
		{
			if (this.m_enumItems != null)
			{
				String obj = (String)this.m_enumItems.m_valuesToNames[itemValue];
				if (obj != null) return obj;
			}
			throw new XSDException.InvalidEnumItemException(this.m_localName, ""+itemValue);
		}

		//--------------------------------------------------------------------------------------------------

		// Internal methods

		private void CopyEnumerationItems(XSDType other)
		{
			// The base's items are inherited only when this type has none of its own yet.
			// Otherwise they are ignored, not merged.
			if (other.m_enumItems == null) return;
			if (this.m_enumItems == null)
				this.m_enumItems = new EnumItems(other.m_enumItems);
		}
	}
}
