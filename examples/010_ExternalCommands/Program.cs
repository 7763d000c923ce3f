/*
 * Acts as the report designer. It loads command DLLs from a semicolon-separated folder list and
 * initializes each one. For every command it prints the details and runs it once with valid
 * arguments, then reads the output file back. It then runs it again with invalid arguments and
 * prints the error code and message before terminating the DLL.
 */
using System;
using System.IO;
using BusinessObjects.CrystalReports.DotNetExternalCommand;
using DotNetExternalCommandAdapter;

namespace ExternalCommands
{
    /// <summary>
    /// Does the report designer's part: loads the command DLLs from its folders and runs their commands.
    /// </summary>
    class Program
    {
        static int Main( string[] args )
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string commands = Path.Combine( baseDir, "commands" );
            string missing = Path.Combine( baseDir, "no-such-folder" );
            string output = Path.Combine( Path.GetTempPath(), "sum-command.txt" );

            ICommandDllManager manager = new CommandDllManager();
            // The missing folder comes first, so the count shows whether it is skipped while the
            // commands folder is still searched.
            ICommandDllInternal[] dlls = manager.loadAllAssemblies( "*.dll", missing + ";" + commands );
            Console.WriteLine( "command dlls found: " + dlls.Length );
            foreach ( ICommandDllInternal dll in dlls )
            {
                Console.WriteLine( "initialize(" + dll.getVersion() + ") = " + dll.initialize( dll.getVersion() ) );
                Console.WriteLine( "dll: " + dll.getDisplayName() );
                foreach ( ICommandInternal cmd in dll.getAllCommands() )
                {
                    Console.WriteLine( "  command " + cmd.getCommandType() + " '" + cmd.getName() + "' menu " + cmd.getMenuType()
                        + " - " + cmd.getDescription() + "; bitmap " + ( cmd.getBitmapHandle() != IntPtr.Zero ? "yes" : "no" )
                        + ", large bitmap " + ( cmd.getLargeBitmapHandle() != IntPtr.Zero ? "yes" : "no" ) );

                    // The first argument is the output file, which File.ReadAllText needs the
                    // command to have written. The rest are numbers written as strings.
                    object[] good = { output, "1.5", "2", "38.5" };
                    Console.WriteLine( "  canDoCommand = " + dll.canDoCommand( cmd.getCommandType(), good ) );
                    int rc = dll.doCommand( cmd.getCommandType(), good );
                    Console.WriteLine( "  doCommand(1.5, 2, 38.5) = " + rc + ", file holds " + File.ReadAllText( output ) );

                    // "two" is not a number, so the return code is checked against
                    // CRCBadArguments.
                    object[] bad = { output, "two" };
                    rc = dll.doCommand( cmd.getCommandType(), bad );
                    Console.WriteLine( "  doCommand(two) = " + rc + ( rc == CRCError.CRCBadArguments ? " (CRCBadArguments)" : "" )
                        + ": " + dll.getLastErrorString() );
                }
                dll.terminate();
            }
            return 0;
        }
    }
}
