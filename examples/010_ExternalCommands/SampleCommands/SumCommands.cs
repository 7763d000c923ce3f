/*
 * Provides a Sum command through the external-command interfaces. SumCommand describes the
 * command, and SumCommandDll lists it and runs it. doCommand first calls canDoCommand, so
 * arguments are checked before any summing or file writing happens. A failed check returns the
 * same error code and leaves a message in lastError for getLastErrorString. The first argument is
 * the output path, and the remaining arguments are numbers read with the invariant culture.
 */
using System;
using System.Drawing;
using System.IO;
using BusinessObjects.CrystalReports.DotNetExternalCommand;

namespace SampleCommands
{
    /// <summary>
    /// sample command: adds up its numeric arguments and writes the sum to the file named by its first argument
    /// </summary>
    public class SumCommand : ICommand
    {
        public const int ID = 4001;

        public string getDisplayName() { return "Sum"; }
        public int getCommandID() { return ID; }
        public Bitmap getBitmap() { return new Bitmap( 16, 16 ); }
        public Bitmap getLargeBitmap() { return null; }
        public string getDescription() { return "Writes the sum of the numbers given to a file"; }
        public int getMenuType() { return CRMenuType.CRCAddInsMenu; }
    }

    /// <summary>
    /// sample command dll holding the one command
    /// </summary>
    public class SumCommandDll : ICommandDll
    {
        /// <summary>
        /// Holds the message of the latest rejected argument list; a later successful call does not
        /// clear it.
        /// </summary>
        string lastError = "";
        ushort version;

        /// <summary>
        /// The stored version appears only in getDisplayName.
        /// </summary>
        public int initialize( ushort version_ ) { version = version_; return CRCError.CRCNoError; }
        public void terminate() { }
        public string getLastErrorString() { return lastError; }
        /// <summary>
        /// Each call builds a new SumCommand instance.
        /// </summary>
        public ICommand[] getAllCommands() { return new ICommand[] { new SumCommand() }; }
        public string getDisplayName() { return "Sample commands (version " + version + ")"; }

        public int canDoCommand( int CmdID, object[] arguments )
        {
            if ( CmdID != SumCommand.ID )
                return CRCError.CRCNotImplemented;
            // Null is rejected before Length is read; a first argument that is a string and at
            // least one number are needed.
            if ( arguments == null || arguments.Length < 2 || !( arguments[0] is string ) )
            {
                lastError = "expected an output file and at least one number";
                return CRCError.CRCBadArguments;
            }
            for ( int i = 1; i < arguments.Length; i++ )
            {
                double d;
                // Each value becomes invariant text and is parsed with Float style, so "1.5"
                // passes while "1,5" or "abc" fails.
                if ( !double.TryParse( Convert.ToString( arguments[i], System.Globalization.CultureInfo.InvariantCulture ),
                    System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d ) )
                {
                    lastError = "not a number: " + arguments[i];
                    return CRCError.CRCBadArguments;
                }
            }
            return CRCError.CRCNoError;
        }

        public int doCommand( int CmdID, object[] arguments )
        {
            int rc = canDoCommand( CmdID, arguments );
            if ( rc != CRCError.CRCNoError )
                return rc;
            double sum = 0;
            // For {"out.txt", 2, "3.5"} the sum is 5.5, and the file's whole text becomes "5.5".
            for ( int i = 1; i < arguments.Length; i++ )
                sum += Convert.ToDouble( arguments[i], System.Globalization.CultureInfo.InvariantCulture );
            File.WriteAllText( (string)arguments[0], sum.ToString( System.Globalization.CultureInfo.InvariantCulture ) );
            return CRCError.CRCNoError;
        }
    }

    /// <summary>
    /// abstract class implementing the interface: the adapter must skip it
    /// </summary>
    public abstract class AbstractCommandDll : SumCommandDll { }

    /// <summary>
    /// public class that does not implement the interface: the adapter must skip it
    /// </summary>
    public class NotACommandDll { }
}
