/*
 * Reports event-server status, with FilePollTime as its only settable value; ListFileMonitored
 * returns records holding each file's name and last notified time.
 */
using System;

namespace BusinessObjects.Enterprise.Plugin.Admin.eventserveradmin
{
	public interface IEventServerAdminFile
	{		
		string Filename{get;}
		DateTime LastNotifiedTime{get;}
	}

	public interface IEventServerAdmin : BusinessObjects.Enterprise.Plugin.Desktop.Server.IServerAdmin
	{
		int FilePollTime {get;set;}
		string Hostname {get;}
		IEventServerAdminFile[] ListFileMonitored {get;}
		int Events {get;}
		void commit();
	}
}
