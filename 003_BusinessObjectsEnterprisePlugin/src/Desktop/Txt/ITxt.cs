namespace BusinessObjects.Enterprise.Plugin.Desktop.Txt
{
	/// <summary>
	/// A stored Txt document.
	/// </summary>
	public interface ITxt : BusinessObjects.Enterprise.Plugin.Desktop.Common.ISchedulableContent
	{
	}
}
