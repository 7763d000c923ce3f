/*
 * Declares thirteen settable boolean audit flags on top of IServerAuditAdmin, covering logons,
 * logoff, password changes, folder and object changes, incomplete jobs and rights changes.
 */
namespace BusinessObjects.Enterprise.Plugin.Admin.AuditAdmin
{
	public interface ICmsAuditAdmin : IServerAuditAdmin
	{
		bool ConcurrentLogonSucceeded {get; set;}
		bool NamedLogonSucceeded {get; set;}
		bool LogonFailed {get; set;}
		bool UserLogoff {get; set;}
		bool PasswordChanged {get; set;}
		bool FolderCreation {get; set;}
		bool FolderDeletion {get; set;}
		bool FolderModification {get; set;}
		bool JobIncomplete {get; set;}
		bool ObjectCreation {get; set;}
		bool ObjectDeletion {get; set;}
		bool ObjectModification {get; set;}
		bool RightsModification{get; set;}
	}
}
