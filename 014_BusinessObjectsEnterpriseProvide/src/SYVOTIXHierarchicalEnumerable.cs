/*
 * Holds an ordered list of hierarchy items for ASP.NET hierarchical data binding. Items are added
 * only from inside the assembly. Enumeration yields them in insertion order, and GetHierarchyData
 * returns an item as IHierarchyData, or null when it is not one.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;

namespace BusinessObjects.Enterprise.Providers
{
    [Serializable]
    public sealed class SYVOTIXHierarchicalEnumerable : IHierarchicalEnumerable
    {
        private IList<SYVOTIXHierarchyData> dataCollection;

        internal SYVOTIXHierarchicalEnumerable()
        {
            dataCollection = new List<SYVOTIXHierarchyData>();
        }

        internal void Add(SYVOTIXHierarchyData item)
        {
            dataCollection.Add(item);
        }

        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return dataCollection.GetEnumerator();
        }

        #endregion

        #region IHierarchicalEnumerable Members

        public IHierarchyData GetHierarchyData(object enumeratedItem)
        {
            // The as-cast returns null for null input or for objects that do not implement
            // IHierarchyData, rather than throwing.
            return enumeratedItem as IHierarchyData;
        }

        #endregion
    }
}
