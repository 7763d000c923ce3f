/*
 * Reads and writes a schedule event's dependency type, which is kept as SI_TYPE inside the
 * SI_FEATURES sub-bag of the event's property bag. Reading expects that sub-bag to exist already,
 * while writing first makes sure it exists and then stores the value.
 */
using BusinessObjects.Enterprise.Common.Internal;
using BusinessObjects.Enterprise.Events;
using BusinessObjects.Enterprise.Events.Internal;
using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.Properties;
using BusinessObjects.Enterprise.Properties.Internal;

using BusinessObjects.Foundation.Logging;

namespace BusinessObjects.Enterprise.Plugin.Desktop.Event.Internal
{
    internal sealed class ScheduleEvent : IScheduleEvent
    {
        /// <summary>
        /// Event property bag passed in by the constructor; only the reference is held, so every
        /// write lands in the caller's bag.
        /// </summary>
        private IProperties m_properties;

        // ---------------------------- Public Methods -------------------------------
        public int DependencyType
        {
            get
            {
                // Unlike the setter, this path does not create SI_FEATURES; the stored SI_TYPE
                // value is unboxed straight to int.
                IProperties features = (IProperties)m_properties.GetProperty(PropertyIds.SI_FEATURES).Value;
                IProperty type = features.GetProperty(PropertyIds.SI_TYPE);
                int depType = (int)type.Value;
                return depType;
            }
            set
            {
                // The accepted range runs from FAILURE to BOTH inclusive and is checked through
                // the logger's assertion before the value is stored.
                LOG.AssertTrue((value >= IScheduleEvent_Fields.FAILURE) && (value <= IScheduleEvent_Fields.BOTH), "Assertion failed");
                IProperties features = getNotNullPropertyBag(m_properties, PropertyIds.SI_FEATURES);
                features.SetProperty(PropertyIds.SI_TYPE, value);
            }
        }

        internal ScheduleEvent(IProperties properties)
        {
            m_properties = properties;
        }		// ---------------------------------------------------------

        // -------------------------- Private Methods ---------------------------
        				
        // ---------------------------------------------------------------
        private static readonly ILogger LOG = LoggerManager.GetLogger(typeof(ScheduleEvent).FullName);
        // ---------------------------------------------------------------

        private IProperties getNotNullPropertyBag (IProperties properties, int propID)
        {
            // Looks the sub-bag up by ID; when it is absent it is added with a null value and the
            // Bag flag, and the property's Value is then cast to IProperties.
            IProperty	bag =	properties.GetProperty(propID);
            if (bag == null)
                bag = properties.Add(propID, null, PropertyFlags.Bag);
            IProperties	retBag = (IProperties)bag.Value;
            return retBag;
        }
    }
}
