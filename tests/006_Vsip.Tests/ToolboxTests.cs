/*
 * Checks that the package's toolbox category holds its two data source types exactly once, however
 * often the toolbox is set up or upgraded. A Shell loads the package, and the toolbox is set up,
 * upgraded and set up again. After each step the category's items are compared by sorted type
 * name, and the Shell must end with one category.
 */
using System.Linq;
using BusinessObjects.Enterprise.Providers;
using BusinessObjects.Enterprise.Vsip;
using Microsoft.VisualStudio.Shell.Interop;
using VsipHost;
using Xunit;

namespace Vsip.Tests
{
    public class ToolboxTests
    {
        /// <summary>the category's items, by type name</summary>
        static string[] Items( Shell shell )
        {
            // Sorting makes the comparison independent of the order in which items were added, and
            // a duplicate would show as a repeated name.
            return shell.Toolbox.Items["Enterprise Data"].Select( i => i.TypeName ).OrderBy( n => n ).ToArray();
        }

        [Fact]
        public void ToolboxHoldsEachDataSourceOnceAfterSetUpAndUpgrade()
        {
            string[] expected = { typeof( SYVOTIXDataSource ).FullName, typeof( SYVOTIXHierarchicalDataSource ).FullName };
            Shell shell = new Shell();
            IVsPackage package = shell.Load( typeof( SYVOTIXVsPackage ) );
            shell.SetUpToolbox( package );
            Assert.Equal( expected, Items( shell ) );
            shell.UpgradeToolbox( package );
            Assert.Equal( expected, Items( shell ) );
            shell.SetUpToolbox( package );
            Assert.Equal( expected, Items( shell ) );
            // Besides having no duplicates, the toolbox must not gain a second category.
            Assert.Single( shell.Toolbox.Items );
        }
    }
}
