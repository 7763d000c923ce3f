// Stand-in for the report engine's controllers: the rowset, the record search and the formula check of a document.
using System;
using CrystalDecisions.ReportAppServer.ClientDoc;
using CrystalDecisions.ReportAppServer.DataDefModel;

namespace CrystalDecisions.ReportAppServer.Controllers
{
    /// <summary>reads the report's rows; they are read once and kept until Refresh</summary>
    public class RowsetController
    {
        readonly ReportClientDocument m_doc;
        readonly ReportData m_report;

        internal RowsetController( ReportClientDocument doc, ReportData report )
        {
            m_doc = doc;
            m_report = report;
            RowsetBatchSize = 100;
            NumOfCachedBatches = 3;
        }

        public int RowsetBatchSize { get; set; }

        public int NumOfCachedBatches { get; set; }

        public void Refresh() { m_doc.Check(); m_report.Refresh(); }

        /// <summary>every row, holding the values of the metadata's fields</summary>
        public ISCRCursor CreateCursor( object groupPath, RowsetMetaData metaData, int reserved )
        {
            m_doc.Check();
            return m_report.CreateCursor( metaData, null );
        }
    }

    /// <summary>reads the rows that a record filter keeps</summary>
    public class SearchController
    {
        readonly ReportClientDocument m_doc;
        readonly ReportData m_report;

        internal SearchController( ReportClientDocument doc, ReportData report ) { m_doc = doc; m_report = report; }

        public ISCRCursor CreateCursor( object groupPath, RowsetMetaData metaData, Filter filter, bool searchAll, int reserved )
        {
            m_doc.Check();
            return m_report.CreateCursor( metaData, filter.FreeEditingText );
        }
    }

    public class DataDefController
    {
        readonly ReportClientDocument m_doc;

        internal DataDefController( ReportClientDocument doc ) { m_doc = doc; }

        public FormulaFieldController FormulaFieldController { get { return new FormulaFieldController( m_doc ); } }
    }

    public class FormulaFieldController
    {
        readonly ReportClientDocument m_doc;

        internal FormulaFieldController( ReportClientDocument doc ) { m_doc = doc; }

        /// <summary>the errors of a formula: none for a boolean constant; throws once the document is closed</summary>
        public string Check( FormulaField formula )
        {
            m_doc.Check();
            bool value;
            return bool.TryParse( ( formula.Text ?? "" ).Trim(), out value ) ? "" : "The formula " + formula.Name + " is not a boolean constant.";
        }
    }
}
