using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Security.Permissions;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.Enterprise.Providers.Data
{
    // This class attempts to emulate a DataTable, but not using ADO.NET.
    // The DataTable contains a list of columns and a collection of rows.
    // Each row contains an index accessor that accesses the column data
    // by column ordinal, as well as a string accessor to get the column
    // data by column name.
    //
    // The table is created after walking all the info objects in the 
    // enterprise session and getting all their properties.
    //
    // The column names appear as a mix of InfoObject.Property and 
    // SchedulingInfo.Property and ProcessingInfo.Property due to having
    // to walk the tree quickly, then rectify them into the SchedulingInfo
    // and ProcessingInfo sections.  This is so we have capability of 
    // requesting which columns to include in the InfoObjectDataTable
    // production, all at one time.
    [Serializable]
    internal class InfoObjectDataTable : ISerializable
    {
        // Need this section becauses NonSerializedAttribute is broken under
        // .NET CF, and causes suprious "type SerializableBlah is
        // abstract nor does implement GetObjectData" errors.
        [NonSerialized]
        private const string SER_COLUMNS = "a";

        [NonSerialized]
        private const string SER_ROWS = "b";

        /// <summary>
        /// A tree of property names gathered from all objects. A container node has SubNodes and no
        /// DataType. A leaf has a DataType and null SubNodes, and CreateTableColumnsHelper treats
        /// null SubNodes as the mark of a leaf.
        /// </summary>
        private class PropertyNode
        {
            public string Name;
            public Type DataType;
            public OrderedDictionary SubNodes;

            public PropertyNode(string name, Type dataType, OrderedDictionary subNodes)
            {
                Name = name;
                DataType = dataType;
                SubNodes = subNodes;
            }

            public PropertyNode(Property prop)
            {
                Name = prop.Name;
                if (prop.Container == true)
                {
                    SubNodes = new OrderedDictionary();
                }
                else
                {
                    // A leaf's column type comes from the first object seen with this property.
                    // Later objects do not change it.
                    DataType = prop.Value.GetType();
                }
            }

            #region Overrides

            /// <summary>
            /// Nodes are equal when their names are equal. obj must be a PropertyNode.
            /// </summary>
            public override bool Equals(object obj)
            {
                PropertyNode node = (PropertyNode)obj;
                return (Name == node.Name);
            }

            public override string ToString()
            {
                return Name;
            }

            public override int GetHashCode()
            {
                return Name.GetHashCode();
            }
            #endregion
        }

        [NonSerialized]
        private static readonly TraceSwitch m_traceSwitch = 
            new TraceSwitch(typeof(InfoObjectDataTable).FullName, "traces InfoObjectDataTable class");

        [NonSerialized]
        private static readonly string m_traceCategory = string.Format("({0})", m_traceSwitch.DisplayName);
        [NonSerialized]
        private const string PROP_SCHEDULEINFO = "SI_SCHEDULEINFO";
        [NonSerialized]
        private const string PROP_PROCESSINFO = "SI_PROCESSINFO";

        private List<InfoObjectDataColumn> m_columns;
        private InfoObjectDataRowCollection m_rows;

        /// <summary>
        /// Makes one row per info object, plus one column for each leaf path found on any of the
        /// objects. objs.Count is only used as the starting row capacity.
        /// </summary>
        public InfoObjectDataTable(InfoObjects objs, string[] requestedColumns)
        {
            m_columns = new List<InfoObjectDataColumn>();
            m_rows = new InfoObjectDataRowCollection(objs.Count);

            PopulateTable(objs, requestedColumns);
        }

        public List<InfoObjectDataColumn> Columns
        {
            get { return m_columns; }
        }

        public InfoObjectDataRowCollection Rows
        {
            get { return m_rows; }
        }

        public InfoObjectDataColumn AddNewColumn(string name, Type dataType)
        {
            if (m_traceSwitch.TraceInfo)
            {
                Trace.WriteLine(string.Format("Adding new column: Name[{0}], Type [{1}]", name, dataType), m_traceCategory);
            }
            InfoObjectDataColumn col = new InfoObjectDataColumn(name, dataType);
            m_columns.Add(col);
            return col;
        }

        public InfoObjectDataRow AddNewRow()
        {
            InfoObjectDataRow row = new InfoObjectDataRow(this);
            m_rows.Add(row);
            return row;
        }

        private void PopulateTable(InfoObjects objs, string[] requestedColumns)
        {
            // The root has an empty name, so top-level columns get no prefix.
            PropertyNode rootPropNode = new PropertyNode(string.Empty, null, new OrderedDictionary());
            PropertyNode processInfoNode = null;
            PropertyNode schedInfoNode = null;

            foreach (InfoObject obj in objs)
            {
                //get props from the object itself
                InfoObjectDataRow row = AddNewRow();
                Properties infoObjProps = obj.Properties;
                WalkPropertyBag(rootPropNode, infoObjProps, row, string.Empty);

                ProcessingInfo processInfo = obj.ProcessingInfo;
                if (processInfo != null)
                {
                    //create the processinfo ptop node if hasn't been created yet
                    if (processInfoNode == null)
                    {
                        processInfoNode = new PropertyNode(PROP_PROCESSINFO, null, new OrderedDictionary());
                    }

                    //get the props from the processing info bag
                    infoObjProps = processInfo.Properties;
                    // The prefix makes the row keys match the column names later built from the
                    // tree, where this node's name is the first segment.
                    WalkPropertyBag(processInfoNode, infoObjProps, row, processInfoNode.Name + ".");
                }

                SchedulingInfo schedInfo = obj.SchedulingInfo;
                if (schedInfo != null)
                {
                    //create the schedullinginfo ptop node if hasn't been created yet
                    if (schedInfoNode == null)
                    {
                        schedInfoNode = new PropertyNode(PROP_SCHEDULEINFO, null, new OrderedDictionary());
                    }

                    //get the props from the scheduling info bag
                    infoObjProps = schedInfo.Properties;

                    WalkPropertyBag(schedInfoNode, infoObjProps, row, schedInfoNode.Name + ".");
                }
            }

            //join the togeher
            if (processInfoNode != null)
            {
                rootPropNode.SubNodes.Add(processInfoNode.Name, processInfoNode);
            }

            if (schedInfoNode != null)
            {
                rootPropNode.SubNodes.Add(schedInfoNode.Name, schedInfoNode);
            }

            CreateTableColumns(rootPropNode, requestedColumns);
        }

        /// <summary>
        /// Recurses into containers. The tree collects the union of names across objects, while the
        /// row gets only this object's leaf values, keyed by dotted path such as "A.B.C". The same
        /// path twice in one object makes row.Add throw.
        /// </summary>
        private void WalkPropertyBag(PropertyNode propNode, Properties propBag, InfoObjectDataRow row, string propNamePrefix)
        {
            foreach (Property prop in propBag)
            {
                //Retrieve or create node. Special case for PropertyBag.
                PropertyNode childPropNode = null;
                if (propNode.SubNodes.Contains(prop.Name))
                {
                    childPropNode = (PropertyNode)propNode.SubNodes[prop.Name];
                }
                else
                {
                    // Whether this name is a container or a leaf is fixed by the first object that
                    // has it.
                    childPropNode = new PropertyNode(prop);
                    propNode.SubNodes.Add(childPropNode.Name, childPropNode);
                }

                string propName = propNamePrefix + prop.Name;

                if (prop.Container == true)
                {
                    WalkPropertyBag(childPropNode, prop.Properties, row, propName + ".");
                }
                else
                {
                    row.Add(propName, prop.Value);
                }
            }
        }

        /// <summary>
        /// Requested columns come first, in the order requested, and each is removed from the tree
        /// as it is added. The remaining leaves follow in the order they were found. A null list
        /// gives that order alone. Names not found are skipped.
        /// </summary>
        private void CreateTableColumns(PropertyNode rootPropNode, string[] requestedColumns)
        {
            if (requestedColumns != null)
            {
                foreach (string requestedColumn in requestedColumns)
                {
                    CreateRequestedColumn(rootPropNode, requestedColumn);
                }
            }

            //add the columns that remain in the tree
            CreateTableColumnsHelper(rootPropNode, string.Empty);

        }

        private void CreateRequestedColumn(PropertyNode rootPropNode, string requestedColumn)
        {
            // A dotted name such as "A.B.C" is treated as a path. A name with no dot is looked up
            // only among the root's direct children.
            string[] nestedPropStrs = requestedColumn.Split(new char[] { '.' });

            if (nestedPropStrs.Length > 1)
            {
                //this is a nested property.  break up the property
                PropertyNode rootNodeForColPart = SplitPropertyColumns(rootPropNode, nestedPropStrs);

                //this nested collection was found, proceed to name it
                if (rootNodeForColPart != null)
                {
                    CreateTableColumnsHelper(rootNodeForColPart, string.Empty);
                }
            }
            else
            {
                //single level prop, check if it is !specified! in the root node
                if (rootPropNode.SubNodes.Contains(nestedPropStrs[0]) == true)
                {
                    //now remove it from the root node since we don't want them to appear twice
                    PropertyNode propNode = (PropertyNode)rootPropNode.SubNodes[nestedPropStrs[0]];
                    // Removed so the later pass over the whole tree does not add the column a
                    // second time.
                    rootPropNode.SubNodes.Remove(nestedPropStrs[0]);

                    //if it is, build it and add to
                    CreateTableColumnsHelper(propNode, string.Empty);
                }
            }
        }

        // Splits the other property csv (requested columns) to form a tree. This 
        // helps the CreateTableHelper function process the request column in terms of
        // nodes
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        private static PropertyNode SplitPropertyColumns(PropertyNode rootPropNode, string[] nestedPropStrs)
        {
            PropertyNode pseudoReqNode = new PropertyNode(string.Empty, null, new OrderedDictionary());

            //step through the props
            PropertyNode tempReqNode = pseudoReqNode;
            PropertyNode actualNode = rootPropNode;
            int lastpropIndex = nestedPropStrs.Length - 1;
            for (int i = 0; i < nestedPropStrs.Length; ++i)
            {
                string propName = nestedPropStrs[i];

                //if can't find this property node, quit looking
                if ((actualNode == null) || (actualNode.SubNodes.Contains(propName) == false))
                {
                    return null;
                }

                PropertyNode propNode = (PropertyNode)actualNode.SubNodes[propName];

                //split the subnodes at the leaf
                if (i == lastpropIndex)
                {
                    // AutoSearch in for example  PROCESSINFO Path is flagged as V4
                    // which is a collection with subnodes remove it from here so that it doesnt get displayed
                    actualNode.SubNodes.Remove(propName);
                }
                else
                {
                    // The walk goes down the real tree, while the output gets a copy with no
                    // children. The next step gives the copy a dictionary holding only the next
                    // segment, which keeps the ancestor's other children out of this column group.
                    actualNode = propNode;
                    //create a new node that doesn't contain subnodes
                    propNode = new PropertyNode(propNode.Name, propNode.DataType, null);
                }
                if (tempReqNode.SubNodes == null)
                {
                    tempReqNode.SubNodes = new OrderedDictionary();
                }
                tempReqNode.SubNodes.Add(propName, propNode);
                tempReqNode = propNode;
            }
            return pseudoReqNode;
        }

        /// <summary>
        /// Depth first, one column per leaf, named by its dotted path. An empty node name adds no
        /// segment, so the root with child "A" gives "A", not ".A". A container with no children
        /// gives no column.
        /// </summary>
        private void CreateTableColumnsHelper(PropertyNode propNode, string namePrefix)
        {
            string fullColumnName = namePrefix + propNode.Name;

            //stop making names with we've reached a leaf
            if (propNode.SubNodes == null)
            {
                AddNewColumn(fullColumnName, propNode.DataType);
                return;
            }

            if (!string.IsNullOrEmpty(fullColumnName))
            {
                fullColumnName = fullColumnName + ".";
            }

            foreach (Object subPropNodeObj in propNode.SubNodes.Values)
            {
                PropertyNode subPropNode = (PropertyNode)subPropNodeObj;
                CreateTableColumnsHelper(subPropNode, fullColumnName);
            }
        }

        #region Serialization

        /// <summary>
        /// Restores columns and rows from the keys GetObjectData writes.
        /// </summary>
        private InfoObjectDataTable(SerializationInfo info, StreamingContext context)
        {
            m_columns = (List<InfoObjectDataColumn>)info.GetValue(SER_COLUMNS, typeof(List<InfoObjectDataColumn>));
            m_rows = (InfoObjectDataRowCollection)info.GetValue(SER_ROWS, typeof(InfoObjectDataRowCollection));
        }

        [SecurityPermissionAttribute(SecurityAction.LinkDemand, SerializationFormatter = true)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            GetObjectData(info, context);
        }

        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        private void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            info.AddValue(SER_COLUMNS, m_columns);
            info.AddValue(SER_ROWS, m_rows);
        }

        #endregion
    }
}
