/*
 * Exposes the file name and server name of a file-triggered event, both stored in nested bags
 * inside the event's properties. The server name sits at SI_FEATURES then SI_SERVER, and the file
 * name one level deeper, at SI_FEATURES, then SI_FEATURES again, then SI_FILE. Setters create any
 * missing bag through getNotNullPropertyBag, while getters read the path directly and expect it to
 * exist.
 */
using PropertyIds = BusinessObjects.Enterprise.Properties.Internal.PropertyIds;

namespace BusinessObjects.Enterprise.Plugin.Desktop.Event.Internal
{
	internal sealed class FileEvent : IFileEvent
	{
		/// <summary>
		/// Flag passed to Add when a missing child bag is created.
		/// </summary>
		private const BusinessObjects.Enterprise.Properties.PropertyFlags LIST_AS_CHILD = (BusinessObjects.Enterprise.Properties.PropertyFlags)134217728;

		/// <summary>
		/// This is the owning Event's property bag, held by reference, so the setters write
		/// straight into the event.
		/// </summary>
		private BusinessObjects.Enterprise.Properties.IProperties m_properties;
        public string FileName
        {
            get
            {
                BusinessObjects.Enterprise.Properties.IProperties features = (BusinessObjects.Enterprise.Properties.IProperties)m_properties.GetProperty(PropertyIds.SI_FEATURES).Value;
                BusinessObjects.Enterprise.Properties.IProperties propBag = (BusinessObjects.Enterprise.Properties.IProperties)features.GetProperty(PropertyIds.SI_FEATURES).Value;
                BusinessObjects.Enterprise.Properties.IProperty prop = propBag.GetProperty(PropertyIds.SI_FILE);
                return (string)prop.Value;
            }
            set
            {
                // On an empty bag this creates the outer SI_FEATURES bag and then an inner
                // SI_FEATURES bag inside it before SI_FILE is stored.
                BusinessObjects.Enterprise.Properties.IProperties features = getNotNullPropertyBag(m_properties, PropertyIds.SI_FEATURES);
                BusinessObjects.Enterprise.Properties.IProperties propBag = getNotNullPropertyBag(features, PropertyIds.SI_FEATURES);

                propBag.SetProperty((object)PropertyIds.SI_FILE, (object)value);
            }

        }

        public string ServerFriendlyName
        {
            get
            {
                BusinessObjects.Enterprise.Properties.IProperties features = (BusinessObjects.Enterprise.Properties.IProperties)m_properties.GetProperty(PropertyIds.SI_FEATURES).Value;
                BusinessObjects.Enterprise.Properties.IProperty prop = features.GetProperty(PropertyIds.SI_SERVER);
                return (string)prop.Value;
            }
            set
            {
                BusinessObjects.Enterprise.Properties.IProperties features = getNotNullPropertyBag(m_properties, PropertyIds.SI_FEATURES);
                features.SetProperty((object)PropertyIds.SI_SERVER, (object)value);
            }

        }
        internal FileEvent(BusinessObjects.Enterprise.Properties.IProperties properties)
		{
			m_properties = properties;
		}

        /// <summary>
        /// Returns the child bag under propID, adding it first when absent; the cast expects the
        /// entry's value to be a bag.
        /// </summary>
        private BusinessObjects.Enterprise.Properties.IProperties getNotNullPropertyBag(BusinessObjects.Enterprise.Properties.IProperties properties, int propID)
        {
            BusinessObjects.Enterprise.Properties.IProperty prop = properties.GetProperty(propID);
            if (prop == null)
            {
                prop = properties.Add((object)propID, (object)null, LIST_AS_CHILD);
            }
            BusinessObjects.Enterprise.Properties.IProperties props = (BusinessObjects.Enterprise.Properties.IProperties)prop.Value;
            return props;
        }
	}
}
