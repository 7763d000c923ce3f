/*
 * Models one element declared inside an XSD type: its local name, declaring type, content type and
 * occurrence bounds. Both bounds start at 1 and change only through AddConstraint, which parses
 * schema attribute text and stores "unbounded" as -1. Qualified names are built on demand from a
 * DefinitionSpace.
 */
using BusinessObjects.Enterprise.Biar;
using System;
namespace BusinessObjects.Enterprise.Biar
{
    internal class XSDElement
    {
        private const string UNBOUNDED = "unbounded";
        private string m_localName;
        private XSDType m_type;
        private XSDType m_declaringType;
        private int m_minOccurs = 1;
        /// <summary>
        /// A value of -1 stands for "unbounded".
        /// </summary>
        private int m_maxOccurs = 1;
        internal XSDElement(XSDType declaringType, string name)
        {
            m_declaringType = declaringType;
            m_localName = name;
        }
        internal XSDType DeclaringType
        {
            get
            {
                return m_declaringType;
            }
        }
        internal string LocalName
        {
            get
            {
                return m_localName;
            }
        }
        internal string GetQualifiedName(DefinitionSpace defnSpace)
        {
            // EnsurePluginXSD's result becomes the prefix, so a result of "p1" with local name
            // "Title" gives "p1:Title".
            return defnSpace.EnsurePluginXSD(m_declaringType.DeclaringXSD) + ':' + m_localName;
        }
        internal XSDType Type
        {
            get
            {
                return m_type;
            }
            set
            {
                m_type = value;
            }
        }
        internal string PropertyName
        {
            get
            {
                // Type must be set first, because m_type starts null.
                return m_type.PropertyName;
            }
        }
        internal void AddConstraint(int id, string value)
        {
            try
            {
                // Any other id leaves both bounds unchanged.
                if (id == Constants.Attribute.MINOCCURS_ID)
                    m_minOccurs = int.Parse(value);
                else
                    if (id == Constants.Attribute.MAXOCCURS_ID)
                        if (UNBOUNDED.Equals(value))
                            m_maxOccurs = -1;
                        else
                            m_maxOccurs = int.Parse(value);
            }
            catch (System.FormatException ex)
            {
                // A non-numeric value such as "many" becomes an XSDParsingException, keeping the
                // FormatException message.
                throw new XSDException.XSDParsingException("Bad constraint value: " + ex.Message);
            }
        }
        internal int MinOccurs
        {
            get
            {
                return m_minOccurs;
            }
        }
        internal int MaxOccurs
        {
            get
            {
                return m_maxOccurs;
            }
        }
    }
}
