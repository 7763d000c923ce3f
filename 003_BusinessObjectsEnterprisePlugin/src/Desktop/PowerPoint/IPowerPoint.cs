namespace BusinessObjects.Enterprise.Plugin.Desktop.PowerPoint
{
	/// <summary>
	/// A stored PowerPoint document.
	/// </summary>
	public interface IPowerPoint : BusinessObjects.Enterprise.Plugin.Desktop.Common.ISchedulableContent
	{
	}
}
