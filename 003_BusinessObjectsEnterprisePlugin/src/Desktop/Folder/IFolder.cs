/*
 * Exposes a folder's path as a string array through a getter.
 */
namespace BusinessObjects.Enterprise.Plugin.Desktop.Folder {
	public interface IFolder 
	{
		string[] Path { get; }
	}
}
