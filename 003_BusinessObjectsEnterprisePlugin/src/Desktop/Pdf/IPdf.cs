namespace BusinessObjects.Enterprise.Plugin.Desktop.Pdf
{
	/// <summary>
	/// A stored Pdf document.
	/// </summary>
	public interface IPdf : BusinessObjects.Enterprise.Plugin.Desktop.Common.ISchedulableContent
	{
	}
}
