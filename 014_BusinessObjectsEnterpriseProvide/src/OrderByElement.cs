/*
 * Holds one sort key, made of a property name and a direction, and turns that property's value on
 * an InfoObject into a string for comparison. Dates become universal time in a fixed year-first
 * layout, and booleans become 1 or 0.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.Enterprise.Providers
{
    internal class OrderByElement
    {
        private string m_propertyName = string.Empty;
        private bool m_isAscending = true;
        public OrderByElement(string propertyName, bool isAscending)
        {
            m_propertyName = propertyName;
            m_isAscending = isAscending;
        }

        public string PropertyName
        {
            get { return m_propertyName; }
        }

        public bool IsAscending
        {
            get { return m_isAscending; }
        }

        public string ComparisonOperator
        {
            get
            {
                if (m_isAscending)
                {
                    return ">";
                }
                else
                {
                    return "<";
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1059:MembersShouldNotExposeCertainConcreteTypes", MessageId = "CrystalDecisions.Enterprise.InfoObject.Properties")]
        public string GetPropertyString(InfoObject obj)
        {
            Properties properties = obj.Properties;

            Property prop = properties[m_propertyName];

            object var = prop.Value;
            if (var is DateTime)
            {
                DateTime dt = (DateTime)var;
                // The conversion to UTC puts every date on one clock before formatting. Each field
                // then gets a fixed zero-padded width of 4, 2, 2, 2, 2, 2 and 3 digits, so text
                // order matches time order.
                dt = dt.ToUniversalTime();
                return dt.ToString("yyyy MM dd HH mm ss fff");
            }
            else if (var is Boolean)
            {
                bool b = (Boolean)var;
                // True maps to "1" and false to "0", so false sorts before true.
                if (b)
                    return "1";
                else
                    return "0";
            }
            else
            {
                return var.ToString();
            }
        }
    }
}
