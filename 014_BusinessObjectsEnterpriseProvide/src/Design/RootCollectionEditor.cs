/*
 * Design-time collection editor that edits a collection one item at a time, creating each new
 * entry as a Root.
 */
using System;
using System.Web.UI;
using System.ComponentModel.Design;
using BusinessObjects.Enterprise.Providers;

namespace BusinessObjects.Enterprise.Providers.Design
{
    class RootCollectionEditor : System.ComponentModel.Design.CollectionEditor
    {
        public RootCollectionEditor(Type type) : base(type) { }

        protected override bool CanSelectMultipleInstances()
        {
            // False limits the editor to selecting a single instance at once.
            return false;
        }

        protected override System.Type CreateCollectionItemType()
        {
            // Items added through the editor are created as Root.
            return typeof( Root );
        }
    }
}
