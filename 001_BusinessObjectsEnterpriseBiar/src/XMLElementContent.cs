/*
 * Holds one XML element read during import: its text value, its schema element definition, its
 * attribute bag and the type it is read as. The main constructor picks the type, creates an empty
 * property bag for the info object, then folds that type's declared attributes into the given
 * attribute bag in place. The parameterless constructor leaves every field but the empty value
 * null.
 */
using System;
using BusinessObjects.Enterprise.Lib.Properties;

namespace BusinessObjects.Enterprise.Biar
{
    internal class XMLElementContent
    {
        private string m_value = "";
        private XSDElement m_plgProp;
        private PropertyBag m_attributes ;
        private XMLImportPropertyBag m_propertyBagForInfoObject;
        private XSDType m_actualType; //The runtime type of this element

        internal virtual PropertyBag Attributes
        {
            get { return m_attributes;}
        }
        internal virtual XSDType Type
        {
            get { return m_actualType;}
        }
        internal virtual string StringValue
        {
            get { return m_value;}
            set { m_value = value;}
        }
        internal virtual XMLImportPropertyBag PropertyBagForInfoObject
        {  
            get { return this.m_propertyBagForInfoObject; }
        }
        internal virtual XSDElement ElementDefinition
        {
            get { return this.m_plgProp; }
        }

        internal XMLElementContent()
        {
        }

        internal XMLElementContent(XSDElement plgProp, PropertyBag attributes, XSDType xsiType)
        {
            m_plgProp = plgProp;
            m_attributes = attributes;
            //if xsi:type is not mentioned, use static type, else the runtime type
            m_actualType =  xsiType == null ? plgProp.Type : xsiType;
            m_propertyBagForInfoObject = new XMLImportPropertyBag();
            // Must run after m_attributes and m_actualType are set; the attributes bag must be
            // non-null whenever the type declares attributes, since the merge calls into it.
            mergeAttributes(m_actualType.Attributes);
        }

        //Missing attributes take their fixed value; for the flags attribute the fixed flags are OR-ed in
        private void mergeAttributes(PropertyBag otherAttrs)
        {
            if (otherAttrs != null)
            {
                foreach (Property p in otherAttrs)
                {
                    int id = p.ID;
                    bool thisContainsID = m_attributes.containsKey(id);
                    // An attribute the element already carries keeps its own value, except the
                    // flags attribute, which is merged below.
                    if (!thisContainsID || id == Constants.Attribute.FLAGS_ID)
                    {
                        PluginMetaDataAttribute attr = (PluginMetaDataAttribute)p.Value;
                        PropertyBag pbag = attr.Constraints;
                        // Type attributes with no constraints or no fixed value are skipped
                        // entirely.
                        string sValue = pbag == null ? null : pbag.GetString(Constants.Attribute.FIXED_ID);
                        if (sValue != null)
                        {
                            if (!thisContainsID)
                            {
                                //Whatever attribute is encountered, its value 
                                //is the same as before.
                                m_attributes.addItem(p.ID, sValue, p.Flags);
                                continue;
                            }
                            else
                            {
                                // For example, element flags 4 and fixed flags "3" give 4 | 3 = 7,
                                // stored back as the string "7".
                                int thisFlags = m_attributes.GetInt(id);
                                try
                                {
                                    int otherFlags = int.Parse(sValue);
                                    thisFlags |= otherFlags;
                                }
                                catch(FormatException)
                                {
                                }
                                m_attributes.SetProperty(id, "" + thisFlags);
                            }
                        }
                    }
                }
            }
        }
    }
}
