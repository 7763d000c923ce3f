namespace BusinessObjects.Enterprise.Plugin.Desktop.Word
{
	/// <summary>
	/// A stored Word document.
	/// </summary>
	public interface IWord : BusinessObjects.Enterprise.Plugin.Desktop.Common.ISchedulableContent
	{
	}
}
