using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using BusinessObjects.CrystalReports.DotNetExternalCommand;
using System.Collections;
using System.Drawing;

namespace DotNetExternalCommandAdapter
{
    /// <summary>
    /// manages the version information
    /// </summary>
    public class CRCVersion
    {
        /// <summary>
        /// current version
        /// </summary>
        public const ushort CRCCurVersion = 768;
    }

    /// <summary>
    /// implementation of internal commands
    /// </summary>
    public class ICommandInternalImpl : ICommandInternal
    {
        /// <summary>
        /// Set once by the constructor. A null command is not rejected here and only fails when a
        /// getter is first called.
        /// </summary>
        ICommand pCommand = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pCommand_"></param>
        public ICommandInternalImpl(ICommand pCommand_) { pCommand = pCommand_; }
        /// <summary>
        /// retrieves the display name of the command
        /// </summary>
        /// <returns></returns>
        public string getName()
        {
            return pCommand.getDisplayName();
        }
        /// <summary>
        /// retreives the ID of the command
        /// </summary>
        /// <returns></returns>
        public int getCommandType()
        {
            return pCommand.getCommandID();
        }
        /// <summary>
        /// retrieves the menu type
        /// </summary>
        /// <returns></returns>
        public int getMenuType()
        {
            return pCommand.getMenuType();
        }
        /// <summary>
        /// gets the handle of the bitmap
        /// </summary>
        /// <returns></returns>
        public IntPtr getBitmapHandle()
        {
            Bitmap bmp = pCommand.getBitmap();
            // A null bitmap means the command has no icon. The host receives a zero handle.
            if ( bmp != null )
                return bmp.GetHbitmap();
            return new IntPtr();
        }
        /// <summary>
        /// gets the handle of the bitmap
        /// </summary>
        /// <returns></returns>
        public IntPtr getLargeBitmapHandle()
        {
            Bitmap bmp = pCommand.getLargeBitmap();
            if ( bmp != null )
                return bmp.GetHbitmap();
            return new IntPtr();
        }
        /// <summary>
        /// retreives the description
        /// </summary>
        /// <returns></returns>
        public string getDescription() { return pCommand.getDescription(); }
    }

    /// <summary>
    /// class that implements the internal interface ICommandDll
    /// </summary>
    public class ICommandDllInternalImpl : ICommandDllInternal
    {
        ICommandDll pCommandDll;

        /// <summary>
        /// Construcor
        /// </summary>
        /// <param name="pCommandDll_"></param>
        public ICommandDllInternalImpl(ICommandDll pCommandDll_) { pCommandDll = pCommandDll_; }
        /// <summary>
        /// calls the initialize function of the external command dll
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public int initialize(ushort version) { return pCommandDll.initialize(version); }
        /// <summary>
        /// terminate function of the external command dll
        /// </summary>
        public void terminate() { pCommandDll.terminate(); }
        /// <summary>
        /// returns the version that is supported by the adapter
        /// </summary>
        /// <returns></returns>
        public ushort getVersion() { return CRCVersion.CRCCurVersion; }
        /// <summary>
        /// retrieves the last error string of the command dll
        /// </summary>
        /// <returns></returns>
        public string getLastErrorString() { return pCommandDll.getLastErrorString(); }
        /// <summary>
        /// get all the supported commands
        /// </summary>
        /// <returns></returns>
        public ICommandInternal[] getAllCommands()
        {
            // retrieve all the commands
            ICommand[] commands = pCommandDll.getAllCommands();
            // A null list from the plug-in is passed on as null, not as an empty array. The host
            // must handle both.
            if ( commands != null )
            {
                // wrap it in an array of internal commands
                ICommandInternalImpl[] internalCommands = new ICommandInternalImpl[commands.Length];
                for ( int i = 0; i < commands.Length; i++ )
                {
                    // Each wrapper keeps its own command and forwards every call to it, so the
                    // values are fetched again on each call rather than cached.
                    internalCommands[i] = new ICommandInternalImpl( commands[i] );
                }
                return internalCommands;
            }
            return null;
        }
        /// <summary>
        /// checks whether the command can be invoked
        /// </summary>
        /// <param name="CmdID"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public int canDoCommand(int CmdID, object[] arguments)
        {
            // The command ID and arguments go to the plug-in unchanged. The result is expected to
            // be one of the CRCError codes.
            return pCommandDll.canDoCommand(CmdID, arguments);
        }
        /// <summary>
        /// retreives the display name of the command dll
        /// </summary>
        /// <returns></returns>
        public string getDisplayName()
        {
            return pCommandDll.getDisplayName();
        }

        /// <summary>
        /// invokes the command
        /// </summary>
        /// <param name="CmdID"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public int doCommand(int CmdID, object[] arguments)
        {
            return pCommandDll.doCommand(CmdID, arguments);
        }
    }

    /// <summary>
    /// class that manages the command dlls
    /// </summary>
    [GuidAttribute("E24F1EEE-DE19-4206-87C6-D1EC766DAA7F")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgIdAttribute("DotNetExternalCommandAdapter.Manager")]
    public class CommandDllManager : ICommandDllManager
    {
        #region private members
        /// <summary>
        /// actually creates and returns the specified object
        /// </summary>
        /// <param name="asm"></param>
        /// <param name="className"></param>
        /// <param name="requiredInterfaceName"></param>
        /// <returns></returns>
        private object CreateObject(Assembly asm, string className, string requiredInterfaceName)
        {
            // Any failure while looking up or constructing the type gives null instead of
            // throwing. A class whose constructor throws, or which has no public parameterless
            // constructor, is ignored without any error.
            try
            {
                // get the type
                Type t = asm.GetType(className);

                // check it is valid and implements the required interface
                if ( t == null ||
                    ( !t.IsClass ) ||
                    ( !t.IsPublic ) ||
                    ( t.IsAbstract ) ||
                    ( t.GetInterface( requiredInterfaceName ) == null )
                   )
                {
                    return null;
                }

                // create an object
                object obj = Activator.CreateInstance( t, null );
                return obj;
            }
            catch ( Exception )
            {
                return null;
            }
        }
        #endregion

        #region public members
        /// <summary>
        /// loads the referenced assemblies and their command dlls
        /// </summary>
        /// <param name="pattern"></param>
        /// <param name="searchdirs"></param>
        /// <returns></returns>
        public ICommandDllInternal[] loadAllAssemblies(string pattern, string searchdirs)
        {
            try
            {
                //iterate through all the directories
                string[] dirs = searchdirs.Split( ";".ToCharArray() );
                foreach ( string dir in dirs )
                {
                    // get all files that match the search pattern in the directory
                    string[] files;
                    try
                    {
                        files = Directory.GetFiles( dir, pattern ); ;
                    }
                    catch ( Exception )
                    {
                        // A folder that is missing, unreadable or badly formed is skipped. Other
                        // folders are still searched, so one bad entry does not stop the scan.
                        continue;
                    }

                    foreach ( string file in files )
                    {
                        // load the assembly
                        Assembly asm = Assembly.LoadFile( file );

                        // get all the exported types
                        Type[] types = asm.GetExportedTypes();

                        // One assembly may hold several plug-in classes. Each public concrete
                        // class that implements ICommandDll becomes its own entry, in the order
                        // GetExportedTypes returns them.
                        foreach ( Type type in types )
                        {
                            // The interface is looked up by its full name, not by type identity. A
                            // matching class therefore passes the check even when its ICommandDll
                            // comes from another loaded copy of the contract assembly. In that
                            // case the "as" cast gives null and the class is dropped.
                            ICommandDll commandDll = CreateObject( asm, type.FullName,
                                "BusinessObjects.CrystalReports.DotNetExternalCommand.ICommandDll" ) as ICommandDll;
                            if ( commandDll != null )
                            {
                                ICommandDllInternalImpl icomDllImpl = new ICommandDllInternalImpl( commandDll );
                                commandDlls.Add( icomDllImpl );
                            }
                        }
                    }
                }
            }
            catch ( Exception e )
            {
                // Every failure below, from a bad assembly file to a bad type, reaches the caller
                // as this one exception type, with the first cause kept as the inner exception.
                // Plug-ins found before the failure stay in commandDlls but are not returned.
                throw new DotNetExternalCommandException( e.Message, e );
            }
            // commandDlls is an instance field and is never cleared, so calling this twice on the
            // same manager returns the earlier plug-ins again along with duplicates of any
            // reloaded ones.
            return (ICommandDllInternal[])commandDlls.ToArray( typeof( ICommandDllInternal ) );
        }
        #endregion

        #region private members
        ArrayList commandDlls = new ArrayList();
        #endregion

    }
}
