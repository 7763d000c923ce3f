/*
 * Records how a property bag counts as a collection during XML import. Callers either store the
 * root type ID of the property's XSD type, or record legacy element and counter IDs. The boolean
 * properties then compare that stored ID with the XSDType collection constants. Call the setters
 * before the queries, or the queries only see the field defaults.
 */
using System;
using BusinessObjects.Enterprise.Lib.InfoObjects;
using BusinessObjects.Enterprise.Lib.Plugins.Adaptive.Query.DataType;
using BusinessObjects.Enterprise.Lib.Plugins;
using BusinessObjects.Enterprise.Lib.Properties;

namespace BusinessObjects.Enterprise.Biar
{
    /// ------------------------------------------------------------------
    /// Name:		      XMLImportPropertyBag

    /// Description:	Extended PropertyBag class for use with XMLImport.cs.
    /// ------------------------------------------------------------------
    public class XMLImportPropertyBag : PropertyBag
    {
        #region Methods

        internal void SetCollectionAttributes(XSDType type)
        {

            // Walks to the root of the XSD type. When no root is returned, the stored ID becomes
            // -1 instead.
            XSDType rootType = type.GetRootType();
            if (rootType != null)
                m_rootTypeId = rootType.ID;
            else
                m_rootTypeId = -1;
        }
        internal void SetCollectionAttributes(int rootTypeId)
        {
            m_rootTypeId = rootTypeId;

        }
        internal void SetLegacyCollectionAttributes(String baseCollElementName, String counterName)
        {
            // The base element ID is looked up for the name with a 0 suffix, so passing "item"
            // looks up the ID of "item0".
            m_baseCollElementId = IDHelper.nameToID(baseCollElementName + "0");
            m_legacyCountId = IDHelper.nameToID(counterName);
        }
        #endregion
        #region  Properties
        internal Boolean IsCollection
        {
            // True for legacy, relation and complex collections as well as plain and GUID
            // collections. All five checks rest only on m_rootTypeId.
            get { return (IsLegacyCollection || IsRelation || IsComplexCollection || m_rootTypeId == XSDType.COLLECTION_ID || m_rootTypeId == XSDType.GUID_COLLECTION_ID); }
        }
        internal Boolean IsLegacyCollection
        {
            get { return (m_rootTypeId == XSDType.LEGACY_COLLECTION_ID); }
        }
        internal Boolean IsComplexCollection
        {
            get { return (m_rootTypeId == XSDType.COMPLEX_COLLECTION_ID); }
        }
        internal Boolean IsRelation
        {
            get { return (m_rootTypeId == XSDType.RELATION_ID); }
        }
        internal int CollectionCountId
        {
            get { return m_legacyCountId; }
        }
        internal int CollectionBaseElementId
        {
            get { return m_baseCollElementId; }
        }
        #endregion
        #region Fields

        /// <summary>
        /// Until SetLegacyCollectionAttributes runs, the count ID is the generic total property ID
        /// and the base element ID is 0.
        /// </summary>
        int m_legacyCountId = InfoObjectPropertyList.total_i;
        int m_baseCollElementId = 0;
        /// <summary>
        /// Stays 0 until one of the SetCollectionAttributes overloads assigns it.
        /// </summary>
        int m_rootTypeId;

        #endregion
        
    }
}
