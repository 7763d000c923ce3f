/*
 * Pairs a setter and a getter for a hyperlink's URL string.
 */
namespace BusinessObjects.Enterprise.Plugin.Desktop.Hyperlink
{
	public interface IHyperlink 
	{ 
		void setHyperlink(string url);
		string getHyperlink();
	} 
}
