/*
 * Exposes a COM-registered export target that writes Enterprise info objects into a BIAR zip file.
 * Callers must call Logon first, which opens the zip named by the BIAR key, creates the XML
 * exporter and writes the archive's header info; then any number of Add calls queue collections,
 * and Export writes the queued objects and reports per-object results to an optional listener. A
 * final Add(null) closes the exporter and the zip. Add and Export share the pending collection in
 * m_Collection.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace BusinessObjects.Enterprise.Biar
{
    [ProgIdAttribute("BusinessObjects.BiarExport")]
    [ComVisible(true)]
    [GuidAttribute("407C7C32-C853-4792-8B84-7571929D9D5D")]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    public class ImportWizardExport : ImportWizardBase, ISEnterpriseExport
    {
        /// <summary>
        /// The exporter and zip stream are created only in Logon; Add(null) and Export use them
        /// without null checks.
        /// </summary>
        protected XMLExporter m_exporter = null;
        protected ZipLib.ZipOutputStream m_zipFile = null;
        protected CrystalDecisions.Enterprise.ISInfoObjects m_Collection = null;

        public ImportWizardExport()
            : base()
        {
        }

        #region ISEnterpriseExport Members

        public void Add(CrystalDecisions.Enterprise.ISInfoObjects collection)
        {
            if (collection == null)
            {
                // signal the end of exporting
                m_exporter.Close();
                m_zipFile.Close();
                m_Collection = null;
            }
            else
            {
                // Later collections are merged into the first, so one Export call writes
                // everything added since the previous Export.
                if (m_Collection == null)
                    m_Collection = collection;
                else
                    m_Collection.Merge(collection);
            }
        }

        public void Export(CeExportMode Mode, ISEnterpriseExportListener Listener)
        {
            CrystalDecisions.Enterprise.InfoObjects objCol = null;

            if (m_Collection != null)
            {
                try
                {
                    objCol = new CrystalDecisions.Enterprise.InfoObjects(m_Collection);
                    // Clearing only after the wrapper is built means a failed conversion leaves
                    // the pending collection in place, while the catch makes that Export write and
                    // report nothing.
                    m_Collection = null;
                }
                catch
                {
                    objCol = null;
                }
            }

            if (objCol != null)
            {
                if (objCol.Count > 0)
                {
                    Hashtable trackProcessing = null;

                    // The exporter fills trackProcessing with a message per object ID; an empty
                    // message is reported as success and a non-empty one as failure.
                    m_exporter.AddObjectsForImportWiz(objCol, ref trackProcessing);

                    if (Listener != null)
                    {
                        int totalCount = objCol.Count;
                        for (int index = 0; index < totalCount; index++)
                        {
                            // The InfoObjects indexer is 1-based, so loop index 0 reads objCol[1].
                            CrystalDecisions.Enterprise.ISInfoObject eoObject = objCol[1 + index].Interface;
                            // Objects the exporter left out of trackProcessing get no listener
                            // callback at all.
                            if (trackProcessing.ContainsKey(eoObject.ID))
                            {
                                string message = (string)trackProcessing[eoObject.ID];
                                if (message.Length > 0)
                                    Listener.Processed(eoObject, CeExportSuccessCode.ceExportFailed, 0, message, -1);
                                else
                                    Listener.Processed(eoObject, CeExportSuccessCode.ceExportSucceeded, 0, message, -1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always returns an empty string; failures are reported only through the listener
        /// messages.
        /// </summary>
        public string GetLastExportError()
        {
            return string.Empty;
        }

        /// <summary>
        /// On a version mismatch the server's version is written back through exportCMSVersion and
        /// false is returned before the zip is created, so the caller can see which version the
        /// server actually runs.
        /// </summary>
        public bool Logon(string connectionString, ref CrystalDecisions.Enterprise.CeEnterpriseVersion exportCMSVersion)
        {
            if (!Logon(connectionString))
                return false;

            if (m_session.EnterpriseVersion != exportCMSVersion)
            {
                exportCMSVersion = m_session.EnterpriseVersion;
                return false;
            }

            // The zip must exist before the exporter and BiarEngine are built, since both write
            // into it.
            m_zipFile = new ZipLib.ZipOutputStream(m_BiarFile);

            BiarOptions options = BiarOptions.INCLUDE_FRS_FILES | BiarOptions.Universe | BiarOptions.Reports | BiarOptions.Categories | BiarOptions.Schedules |
                           BiarOptions.IncludeReportSchedules | BiarOptions.ReplaceInstances |
                           BiarOptions.DeployWiz;

            m_exporter = new XMLExporter(
                m_infoStore, 
                m_xsdManager, 
                options,
                3,
                m_zipFile
                );
            // The archive info is written using the version reported by the exporter just created.
            new BiarEngine(m_infoStore, m_xsdManager).addBiarInfo(m_zipFile, m_exporter.Version);

            return true;
        }

        /// <summary>
        /// Always returns null.
        /// </summary>
        public CrystalDecisions.Enterprise.ISInfoObjects Query(string field, string table, string whereClause)
        {
            return null;
        }

        public string CMSName
        {
            get
            {
                // Before a successful Logon there is no session, so this returns null.
                if (m_session == null)
                    return null;
                return m_session.CMSName;
            }
        }

        public string Description
        {
            get
            {
                return "BIAR File";
            }
        }

		public string UserName
		{
			get
			{
				if (m_session == null)
					return null;
                // The UserInfo object is disposed as soon as the name has been read.
                using (CrystalDecisions.Enterprise.UserInfo info = m_session.UserInfo)
                {
                    return info.UserName;
                }
			}
		}
        #endregion
   }
}
