/*
 * Checks how CommandDllManager finds command assemblies along a search path, and how a loaded
 * command dll is initialized, run and terminated. The tests use a sample assembly in the commands
 * folder next to the test binaries, which yields one command dll with a single Sum command. One
 * test writes a fake .dll into a fresh temporary folder to see the load fail.
 */
using System;
using System.IO;
using BusinessObjects.CrystalReports.DotNetExternalCommand;
using DotNetExternalCommandAdapter;
using Xunit;

public class CommandDllManagerTests
{
    /// <summary>
    /// The folder of sample command assemblies beside the test output, so it does not depend on the
    /// working directory.
    /// </summary>
    static readonly string Commands = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "commands" );

    [Fact]
    public void LoadsTheCommandDllAndRunsItsCommand()
    {
        // The search path is semicolon separated. A folder that does not exist is passed over, so
        // only the real folder yields the single dll.
        ICommandDllInternal[] dlls = new CommandDllManager().loadAllAssemblies( "*.dll", "/no/such/folder;" + Commands );
        ICommandDllInternal dll = Assert.Single( dlls );
        // The dll is initialized with the version it reports itself, which is expected to succeed.
        Assert.Equal( CRCError.CRCNoError, dll.initialize( dll.getVersion() ) );
        ICommandInternal cmd = Assert.Single( dll.getAllCommands() );
        Assert.Equal( "Sum", cmd.getName() );
        Assert.Equal( CRMenuType.CRCAddInsMenu, cmd.getMenuType() );
        Assert.NotEqual( IntPtr.Zero, cmd.getBitmapHandle() );
        Assert.Equal( IntPtr.Zero, cmd.getLargeBitmapHandle() );

        string output = Path.GetTempFileName();
        // The arguments are the output file and two numbers as text, so 40 and 2 give 42 written
        // to the file.
        Assert.Equal( CRCError.CRCNoError, dll.doCommand( cmd.getCommandType(), new object[] { output, "40", "2" } ) );
        Assert.Equal( "42", File.ReadAllText( output ) );
        // A non-number argument returns CRCBadArguments, and the reason is kept for
        // getLastErrorString.
        Assert.Equal( CRCError.CRCBadArguments, dll.doCommand( cmd.getCommandType(), new object[] { output, "x" } ) );
        Assert.Equal( "not a number: x", dll.getLastErrorString() );
        dll.terminate();
    }

    [Fact]
    public void SkipsAbstractClassesAndClassesWithoutTheInterface()
    {
        // the sample assembly exports four classes; only SumCommandDll is a command dll
        Assert.Equal( 4, System.Reflection.Assembly.LoadFile( Path.Combine( Commands, "SampleCommands.dll" ) ).GetExportedTypes().Length );
        // Of the four exported types only one is loaded, so loading the folder gives a single dll.
        Assert.Single( new CommandDllManager().loadAllAssemblies( "*.dll", Commands ) );
    }

    [Fact]
    public void HandsTheAdapterVersionToInitialize()
    {
        ICommandDllInternal dll = new CommandDllManager().loadAllAssemblies( "*.dll", Commands )[0];
        dll.initialize( dll.getVersion() );
        // The display name is expected to contain the adapter's current version, which reaches the
        // dll through initialize.
        Assert.Equal( "Sample commands (version " + CRCVersion.CRCCurVersion + ")", dll.getDisplayName() );
    }

    [Fact]
    public void AFileThatIsNoAssemblyFailsTheLoad()
    {
        // A new, uniquely named folder holds only the broken file, so nothing else in it can be
        // loaded.
        string dir = Path.Combine( Path.GetTempPath(), Guid.NewGuid().ToString() );
        Directory.CreateDirectory( dir );
        File.WriteAllText( Path.Combine( dir, "broken.dll" ), "not an assembly" );
        DotNetExternalCommandException e = Assert.Throws<DotNetExternalCommandException>(
            () => new CommandDllManager().loadAllAssemblies( "*.dll", dir ) );
        // The load failure is wrapped, and the thrown exception carries the underlying error as
        // InnerException.
        Assert.NotNull( e.InnerException );
    }
}
