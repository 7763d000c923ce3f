/*
 * Provides the event info object and its factory. EventType reads SI_TYPE, and EventInterface
 * turns that value into a FileEvent, UserEvent or ScheduleEvent that wraps this object's own
 * Properties, so edits made through the wrapper change this event. Initialize runs the base setup
 * and then marks every event as a system object with a fixed parent id.
 */
using System;
using PropertyIds = BusinessObjects.Enterprise.Properties.Internal.PropertyIds;
using Property = BusinessObjects.Enterprise.Lib.Properties.Property;
using SDKException = BusinessObjects.Enterprise.Exception.SDKException;

using BusinessObjects.Enterprise.Plugins.Common.Internal;

namespace BusinessObjects.Enterprise.Plugin.Desktop.Event.Internal
{
	internal sealed class Event : BusinessObjects.Enterprise.Infostore.Internal.InfoObject, IEvent
	{
		/// <summary>
		/// These are the SI_TYPE values that EventInterface recognises: 0 for user, 1 for file and
		/// 2 for schedule.
		/// </summary>
		private const int USER = 0;
		private const int FILE = 1;
		private const int SCHEDULE = 2;

		/* property accessors */
		/// <summary>
		/// Returns or sets the schedule event name for the event.
		/// </summary>
		public string EventName
		{
			get
			{
				Property p = (Property) getProperty(PropertyIds.SI_NAME);
				return p.String;
			}
			set
			{
				setProp(PropertyIds.SI_NAME, (object)value);
			}
		}

		/// <summary>
		/// Returns or sets the description of the event.
		/// </summary>
		public string Description
		{
			get
			{
				Property p = (Property) getProperty(PropertyIds.SI_DESCRIPTION);
				// Unlike EventName, this returns null when no description is stored.
				return p == null ? null : p.String;
			}
			set
			{
				setProp(PropertyIds.SI_DESCRIPTION, (object)value);
			}
		}

		/// <summary>
		/// Returns or sets the type for the event.
		/// </summary>
		public int EventType
		{
			get
			{
				Property p = (Property) getProperty(PropertyIds.SI_TYPE);
				return p.Int;
			}
			set
			{
				setProp(PropertyIds.SI_TYPE, (object)value);
			}
		}

		/// <summary>
		/// Returns the specific event interface.
		/// </summary>
		public object EventInterface
		{
			get
			{
				// A new wrapper is created on each read; for example, SI_TYPE 1 gives a FileEvent,
				// while a value such as 5 throws UnexpectedValueException naming SI_TYPE.
				int eventType = EventType;
				object o = null;
				
                switch (eventType)
				{
					case FILE:
						o = new FileEvent(Properties);
						break;
					
                    case USER:
						o = new UserEvent(Properties);
						break;

                    case SCHEDULE:
						o = new ScheduleEvent(Properties);
						break;

                    default:
						throw new BusinessObjects.Enterprise.SDKRuntimeException.UnexpectedValueException(PropertyIds.SI_TYPE, eventType);
				}
                
                return o;
            }
		}

		internal Event() : base()
		{
		}

		public override void Initialize(BusinessObjects.Enterprise.Security.Internal.ISecuritySession session, BusinessObjects.Enterprise.Infostore.IInfoObjects collection, BusinessObjects.Enterprise.OcaFramework.Oca.InfoStore.ObjectID_Ex id, short type)
		{
			// The base setup runs first, so the two values set afterwards take precedence over
			// anything it stored for those ids.
			base.Initialize(session, collection, id, type);
			
			setProp(PropertyIds.SI_SYSTEM_OBJECT, (object)true);
			setProp(PropertyIds.SI_PARENTID, (object)21);
		}
	}


	internal sealed class EventFactory : IPluginFactory
	{
		public EventFactory()
		{
		}

		public object makePlugin(string category)
		{
			// Only the "desktop" category yields an Event; any other throws
			// PluginNotFoundException with a name built from the category.
			if (category == "desktop")
				return new Event();
			else
				throw new SDKException.PluginNotFoundException("CrystalEnterprise.Event." + category);
		}
	}
}
