/*
 * Adds six settable flags to IServerAuditAdmin: a succeeded and failed pair each for opening,
 * saving and creating reports.
 */
namespace BusinessObjects.Enterprise.Plugin.Admin.AuditAdmin
{
	public interface IReportAppServerAuditAdmin : IServerAuditAdmin
	{
		bool OpenReportSucceeded {get; set;}
		bool OpenReportFailed {get; set;}
		bool SaveReportSucceeded {get; set;}
		bool SaveReportFailed {get; set;}
		bool CreateReportSucceeded {get; set;}
		bool CreateReportFailed {get; set;}
	}
}
