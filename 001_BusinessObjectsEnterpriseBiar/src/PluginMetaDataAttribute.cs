/*
 * Represents a plugin metadata attribute with a type, a name and an optional constraint bag.
 * Static helpers read an attribute's fixed-value constraint from a bag of such attributes.
 */
using System;
using BusinessObjects.Enterprise.Lib.Properties;
namespace BusinessObjects.Enterprise.Biar
{

	public class PluginMetaDataAttribute
	{
		internal static String GetFixedValue(PropertyBag attrPropBag, int attributeId)
		{
			if (attrPropBag != null)
			{
				Property attrProp = attrPropBag.getItem(attributeId);
				if (attrProp != null)
				{
					// The property value is cast to PluginMetaDataAttribute, so a value of any
					// other type throws InvalidCastException.
					PluginMetaDataAttribute pmda =
						(PluginMetaDataAttribute)attrProp.Value;
					PropertyBag constraints = pmda.Constraints;
					if (constraints == null)
						return null;
					Property fixedProp =
						constraints.getItem(Constants.Attribute.FIXED_ID);
					if (fixedProp != null)
						return fixedProp.String;
				}
			}
			return null;
		}

		internal static bool GetFixedValueBoolean(PropertyBag attrPropBag,
			int attributeId, bool defaultValue)
		{
			String defValue = PluginMetaDataAttribute.GetFixedValue(attrPropBag,
				attributeId);
			if (defValue == null)
				return defaultValue;
			// Boolean.Parse accepts True or False in any case and throws FormatException
			// otherwise; a missing attribute or constraint yields defaultValue.
			return Boolean.Parse(defValue);
		}

		internal virtual void AddConstraint(ref int id, String value_)
		{
			// The constraint bag is created on first use, so Constraints stays null until a
			// constraint is added.
			if (m_constraints == null)
				m_constraints = new PropertyBag();
			m_constraints.addItem(id, value_, 0);
		}
		internal virtual PropertyBag Constraints
		{
			get
			{
				return m_constraints;
			}

		}
		internal virtual string Type
		{
			set
			{
				m_type = value;
			}
			get
			{
				return m_type;
			}

		}
		internal virtual string Name
		{
			set
			{
				m_name = value;
			}
			get
			{
				return m_name;
			}

		}
		internal String m_type = null;
		internal String m_name = null;
		internal PropertyBag m_constraints = null;
	}
}
