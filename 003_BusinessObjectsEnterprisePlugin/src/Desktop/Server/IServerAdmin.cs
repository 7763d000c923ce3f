namespace BusinessObjects.Enterprise.Plugin.Desktop.Server
{
	/// <summary>
	/// An admin plug-in of a server, as IServer.ServerAdmin returns it; cast it to the interface
	/// of the server's kind (ICmsAdmin, IFileServerAdmin, ...).
	/// </summary>
	public interface IServerAdmin
	{
	}
}
