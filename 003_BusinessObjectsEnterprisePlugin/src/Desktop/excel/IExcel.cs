namespace BusinessObjects.Enterprise.Plugin.Desktop.excel
{
	/// <summary>
	/// A stored Excel document.
	/// </summary>
	public interface IExcel : BusinessObjects.Enterprise.Plugin.Desktop.Common.ISchedulableContent
	{
	}
}
