/*
 * Holds a shortcut's target as a settable int ID.
 */
namespace BusinessObjects.Enterprise.Plugin.Desktop.Shortcut 
{

	public interface IShortcut 
	{ 
		int TargetID {get; set;}
	} 
}
