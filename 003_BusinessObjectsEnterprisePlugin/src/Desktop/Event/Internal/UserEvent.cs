/*
 * Wraps a user event's property bag; triggering the event writes the current local time into
 * SI_DATE of that same bag, which the constructor stores by reference.
 */
using System;

using BusinessObjects.Enterprise.Common.Internal;
using BusinessObjects.Enterprise.Events;
using BusinessObjects.Enterprise.Events.Internal;
using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.Properties;
using BusinessObjects.Enterprise.Properties.Internal;

namespace BusinessObjects.Enterprise.Plugin.Desktop.Event.Internal
{
    internal class UserEvent : IUserEvent
    {
        private IProperties m_properties;

        // ------------------------ Public Methods -------------------------
        public virtual void trigger()
        {
            // DateTime.Now gives local time, not UTC; each trigger overwrites the previous date.
            m_properties.SetProperty(PropertyIds.SI_DATE, DateTime.Now);
        }// -------------------------------------------------------------

        internal UserEvent(IProperties properties)
        {
            m_properties = properties;
        }
    }
}
