// Stand-in for the platform SDK's loading of its installed service plug-ins: the report engine's client, where it is
// installed beside the SDK, registers its "RASReportFactory" service when its module is initialised.
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace CrystalDecisions.Enterprise
{
    public partial class EnterpriseSession
    {
        static EnterpriseSession()
        {
            try
            {
                RuntimeHelpers.RunModuleConstructor( Assembly.Load( "CrystalDecisions.ReportAppServer" ).ManifestModule.ModuleHandle );
            }
            catch ( FileNotFoundException )
            {
            }
        }
    }
}
