using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace BusinessObjects.CrystalReports.DotNetExternalCommand
{
    /// <summary>
    /// Exception that DotNetExternalCommand could raise
    /// </summary>
    public class DotNetExternalCommandException : System.ApplicationException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errorString"></param>
        public DotNetExternalCommandException( string errorString )
            : base( errorString )
        { 
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errorString"></param>
        /// <param name="innerException"></param>
        public DotNetExternalCommandException( string errorString, Exception innerException )
            : base( errorString, innerException )
        {
        }

    }
    /// <summary>
    /// Defines the menu by which the command will be invoked
    /// </summary>
    public class CRMenuType
    {
        /// <summary>
        /// the command is invoked from the file menu in the main menu
        /// </summary>
        public const int CRCFileMenu = 0;
        /// <summary>
        /// the command is invoked from the AddIns in the main menu
        /// </summary>
        public const int CRCAddInsMenu = 8;
        /// <summary>
        /// the command is invoked from New submenu of File menu in the main menu
        /// </summary>
        public const int CRCFileNewMenu = 9;
    }
    /// <summary>
    /// The return value of canDoCommand() and doCommand().
    /// </summary>
    public class CRCError
    {
        /// <summary>
        /// an error occured from the external command dll
        /// </summary>
        public const int CRCDLLError = -1;
        /// <summary>
        /// no error
        /// </summary>
        public const int CRCNoError = 0;
        /// <summary>
        /// function is not implemented
        /// </summary>
        public const int CRCNotImplemented = 1;
        /// <summary>
        /// bad arguments specified
        /// </summary>
        public const int CRCBadArguments = 2;
        /// <summary>
        /// command not available now
        /// </summary>
        public const int CRCNotAvailable = 3;
        /// <summary>
        /// command cancelled by the user
        /// </summary>
        public const int CRCUserCancel = 4;
        /// <summary>
        /// reload the document
        /// </summary>
        public const int CRCNotNeededReloadDocument = 5;
    }

    /// <summary>
    /// Command interface
    /// </summary>
    [ComVisible(false)]
    public interface ICommand
    {
        /// <summary>
        /// gets the display name
        /// </summary>
        /// <returns></returns>
        string getDisplayName();
        /// <summary>
        /// gets the command id
        /// </summary>
        /// <returns></returns>
        int getCommandID();
        /// <summary>
        /// gets the bitmap
        /// </summary>
        /// <returns></returns>
        Bitmap getBitmap();
        /// <summary>
        /// gets the large bitmap
        /// </summary>
        /// <returns></returns>
        Bitmap getLargeBitmap();
        /// <summary>
        /// gets the string describing the command 
        /// </summary>
        /// <returns></returns>
        string getDescription();
        /// <summary>
        /// gets the type of menu where the item can be inserted
        /// </summary>
        /// <returns></returns>
        int getMenuType();
    }
    /// <summary>
    /// The interface that contains all the commands in the external command dll
    /// </summary>
    [ComVisible(false)]
    public interface ICommandDll
    {
        /// <summary>
        /// Initialization function
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        int initialize(ushort version);
        /// <summary>
        /// Termination function
        /// </summary>
        void terminate();
        /// <summary>
        /// gets the error string of the last occuring error
        /// </summary>
        /// <returns></returns>
        string getLastErrorString();
        /// <summary>
        /// gets all the external commands
        /// </summary>
        /// <returns></returns>
        ICommand[] getAllCommands();
        /// <summary>
        /// check if the command can be performed
        /// </summary>
        /// <param name="CmdID"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        int canDoCommand(int CmdID, object[] arguments);
        /// <summary>
        /// perform the command
        /// </summary>
        /// <param name="CmdID"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        int doCommand(int CmdID, object[] arguments);
        /// <summary>
        /// gets the display name of the command
        /// </summary>
        /// <returns></returns>
        string getDisplayName();
    }
}
