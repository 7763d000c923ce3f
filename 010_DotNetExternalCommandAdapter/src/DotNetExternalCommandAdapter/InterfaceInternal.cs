using System;
using System.Runtime.InteropServices;

namespace DotNetExternalCommandAdapter
{
    /// <summary>
    /// commands inside a external command dll. this is the internal implementation of the command interface in the DotNetExternalCommand
    /// </summary>
    [GuidAttribute("E8159FD2-8A32-44fa-9BD4-DCCA9117D074")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICommandInternal
    {
        /// <summary>
        /// gets the display name
        /// </summary>
        /// <returns></returns>
        string getName();
        /// <summary>
        /// gets the command id
        /// </summary>
        /// <returns></returns>
        int getCommandType();
        /// <summary>
        /// gets the type of menu where the item can be inserted
        /// </summary>
        /// <returns></returns>
        int getMenuType();
        /// <summary>
        /// gets the handle of the bitmap
        /// </summary>
        /// <returns></returns>
        IntPtr getBitmapHandle();
        /// <summary>
        /// gets the handle of the large bitmap
        /// </summary>
        /// <returns></returns>
        IntPtr getLargeBitmapHandle();
        /// <summary>
        /// gets the description of the command
        /// </summary>
        /// <returns></returns>
        string getDescription();
    }
    /// <summary>
    /// This class is the internal implementation of ICommandDll in DotNetExternalCommand
    /// </summary>
    [GuidAttribute("867D230F-ABD3-44d5-B808-135359E72909")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICommandDllInternal
    {
        /// <summary>
        /// initializes the commanddll
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        int initialize(ushort version);
        /// <summary>
        /// terminates the command dll
        /// </summary>
        void terminate();
        /// <summary>
        /// retreives the version that is supported by the adapter
        /// </summary>
        /// <returns></returns>
        ushort getVersion();
        /// <summary>
        /// gets the last error string
        /// </summary>
        /// <returns></returns>
        string getLastErrorString();
        /// <summary>
        /// gets all the commands in the external command dll
        /// </summary>
        /// <returns></returns>
        ICommandInternal[] getAllCommands();
        /// <summary>
        /// checks whether the command can be executed
        /// </summary>
        /// <param name="CmdID"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        int canDoCommand( int CmdID, object[] arguments );
        /// <summary>
        /// executes the command
        /// </summary>
        /// <param name="CmdID"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        int doCommand( int CmdID, object[] arguments );
        /// <summary>
        /// gets the displayname of the command
        /// </summary>
        /// <returns></returns>
        string getDisplayName();
    };
    /// <summary>
    /// Manages the command dlls
    /// </summary>
    [GuidAttribute("2C24127B-E344-4e6a-BB14-44D974901815")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICommandDllManager
    {
        /// <summary>
        /// loads all the assemblies and there commands
        /// </summary>
        /// <param name="pattern"></param>
        /// <param name="searchdirs"></param>
        /// <returns></returns>
        ICommandDllInternal[] loadAllAssemblies(string pattern, string searchdirs);
    }
}
