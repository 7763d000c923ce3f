/*
 * Keeps a list of InfoObjectStructureHelper holders for XML import. Each holder is created with
 * the options given at construction and seeded with its kind. Items are appended through add and
 * read back by position through getHolder.
 */
using System;
using System.Collections;

namespace BusinessObjects.Enterprise.Biar
{
    /// ------------------------------------------------------------------
    /// Name:		      XMLImportInfoObjects

    /// Description:	Container class for InfoObjects list
    /// ------------------------------------------------------------------
    [Serializable]
    internal class XMLImportInfoObjects : ArrayList
    {
        #region Methods

        internal XMLImportInfoObjects(BiarOptions opts)
        {
            this.m_options = opts;
        }

        internal virtual InfoObjectStructureHelper getHolder(int index)
        {
            // The cast fails if the entry at that index is not a holder, since the base ArrayList
            // accepts any object. An index outside the list throws.
            return (InfoObjectStructureHelper)this[index];
        }

        internal void add(string kind)
        {
            InfoObjectStructureHelper holder = new InfoObjectStructureHelper(m_options);

            // The kind is stored under the kind property ID with a flag value of 0 before the
            // holder joins the list.
            holder.InfoObjectProperties.addItem(InfoObjectPropertyList.kind_i, kind, 0);
            this.Add(holder);
        }
        #endregion

        #region Fields
        private BiarOptions m_options;
        #endregion
    }
}
