// Stand-in for the report engine's client document and its factory: opens a report object of the stand-in CMS.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using CrystalDecisions.Enterprise;
using CrystalDecisions.ReportAppServer.Controllers;
using CrystalDecisions.ReportAppServer.DataDefModel;

namespace CrystalDecisions.ReportAppServer.ClientDoc
{
    /// <summary>opens reports for a session; the session hands it out as its "RASReportFactory" service</summary>
    public class ReportAppFactory
    {
        readonly EnterpriseSession m_session;

        internal ReportAppFactory( EnterpriseSession session ) { m_session = session; }

        /// <summary>the report of that id, opened for reading; throws where the object is no report</summary>
        public ReportClientDocument OpenDocument( int reportID, int options )
        {
            return new ReportClientDocument( ReportData.Open( reportID ) );
        }
    }

    /// <summary>the session's service that holds the report factory</summary>
    class ReportAppFactoryService : EnterpriseService
    {
        ReportAppFactoryService( EnterpriseSession session ) : base( new ReportAppFactory( session ) ) { }

        /// <summary>runs when this assembly is first used: the sessions hand out the service from then on</summary>
        [ModuleInitializer]
        internal static void Register()
        {
            EnterpriseSession.RegisterService( "RASReportFactory", s => new ReportAppFactoryService( s ) );
        }
    }

    public interface ISCDReportClientDocument
    {
        DataDefController DataDefController { get; }
        DataDefinition DataDefinition { get; }
    }

    /// <summary>an open report: its data definition and the controllers that read its rows</summary>
    public class ReportClientDocument : ISCDReportClientDocument
    {
        readonly ReportData m_report;
        readonly RowsetController m_rowset;
        bool m_open = true;

        internal ReportClientDocument( ReportData report )
        {
            m_report = report;
            m_rowset = new RowsetController( this, report );
        }

        public bool IsOpen { get { return m_open; } }

        public void Close() { m_open = false; }

        public RowsetController RowsetController { get { Check(); return m_rowset; } }

        public SearchController SearchController { get { Check(); return new SearchController( this, m_report ); } }

        public DataDefController DataDefController { get { Check(); return new DataDefController( this ); } }

        public DataDefinition DataDefinition { get { Check(); return m_report.Definition; } }

        internal void Check()
        {
            if ( !m_open )
                throw new COMException( "The report document is closed.", unchecked( (int)0x80043009 ) );
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>marks a method that the runtime calls when the module is first used (known to the compiler by name)</summary>
    [AttributeUsage( AttributeTargets.Method, Inherited = false )]
    sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
