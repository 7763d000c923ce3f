/*
 * Exposes a package's components through a getter as a non-generic IList.
 */
namespace BusinessObjects.Enterprise.Plugin.Desktop.ObjectPackage
{
	public interface IObjectPackage 
	{ 
		System.Collections.IList PackageComponents
		{
			get;
		}
	} 
}
