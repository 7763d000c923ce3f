using CrystalDecisions.Enterprise;

namespace BusinessObjects.Enterprise.Biar
{
	/// <summary>
	/// The import wizard's target: it logs on, hands over collections and asks for their export.
	/// </summary>
	public interface ISEnterpriseExport
	{
		string CMSName { get; }
		string Description { get; }
		string UserName { get; }
		bool Logon(string connectionString, ref CeEnterpriseVersion exportCMSVersion);
		void Add(ISInfoObjects collection);
		void Export(CeExportMode Mode, ISEnterpriseExportListener Listener);
		ISInfoObjects Query(string field, string table, string whereClause);
		string GetLastExportError();
	}

	/// <summary>
	/// The import wizard's listener: hears how the export of each object went.
	/// </summary>
	public interface ISEnterpriseExportListener
	{
		void Processed(ISInfoObject infoObject, CeExportSuccessCode code, CeExportIncompleteReason reason, string message, int newID);
	}

	/// <summary>
	/// The import wizard's source: logs on, lists objects by type and counts them per folder.
	/// </summary>
	public interface ISEnterpriseImport
	{
		string CMSName { get; }
		string Description { get; }
		string UserName { get; }
		bool Logon(string connectionString, out CeEnterpriseVersion cmsVersion);
		ISInfoObjects GetObjects(string objectType, bool skeleton, int parentID, object restriction, ISEnterpriseImportCollector collector);
		bool get_UserIsRootAdministrator(bool getExtraInfo, out string extraInfo);
		void get_NumObjectsInFolder(int parentID, object restriction, out int rptCount, out int pSCCount);
		void get_NumObjectPackagesInFolder(int parentID, out int objPkgCount, out int subRptCount);
		void get_NumInstancesInObjectPackage(int parentID, out int objPkgInstCount, out int subRptInstCount);
		void get_NumUniversesInFolder(int parentID, out int universeCount);
		void get_NumObjects(string fFilter, out int count);
		void get_NumObjectsInFolderFromTable(int selTable, int parentID, object restriction, out int objCount);
		void get_NumBIModelerObjectsInFolder(int parentID, out int BIModelerCount);
		void get_NumPublicationsInFolder(int parentID, out int PublicationCount);
		string GetLastImportError();
	}

	/// <summary>
	/// The import wizard's collector of the objects a source hands out; the source calls none of its members.
	/// </summary>
	public interface ISEnterpriseImportCollector
	{
	}
}
