/*
 * Checks the server admin plugins and the destination plugins against committed info objects. The
 * Server helper builds a server object whose admin service carries a nested Properties bag and
 * Metrics bag, commits it and returns it reloaded as IServer. List turns records into the URL
 * string that some metrics hold as their value. Each test reads settings and metrics through a
 * typed admin interface, changes some of them, calls commit, and then reads them back through a
 * freshly reloaded server, so the values checked are the ones that were stored.
 */
using System;
using System.Collections;
using BusinessObjects.Enterprise.Exception;
using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.Lib.Properties;
using BusinessObjects.Enterprise.Lib.Uri;
using BusinessObjects.Enterprise.Plugin.Admin.AuditAdmin;
using BusinessObjects.Enterprise.Plugin.Admin.CmsAdmin;
using BusinessObjects.Enterprise.Plugin.Admin.eventserveradmin;
using BusinessObjects.Enterprise.Plugin.Admin.FileServerAdmin;
using BusinessObjects.Enterprise.Plugin.Admin.jobserveradmin;
using BusinessObjects.Enterprise.Plugin.Desktop.Server;
using BusinessObjects.Enterprise.Plugin.Destination.DiskUnmanaged;
using BusinessObjects.Enterprise.Plugin.Destination.Ftp;
using BusinessObjects.Enterprise.Plugin.Destination.Smtp;
using BusinessObjects.Enterprise.Properties.Internal;
using Xunit;

public class ServerPluginTests
{
    /// <summary>the server's part: it registers in the CMS with a service's properties and metrics</summary>
    static IServer Server( string kind, string service, object[] properties, object[] metrics )
    {
        // The title is the kind followed by a new GUID in "N" format (32 hex digits, no hyphens),
        // so repeated calls with the same kind create distinct objects. The three flags set next
        // mark the object as a system server of that kind that is expected to be running.
        IInfoObject server = Platform.Create<IInfoObject>( "CrystalEnterprise.Server", 4, kind + Guid.NewGuid().ToString( "N" ) );
        server.Properties.SetProperty( PropertyIds.SI_SYSTEM_OBJECT, true );
        server.Properties.SetProperty( PropertyIds.SI_SERVER_KIND, kind );
        server.Properties.SetProperty( PropertyIds.SI_EXPECTED_RUN_STATE, (int)ExpectedRunState.Running );
        // Builds the nesting SI_ADMIN_SERVICES, then the service name, and keeps the innermost
        // bag. The Properties and Metrics bags below are created inside it, and that is where the
        // admin plugin of the given service reads its settings and metrics.
        PropertyBag bag = ( (PropertyBag)server.Properties ).addItem( "SI_ADMIN_SERVICES", null, 0 ).PropertyBag.addItem( service, null, 0 ).PropertyBag;
        PropertyBag p = bag.addItem( "Properties", null, 0 ).PropertyBag, m = bag.addItem( "Metrics", null, 0 ).PropertyBag;
        // Both arrays are flat name/value pairs read two at a time, so {"FRSRootDirectory",
        // "/frs"} sets one property. An odd-length array makes the loop read past the end and
        // throw IndexOutOfRangeException. An empty array sets nothing.
        for ( int i = 0; i < properties.Length; i += 2 )
            p.SetProperty( properties[i], properties[i + 1] );
        for ( int i = 0; i < metrics.Length; i += 2 )
            m.SetProperty( metrics[i], metrics[i + 1] );
        // The commit comes before the reload, so the returned IServer is the server as stored,
        // with the admin bags as the plugins will see them.
        Platform.Commit();
        return Platform.Reload<IServer>( server );
    }

    /// <summary>
    /// Serializes a list as the string form of an ObURL of the given class. The named list bag gets
    /// one child bag per record, keyed 0, 1, 2 and so on, because each key is the list's count at
    /// the moment the record is added. Each record is a flat name/value array like those passed to
    /// Server. With no records the list bag is still created, but it is empty.
    /// </summary>
    static string List( string className, string listName, params object[][] records )
    {
        ObURL url = new ObURL { ClassName = className };
        PropertyBag list = url.Properties.addItem( listName, null, 0 ).PropertyBag;
        foreach ( object[] record in records )
        {
            PropertyBag r = list.addItem( list.Count, null, 0 ).PropertyBag;
            for ( int i = 0; i < record.Length; i += 2 )
                r.SetProperty( record[i], record[i + 1] );
        }
        return url.ToString();
    }

    [Fact]
    public void ServerGivesItsFactsOperationsAndTheAdminPluginOfItsKind()
    {
        // With no properties or metrics set, the test expects a fresh server to report its kind,
        // Enabled true and Alive false.
        IServer server = Server( "fileserver", "FileServerAdmin", new object[0], new object[0] );
        Assert.Equal( new object[] { "fileserver", true, false }, new object[] { server.ServerKind, server.Enabled, server.Alive } );
        // ManageOperation reports success and is expected to record the request by switching
        // SI_EXPECTED_RUN_STATE from Running to Restart, which the next line reads straight from
        // the property bag.
        Assert.True( server.ManageOperation( ServerOperation.Restart, 10, "Administrator", "" ) );
        Assert.Equal( ExpectedRunState.Restart, ( (IInfoObject)server ).Properties.GetProperty( PropertyIds.SI_EXPECTED_RUN_STATE ).Value );
        // The kind fileserver with the service FileServerAdmin yields the file-server admin
        // interface.
        Assert.IsAssignableFrom<IFileServerAdmin>( server.ServerAdmin );
        Assert.NotNull( server.ServerGeneralAdmin );
    }

    [Fact]
    public void CmsAdminGivesTheCmsMetrics()
    {
        // Metric names come from IDHelper.idToName, so they match the names the admin looks up by
        // id. The cluster members are stored as one semicolon-joined string, "a;b", and are
        // expected back as two entries.
        ICmsAdmin admin = (ICmsAdmin)Server( "aps", "APSAdmin", new object[0], new object[] {
            IDHelper.idToName( PropertyIds.SI_MONITOR_CLUSTER_MEMBERS ), "a;b", IDHelper.idToName( PropertyIds.SI_MONITOR_JOB_COUNT_PENDING_JOBS ), 7 } ).ServerAdmin;
        Assert.Equal( new[] { "a", "b" }, admin.ClusterMembers );
        Assert.Equal( 7, admin.PendingJobs );
        // UserTokenConnections was never stored, so reading it must throw
        // PropertyNotFoundException instead of giving a default value.
        Assert.Throws<SDKException.PropertyNotFoundException>( () => admin.UserTokenConnections );
    }

    [Fact]
    public void FileServerAdminGivesItsSettingsAndActiveFilesAndSavesItsSettings()
    {
        // FRSRootDirectory goes in the Properties bag. The active-file list is a metric holding a
        // List string with one record: name a.rpt, one reader, two writers.
        IServer server = Server( "fileserver", "FileServerAdmin", new object[] { "FRSRootDirectory", "/frs" },
            new object[] { "FRSListActiveFiles", List( "FRSFileList", "FileList", new object[] { "Name", "a.rpt", "NumReader", 1, "NumWriter", 2 } ) } );
        IFileServerAdmin admin = (IFileServerAdmin)server.ServerAdmin;
        Assert.Equal( "/frs", admin.RootDirectory );
        IFRSAdminFile file = Assert.Single( admin.ListActiveFiles );
        Assert.Equal( new object[] { "a.rpt", 1, 2 }, new object[] { file.Filename, file.Readers, file.Writers } );
        // Settings are written through the admin object and reach the store only on commit().
        // MaxIdleTime is set through MaxIdleTimeUpdate and read back through MaxIdleTime, as the
        // assertion on the reloaded copy shows.
        admin.RootDirectory = "/other";
        admin.MaxIdleTimeUpdate = 900;
        admin.commit();
        IFileServerAdmin saved = (IFileServerAdmin)Platform.Reload<IServer>( server ).ServerAdmin;
        Assert.Equal( new object[] { "/other", 900 }, new object[] { saved.RootDirectory, saved.MaxIdleTime } );
    }

    [Fact]
    public void EventServerAdminGivesTheFilesItWatches()
    {
        // The timestamp is put into the monitored-file list and must come back equal through
        // LastNotifiedTime.
        DateTime seen = new DateTime( 2026, 1, 2, 3, 4, 5 );
        // ESFilePollTime is a property, so FilePollTime can be changed and committed. The
        // monitored files come from the ESListFileMonitored metric.
        IServer server = Server( "eventserver", "EventServerAdmin", new object[] { "ESFilePollTime", 10 },
            new object[] { "ESListFileMonitored", List( "ESFileList", "FileEventList", new object[] { "Filename", "/in/a.csv", "LastNotifiedTime", seen } ) } );
        IEventServerAdmin admin = (IEventServerAdmin)server.ServerAdmin;
        IEventServerAdminFile file = Assert.Single( admin.ListFileMonitored );
        Assert.Equal( new object[] { "/in/a.csv", seen, 10 }, new object[] { file.Filename, file.LastNotifiedTime, admin.FilePollTime } );

        admin.FilePollTime = 5;
        admin.commit();
        Assert.Equal( 5, ( (IEventServerAdmin)Platform.Reload<IServer>( server ).ServerAdmin ).FilePollTime );
    }

    [Fact]
    public void JobServerAdminGivesItsDestinationsWithTheOptionsItKeepsAndSavesWhatIsChanged()
    {
        // A scratch SMTP destination plugin is created only to get a real schedule-options bag
        // with Subject set. Its bag is packed below into the string form the job server keeps.
        IDestinationPlugin smtp = Platform.Create<IDestinationPlugin>( "CrystalEnterprise.Smtp", 29, "CrystalEnterprise.Smtp" );
        ( (ISmtpOptions)smtp.ScheduleOptions ).Subject = "Sales";
        // The property holding a destination's options is named by the string form of a JSDPB URL
        // whose m_name is the plugin's name. The destination record in the metric below carries
        // the same m_name.
        ObURL key = new ObURL { ClassName = "JSDPB" };
        key.Properties.SetProperty( "m_name", "CrystalEnterprise.Smtp" );
        // WireOb2Packer turns the options bag into a string using the default masks. That string
        // is the property value paired with the key above.
        string options = (string)new WireOb2Packer().pack( ( (PropertyBag)smtp.Properties ).GetPropertyBag( PropertyIds.SI_DEST_SCHEDULEOPTIONS ), IBagPacker_Fields.DEFAULT_MASK, IBagPacker_Fields.DEFAULT_MASK, false );
        // The ISPROP_DEST_LIST metric lists one JSDR record naming the SMTP plugin. Together with
        // the packed options, this is what getDestinations is expected to turn into a single
        // destination.
        IServer server = Server( "jobserver", "JobServerAdmin", new object[] { key.ToString(), options }, new object[] {
            "ISPROP_DEST_LIST", List( "JSDL", "m_list", new object[] { ObURLPacker.CLASS_NAME, "JSDR", "m_name", "CrystalEnterprise.Smtp" } ) } );
        IJobServerAdmin admin = (IJobServerAdmin)server.ServerAdmin;
        IJobServerDestination destination = Assert.Single( admin.getDestinations( Platform.Store ) );
        Assert.Equal( "CrystalEnterprise.Smtp", destination.Name );
        // PluginInterface gives the options unpacked from the stored string, so Subject reads
        // "Sales". The test expects Enabled to be false for a destination set up this way.
        ISmtpOptions smtpOptions = (ISmtpOptions)destination.PluginInterface;
        Assert.Equal( "Sales", smtpOptions.Subject );
        Assert.False( destination.Enabled );

        // Changes to the destination's options, its Enabled flag and the admin's own settings are
        // all expected to be saved by the single commit() on the admin.
        smtpOptions.Subject = "Sales Q2";
        destination.Enabled = true;
        admin.MaxJobs = 8;
        admin.TempDir = "/scratch";
        admin.commit();
        IJobServerAdmin saved = (IJobServerAdmin)Platform.Reload<IServer>( server ).ServerAdmin;
        IJobServerDestination savedDestination = Assert.Single( saved.getDestinations( Platform.Store ) );
        Assert.Equal( new object[] { 8, "/scratch", "Sales Q2", true },
            new object[] { saved.MaxJobs, saved.TempDir, ( (ISmtpOptions)savedDestination.PluginInterface ).Subject, savedDestination.Enabled } );
    }

    [Fact]
    public void AuditSwitchOfAServerKindIsKeptOnCommit()
    {
        // The working directory is set to the test assembly's folder, so any relative path
        // resolved while the audit admin loads points there rather than at the runner's directory.
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        // The service name AuditAdmin places AuditLog_Dir in that service's Properties bag, which
        // is where LogDir is read from.
        IServer server = Server( "eventserver", "AuditAdmin", new object[] { "AuditLog_Dir", "/log" }, new object[0] );
        IAuditAdmin audit = server.AuditAdmin;
        // For an eventserver the per-kind audit admin is the event-server one. Its EventTrigger
        // switch is absent at first, so reading it throws until it is set.
        IEventServerAuditAdmin events = (IEventServerAuditAdmin)audit.ServerAuditAdmin;
        Assert.Throws<SDKException.PropertyNotFoundException>( () => events.EventTrigger );
        events.EventTrigger = true;
        // The commit on the audit admin is expected to store the switch, so a new AuditAdmin taken
        // from the same server reads it as true.
        audit.Commit();
        Assert.True( ( (IEventServerAuditAdmin)server.AuditAdmin.ServerAuditAdmin ).EventTrigger );
        Assert.Equal( "/log", audit.LogDir );
    }

    [Fact]
    public void DestinationOptionsHaveDefaultsAndKeepWhatIsSet()
    {
        // Destination plugins are created without a server. Values are set and defaults checked on
        // all three, everything is committed together, and each plugin is then read back from a
        // reload.
        IDestinationPlugin disk = Platform.Create<IDestinationPlugin>( "CrystalEnterprise.DiskUnmanaged", 29 );
        ( (IDiskUnmanagedOptions)disk.ScheduleOptions ).DestinationFiles.Add( "/out/a.pdf" );
        ( (IDiskUnmanagedOptions)disk.ScheduleOptions ).Password = "pw";
        // The FTP defaults checked are port 21, user Anonymous, and a password that counts as set
        // yet not empty.
        IDestinationPlugin ftp = Platform.Create<IDestinationPlugin>( "WeltaRen.Ftp", 29 );
        IFtpOptions ftpOptions = (IFtpOptions)ftp.ScheduleOptions;
        Assert.Equal( new object[] { 21, "Anonymous", true, false }, new object[] { ftpOptions.Port, ftpOptions.UserName, ftpOptions.PasswordSet, ftpOptions.PasswordEmpty } );
        ftpOptions.Account = "acct";
        // The SMTP defaults checked are port 25, no authentication, and a password that counts as
        // empty.
        IDestinationPlugin smtp = Platform.Create<IDestinationPlugin>( "CrystalEnterprise.Smtp", 29 );
        ISmtpOptions smtpOptions = (ISmtpOptions)smtp.ScheduleOptions;
        Assert.Equal( new object[] { 25, SmtpAuthentication.None, true }, new object[] { smtpOptions.Port, smtpOptions.SmtpAuthentication, smtpOptions.PasswordEmpty } );
        smtpOptions.SmtpAuthentication = SmtpAuthentication.Plain;
        smtpOptions.ToAddresses.Add( "a@127.0.0.1" );
        // add takes the MIME type first and the embedded name second, and the reloaded attachment
        // is checked by EmbedName.
        smtpOptions.Attachments.add( "text/plain", "a.txt" );
        Platform.Commit();
        IDiskUnmanagedOptions loadedDisk = (IDiskUnmanagedOptions)Platform.Reload<IDestinationPlugin>( disk ).ScheduleOptions;
        // The disk password set before the commit shows as not empty after the reload.
        Assert.Equal( new object[] { "/out/a.pdf", false }, new object[] { loadedDisk.DestinationFiles[0], loadedDisk.PasswordEmpty } );
        // The raw options bag is read to check that SI_CRED_KEY does not hold the password exactly
        // as it was given.
        PropertyBag stored = ( (PropertyBag)Platform.Reload<IDestinationPlugin>( disk ).Properties ).GetPropertyBag( PropertyIds.SI_DEST_SCHEDULEOPTIONS );
        Assert.NotEqual( "pw", stored.GetString( PropertyIds.SI_CRED_KEY ) );
        Assert.Equal( "acct", ( (IFtpOptions)Platform.Reload<IDestinationPlugin>( ftp ).ScheduleOptions ).Account );
        ISmtpOptions loadedSmtp = (ISmtpOptions)Platform.Reload<IDestinationPlugin>( smtp ).ScheduleOptions;
        Assert.Equal( new object[] { SmtpAuthentication.Plain, "a@127.0.0.1", "a.txt" },
            new object[] { loadedSmtp.SmtpAuthentication, loadedSmtp.ToAddresses[0], ( (IAttachment)loadedSmtp.Attachments[0] ).EmbedName } );
    }
}
