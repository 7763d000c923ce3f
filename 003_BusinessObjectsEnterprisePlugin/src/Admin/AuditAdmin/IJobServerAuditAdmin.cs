/*
 * Adds three settable job outcome flags to IServerAuditAdmin.
 */
namespace BusinessObjects.Enterprise.Plugin.Admin.AuditAdmin
{
	public interface IJobServerAuditAdmin : IServerAuditAdmin
	{
		bool JobSucceeded {get; set;}
		bool JobFailed {get; set;}
		bool JobFailedButRetried {get; set;}
	}
}
