/*
 * Reports file-server status, with the root directory and MaxIdleTimeUpdate as the only settable
 * values. Each IFRSAdminFile gives one active file's name with its reader and writer counts, and
 * ListActiveFiles returns an array of these records.
 */
namespace BusinessObjects.Enterprise.Plugin.Admin.FileServerAdmin
{
	public interface IFRSAdminFile
	{
		string Filename{get;}
		int Readers{get;}
		int Writers{get;}
	}

	public interface IFileServerAdmin : BusinessObjects.Enterprise.Plugin.Desktop.Server.IServerAdmin
	{
		string RootDirectory { get; set; }
		int MaxIdleTime { get; }
		string Hostname { get; }
		double BytesWritten { get; }
		double BytesSent { get; }
		IFRSAdminFile[] ListActiveFiles { get;}
		int ClientConnections { get; }
		double AvailableDiskSpace { get; }
		double DiskSpaceLeft { get; }
		double TotalDiskSpace { get; }
		double AvailableDiskPercent { get; }
		int MaxIdleTimeUpdate { get; set; }
		void commit();
	}
}
