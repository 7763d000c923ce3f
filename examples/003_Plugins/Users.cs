// Users, groups, programs and the secEnterprise plug-in, as the platform and its job server use them.
using System;
using System.Diagnostics;
using System.IO;
using BusinessObjects.Enterprise.Framework;
using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.Plugin.Authentication.Enterprise;
using BusinessObjects.Enterprise.Plugin.Desktop.Program;
using BusinessObjects.Enterprise.Plugin.Desktop.User;
using BusinessObjects.Enterprise.Plugin.Desktop.UserGroup;
using BusinessObjects.Enterprise.Properties.Internal;
using BusinessObjects.Enterprise.Security.Internal;

static partial class Program
{
    /// <summary>
    /// Ids does one Load per ID and prefixes each title with a space. An empty set gives an empty
    /// string, and the result can follow a label directly. Convert.ToInt32 accepts IDs boxed as
    /// numbers or as numeric strings.
    /// </summary>
    static string Ids( System.Collections.IEnumerable ids )
    {
        string s = "";
        foreach ( object id in ids )
            s += " " + Load( Convert.ToInt32( id ) ).Title;
        return s;
    }

    /// <summary>
    /// Refused catches every exception and prints its type name, so a refused step never stops the
    /// run.
    /// </summary>
    static void Refused( string what, Action action )
    {
        try
        {
            action();
            Console.WriteLine( what + ": taken" );
        }
        catch ( Exception e )
        {
            Console.WriteLine( what + ": refused (" + e.GetType().Name + ")" );
        }
    }

    static void UsersAndPrograms()
    {
        IInfoObjects objects = s_store.NewInfoObjectCollection();
        // the authentication plug-ins installed in the CMS: secEnterprise (with its policy) and an LDAP one
        IsecEnterpriseBase policy = (IsecEnterpriseBase)Create( objects, "secEnterprise", "secEnterprise", 26 );
        policy.MinPasswordLength = 6;
        policy.MinPasswordLengthEnforced = true;
        policy.MaxNumberOfAttempts = 3;
        policy.TrustedAuthenticationEnabled = true;
        policy.SharedSecret = "trusted-secret";
        Create( objects, "secLDAP", "LDAP", 26 );
        // The authentication plug-ins are committed before the user whose secLDAP alias refers to
        // one of them.
        s_store.Commit( objects );
        // user
        IUser user = (IUser)Create( objects, "CrystalEnterprise.User", "jdoe", 19 );
        user.FullName = "Jane Doe";
        user.EmailAddress = "jane@127.0.0.1";
        user.Connection = Connection.Named;
        user.NewPassword = "s3cret";
        user.SetProfileString( "theme", "dark" );
        user.Aliases.addExisting( "secLDAP:jdoe", "secLDAP:cn=jdoe,o=corp", false );
        Refused( "alias secEnterprise:jdoe", () => user.Aliases.addNew( "secEnterprise:jdoe", false ) );
        Refused( "alias secWinAD:jdoe (plug-in not installed)", () => user.Aliases.addExisting( "secWinAD:jdoe", "secWinAD:S-1-5", false ) );
        s_store.Commit( objects );
        // groups: jdoe in Sales, Sales EMEA under Sales
        IInfoObject sales = Create( objects, "CrystalEnterprise.UserGroup", "Sales", 20 );
        Request( sales, PropertyIds.SI_ADM_ADD_MEMBERS, ( (IInfoObject)user ).ID );
        ( (IUserGroup)sales ).getAliases().addNew( "secLDAP:sales", false );
        // The same alias is added a second time, and a null return prints as "null".
        Console.WriteLine( "second alias secLDAP:sales: " + ( ( (IUserGroup)sales ).getAliases().addNew( "secLDAP:sales", false ) ?? (object)"null" ) );
        s_store.Commit( objects );
        IInfoObject emea = Create( objects, "CrystalEnterprise.UserGroup", "Sales EMEA", 20 );
        Request( emea, PropertyIds.SI_ADM_ADD_PARENTS, sales.ID );
        s_store.Commit( objects );

        // The user is queried into a collection because Commit takes one, and the password change
        // below is committed through it.
        IInfoObjects found = s_store.Query( "SELECT * FROM CI_SYSTEMOBJECTS WHERE SI_ID=" + ( (IInfoObject)user ).ID );
        IUser jdoe = (IUser)found[0];
        Console.WriteLine( "user {0} <{1}>, {2}, must change password {3}, theme {4}, groups:{5}", jdoe.FullName, jdoe.EmailAddress,
            jdoe.Connection, jdoe.PasswordToChangeAtNextLogon, jdoe.GetProfileString( "theme" ), Ids( jdoe.Groups ) );
        foreach ( IUserAlias alias in jdoe.Aliases )
            Console.WriteLine( "  alias {0} = {1} by {2}", alias.Name, alias.ID, alias.Authentication );
        IUserGroup loadedSales = (IUserGroup)Load( sales.ID );
        Console.WriteLine( "group Sales: users{0}; sub-groups{1}; aliases {2}", Ids( loadedSales.getUsers() ), Ids( loadedSales.getSubGroups() ),
            loadedSales.getAliases().Count );
        Console.WriteLine( "group Sales EMEA: parent groups" + Ids( ( (IUserGroup)Load( emea.ID ) ).getParentGroups() ) );
        Refused( "logon jdoe with s3cret", () => Factory.GetSessionMgr().Logon( "jdoe", "s3cret", "localhost", "secEnterprise" ) );
        jdoe.ChangePassword( "s3cret", "n3w-pass" );
        s_store.Commit( found );
        Refused( "logon jdoe with s3cret after the change", () => Factory.GetSessionMgr().Logon( "jdoe", "s3cret", "localhost", "secEnterprise" ) );
        Refused( "logon jdoe with n3w-pass", () => Factory.GetSessionMgr().Logon( "jdoe", "n3w-pass", "localhost", "secEnterprise" ) );

        // secEnterprise: the logon message, the policy
        MemoryStream message = new MemoryStream();
        ISecurityPlugIn auth = (ISecurityPlugIn)new PluginMgr().GetPluginInterface( "secEnterprise", "auth" );
        // Arguments are evaluated left to right, so startLogin has filled the stream before its
        // length and last byte are read. An empty stream would make the last-byte index -1 and
        // throw.
        Console.WriteLine( "logon message: status {0}, {1} bytes ending in 0: {2}", auth.startLogin( "jdoe", "n3w-pass", "localhost", message ),
            message.Length, message.ToArray()[message.Length - 1] == 0 );
        IsecEnterpriseBase loadedPolicy = (IsecEnterpriseBase)Load( ( (IInfoObject)policy ).ID );
        Console.WriteLine( "password policy: min length {0} (enforced {1}), max attempts {2}, trusted {3}, shared secret set {4}",
            loadedPolicy.MinPasswordLength, loadedPolicy.MinPasswordLengthEnforced, loadedPolicy.MaxNumberOfAttempts,
            loadedPolicy.TrustedAuthenticationEnabled, loadedPolicy.SharedSecretNotEmpty );
        // The policy above never sets a maximum password age.
        Refused( "max password age never set", () => Console.Write( loadedPolicy.MaxPasswordAge ) );

        Programs();
    }
}
