/*
 * Serves a dynamic recipient list from a Crystal report. GetRecipients opens the report through
 * the Enterprise session's RAS factory, builds a read cursor over the report's result fields and
 * group condition fields, and wraps that cursor in a CRResultSet. The opened ReportClientDocument
 * and the context it was opened with are kept between calls. NeedOpenReport reuses them while the
 * document, session and locale stay the same, and otherwise closes and reopens the report. When
 * the context carries a recipient filter, ConstructFilter turns it into a "like" formula, and the
 * search controller's cursor is used instead of the rowset controller's. Close releases the
 * document and clears the kept context, so the next GetRecipients call opens the report again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using CrystalDecisions.Enterprise;
using System.Runtime.InteropServices;
using System.Data;
using CrystalDecisions.ReportAppServer.ClientDoc;
using CrystalDecisions.ReportAppServer.DataDefModel;
using CrystalDecisions.ReportAppServer.Controllers;
using BusinessObjects.Publisher.DynamicRecipients.Internal;
using CeLocale = CrystalDecisions.ReportAppServer.DataDefModel.CeLocale;

namespace BusinessObjects.Publisher.DynamicRecipients.CrystalReports
{
    /// <summary>
    /// Instance state (fetch size, refresh flag, open document and its context) persists across
    /// calls, so one provider can serve repeated GetRecipients calls for the same report without
    /// reopening it.
    /// </summary>
    [Serializable]
    public class CRDataProvider : IDataProvider
    {
        /// <summary>
        /// COM error code that GetRecipients maps to the localized invalid-parameter message;
        /// LogonErrorCode below maps to the database logon message.
        /// </summary>
        private const int ParamErrorCode = -2147217394;
        private const int LogonErrorCode = -2147217393;

        /// <summary>
        /// Zero leaves the rowset controller's own batch size unchanged.
        /// </summary>
        private int fetchBatchSize = 0;
        private bool needRefresh = false;

        /// <summary>
        /// Context the held clientDoc was opened with. It is null whenever no document is held or
        /// the last open failed, which makes NeedOpenReport open the report again.
        /// </summary>
        private IDataProviderContext currentContext = null;
        private ReportClientDocument clientDoc = null;
        /// <summary>
        /// Both fields start at the same parsed date; ReportPropertiesChanged compares against
        /// tempDateTime as its sentinel value.
        /// </summary>
        private DateTime rptLastModified = DateTime.Parse("01/01/0001");
        private DateTime tempDateTime = DateTime.Parse("01/01/0001");

        /// <summary>
        ///  Gets or sets the boolean indicating whether this provider will refresh the rowset
        ///    of the <see cref="CrystalDecisions.ReportAppServer.ClientDoc.ReportClientDocument"/>. Default is false.
        /// </summary>
        /// <remarks> 
        ///   If Data Definition of the report has been changed that this provider 
        ///   object is using between the calls to GetRecipients, it is recommended
        ///   that this property should be set to be true.
        /// </remarks>
        public bool NeedRefresh
        {
            get
            {
                return needRefresh;
            }
            set
            {
                needRefresh = value;
            }
        }

        /// <summary>
        ///   Gets or sets the number of rows to be fetched by one call to the ReportSDK layer. Default 
        ///   is 0, which keeps the batch size of the rowset controller.
        /// </summary>
        public int FetchSize
        {
            set
            {
                fetchBatchSize = value;
            }

            get
            {
                return fetchBatchSize;
            }
        }

        /// <summary>
        ///   Open the report using information from DataProviderContext. Return the 
        ///     ReportClientDocument for the opened report. 
        ///   
        ///   Return null if required information is not available.
        /// </summary>
        private ReportClientDocument OpenReport(IDataProviderContext context)
        {
            // A session and a found report InfoObject are both required. GetInfoObject looks the
            // report up in the InfoStore by context.DocumentID.
            EnterpriseSession enterpriseSession = context.EnterpriseSession;
            InfoObject reportInfoObject = this.GetInfoObject(context, "SI_ID");
            if (enterpriseSession == null || reportInfoObject == null)
                return null;

            // get CrystalDecisions.ReportAppServer.ClientDoc.ReportAppFactory object

            ReportAppFactory rptAppFactory =
                (ReportAppFactory)enterpriseSession.GetService("RASReportFactory").Interface;

            // The document is opened by the InfoObject's ID through the RAS factory service, with
            // an open option of 0.
            int reportID = reportInfoObject.ID;

            ReportClientDocument rptClientDocument = rptAppFactory.OpenDocument(reportID, 0);

            return rptClientDocument;
        }

        /// <summary>
        ///   Check if the report document is opened, by sending a small formula check
        ///     request to the server.
        /// </summary>
        public bool KeepAlive()
        {
            // Returns false when no document is held or the document is not open. Any exception
            // from the status check or the formula check is swallowed and also ends in false.
            if (clientDoc != null)
            {
                // Check the status of the report document.
                try 
                {
                    if (clientDoc.IsOpen)
                    {
                        // send command to server, using the smallest transfer.
                        FormulaFieldController controller =
                            ((ISCDReportClientDocument)clientDoc).DataDefController.FormulaFieldController;

                        FormulaField ff = new FormulaFieldClass();
                        ff.Name = "@ping";
                        ff.Text = "true";
                        string formula = controller.Check(ff);

                        return true;
                    }
                }
                catch (Exception){}
            }
            return false;
        }

        /// <summary>
        ///  For Crystal Report data provider, always return null.
        /// </summary> 
        public IList GetSources(IDataProviderContext context)
        {
            return null;
        }

        /// <summary>
        ///  Get recipient results through Report SDK interfaces. 
        /// </summary>
        public IUREDataReader GetRecipients(IDataProviderContext context)
        {
            // A null context returns null without throwing and leaves the held document as it is.
            if (context == null)
            {
                return null;
            }

            if (this.NeedOpenReport(context))
            {
                // A failed open clears currentContext, so the next call retries the open instead
                // of reusing a stale context.
                clientDoc = this.OpenReport(context);
                if (clientDoc == null)
                {
                    currentContext = null;
                    return null;
                }   
                currentContext = context;
            }

            // The batch size is written only when FetchSize is non-zero and differs from the
            // controller's. For example, FetchSize 10 against a controller size of 100 sets 10,
            // while FetchSize 0 leaves 100.
            RowsetController rowsetController = clientDoc.RowsetController;

            // first, set the fetch size. 
            // if set it to 0 (which is the defualt value), use the default fetch size in rowset controller.
            if ((fetchBatchSize != 0) && (fetchBatchSize != rowsetController.RowsetBatchSize))
                rowsetController.RowsetBatchSize = fetchBatchSize;

            //second, refresh the document if needed
            if (needRefresh)
                rowsetController.Refresh();

            //keep only one batch cached
            rowsetController.NumOfCachedBatches = 1;
                        
            //third, if there is filter, then create a cursor using search controller
            //       else create a cursor using rowset controller

            //GetFieldsInReport returns the result fields of the report together with its group condition fields.
            Fields fieldsInReport = GetFieldsInReport(clientDoc);

            // The cursor request carries a clone of the report field list. For a filtered cursor,
            // DataFields is switched back to fieldsInReport after the cursor exists and before
            // CRResultSetMetaData reads it.
            RowsetMetaData rowsetMetaData = new RowsetMetaDataClass();
            Fields rowsetFields = ((ISCRFields)fieldsInReport).Clone(false);
            rowsetMetaData.DataFields = rowsetFields;

            ISCRCursor cursor = null;
            CursorWrapper cursorWrapper = null;

            CRResultSetMetaData resultSetMetaData = null;

            // Field lookups and the metadata use the user-default locale, while error messages and
            // the result set use the context locale from GetLocale.
            CeLocale locale = CeLocale.ceLocaleUserDefault;

            Filter filter;

            try
            {
                // ConstructFilter returns null when there is no filter, the value is blank, or no
                // parameter name matches a report field. All three cases fall back to the plain
                // rowset cursor.
                filter = this.ConstructFilter(context, fieldsInReport);

                if (filter != null)
                {
                    cursor = clientDoc.SearchController.CreateCursor(null, rowsetMetaData, filter, true, 0);
                    rowsetMetaData.DataFields = fieldsInReport;
                }
                else
                    cursor = rowsetController.CreateCursor(null, rowsetMetaData, 0);

                resultSetMetaData = new CRResultSetMetaData(rowsetMetaData, locale);
  
                cursorWrapper = CursorWrapper.CreateCursorWrapper(cursor);
            }
            catch (Exception ce)
            {
                // Only the two known COM error codes get a localized explanatory prefix before the
                // server message. Every other failure is rethrown.
                if (ce is COMException)
                {
                    COMException cex = (COMException)ce;
                    if (int.Parse(cex.ErrorCode.ToString()) == ParamErrorCode)
                    {
                        string msg = CRDataProviderResourceManager.GetString("Error_ParamInvalidErrorHelpfulMessage", this.GetLocale(context));
                        msg += ce.Message;
                        throw new Exception(msg);
                    }
                    else if (int.Parse(cex.ErrorCode.ToString()) == LogonErrorCode)
                    {
                        string msg = CRDataProviderResourceManager.GetString("Error_DBLogonErrorHelpfulMessage", this.GetLocale(context));
                        msg += ce.Message;
                        throw new Exception(msg);
                    }
                }
                throw ce;
            }
            
            // The reader is created only after a cursor was built. Its locale is used for resource
            // messages about row and column errors.
            IUREDataReader resultSet = 
                new CRResultSet(resultSetMetaData, cursorWrapper, this.GetLocale(context));

            return resultSet;
        }


        /// <summary>
        ///  Decide if a new report document needs to be opened. 
        /// </summary>
        private bool NeedOpenReport(IDataProviderContext context)
        {
            // A document is reused only when it is still open, a previous context exists, and the
            // document ID, report properties, session and locale all match. For example,
            // requesting the same report with a different CultureInfo closes and reopens the
            // document.
            if (clientDoc == null) return true;
            else if (!clientDoc.IsOpen) return true;
            else
            {
                if (currentContext != null)
                {
                    bool sameDocument = currentContext.DocumentID == context.DocumentID;
                    bool sameProperties = !ReportPropertiesChanged(context);
                    EnterpriseSession enterpriseSession = currentContext.EnterpriseSession;

                    bool sameSessions = enterpriseSession != null &&
                        enterpriseSession.Equals(context.EnterpriseSession);

                    // Both locales pass through GetLocale, so a null context locale compares as
                    // the current thread culture.
                    System.Globalization.CultureInfo loc = this.GetLocale(currentContext);
                    bool sameLocale = loc.Equals(GetLocale(context));

                    if (sameDocument && sameProperties && sameSessions && sameLocale)
                    {
                        return false;
                    }
                }
            }

            // call close before re-open report
            Close();
            return true;
        }

        /*
         * Compare the report's last modification time with the one recorded at the previous
         *   check to determine whether the report document changed between the two calls 
         *   to this method. 
         */
        private bool ReportPropertiesChanged(IDataProviderContext context)
        {
            // Queries the report's ID and update timestamp from the InfoStore. If the report is
            // not found, GetInfoObject hands Error_ReportNotFound to ExceptionHandler.
            InfoObject infoObject = this.GetInfoObject(context,
                "SI_ID, SI_UPDATE_TS");
            
            if (infoObject != null)
            {
                DateTime tempRptLastModified = 
                    DateTime.Parse("01/01/0001");

                // When both the stored time and the new time equal the sentinel, no change is
                // reported.
                if (rptLastModified == tempDateTime && tempRptLastModified == tempDateTime)
                {
                    return false;
                }
                if (rptLastModified == tempDateTime /* This means last update time was invalid. */ ||
                    !rptLastModified.Equals(tempRptLastModified))
                {
                    rptLastModified = tempRptLastModified;
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary> 
        /// Close the date provider and release all resource.
        /// </summary> 
        public void Close()
        {
            // Close failures go to ExceptionHandler with ERR_CLOSEDOC. The finally block still
            // drops the document and the context, so a later GetRecipients call opens a fresh
            // document.
            try
            {
                if (clientDoc != null)
                {
                    if (clientDoc.IsOpen)
                        clientDoc.Close();
                }
            }
            catch (Exception se)
            {
                ExceptionHandler.ThrowSQLException(se, ExceptionHandler.ERR_CLOSEDOC);
            }
            finally
            {
                clientDoc = null;
                currentContext = null;
            }
        }

        /// <summary>
        /// A null context locale falls back to the current thread culture, so callers get a
        /// CultureInfo even when the context has none.
        /// </summary>
        private CultureInfo GetLocale(IDataProviderContext context)
        {
            System.Globalization.CultureInfo locale = context.Locale;
            if (locale == null)
                locale = System.Globalization.CultureInfo.CurrentCulture;

            return locale;
        }

        /// <summary>
        ///  Construct the filter out of filter parameter passed.
        /// </summary>
        private Filter ConstructFilter(IDataProviderContext context, Fields fieldsInReport)
        {
            // Worked example: the value " user1 " with names A and B, whose fields have formula
            // forms FA and FB, gives FA like "*user1*" or FB like "*user1*".
            IRecipientFilter recipientFilter = context.RecipientFilter;
            if (recipientFilter == null)
                return null;

            // Trimming happens first, so a value made only of spaces counts as empty and yields no
            // filter.
            string paramValue = recipientFilter.ParameterValue == null ? null : recipientFilter.ParameterValue.Trim();

            if (paramValue == null || paramValue.Equals(""))
                return null;

            System.Collections.IList paramNames = recipientFilter.ParameterNames;

            StringBuilder formulaBuilder = new StringBuilder();

            for (int i = 0; i < paramNames.Count; i++)
            {
                string paramName = (string)paramNames[i];

                // here, the "paramName" is the report's display name

                Field currentField = (Field)fieldsInReport.FindField(paramName,
                    CRResultSetMetaData.FieldDisplayNameType, CeLocale.ceLocaleUserDefault); 

                if (currentField != null)
                {
                    formulaBuilder.Append(currentField.FormulaForm);
                    formulaBuilder.Append(" like \"");
                    // A '*' is added at either end only when the trimmed value does not already
                    // start or end with one. So "*user1*" stays as it is, and "ab" becomes "*ab*".
                    if (paramValue[0] != '*')
                        formulaBuilder.Append("*");

                    // Double quotes inside the value are doubled so they stay inside the formula's
                    // string literal; for example, a"b becomes a""b.
                    formulaBuilder.Append(paramValue.Replace("\"", "\"\""));

                    if (paramValue[paramValue.Length - 1] != '*')
                        formulaBuilder.Append("*");
                    
                    formulaBuilder.Append("\" or ");
                }
            }

            // Every appended term ends with " or " (4 characters), so removing the last 4 drops
            // the trailing connector. An empty builder stays empty and produces a null filter.
            int formulaLength = formulaBuilder.Length;
            if (formulaLength > 4)
                formulaBuilder.Remove(formulaBuilder.Length - 4, 4);
            
            string formula = formulaBuilder.ToString();

            Filter filter = null;
            if (formula.Length > 0)
            {
                filter = new FilterClass();
                filter.FreeEditingText = formula;
            }

            return filter;
        }

        private InfoObject GetInfoObject(IDataProviderContext context, string properties)
        {
            // A null context or session returns null. A null or empty property list defaults to
            // SI_ID.
            if (context == null)
                return null;
            
            EnterpriseSession enterpriseSession = context.EnterpriseSession;
            
            if (enterpriseSession == null)
                return null;
            
            if (properties == null || properties.Length == 0)
                properties = "SI_ID";

            InfoStore infoStore = (InfoStore)enterpriseSession.GetService("InfoStore");

            // The integer document ID is concatenated into the query text. For example, ID 2755
            // with "SI_ID, SI_UPDATE_TS" gives Select SI_ID, SI_UPDATE_TS From CI_INFOOBJECTS
            // Where SI_ID = 2755.
            int reportID = context.DocumentID;
            string query = "Select " + properties +
                " From CI_INFOOBJECTS Where SI_ID = " + reportID;

            InfoObjects infoObjects = infoStore.Query(query);
            // An empty result goes to ExceptionHandler with Error_ReportNotFound and the document
            // ID as the message parameter.
            if (infoObjects.Count == 0)
            {
                object[] paramObjs = { Convert.ToInt32(reportID) };
                ExceptionHandler.ThrowReportSDKException("Error_ReportNotFound",
                    ExceptionHandler.ERR_REPORTNOTFOUND,
                    GetLocale(context),
                    paramObjs);
            }

            // get the InfoObject
            InfoObject infoObject = infoObjects[1];
            return infoObject;
        }

        private Fields GetFieldsInReport(ReportClientDocument doc)
        {
            // Starts from the result fields and appends each group's condition field that
            // FindIndexOf does not locate, so a field that is both shown and grouped appears once.
            // For example, results A, B with groups on B and C give A, B, C.
            DataDefinition dataDefinition = ((ISCDReportClientDocument)doc).DataDefinition; ;

            Fields rowsetFields = dataDefinition.ResultFields;
            Fields fieldsInReport = rowsetFields;
            
            Groups groups = dataDefinition.Groups;
            int groupCount = ((ISCRGroups)groups).Count;
            for (int i = 0; i < groupCount; i++)
            {
                Group group = ((ISCRGroups)groups)[i];
                Field conditionField = (Field)group.ConditionField;
                int fieldIndex = ((ISCRFields)fieldsInReport).FindIndexOf(conditionField);
                if (fieldIndex < 0)
                    ((ISCRFields)fieldsInReport).Add(conditionField);
            }

            return fieldsInReport;
        }

        /// <summary>
        /// Builds diagnostic text with one "name: value" line each for the fetch size, the refresh
        /// flag, the context and the document.
        /// </summary>
        public override string ToString()
        {
            StringBuilder ret = new StringBuilder();

            ret.Append("fetchBatchSize: ");
            ret.Append(this.fetchBatchSize);
            ret.Append("\n");
            ret.Append("needRefresh: ");
            ret.Append(this.needRefresh);
            ret.Append("\n");
            ret.Append("currentContext: ");
            ret.Append(this.currentContext);
            ret.Append("\n");
            ret.Append("clientDoc: ");
            ret.Append(this.clientDoc);
            ret.Append("\n");

            return ret.ToString();
        }

        /// <summary>
        /// Test driver: logs on to Enterprise, requests the recipients of one report filtered to
        /// user names like "*user1*" with a fetch size of 10, prints every row, then closes the
        /// reader and the provider.
        /// </summary>
        public static void Main(string[] args)
        {
            //connection information is all hardcoded
            String cmsName = "cms-server.example";
            String userName = "administrator";
            String password = "";
            String authType = "secEnterprise";

            CrystalDecisions.Enterprise.EnterpriseSession entsession = null;

            int docId = 2755;

            try
            {
                SessionMgr sessionMgr = new SessionMgr();
                entsession = sessionMgr.Logon(userName, password,
                    cmsName, authType);

                CultureInfo locale = new CultureInfo("en-US");

                Internal.RecipientFilter filter = new Internal.RecipientFilter();
                filter.ParameterValue = "*user1*";
                filter.ParameterNames.Add("Sheet1_.UserName");

                Internal.DataProviderContext context = new Internal.DataProviderContext(docId, entsession, filter, locale);

                CRDataProvider dp = new CRDataProvider();
                dp.FetchSize = 10;

                DataTable dt;
                int recordsAffected;

                IUREDataReader resultSet = dp.GetRecipients(context);

                dt = resultSet.GetSchemaTable();
                recordsAffected = resultSet.RecordsAffected;

                if (resultSet != null)
                {
                    displayResultSet(resultSet);
                    resultSet.Close();

                }
                dp.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
            finally
            {
                // Environment.Exit in finally ends the process with code 0 whether or not the run
                // succeeded.
                Environment.Exit(0);
            }
        }

        private static void displayResultSet(IUREDataReader resultset)
        {
            try
            {
                // Positions on row 0, then prints rows while NextResult (which is MoveNext) still
                // finds one. Any exception silently ends the listing.
                resultset.MoveTo(0);

                do
                {
                    String lineToPrint = String.Empty;
                    // Columns are read 1-based up to FieldCount. Because of the j == count check,
                    // an empty line is written just before each row's text.
                    for (int j = 1, count = resultset.FieldCount; j <= count; j++)
                    {
                        lineToPrint += resultset.GetString(j) + " ";
                        if (j == count)
                        {
                            Console.WriteLine();
                        }
                    }
                    Console.WriteLine(lineToPrint);
                } while (resultset.NextResult());

            }
            catch (Exception)
            {
            }
        }
    }
}
