/*
 * Describes a managed server by its identity strings, enabled and alive state, and admin, metrics
 * and audit views. ManageOperation takes a ServerOperation, a timeout and credentials, and returns
 * a bool.
 */
using BusinessObjects.Enterprise.Admin;
using BusinessObjects.Enterprise.Plugin.Admin.AuditAdmin;

namespace BusinessObjects.Enterprise.Plugin.Desktop.Server {
	public enum ServerOperation : byte {
		Start = 0x1,
		Stop = 0x2,
		Restart = 0x3
	}

	/// <summary>
	/// The values are not in numeric order: NotRunning is 0, and the two negative values mark the
	/// invalid and reserved states.
	/// </summary>
	public enum ExpectedRunState {
		Invalid = -1,
		Running = 1,
		Restart = 2,
		NotRunning = 0,
		Unmanaged = 3,
		RESERVED_BY_CAD = -2
	}
    
	public interface IServer 
	{
		string ServerName{get;}
		string ServerDescriptor{get;}
		string ServerID{get;}
		string ServerKind{get;}
		bool Enabled{ get;	set;}
		bool Alive{get;}
		string ServerIOR { get; }
		bool ManageOperation(ServerOperation operation, int timeout, string userName, string password);
		string FriendlyName{get;}
		IServerAdmin ServerAdmin{get;}
		IServerGeneralMetrics ServerGeneralAdmin{get;}
		IAuditAdmin AuditAdmin{ get;}
		string Name{ get;}
	}

}
