/*
 * Exposes four event server audit switches, for registering, unregistering, updating and
 * triggering events, as booleans read with getBoolProp and written with setServerProperty.
 */
namespace BusinessObjects.Enterprise.Plugin.Admin.AuditAdmin.Internal
{
   using Convert = System.Convert;

   internal sealed class EventServerAuditAdmin
      : BusinessObjects.Enterprise.Admin.Internal.AbstractServiceAdmin
      , IEventServerAuditAdmin
      , IServerAuditAdmin
   {
      private const int eEventServer  = 4;
      /// <summary>
      /// The block base is 4 × 0x10000 = 262144, so register, unregister, update and trigger are
      /// keyed "262145" through "262148".
      /// </summary>
      private const int eES_AuditBase = eEventServer  * 0x10000;

      private const int eES_EventRegister = (eES_AuditBase+1);
      private const int eES_EventUnregister=(eES_AuditBase+2);
      private const int eES_EventUpdate   = (eES_AuditBase+3);
      private const int eES_EventTrigger  = (eES_AuditBase+4);

      /// <summary>
      /// The keys are computed once when the type loads; Convert.ToString of these positive IDs
      /// yields plain digits with no sign.
      /// </summary>
      private static readonly string EVENT_REGISTER = Convert.ToString(eES_EventRegister);
      private static readonly string EVENT_UNREGISTER = Convert.ToString(eES_EventUnregister);
      private static readonly string EVENT_UPDATE = Convert.ToString(eES_EventUpdate);
      private static readonly string EVENT_TRIGGER = Convert.ToString(eES_EventTrigger);

# region IEventServerAuditAdmin implementation

      public bool EventRegister
      {
         get { return getBoolProp(EVENT_REGISTER); }
         set { setServerProperty(EVENT_REGISTER, value); }
      }

      public bool EventUnregister
      {
         get { return getBoolProp(EVENT_UNREGISTER); }
         set { setServerProperty(EVENT_UNREGISTER, value); }
      }

      public bool EventUpdate
      {
         get { return getBoolProp(EVENT_UPDATE); }
         set { setServerProperty(EVENT_UPDATE, value); }
      }

      public bool EventTrigger
      {
         get { return getBoolProp(EVENT_TRIGGER); }
         set { setServerProperty(EVENT_TRIGGER, value); }
      }

# endregion
   }
}
