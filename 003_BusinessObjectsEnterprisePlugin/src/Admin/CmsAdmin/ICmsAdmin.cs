/*
 * Extends IServerAdmin with status values that can only be read: cluster member names, job counts
 * by state, license counts, database and build strings, and counts of connected and existing
 * users. No member here is settable, so this view only reports values and changes nothing.
 */
namespace BusinessObjects.Enterprise.Plugin.Admin.CmsAdmin
{
	public interface ICmsAdmin : BusinessObjects.Enterprise.Plugin.Desktop.Server.IServerAdmin
	{
		string[] ClusterMembers { get; }
		int FailedJobs { get; }
		int PendingJobs { get; }
		int RunningJobs { get; }
		int SuccessJobs { get; }
		int WaitingJobs { get; }
		int LicensesConcurrent { get; }
		int LicensesNamedUsers { get; }
		int LicensesProcessors { get; }
		string CmsDatabaseBuildDate { get; }
		string CmsDatabaseName { get; }
		string CmsDatabaseServerName { get; }
		string CmsDatabaseUserName { get; }
		string CmsDataSourceName { get; }
		string CmsPrivateBuildNumber { get; }
		string CmsProductVersion { get; }
		string CmsResourceVersion { get; }
		int UserConnectedConcurrent { get; }
		int UserConnectedNamedUsers { get; }
		int UserExistingConcurrent { get; }
		int UserExistingNamedUsers { get; }
		int UserTokenConnections { get; }
	}
}
