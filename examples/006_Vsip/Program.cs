using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using Microsoft.VisualStudio.Shell;
using BusinessObjects.Enterprise.Vsip;
using Microsoft.VisualStudio.Shell.Interop;

namespace VsipHost
{
    /// <summary>
    /// Loads the designer package as the designer does, sets up the toolbox and then upgrades it, and prints the
    /// toolbox's items per category after each.
    /// </summary>
    static class Program
    {
        static int Main()
        {
            Shell shell = new Shell();
            IVsPackage package = shell.Load( typeof( SYVOTIXVsPackage ) );
            // the product name and details that the registration attribute names ("#100", "#102"), as the About box shows them
            IList<CustomAttributeTypedArgument> product = typeof( SYVOTIXVsPackage ).GetCustomAttributesData()
                .First( a => a.AttributeType == typeof( InstalledProductRegistrationAttribute ) ).ConstructorArguments;
            Console.WriteLine( "Package loaded: " + shell.PackageString( typeof( SYVOTIXVsPackage ), (string)product[1].Value ) + " - "
                + shell.PackageString( typeof( SYVOTIXVsPackage ), (string)product[2].Value ) );
            shell.SetUpToolbox( package );
            Print( "after the toolbox set-up", shell.Toolbox );
            shell.UpgradeToolbox( package );
            Print( "after the toolbox upgrade", shell.Toolbox );
            return 0;
        }

        static void Print( string when, Toolbox toolbox )
        {
            Console.WriteLine( "Toolbox " + when + ":" );
            foreach ( KeyValuePair<string, List<ToolboxItem>> category in toolbox.Items )
            {
                Console.WriteLine( "  [" + category.Key + "]" );
                foreach ( ToolboxItem item in category.Value )
                    Console.WriteLine( "    " + item.DisplayName + " (" + item.TypeName + ", " + item.GetType().Name + ")" );
            }
        }
    }
}
