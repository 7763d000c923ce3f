namespace BusinessObjects.Enterprise.Plugin.Desktop.Rtf
{
	/// <summary>
	/// A stored Rtf document.
	/// </summary>
	public interface IRtf : BusinessObjects.Enterprise.Plugin.Desktop.Common.ISchedulableContent
	{
	}
}
