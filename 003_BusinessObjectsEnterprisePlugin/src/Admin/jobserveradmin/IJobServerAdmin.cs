/*
 * Exposes job-server settings and counters, where only MaxJobs and TempDir are settable.
 * getDestinations takes an IInfoStore and returns entries that each have a name, a plugin object
 * and a settable Enabled flag.
 */
using BusinessObjects.Enterprise.Infostore;

namespace BusinessObjects.Enterprise.Plugin.Admin.jobserveradmin
{
	public interface IJobServerDestination
	{		
		string Name{get;}
		object PluginInterface{get;}
		bool Enabled{get;set;}
	}

	public interface IJobServerAdmin : BusinessObjects.Enterprise.Plugin.Desktop.Server.IServerAdmin
	{		
		int MaxJobs{get;set;}
		string ObjectTypeName{get;}		
		string DLLName{get;}		
		int CurrentJobs{get;}
		int TotalJobs{get;}	
		int FailedCreated{get;}	
		string TempDir{get;	set;}
		int ProcType{get;}
		IJobServerDestination[] getDestinations(IInfoStore infostore);	
		void commit();
	}
}
