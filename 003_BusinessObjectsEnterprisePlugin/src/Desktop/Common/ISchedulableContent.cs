namespace BusinessObjects.Enterprise.Plugin.Desktop.Common
{
	/// <summary>
	/// A stored document (Pdf, Word, Excel, Rtf, Txt, PowerPoint): its content file and its
	/// report-processing options.
	/// </summary>
	public interface ISchedulableContent
	{
		byte[] Content { get; }
		long ContentLength { get; }
		string MimeType { get; }
		bool LogonNeeded { get; set; }
		string RecordFormula { get; set; }
		string GroupFormula { get; set; }
		bool RepositoryEnabled { get; set; }
		int ViewingServerGroupChoice { get; set; }
		int ViewingServerGroup { get; set; }
		bool ViewingUseReportSharingSettings { get; set; }
		bool ViewingShareReport { get; set; }
		int ViewingShareInterval { get; set; }
		bool ViewingShareHitDBOnRefresh { get; set; }
		string formatJobServerError(System.Globalization.CultureInfo locale, BusinessObjects.Enterprise.Properties.IProperties errorBag);
	}
}
