// Servers and their admin plug-ins, auditing, and the destination plug-ins a job server delivers with.
using System;
using System.IO;
using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.Lib.Properties;
using BusinessObjects.Enterprise.Lib.Uri;
using BusinessObjects.Enterprise.Plugin.Admin.AuditAdmin;
using BusinessObjects.Enterprise.Plugin.Admin.CmsAdmin;
using BusinessObjects.Enterprise.Plugin.Admin.eventserveradmin;
using BusinessObjects.Enterprise.Plugin.Admin.FileServerAdmin;
using BusinessObjects.Enterprise.Plugin.Admin.jobserveradmin;
using BusinessObjects.Enterprise.Plugin.Desktop.Server;
using BusinessObjects.Enterprise.Plugin.Desktop.ServerGroup;
using BusinessObjects.Enterprise.Plugin.Destination.DiskUnmanaged;
using BusinessObjects.Enterprise.Plugin.Destination.Ftp;
using BusinessObjects.Enterprise.Plugin.Destination.Smtp;
using BusinessObjects.Enterprise.Properties.Internal;

static partial class Program
{
    /// <summary>the server's part: it registers in the CMS with its services' properties and metrics</summary>
    static IServer Server( IInfoObjects objects, string name, string kind )
    {
        // Every server is created under parent 4 with the same descriptor. Its name is the machine
        // name, a dot and the given name, so cms1 becomes "<machine>.cms1". It is marked alive,
        // enabled and expected to be running.
        IInfoObject server = Create( objects, "CrystalEnterprise.Server", name, 4 );
        server.Properties.SetProperty( PropertyIds.SI_SYSTEM_OBJECT, true );
        server.Properties.SetProperty( PropertyIds.SI_SERVER_KIND, kind );
        server.Properties.SetProperty( PropertyIds.SI_SERVER_NAME, Environment.MachineName + "." + name );
        server.Properties.SetProperty( PropertyIds.SI_SERVER_DESCRIPTOR, "127.0.0.1:6400" );
        server.Properties.SetProperty( PropertyIds.SI_SERVER_IS_ALIVE, 1 );
        server.Properties.SetProperty( PropertyIds.SI_DISABLED, false );
        server.Properties.SetProperty( PropertyIds.SI_EXPECTED_RUN_STATE, (int)ExpectedRunState.Running );
        return (IServer)server;
    }

    /// <summary>
    /// properties and metrics are flat arrays of name and value pairs: even indices are names, odd
    /// indices the values. An odd length makes the last name's value index run past the end.
    /// SI_ADMIN_SERVICES and the service's bag are reused when already present, so the CMS's
    /// APSAdmin and AuditAdmin both land under one SI_ADMIN_SERVICES.
    /// </summary>
    static void Service( IServer server, string service, object[] properties, object[] metrics )
    {
        PropertyBag top = (PropertyBag)( (IInfoObject)server ).Properties;
        PropertyBag bag = top.GetPropertyBag( "SI_ADMIN_SERVICES" ) ?? top.addItem( "SI_ADMIN_SERVICES", null, 0 ).PropertyBag;
        bag = bag.GetPropertyBag( service ) ?? bag.addItem( service, null, 0 ).PropertyBag;
        PropertyBag p = bag.addItem( "Properties", null, 0 ).PropertyBag, m = bag.addItem( "Metrics", null, 0 ).PropertyBag;
        for ( int i = 0; i < properties.Length; i += 2 )
            p.SetProperty( properties[i], properties[i + 1] );
        for ( int i = 0; i < metrics.Length; i += 2 )
            m.SetProperty( metrics[i], metrics[i + 1] );
    }

    static void Servers()
    {
        // From here on, relative paths resolve against the program's own directory.
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        IInfoObjects objects = s_store.NewInfoObjectCollection();
        // destinations
        IDestinationPlugin diskPlugin = (IDestinationPlugin)Create( objects, "CrystalEnterprise.DiskUnmanaged", "CrystalEnterprise.DiskUnmanaged", 29 );
        IDiskUnmanagedOptions disk = (IDiskUnmanagedOptions)diskPlugin.ScheduleOptions;
        disk.DestinationFiles.Add( "/srv/reports/sales.pdf" );
        disk.UserName = "writer";
        disk.Password = "w";
        IDestinationPlugin ftpPlugin = (IDestinationPlugin)Create( objects, "CrystalEnterprise.Ftp", "CrystalEnterprise.Ftp", 29 );
        IFtpOptions ftp = (IFtpOptions)ftpPlugin.ScheduleOptions;
        // These defaults are printed before any option is set, so they show what a new FTP plug-in
        // object starts with. The SMTP line below does the same.
        Console.WriteLine( "ftp defaults: port {0}, user {1}, password set {2}", ftp.Port, ftp.UserName, ftp.PasswordSet );
        ftp.ServerName = "127.0.0.1";
        ftp.Port = 2121;
        ftp.Account = "reports";
        ftp.DestinationFiles.Add( "in/sales.pdf" );
        IDestinationPlugin smtpPlugin = (IDestinationPlugin)Create( objects, "CrystalEnterprise.Smtp", "CrystalEnterprise.Smtp", 29 );
        ISmtpOptions smtp = (ISmtpOptions)smtpPlugin.ScheduleOptions;
        Console.WriteLine( "smtp defaults: port {0}, authentication {1}, password set {2}, empty {3}", smtp.Port, smtp.SmtpAuthentication, smtp.PasswordSet, smtp.PasswordEmpty );
        smtp.ServerName = "127.0.0.1";
        smtp.Port = 2525;
        smtp.SmtpAuthentication = SmtpAuthentication.Login;
        smtp.UserName = "mailer";
        smtp.Password = "m41l";
        smtp.SenderAddress = "reports@127.0.0.1";
        smtp.ToAddresses.Add( "jane@127.0.0.1" );
        smtp.CCAddresses.Add( "boss@127.0.0.1" );
        smtp.Subject = "Sales";
        smtp.Attachments.add( "application/pdf", "sales.pdf" );
        smtp.AttachmentsEnabled = true;

        // the servers: a CMS, a job server, a file server
        IServer cms = Server( objects, "cms1", "aps" );
        // The metric names are obtained from the property IDs through idToName rather than written
        // out as strings.
        Service( cms, "APSAdmin", new object[0], new object[] {
            IDHelper.idToName( PropertyIds.SI_MONITOR_CLUSTER_MEMBERS ), "cms1;cms2",
            IDHelper.idToName( PropertyIds.SI_MONITOR_JOB_COUNT_RUNNING_JOBS ), 2,
            IDHelper.idToName( PropertyIds.SI_MONITOR_USER_COUNT_EXISTING_NAMED_USERS ), 1,
            IDHelper.idToName( PropertyIds.SI_MONITOR_STATIC_APSPRODUCT_VERSION ), "12.0" } );
        Service( cms, "AuditAdmin", new object[] { "AuditLog_Dir", "/var/log/audit", "65539", false }, new object[0] );
        IServer jobs = Server( objects, "jobserver1", "jobserver" );
        // The destination list is an ObURL of class JSDL. Each JSDR record is keyed by the list's
        // current Count, so disk, FTP and SMTP become items 0, 1 and 2 in that order.
        ObURL destinations = new ObURL { ClassName = "JSDL" };
        PropertyBag list = destinations.Properties.addItem( "m_list", null, 0 ).PropertyBag;
        foreach ( string name in new[] { "CrystalEnterprise.DiskUnmanaged", "CrystalEnterprise.Ftp", "CrystalEnterprise.Smtp" } )
        {
            PropertyBag record = list.addItem( list.Count, null, 0 ).PropertyBag;
            record.SetProperty( ObURLPacker.CLASS_NAME, "JSDR" );
            record.SetProperty( "m_name", name );
        }
        // the options the job server keeps for each destination, packed, under the destination's key
        System.Collections.Generic.List<object> jobProperties = new System.Collections.Generic.List<object> { "ISPROP_IPROC_MAXJOBS", 5, "ISPROP_OPROC_TMPDIR", Path.GetTempPath() };
        foreach ( IDestinationPlugin d in new[] { diskPlugin, ftpPlugin, smtpPlugin } )
        {
            ObURL key = new ObURL { ClassName = "JSDPB" };
            key.Properties.SetProperty( "m_name", ( (IInfoObject)d ).Title );
            jobProperties.Add( key.ToString() );
            jobProperties.Add( new WireOb2Packer().pack( ( (PropertyBag)d.Properties ).GetPropertyBag( PropertyIds.SI_DEST_SCHEDULEOPTIONS ),
                IBagPacker_Fields.DEFAULT_MASK, IBagPacker_Fields.DEFAULT_MASK, false ) );
        }
        Service( jobs, "JobServerAdmin", jobProperties.ToArray(),
            new object[] { "ISPROP_IPROC_CURJOBS", 1, "ISPROP_IPROC_TOTALJOBS", 40, "ISPROP_DEST_LIST", destinations.ToString() } );
        Service( jobs, "AuditAdmin", new object[] { "AuditLog_Dir", "/var/log/audit" }, new object[0] );
        IServer frs = Server( objects, "frs1", "fileserver" );
        ObURL active = new ObURL { ClassName = "FRSFileList" };
        // The file server's active-file list is an ObURL holding one record, at index 0, with its
        // reader and writer counts.
        PropertyBag file = active.Properties.addItem( "FileList", null, 0 ).PropertyBag.addItem( 0, null, 0 ).PropertyBag;
        file.SetProperty( "Name", "frs://Input/1020/sales.pdf" );
        file.SetProperty( "NumReader", 2 );
        file.SetProperty( "NumWriter", 0 );
        // The drive is the one holding the CMS file store. Its sizes are stored as double, so the
        // free-space percentage printed later divides in floating point.
        DriveInfo drive = new DriveInfo( Path.GetPathRoot( Cms.CmsServer.Instance.FileStore ) );
        Service( frs, "FileServerAdmin", new object[] { "FRSRootDirectory", Cms.CmsServer.Instance.FileStore, "FRSMaxIdleTime", 600 },
            new object[] { "FRSHostname", Environment.MachineName, "FRSTotalDiskSpace", (double)drive.TotalSize,
                "FRSAvailableDiskSpace", (double)drive.AvailableFreeSpace, "FRSListActiveFiles", active.ToString() } );
        IServer events = Server( objects, "eventserver1", "eventserver" );
        ObURL watched = new ObURL { ClassName = "ESFileList" };
        PropertyBag watchedFile = watched.Properties.addItem( "FileEventList", null, 0 ).PropertyBag.addItem( 0, null, 0 ).PropertyBag;
        watchedFile.SetProperty( "Filename", "/in/sales.csv" );
        watchedFile.SetProperty( "LastNotifiedTime", new DateTime( 2026, 1, 2, 3, 4, 5 ) );
        Service( events, "EventServerAdmin", new object[] { "ESFilePollTime", 10 }, new object[] { "ESListFileMonitored", watched.ToString() } );
        // a server group of them
        IInfoObject group = Create( objects, "CrystalEnterprise.ServerGroup", "Batch servers", 17 );
        // The group must be committed before the membership request is added to its properties.
        // The second Commit sends that request.
        s_store.Commit( objects );
        Request( group, PropertyIds.SI_ADM_ADD_MEMBERS, ( (IInfoObject)jobs ).ID, ( (IInfoObject)frs ).ID );
        s_store.Commit( objects );
        Console.WriteLine( "server group Batch servers: servers" + Ids( ( (IServerGroup)Load( group.ID ) ).getServers() ) );

        // the servers, as the CMS gives them back
        foreach ( IServer s in new[] { cms, jobs, frs } )
        {
            IServer server = (IServer)Load( ( (IInfoObject)s ).ID );
            Console.WriteLine( "server {0} ({1}, {2} at {3}): alive {4}, enabled {5}, admin {6}", server.Name, server.ServerKind, server.ServerName,
                server.ServerDescriptor, server.Alive, server.Enabled, server.ServerAdmin.GetType().Name );
        }
        ICmsAdmin cmsAdmin = (ICmsAdmin)( (IServer)Load( ( (IInfoObject)cms ).ID ) ).ServerAdmin;
        Console.WriteLine( "cms: cluster {0}, running jobs {1}, named users {2}, version {3}", string.Join( "+", cmsAdmin.ClusterMembers ),
            cmsAdmin.RunningJobs, cmsAdmin.UserExistingNamedUsers, cmsAdmin.CmsProductVersion );
        // FailedJobs is not among the metrics written for APSAdmin, so its read is handed to
        // Refused.
        Refused( "cms failed jobs (not reported)", () => Console.Write( cmsAdmin.FailedJobs ) );
        IFileServerAdmin frsAdmin = (IFileServerAdmin)( (IServer)Load( ( (IInfoObject)frs ).ID ) ).ServerAdmin;
        Console.WriteLine( "file server: root {0}, idle {1} s, {2:0.0}% of the disk free", frsAdmin.RootDirectory, frsAdmin.MaxIdleTime, 100 * frsAdmin.AvailableDiskSpace / frsAdmin.TotalDiskSpace );
        foreach ( IFRSAdminFile f in frsAdmin.ListActiveFiles )
            Console.WriteLine( "  active file {0}: {1} readers, {2} writers", f.Filename, f.Readers, f.Writers );
        // Root and idle time are changed on the admin and committed through commit(). Loading the
        // server again shows what was stored; the event server and job server changes below follow
        // the same pattern.
        frsAdmin.RootDirectory = Path.Combine( Cms.CmsServer.Instance.FileStore, "frs" );
        frsAdmin.MaxIdleTimeUpdate = 900;
        frsAdmin.commit();
        frsAdmin = (IFileServerAdmin)( (IServer)Load( ( (IInfoObject)frs ).ID ) ).ServerAdmin;
        Console.WriteLine( "file server after the change: root {0}, idle {1} s", frsAdmin.RootDirectory, frsAdmin.MaxIdleTime );
        IEventServerAdmin eventAdmin = (IEventServerAdmin)( (IServer)Load( ( (IInfoObject)events ).ID ) ).ServerAdmin;
        foreach ( IEventServerAdminFile f in eventAdmin.ListFileMonitored )
            Console.WriteLine( "event server: polls every {0} s, watches {1} (last notified {2:s})", eventAdmin.FilePollTime, f.Filename, f.LastNotifiedTime );
        eventAdmin.FilePollTime = 5;
        eventAdmin.commit();
        eventAdmin = (IEventServerAdmin)( (IServer)Load( ( (IInfoObject)events ).ID ) ).ServerAdmin;
        Console.WriteLine( "event server after the change: polls every {0} s", eventAdmin.FilePollTime );
        IJobServerAdmin jobAdmin = (IJobServerAdmin)( (IServer)Load( ( (IInfoObject)jobs ).ID ) ).ServerAdmin;
        Console.WriteLine( "job server: max jobs {0}, current {1}, total {2}", jobAdmin.MaxJobs, jobAdmin.CurrentJobs, jobAdmin.TotalJobs );
        foreach ( IJobServerDestination d in jobAdmin.getDestinations( s_store ) )
            Console.WriteLine( "  destination {0}: {1}, enabled {2}", d.Name, Describe( d.PluginInterface ), d.Enabled );
        // the job server's settings and its FTP destination, changed and committed, are what the next read gives
        jobAdmin.MaxJobs = 8;
        jobAdmin.TempDir = Path.Combine( Path.GetTempPath(), "jobs" );
        // Index 1 is the second record of the m_list built above, which is the FTP entry; that is
        // why its options are cast to IFtpOptions.
        IJobServerDestination ftpDestination = jobAdmin.getDestinations( s_store )[1];
        ( (IFtpOptions)ftpDestination.PluginInterface ).Port = 990;
        ftpDestination.Enabled = true;
        jobAdmin.commit();
        jobAdmin = (IJobServerAdmin)( (IServer)Load( ( (IInfoObject)jobs ).ID ) ).ServerAdmin;
        ftpDestination = jobAdmin.getDestinations( s_store )[1];
        Console.WriteLine( "job server after the change: max jobs {0}, temp {1}, destination {2}: {3}, enabled {4}", jobAdmin.MaxJobs, jobAdmin.TempDir,
            ftpDestination.Name, Describe( ftpDestination.PluginInterface ), ftpDestination.Enabled );

        // auditing, per server kind: a switch set and committed is what the next read gives
        IServer loadedCms = (IServer)Load( ( (IInfoObject)cms ).ID );
        IAuditAdmin audit = loadedCms.AuditAdmin;
        ICmsAuditAdmin cmsAudit = (ICmsAuditAdmin)audit.ServerAuditAdmin;
        Console.Write( "cms audit: log dir {0}, logon failed audited {1}", audit.LogDir, cmsAudit.LogonFailed );
        cmsAudit.LogonFailed = true;
        audit.Commit();
        // This read goes through the same loaded server object again, not a new Load, after the
        // audit admin's Commit.
        Console.WriteLine( ", after the change {0}", ( (ICmsAuditAdmin)loadedCms.AuditAdmin.ServerAuditAdmin ).LogonFailed );
        IJobServerAuditAdmin jobAudit = (IJobServerAuditAdmin)( (IServer)Load( ( (IInfoObject)jobs ).ID ) ).AuditAdmin.ServerAuditAdmin;
        // No job-succeeded switch was written among the job server's AuditAdmin properties, so
        // reading it is handed to Refused.
        Refused( "job server audit of succeeded jobs (never set)", () => Console.Write( jobAudit.JobSucceeded ) );

        // server operations: the expected run state is committed for the CMS to act on
        IInfoObjects found = s_store.Query( "SELECT * FROM CI_SYSTEMOBJECTS WHERE SI_ID=" + ( (IInfoObject)frs ).ID );
        IServer stopped = (IServer)found[0];
        Console.Write( "file server stop: {0}", stopped.ManageOperation( ServerOperation.Stop, 30, "Administrator", "" ) );
        stopped.Enabled = false;
        s_store.Commit( found );
        IInfoObject reloaded = Load( ( (IInfoObject)frs ).ID );
        Console.WriteLine( ", expected run state {0}, enabled {1}", (ExpectedRunState)reloaded.Properties.GetProperty( PropertyIds.SI_EXPECTED_RUN_STATE ).Value,
            ( (IServer)reloaded ).Enabled );
    }

    /// <summary>
    /// The options are told apart by type: SMTP first, then FTP. Anything else is cast to the disk
    /// options, and a different type would throw InvalidCastException there. Only the first entry
    /// of each list is printed.
    /// </summary>
    static string Describe( object options )
    {
        if ( options is ISmtpOptions )
        {
            ISmtpOptions o = (ISmtpOptions)options;
            return string.Format( "smtp {0}:{1} {2} as {3} (password set {4}), from {5} to {6} cc {7}, \"{8}\", attachment {9} ({10})", o.ServerName, o.Port,
                o.SmtpAuthentication, o.UserName, !o.PasswordEmpty, o.SenderAddress, o.ToAddresses[0], o.CCAddresses[0], o.Subject,
                ( (IAttachment)o.Attachments[0] ).EmbedName, o.AttachmentsEnabled );
        }
        if ( options is IFtpOptions )
        {
            IFtpOptions o = (IFtpOptions)options;
            return string.Format( "ftp {0}:{1} as {2} account {3}, files {4}", o.ServerName, o.Port, o.UserName, o.Account, o.DestinationFiles[0] );
        }
        IDiskUnmanagedOptions disk = (IDiskUnmanagedOptions)options;
        return string.Format( "disk as {0} (password set {1}), files {2}", disk.UserName, disk.PasswordSet, disk.DestinationFiles[0] );
    }
}
