/*
 * Groups the fixed strings used as XSD attribute names, element names and type names when schemas
 * are read and biar XML is written, plus integer ids for some attribute names. Each group is a
 * nested abstract class with a protected constructor, so the strings are reached only through the
 * class names, as in Constants.Element.INFOOBJECT. DefinitionSpace uses the Element and Type names
 * to find the InfoObject schema, its SecurityInfo type and the right enumeration of each kind.
 */
using System;
using BusinessObjects.Enterprise.Lib.Properties;

namespace BusinessObjects.Enterprise.Biar {
    /// <summary>
    /// Abstract with a protected constructor, so no instance can be made with new; only its static
    /// members and nested classes are used.
    /// </summary>
    internal abstract class Constants {
        protected Constants() {}

        /// <summary>
        /// Attribute names as they appear in schema and XML text; the *_ID fields below pair a
        /// subset of them with integer ids.
        /// </summary>
        internal abstract class Attribute {
            protected Attribute() {}


            internal const string NAME               = "name";
            internal const string TYPE               = "type";
            internal const string BASE               = "base";
            internal const string MAXOCCURS          = "maxOccurs";
            internal const string MINOCCURS          = "minOccurs";
            internal const string NAMESPACE          = "namespace";
            internal const string REF                = "ref";
            internal const string VALUE              = "value";
            internal const string NAMEID             = "nameID";
            internal const string PROCESSING         = "processingProp";
            internal const string IMPORT             = "import";
            internal const string EXPORT             = "export";
            internal const string EXPORT_WS          = "exportToWS";
            internal const string SUPPRESSIFREADONLY = "suppressIfReadOnly";
            internal const string REQUIRED           = "requiredDependency";
            internal const string FIXED              = "fixed";
            internal const string FLAGS              = "flags";
            internal const string VERSION            = "version";

            internal const string SUBSTTYPE_PROP     = "useBaseTypeFrom";	// new custom prop for enterprise
            internal const string BASE64ENCODED      = "base64encoded";		// new custom prop for enterprise
            internal const string USEPARAMETER       = "useParameter";		// new custom prop for enterprise

            internal const string COUNTNAMEID             = "countNameID";		// new custom prop for enterprise (Pret Dev)
            internal const string ELEMENTBASEID           = "elementBaseID";		// new custom prop for enterprise (Pret Dev)
            internal const string IGNORE_PROPERTYNOTFOUND = "ignorePropertyNotFound";		// new custom prop for enterprise (Pret Dev)

            /// <summary>
            /// XML names are case-sensitive, so Attribute.ID "id" and Element.ID "Id" name
            /// different things.
            /// </summary>
            internal const string ID                 = "id";
            internal const string DEFAULTVALUE       = "defaultValue";          // new custom prop for import
            internal const string ALLOWZEROCUID      = "allowZeroCuid";         // new custom prop for import - if cuid = '0'
            internal const string HASH_KEY           = "key";

            /// <summary>
            /// Static readonly, not const: each id comes from IDHelper.define at run time, during
            /// type initialisation, in the textual order of these fields. Only the attributes
            /// listed here get an id; strings such as BASE, REF or VERSION have none.
            /// </summary>
            internal static readonly int NAME_ID               = IDHelper.define(NAME);
            internal static readonly int TYPE_ID               = IDHelper.define(TYPE);
            internal static readonly int FIXED_ID              = IDHelper.define(FIXED);
            internal static readonly int NAMEID_ID             = IDHelper.define(NAMEID); 
            internal static readonly int FLAGS_ID              = IDHelper.define(FLAGS);
            internal static readonly int PROCESSING_ID         = IDHelper.define(PROCESSING);
            internal static readonly int MINOCCURS_ID          = IDHelper.define(MINOCCURS);
            internal static readonly int MAXOCCURS_ID          = IDHelper.define(MAXOCCURS);
            internal static readonly int IMPORT_ID             = IDHelper.define(IMPORT);
            internal static readonly int EXPORT_ID             = IDHelper.define(EXPORT);
            internal static readonly int EXPORT_WS_ID          = IDHelper.define(EXPORT_WS);
            internal static readonly int SUPPRESSIFREADONLY_ID = IDHelper.define(SUPPRESSIFREADONLY);
            internal static readonly int BASE64ENCODED_ID      = IDHelper.define(BASE64ENCODED);

            internal static readonly int SUBSTTYPE_PROP_ID     = IDHelper.define(SUBSTTYPE_PROP);
            internal static readonly int COUNTNAMEID_ID                 = IDHelper.define(COUNTNAMEID);
            internal static readonly int ELEMENTBASEID_ID               = IDHelper.define(ELEMENTBASEID);
            internal static readonly int USEPARAMETER_ID                = IDHelper.define(USEPARAMETER);
                    
            internal static readonly int REQUIRED_ID           = IDHelper.define(REQUIRED);
            internal static readonly int IGNORE_PROPERTYNOTFOUND_ID = IDHelper.define(IGNORE_PROPERTYNOTFOUND);
            internal static readonly int DEFAULTVALUE_ID       = IDHelper.define(DEFAULTVALUE);
            internal static readonly int ALLOWZEROCUID_ID      = IDHelper.define(ALLOWZEROCUID);
            /// <summary>
            /// Used as literal text with the prefix already written in. XMLNS_PREFIX ends with a
            /// colon, so appending a prefix p gives the declaration name xmlns:p.
            /// </summary>
            internal const string XSI_SCHEMALOCATION = "xsi:schemaLocation";
            internal const string XSI_TYPE = "xsi:type";
            internal const string XMLNS_PREFIX = "xmlns:";
        }

        /// <summary>
        /// Element names. PRINCIPAL, RIGHTS, RIGHT and then RIGHT_ID or RIGHT_ID_PRETITAN form the
        /// path DefinitionSpace follows inside SecurityInfo, and DATE is looked up inside
        /// CustomProperties; INFOOBJECT also serves as the kind of the core schema.
        /// </summary>
        internal abstract class Element {
            protected Element() {}

            internal const string ATTRIBUTED_ITEM = "AttributedItem";
            internal const string ATTRIBUTES      = "Attributes";
            internal const string BAG             = "Bag";
            internal const string BOOL            = "Bool";
            /// <summary>
            /// DefinitionSpace passes this Element constant, not the Type one, to a type lookup, so
            /// editing it alone changes which schema type that lookup resolves.
            /// </summary>
            internal const string CUSTOM_PROPERTIES = "CustomProperties";
            internal const string CUSTOM_RELATION = "CustomRelation";
            internal const string DATE            = "Date";
            internal const string DOUBLE          = "Double";
            internal const string FILE            = "File";
            internal const string ID              = "Id";
            internal const string INFOOBJECT      = "InfoObject";
            internal const string INFOOBJECTS     = "InfoObjects";
            internal const string INTEGER         = "Integer";
            internal const string ITEM            = "Item";
            internal const string NAME            = "Name";
            internal const string OBJECT_TYPE     = "ObjectType";
            internal const string PATH            = "Path";
            internal const string PATH_FOLDER     = "PathFolder";
            internal const string PRINCIPAL       = "Principal";
            internal const string RIGHT           = "Right";		
            internal const string RIGHTS          = "Rights";
            internal const string RIGHT_ID        = "ID";     // in 2.0 Right.Id was changed to Right.ID because DITITAN ID in C++ maps to ID in Java.
            internal const string RIGHT_ID_PRETITAN = "Id";   // not sure why DITITAN ID in the HEAD C++ maps to ID in Java.
            internal const string RUID            = "Ruid";
            internal const string SIZE            = "Size";
            internal const string STRING          = "String";
            internal const string VALUE           = "Value";
        }

        /// <summary>
        /// Schema type names. SECURITY_INFO is looked up under the InfoObject schema's prefix;
        /// SYSTEM_RIGHTENUM names the right enumeration when no kind is given, and otherwise the
        /// kind plus RIGHTENUM_SUFFIX is used.
        /// </summary>
        internal abstract class Type {
            protected Type() {}

            internal const string CUSTOM_PROPERTIES  = "CustomProperties";
            internal const string GENERIC_INFOOBJECT = "GenericInfoObject";
            internal const string FILES              = "Files";
            internal const string INFOOBJECT         = "InfoObject";
            internal const string INFOOBJECTS        = "InfoObjects";
            internal const string SECURITY_INFO      = "SecurityInfo";
            internal const string SYSTEM_LIMITENUM   = "SystemLimitEnum";
            internal const string SYSTEM_RIGHTENUM   = "SystemRightEnum";
            /// <summary>
            /// Appended to a kind: kind K gives the type K_RightEnum, qualified with the prefix of
            /// K's schema.
            /// </summary>
            internal const string RIGHTENUM_SUFFIX   = "_RightEnum";
        }

        internal abstract class RightsMapping {
            protected RightsMapping() {}

            /// <summary>written before the number of a right that the kind's enumeration does not name</summary>
            internal const string SI_RIGHT_TOKEN_PREFIX = "SI_RIGHT_";
        }
    }
}
