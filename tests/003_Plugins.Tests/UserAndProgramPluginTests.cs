/*
 * Checks the user, group, program and authentication plugins by building info objects, committing
 * them and reading reloaded copies through their typed interfaces. Relations between objects
 * (group members, parents, subgroups, servers) are added through Platform.Request using the ids of
 * objects committed in an earlier pass, before the group that points to them is created. Some
 * tests go beyond the store: they log on with the passwords that were set, run a program class
 * through the internal program wrapper, and decrypt the logon message the Enterprise
 * authentication plugin writes.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using BusinessObjects.Enterprise.Exception;
using BusinessObjects.Enterprise.Framework;
using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.Lib.Encryption;
using BusinessObjects.Enterprise.Plugin.Authentication.Enterprise;
using BusinessObjects.Enterprise.Plugin.Desktop.Program;
using BusinessObjects.Enterprise.Plugin.Desktop.ServerGroup;
using BusinessObjects.Enterprise.Plugin.Desktop.User;
using BusinessObjects.Enterprise.Plugin.Desktop.UserGroup;
using BusinessObjects.Enterprise.Properties.Internal;
using BusinessObjects.Enterprise.Security.Internal;
using Xunit;

public class UserAndProgramPluginTests
{
    /// <summary>
    /// Copies a sequence into an object array for comparison with Assert.Equal. The argument must
    /// be an ICollection, or the cast throws InvalidCastException. An empty collection gives an
    /// empty array.
    /// </summary>
    static object[] Items( IEnumerable e ) { return new ArrayList( (ICollection)e ).ToArray(); }

    [Fact]
    public void UserKeepsItsSettingsAndLogsOnWithItsPasswords()
    {
        IUser user = Platform.Create<IUser>( "CrystalEnterprise.User", 19, "mary" );
        user.FullName = "Mary Major";
        user.Connection = Connection.Named;
        // NewPassword sets the password the later logon uses. The profile string is stored under a
        // key and read back by the same key.
        user.NewPassword = "first";
        user.SetProfileString( "lang", "fr" );
        Platform.Commit();
        IUser loaded = Platform.Reload<IUser>( user );
        // PasswordExpiryAllowed was never set, so the test expects it to be true by default.
        Assert.Equal( new object[] { "Mary Major", Connection.Named, "fr", true },
            new object[] { loaded.FullName, loaded.Connection, loaded.GetProfileString( "lang" ), loaded.PasswordExpiryAllowed } );
        Assert.NotNull( Factory.GetSessionMgr().Logon( "mary", "first", "localhost", "secEnterprise" ) );
        // The user is fetched again by query, so the password change happens on a separately
        // loaded object that is committed through the store.
        IInfoObjects found = Platform.Store.Query( "SELECT * FROM CI_SYSTEMOBJECTS WHERE SI_ID=" + Platform.Id( user ) );
        ( (IUser)found[0] ).ChangePassword( "wrong", "second" );
        // A change with the wrong old password is not refused by ChangePassword itself but fails
        // when committed. The same object can then be given the right old password and committed.
        Assert.ThrowsAny<Exception>( () => Platform.Store.Commit( found ) );
        ( (IUser)found[0] ).ChangePassword( "first", "second" );
        Platform.Store.Commit( found );
        // After the change the old password must be refused and only the new one accepted.
        Assert.Throws<SDKException>( () => Factory.GetSessionMgr().Logon( "mary", "first", "localhost", "secEnterprise" ) );
        Assert.NotNull( Factory.GetSessionMgr().Logon( "mary", "second", "localhost", "secEnterprise" ) );
    }

    [Fact]
    public void UserAliasesTakeOnlyInstalledThirdPartyPrefixes()
    {
        // The test relies on this secLDAP object making that prefix available to aliases. No
        // secWinAD object is created.
        Platform.Create<IInfoObject>( "secLDAP", 26 );
        IUser user = Platform.Create<IUser>( "CrystalEnterprise.User", 19, "ann" );
        Platform.Commit();
        // The alias name and id carry the prefix before a colon. ID keeps only the part after the
        // colon, and Authentication keeps the prefix.
        IUserAlias alias = user.Aliases.addExisting( "secLDAP:ann", "secLDAP:cn=ann", false );
        Assert.Equal( new object[] { "cn=ann", "secLDAP" }, new object[] { alias.ID, alias.Authentication } );
        // Adding the same alias name again, with the last argument true, returns the existing
        // alias unchanged: its ID stays cn=ann, not cn=other.
        Assert.Equal( "cn=ann", user.Aliases.addExisting( "secLDAP:ann", "secLDAP:cn=other", true ).ID );
        // An Enterprise prefix is refused, and so is a prefix with no object behind it. Neither
        // adds an alias, so exactly one alias remains.
        Assert.Throws<ArgumentException>( () => user.Aliases.addNew( "secEnterprise:ann", false ) );
        Assert.Throws<ArgumentException>( () => user.Aliases.addExisting( "secWinAD:ann", "secWinAD:S-1", false ) );
        Assert.Single( Items( user.Aliases ) );
    }

    [Fact]
    public void UserGroupShowsItsUsersSubGroupsAndParents()
    {
        IUser user = Platform.Create<IUser>( "CrystalEnterprise.User", 19, "bob" );
        IUserGroup parent = Platform.Create<IUserGroup>( "CrystalEnterprise.UserGroup", 20, "Finance" );
        // The user and the parent group are committed before the group exists, so their ids are
        // known when the membership requests are made.
        Platform.Commit();
        IUserGroup group = Platform.Create<IUserGroup>( "CrystalEnterprise.UserGroup", 20, "Accounts" );
        Platform.Request( group, PropertyIds.SI_ADM_ADD_MEMBERS, Platform.Id( user ) );
        Platform.Request( group, PropertyIds.SI_ADM_ADD_PARENTS, Platform.Id( parent ) );
        // A second addNew with the same alias name returns null instead of adding a duplicate.
        Assert.NotNull( group.getAliases().addNew( "secLDAP:accounts", false ) );
        Assert.Null( group.getAliases().addNew( "secLDAP:accounts", false ) );
        Platform.Commit();
        IUserGroup loaded = Platform.Reload<IUserGroup>( group );
        // Each relation is checked from both ends after the reload: the group lists its user and
        // its parent, the parent lists the group as a subgroup, and the user lists the group.
        Assert.Equal( new object[] { Platform.Id( user ) }, Items( loaded.getUsers() ) );
        Assert.Equal( new object[] { Platform.Id( parent ) }, Items( loaded.getParentGroups() ) );
        Assert.Equal( new object[] { Platform.Id( group ) }, Items( Platform.Reload<IUserGroup>( parent ).getSubGroups() ) );
        Assert.Equal( new object[] { Platform.Id( group ) }, Items( Platform.Reload<IUser>( user ).Groups ) );
    }

    [Fact]
    public void ServerGroupShowsItsServersAndSubGroups()
    {
        IInfoObject a = Platform.Create<IInfoObject>( "CrystalEnterprise.Server", 16, "jobserver1" );
        IInfoObject b = Platform.Create<IInfoObject>( "CrystalEnterprise.Server", 16, "jobserver2" );
        IServerGroup sub = Platform.Create<IServerGroup>( "CrystalEnterprise.ServerGroup", 17, "Night" );
        Platform.Commit();
        IServerGroup group = Platform.Create<IServerGroup>( "CrystalEnterprise.ServerGroup", 17, "Jobs" );
        // A new server group has an empty server list before any request is made.
        Assert.Empty( Items( group.getServers() ) );
        Platform.Request( group, PropertyIds.SI_ADM_ADD_MEMBERS, a.ID, b.ID );
        Platform.Request( group, PropertyIds.SI_ADM_ADD_SUBGROUPS, Platform.Id( sub ) );
        Platform.Commit();
        IServerGroup loaded = Platform.Reload<IServerGroup>( group );
        // Servers come back in the order they were requested, a then b.
        Assert.Equal( new object[] { a.ID, b.ID }, Items( loaded.getServers() ) );
        Assert.Equal( new object[] { Platform.Id( sub ) }, Items( loaded.getSubGroups() ) );
    }

    [Fact]
    public void ProgramKeepsItsLaunchSettingsAndCredentials()
    {
        IProgram program = Platform.Create<IProgram>( "CrystalEnterprise.Program", 23 );
        // The type is set first, and ProgramInterface is then cast to the matching kind: binary
        // here, script below.
        program.ProgramType = CeProgramType_Fields.BINARY;
        IBinaryProgram binary = (IBinaryProgram)program.ProgramInterface;
        binary.File = "/bin/echo";
        binary.Args = "-n";
        // An environment entry may contain more than one '='. B=x=y is expected back whole, not
        // split.
        binary.EnvironmentVars = new[] { "A=1", "B=x=y" };
        // An empty password still counts as set: after the reload PasswordSet is true and
        // PasswordNotEmpty is false. The script's "pw" gives PasswordNotEmpty true.
        binary.Password = "";
        IProgram script = Platform.Create<IProgram>( "CrystalEnterprise.Program", 23 );
        script.ProgramType = CeProgramType_Fields.SCRIPT;
        ( (IScriptProgram)script.ProgramInterface ).Password = "pw";
        Platform.Commit();
        IBinaryProgram loaded = (IBinaryProgram)Platform.Reload<IProgram>( program ).ProgramInterface;
        // File was given as /bin/echo, and FileName is expected to return only the last part,
        // echo.
        Assert.Equal( new object[] { "echo", "-n", true, false }, new object[] { loaded.FileName, loaded.Args, loaded.PasswordSet, loaded.PasswordNotEmpty } );
        Assert.Equal( new[] { "A=1", "B=x=y" }, loaded.EnvironmentVars );
        Assert.True( ( (IScriptProgram)Platform.Reload<IProgram>( script ).ProgramInterface ).PasswordNotEmpty );
        // Zero is not a program type, so setting it throws ArgumentException.
        Assert.Throws<ArgumentException>( () => program.ProgramType = 0 );
    }

    [Fact]
    public void ProgramPolicyIsKeptOnlyOnTheProgramObjectOfFolder27()
    {
        IProgramGlobal global = Platform.Create<IProgramGlobal>( "CrystalEnterprise.Program", 27 );
        global.RunJavaAllowed = true;
        global.Password = "x";
        Platform.Commit();
        IProgramGlobal loaded = Platform.Reload<IProgramGlobal>( global );
        // Both the Java switch and the password survive the reload. RunBinaryAndScriptAllowed was
        // never set, so it throws PropertyNotFoundException rather than returning false.
        Assert.True( loaded.RunJavaAllowed && loaded.PasswordNotEmpty );
        Assert.Throws<SDKException.PropertyNotFoundException>( () => loaded.RunBinaryAndScriptAllowed );
        // The same interface on an object created with a different second argument refuses the
        // setting with UnexpectedValueException.
        IProgramGlobal elsewhere = Platform.Create<IProgramGlobal>( "CrystalEnterprise.Program", 23 );
        Assert.Throws<BusinessObjects.Enterprise.SDKRuntimeException.UnexpectedValueException>( () => elsewhere.RunJavaAllowed = true );
    }

    [Fact]
    public void ProgramInstanceGivesItsResult()
    {
        // A temporary file with known text is attached to the program object. After commit and
        // reload, ResultByteStream is expected to hold exactly those bytes and ResultMIMEType to
        // be text/plain.
        string output = Path.GetTempFileName();
        File.WriteAllText( output, "done\n" );
        IInfoObject instance = Platform.Create<IInfoObject>( "CrystalEnterprise.Program", 23 );
        instance.Files.AddFile( output, false );
        Platform.Commit();
        IProgram loaded = Platform.Reload<IProgram>( instance );
        Assert.Equal( "done\n", Encoding.ASCII.GetString( loaded.ResultByteStream ) );
        Assert.Equal( "text/plain", loaded.ResultMIMEType );
    }

    /// <summary>
    /// A runnable used by the wrapper test. It records its inputs in the static Seen because the
    /// test passes only the type name and so has no reference to the instance.
    /// </summary>
    public class Recorder : IRunnable
    {
        public static string Seen;
        /// <summary>
        /// The flag requests the program object, and Run records its Title.
        /// </summary>
        public RunFlags RunFlags { get { return RunFlags.NeedProgramInfoObject; } }
        public void Run( string id, string[] args, IEnterpriseSession session, IInfoStore infoStore, IInfoObject program )
        {
            // The format is the id, the arguments joined by commas, the title and the session's
            // user id, separated by spaces. With args a and b this gives "<id> a,b nightly
            // <userid>".
            Seen = id + " " + string.Join( ",", args ) + " " + program.Title + " " + session.SecuritySession.UserID;
        }
    }

    [Fact]
    public void ProgramWrapperRunsTheProgramObjectsClass()
    {
        IInfoObject program = Platform.Create<IInfoObject>( "CrystalEnterprise.Program", 23, "nightly" );
        Platform.Commit();
        // The token goes in as the wrapper's first argument.
        string token = Platform.Session.CreateLogonToken( 1, 1 );
        // ProgramWrapper is not public, so it is reached by name through the assembly that defines
        // IRunnable. Main takes one string array, which is why that array is wrapped in an object
        // array for Invoke. The arguments are the token, the program id, the runnable type name,
        // and then the arguments handed on to Run.
        typeof( IRunnable ).Assembly.GetType( "BusinessObjects.Enterprise.Plugin.Desktop.Program.Internal.ProgramWrapper" ).GetMethod( "Main" )
            .Invoke( null, new object[] { new[] { token, program.ID.ToString(), typeof( Recorder ).AssemblyQualifiedName, "a", "b" } } );
        // a and b reach Run as its only arguments, joined as a,b. The title is the program's, and
        // the last value is the user id the test expects for the token's session.
        Assert.Equal( program.ID + " a,b nightly 12", Recorder.Seen );
    }

    [Fact]
    public void EnterpriseAuthenticationWritesTheLogonMessageAndKeepsThePolicy()
    {
        MemoryStream message = new MemoryStream();
        // The auth plugin is looked up by the name secEnterprise. startLogin grants access and
        // writes the logon message into the stream.
        ISecurityPlugIn auth = (ISecurityPlugIn)new PluginMgr().GetPluginInterface( "secEnterprise", "auth" );
        Assert.Equal( SecurityStatus.GRANTED, auth.startLogin( "u", "p", "cms", message ) );
        // The last byte of the written message is left out before decoding. The rest decrypts to
        // the user, password and server joined by newlines.
        string text = Encoding.ASCII.GetString( message.ToArray(), 0, (int)message.Length - 1 );
        Assert.Equal( "u\np\ncms", EncryptionFactory.DefaultEncryption.decrypt( text ) );

        // The policy settings are saved on a secEnterprise object. SharedSecret is only checked
        // through SharedSecretNotEmpty after the reload, and TrustedAuthenticationEnabled, never
        // set, is expected to be false.
        IsecEnterpriseBase policy = Platform.Create<IsecEnterpriseBase>( "secEnterprise", 26 );
        policy.MaxNumberOfAttempts = 5;
        policy.MixedCaseEnforced = true;
        policy.SharedSecret = "s";
        Platform.Commit();
        IsecEnterpriseBase loaded = Platform.Reload<IsecEnterpriseBase>( policy );
        Assert.Equal( new object[] { 5, true, true, false }, new object[] { loaded.MaxNumberOfAttempts, loaded.MixedCaseEnforced,
            loaded.SharedSecretNotEmpty, loaded.TrustedAuthenticationEnabled } );
        // MinPasswordLength was never set and throws PropertyNotFound instead of giving a default.
        // A secret made only of whitespace is refused with InvalidArgumentException.
        Assert.Throws<BusinessObjects.Enterprise.SDKRuntimeException.PropertyNotFound>( () => loaded.MinPasswordLength );
        Assert.Throws<SDKException.InvalidArgumentException>( () => loaded.SharedSecret = " " );
    }
}
