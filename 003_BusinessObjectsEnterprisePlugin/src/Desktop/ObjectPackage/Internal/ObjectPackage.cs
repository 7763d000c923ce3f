/*
 * Defines the object package, a schedulable object that supports deep copy and exposes its
 * components as a list over the SI_PACKAGE_COMPONENTS bag, together with its plugin factory and
 * that list class.
 */
using System;
using System.Collections;

using BusinessObjects.Enterprise.Infostore.Internal;

using BusinessObjects.Enterprise.Common;
using static BusinessObjects.Enterprise.Exception.SDKException;
using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.Lib.Properties;

using BusinessObjects.Enterprise.Properties;
using BusinessObjects.Enterprise.Properties.Internal;

namespace BusinessObjects.Enterprise.Plugin.Desktop.ObjectPackage.Internal
{
    /// <summary>
    /// ObjectPackage implements IObjectPackage
    /// </summary>
    internal sealed class		ObjectPackage : AbstractSchedulableObject, IObjectPackage
    {
		/// <summary>
		/// Returning true lets callers treat this object as deep-copyable.
		/// </summary>
		public override bool DeepCopySupported
		{
			get
			{
				return true;
			}
		}

		public IList PackageComponents
		{
			get
			{
				// A missing property throws PropertyNotFoundException carrying the property's
				// name; each call builds a fresh list over the same bag.
				Property	p = (Property)getProperty(PropertyIds.SI_PACKAGE_COMPONENTS);
				if (p == null)
					throw new PropertyNotFoundException(IDHelper.idToName(PropertyIds.SI_PACKAGE_COMPONENTS));
				return new PackageComponents(p.PropertyBag);
			}
		}

        internal ObjectPackage()
		{
		}


    }	// ------------------------------------------------------

    

    // ---------- Plugin factory ----------
    internal sealed class		ObjectPackageFactory : IPluginFactory
    {
        public ObjectPackageFactory()
        {
            ;
        }


        public object makePlugin(string category)
        {
            // Only "desktop" yields a package; other categories throw PluginNotFoundException.
            if (category == "desktop")
                return new ObjectPackage();
            else
                throw new PluginNotFoundException("CrystalEnterprise.ObjectPackage." + category);
        }		// ----------------------------------------
    }	// -----	// ------------------------------------------------------


    internal sealed class PackageComponents : AbstractSDKList
    {
        private PackageComponents()
            : base()
        { 
        }

        /**
		 * Only used by the ObjectPackage.PackageComponents method above. The limit argument 
         * is set to -1 because we are retrieving all the package components.
		 */
		public PackageComponents (PropertyBag bag) 
            : base (bag, PropertyIds.SI_TOTAL, -1, false, true)
        {
		}

        /// <summary>
        /// Each element is whatever the bag holds at that index, returned without wrapping.
        /// </summary>
        protected override Object createCollectionObject(int index)
        {
            return m_bag.get(index);
        }
    }
}
