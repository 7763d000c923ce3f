/*
 * Adds four settable boolean flags, for event register, unregister, update and trigger, to
 * IServerAuditAdmin.
 */
namespace BusinessObjects.Enterprise.Plugin.Admin.AuditAdmin
{
	public interface IEventServerAuditAdmin : IServerAuditAdmin
	{
		bool EventRegister {get; set;}
		bool EventUnregister {get; set;}
		bool EventUpdate {get; set;}
		bool EventTrigger {get; set;}
	}
}
