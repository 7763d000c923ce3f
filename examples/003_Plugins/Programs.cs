// Program objects: launch settings, the program-wide policy, an instance's result, and a .NET program run through the
// program wrapper as the job server starts it.
using System;
using System.Diagnostics;
using System.IO;
using BusinessObjects.Enterprise.Framework;
using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.Plugin.Desktop.Program;
using BusinessObjects.Enterprise.Properties.Internal;

/// <summary>a sample .NET program object: adds up its arguments and reports them with the program object's name</summary>
public class SalesTotal : IRunnable
{
    /// <summary>
    /// The three flags together ask for the session, the store and the program object, which Run
    /// uses for the user ID and the title.
    /// </summary>
    public RunFlags RunFlags { get { return RunFlags.NeedEnterpriseSession | RunFlags.NeedInfoStore | RunFlags.NeedProgramInfoObject; } }

    /// <summary>
    /// The arguments are parsed with the invariant culture, so "1200.50" reads with a dot. For
    /// "1200.50", "830" and "99.5" the total is 2130.00. No arguments give 0, and a non-number
    /// makes decimal.Parse throw FormatException.
    /// </summary>
    public void Run( string id, string[] args, IEnterpriseSession session, IInfoStore infoStore, IInfoObject program )
    {
        decimal total = 0;
        foreach ( string a in args )
            total += decimal.Parse( a, System.Globalization.CultureInfo.InvariantCulture );
        Console.WriteLine( "  SalesTotal run as program {0} \"{1}\" by user {2}: {3} figures, total {4}", id, program.Title,
            session.SecuritySession.UserID, args.Length, total );
    }
}

static partial class Program
{
    /// <summary>
    /// The internal wrapper type is looked up by name in the assembly that defines IRunnable. If no
    /// type of that name exists, GetType returns null.
    /// </summary>
    static readonly Type s_wrapper = typeof( IRunnable ).Assembly.GetType( "BusinessObjects.Enterprise.Plugin.Desktop.Program.Internal.ProgramWrapper" );

    /// <summary>
    /// Example: {"ProgramWrapper", token, "123", className, "830"} becomes {token, "123",
    /// className, "830"}. The array is wrapped in object[] so that Invoke passes it as Main's
    /// single string[] argument rather than spreading it. The method returns 0 whatever the wrapper
    /// did.
    /// </summary>
    static int RunProgramWrapper( string[] args )
    {
        string[] wrapperArgs = new string[args.Length - 1];
        Array.Copy( args, 1, wrapperArgs, 0, wrapperArgs.Length );
        s_wrapper.GetMethod( "Main" ).Invoke( null, new object[] { wrapperArgs } );
        return 0;
    }

    static void Programs()
    {
        IInfoObjects objects = s_store.NewInfoObjectCollection();
        // program-wide policy: the program object in folder 27
        IProgramGlobal global = (IProgramGlobal)Create( objects, "CrystalEnterprise.Program", "Program settings", 27 );
        global.RunBinaryAndScriptAllowed = true;
        global.RunJavaAllowed = false;
        global.UserName = "batch";
        global.Password = "b4tch";
        // a script program
        string dir = Path.Combine( Path.GetTempPath(), "plugins-example" );
        string script = Path.Combine( dir, "count.sh" );
        // Called with the arguments "north south east", the script prints "3 arguments: north
        // south east".
        File.WriteAllText( script, "echo \"$# arguments: $*\"\n" );
        IProgram counter = (IProgram)Create( objects, "CrystalEnterprise.Program", "Count arguments", 23 );
        // ProgramType is set before ProgramInterface is read, because the type decides which view
        // is returned. The binary program below follows the same order.
        counter.ProgramType = CeProgramType_Fields.SCRIPT;
        IScriptProgram scriptProgram = (IScriptProgram)counter.ProgramInterface;
        scriptProgram.File = script;
        scriptProgram.Args = "north south east";
        scriptProgram.Password = "";
        // a binary program, and the .NET program object
        IProgram binary = (IProgram)Create( objects, "CrystalEnterprise.Program", "List files", 23 );
        binary.ProgramType = CeProgramType_Fields.BINARY;
        IBinaryProgram binaryProgram = (IBinaryProgram)binary.ProgramInterface;
        binaryProgram.File = "/bin/ls";
        binaryProgram.Args = "-l";
        binaryProgram.EnvironmentVars = new[] { "LANG=C", "COLUMNS=80" };
        binaryProgram.Password = "p4ss";
        IProgram dotnet = (IProgram)Create( objects, "CrystalEnterprise.Program", "Sales total", 23 );
        // The .NET program object gets the binary type and no file. The program wrapper later runs
        // it by ID and class name.
        dotnet.ProgramType = CeProgramType_Fields.BINARY;
        s_store.Commit( objects );

        IProgramGlobal loadedGlobal = (IProgramGlobal)Load( ( (IInfoObject)global ).ID );
        Console.WriteLine( "program policy: binaries and scripts {0}, java {1}, user {2}, password set {3}, not empty {4}",
            loadedGlobal.RunBinaryAndScriptAllowed, loadedGlobal.RunJavaAllowed, loadedGlobal.UserName, loadedGlobal.PasswordSet, loadedGlobal.PasswordNotEmpty );
        // Each lambda is handed to Refused with a label that states the expected outcome: policy
        // set on a program outside folder 27, and a program type of 5.
        Refused( "policy on a program outside folder 27", () => ( (IProgramGlobal)counter ).RunJavaAllowed = true );
        Refused( "program type 5", () => counter.ProgramType = 5 );
        IScriptProgram loadedScript = (IScriptProgram)( (IProgram)Load( ( (IInfoObject)counter ).ID ) ).ProgramInterface;
        Console.WriteLine( "script program: file {0}, args \"{1}\", password set {2}, not empty {3}", loadedScript.FileName, loadedScript.Args,
            loadedScript.PasswordSet, loadedScript.PasswordNotEmpty );
        IBinaryProgram loadedBinary = (IBinaryProgram)( (IProgram)Load( ( (IInfoObject)binary ).ID ) ).ProgramInterface;
        Console.WriteLine( "binary program: file {0}, args \"{1}\", environment {2}, password not empty {3}", loadedBinary.FileName, loadedBinary.Args,
            string.Join( " ", loadedBinary.EnvironmentVars ), loadedBinary.PasswordNotEmpty );

        // the job server's part: run the script, keep its output as the file of an instance of the program
        Process run = Process.Start( new ProcessStartInfo( "/bin/sh", script + " " + loadedScript.Args ) { UseShellExecute = false, RedirectStandardOutput = true } );
        string output = Path.Combine( dir, "count.out" );
        File.WriteAllText( output, run.StandardOutput.ReadToEnd() );
        run.WaitForExit();
        // The instance takes the script program's ID as its parent and is marked with SI_INSTANCE.
        // The script's output file becomes its content, written by committing the same collection
        // again.
        IInfoObject instance = Create( objects, "CrystalEnterprise.Program", "Count arguments", ( (IInfoObject)counter ).ID );
        instance.Properties.SetProperty( "SI_INSTANCE", true );
        instance.Files.AddFile( output, false );
        s_store.Commit( objects );
        IProgram loadedInstance = (IProgram)Load( instance.ID );
        // Write adds no newline; the newline comes from the echo at the end of the script's
        // output.
        Console.Write( "instance result ({0}): {1}", loadedInstance.ResultMIMEType, System.Text.Encoding.ASCII.GetString( loadedInstance.ResultByteStream ) );

        // the job server starts the .NET program object through the wrapper, with a logon token
        string token = s_session.CreateLogonToken( 10, 2 );
        Console.WriteLine( "program wrapper, SalesTotal:" );
        // This runs in this process with the arguments a job server would pass. RunProgramWrapper
        // strips "ProgramWrapper", and the three numbers become the arguments SalesTotal adds up.
        RunProgramWrapper( new[] { "ProgramWrapper", token, ( (IInfoObject)dotnet ).ID.ToString(), typeof( SalesTotal ).AssemblyQualifiedName, "1200.50", "830", "99.5" } );
        string exe = typeof( Program ).Assembly.Location;
        // The child is this executable under mono. Main sees "ProgramWrapper" and goes straight to
        // the wrapper, here with a class name that does not exist. Its trimmed output and exit
        // code are printed.
        Process child = Process.Start( new ProcessStartInfo( "mono", "\"" + exe + "\" ProgramWrapper " + token + " " + ( (IInfoObject)dotnet ).ID + " Sales.NoSuchProgram 1" )
            { UseShellExecute = false, RedirectStandardOutput = true } );
        string said = child.StandardOutput.ReadToEnd().Trim();
        child.WaitForExit();
        Console.WriteLine( "program wrapper, a class that does not exist: exit code {0}: {1}", child.ExitCode, said );
    }
}
