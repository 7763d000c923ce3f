/*
 * Returns a server group's subgroups and its servers, each as a Set.
 */
using BusinessObjects.Enterprise.Lib.Collections;

namespace BusinessObjects.Enterprise.Plugin.Desktop.ServerGroup
{
	public interface IServerGroup
	{
		Set getSubGroups();
		Set getServers();	
	}
}
