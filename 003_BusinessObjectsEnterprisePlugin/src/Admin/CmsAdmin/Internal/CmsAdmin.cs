/*
 * Read-only monitoring view of a CMS server: initialize wraps the "APSAdmin" service admin. Every
 * property turns a PropertyIds constant into a metric name with IDHelper.idToName and reads it
 * with getIntMetric or getStringMetric. The values cover job counts, license counts, user and
 * connection counts, database and build details, and the list of cluster members. No property has
 * a setter.
 */
namespace BusinessObjects.Enterprise.Plugin.Admin.CmsAdmin.Internal
{
   using System;
   using Admin = BusinessObjects.Enterprise.Admin;
   using Infostore = BusinessObjects.Enterprise.Infostore;
   using LibPropertiesIDHelper = BusinessObjects.Enterprise.Lib.Properties.IDHelper;
   using Plugin = BusinessObjects.Enterprise.Plugin;
   using PropertyIDs = BusinessObjects.Enterprise.Properties.Internal.PropertyIds;
   using ExceptionSDK = BusinessObjects.Enterprise.Exception.SDKException;

   internal sealed class CmsAdmin
      : Admin.Internal.Administrator
      , ICmsAdmin
      , Plugin.Desktop.Server.IServerAdmin
   {
      /// <summary>
      /// Separator between member names in the cluster members metric, used by ClusterMembers.
      /// </summary>
      private const char s_clusterMemberSeparator = ';';

# region Constructor

      internal CmsAdmin()
      {
      }

# endregion

# region Administrator implementation

      /// <summary>
      /// Base initialization comes first, then the "APSAdmin" service admin is set up.
      /// </summary>
      public override void initialize(
         string name,
         object admin,
         string uri,
         Infostore.IInfoObject serverObj)
      {
         base.initialize(name, admin, uri, serverObj);
         initServiceAdmin("APSAdmin");
      }

# endregion

# region ICmsAdmin implementation

      /// <summary>
      /// Splits the cluster members metric into one string per member.
      /// </summary>
      public string[] ClusterMembers
      {
         get
         {
            // The metric name comes from converting the SI_MONITOR_CLUSTER_MEMBERS ID with
            // idToName, the same lookup every getter here uses.
            String members = getStringMetric(
                  LibPropertiesIDHelper.idToName(PropertyIDs.SI_MONITOR_CLUSTER_MEMBERS));

            // A null metric is reported as PropertyNotFoundException; the string getters further
            // down return a null value as it is, without this check.
            if (members == null)
            {
               throw new ExceptionSDK.PropertyNotFoundException("SI_MONITOR_CLUSTER_MEMBERS");
            }
            // Empty segments are kept: "a;b" gives ["a", "b"], "a;;b" gives ["a", "", "b"], and an
            // empty metric gives one empty string.
            return members.Split(new Char[] { s_clusterMemberSeparator });
         }
      }

      /// <summary>
      /// The five job getters differ only in the PropertyIds constant whose name is looked up; all
      /// of them use getIntMetric.
      /// </summary>
      public int FailedJobs
      {
         get
         {
            return getIntMetric(LibPropertiesIDHelper.idToName(
                   PropertyIDs.SI_MONITOR_JOB_COUNT_FAILED_JOBS));
         }
      }

      public int PendingJobs
      {
         get
         {
            return getIntMetric(LibPropertiesIDHelper.idToName(
                   PropertyIDs.SI_MONITOR_JOB_COUNT_PENDING_JOBS));
         }
      }

      public int RunningJobs
      {
         get
         {
            return getIntMetric(LibPropertiesIDHelper.idToName(
                   PropertyIDs.SI_MONITOR_JOB_COUNT_RUNNING_JOBS));
         }
      }

      public int SuccessJobs
      {
         get
         {
            return getIntMetric(LibPropertiesIDHelper.idToName(
                   PropertyIDs.SI_MONITOR_JOB_COUNT_SUCCESS_JOBS));
         }
      }

      public int WaitingJobs
      {
         get
         {
            return getIntMetric(LibPropertiesIDHelper.idToName(
                   PropertyIDs.SI_MONITOR_JOB_COUNT_WAITING_JOBS));
         }
      }

      /// <summary>
      /// Counts for concurrent, named-user and processor licensing, read the same way.
      /// </summary>
      public int LicensesConcurrent
      {
         get
         {
            return getIntMetric(LibPropertiesIDHelper.idToName(
                   PropertyIDs.SI_MONITOR_LICENSES_CONCURRENT));
         }
      }

      public int LicensesNamedUsers
      {
         get
         {
            return getIntMetric(LibPropertiesIDHelper.idToName(
                   PropertyIDs.SI_MONITOR_LICENSES_NAMED_USERS));
         }
      }

      public int LicensesProcessors
      {
         get
         {
            return getIntMetric(LibPropertiesIDHelper.idToName(
                   PropertyIDs.SI_MONITOR_LICENSES_PROCESSORS));
         }
      }

      /// <summary>
      /// The Cms* string getters read static metrics whose PropertyIds names carry the APS prefix,
      /// and they pass a null from getStringMetric through unchanged.
      /// </summary>
      public String CmsDatabaseBuildDate
      {
         get
         {
            return getStringMetric(LibPropertiesIDHelper.idToName(
                   PropertyIDs.SI_MONITOR_STATIC_APSBUILD_DATE));
         }
      }

      /// <summary>
      /// The CMS database name, its server, the account it connects with and its data source are
      /// each a separate static metric.
      /// </summary>
      public String CmsDatabaseName
      {
         get
         {
            return getStringMetric(LibPropertiesIDHelper.idToName(
                   PropertyIDs.SI_MONITOR_STATIC_APSDATABASE_NAME));
         }
      }

      public String CmsDatabaseServerName
      {
         get
         {
            return getStringMetric(LibPropertiesIDHelper.idToName(
                   PropertyIDs.SI_MONITOR_STATIC_APSDATABASE_SERVER_NAME));
         }
      }

      public String CmsDatabaseUserName
      {
         get
         {
            return getStringMetric(LibPropertiesIDHelper.idToName(
                   PropertyIDs.SI_MONITOR_STATIC_APSDATABASE_USER_NAME));
         }
      }

      public String CmsDataSourceName
      {
         get
         {
            return getStringMetric(LibPropertiesIDHelper.idToName(
                   PropertyIDs.SI_MONITOR_STATIC_APSDATA_SOURCE_NAME));
         }
      }

      public String CmsPrivateBuildNumber
      {
         get
         {
            return getStringMetric(LibPropertiesIDHelper.idToName(
                   PropertyIDs.SI_MONITOR_STATIC_APSPRIVATE_BUILD_NUMBER));
         }
      }

      public String CmsProductVersion
      {
         get
         {
            return getStringMetric(LibPropertiesIDHelper.idToName(
                   PropertyIDs.SI_MONITOR_STATIC_APSPRODUCT_VERSION));
         }
      }

      public String CmsResourceVersion
      {
         get
         {
            return getStringMetric(LibPropertiesIDHelper.idToName(
                   PropertyIDs.SI_MONITOR_STATIC_APSRESOURCE_VERSION));
         }
      }

      /// <summary>
      /// User counts keep existing and connected users apart, for both concurrent and named users,
      /// as four separate metrics.
      /// </summary>
      public int UserConnectedConcurrent
      {
         get
         {
            return getIntMetric(LibPropertiesIDHelper.idToName(
                   PropertyIDs.SI_MONITOR_USER_COUNT_CONNECTED_CONCURRENT));
         }
      }

      public int UserConnectedNamedUsers
      {
         get
         {
            return getIntMetric(LibPropertiesIDHelper.idToName(
                   PropertyIDs.SI_MONITOR_USER_COUNT_CONNECTED_NAMED_USERS));
         }
      }

      public int UserExistingConcurrent
      {
         get
         {
            return getIntMetric(LibPropertiesIDHelper.idToName(
                   PropertyIDs.SI_MONITOR_USER_COUNT_EXISTING_CONCURRENT));
         }
      }

      public int UserExistingNamedUsers
      {
         get
         {
            return getIntMetric(LibPropertiesIDHelper.idToName(
                   PropertyIDs.SI_MONITOR_USER_COUNT_EXISTING_NAMED_USERS));
         }
      }

      /// <summary>
      /// Token connections are counted by their own metric, apart from the concurrent and named
      /// user counts.
      /// </summary>
      public int UserTokenConnections
      {
         get
         {
            return getIntMetric(LibPropertiesIDHelper.idToName(
                   PropertyIDs.SI_MONITOR_USER_COUNT_TOKEN_CONNECTIONS));
         }
      }

# endregion
   }
}
