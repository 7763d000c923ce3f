/*
 * String keys for the event server admin: the first four name the poll-time property and the
 * metrics it reads, and the rest name the file list and the fields of each entry in it.
 */
namespace BusinessObjects.Enterprise.Plugin.Admin.eventserveradmin.Internal
{
   internal class EventServerAdminConstants
   {
      public const string PROP_ESFILEPOLLTIME = "ESFilePollTime";
      public const string MET_ESHOSTNAME = "ESHostname";
      public const string MET_ESLISTFILEMONITORED = "ESListFileMonitored";
      public const string MET_ESNUMEVENTS = "ESNumOfEvents";

      //File event constants
      public const string ESFILEEVENTTYPE = "Type";
      public const string ESFILEEVENTFILENAME = "Filename";
      public const string ESFILEEVENTNUMCLIENTS = "NumClients";
      public const string ESFILEEVENTNOTIFIEDBEFORE = "NotifiedBefore";
      public const string ESFILEEVENTLASTNOTIFIEDTIME = "LastNotifiedTime";
      /// <summary>
      /// Names the sub-bag of the parsed ListFileMonitored metric that holds the per-file entries.
      /// </summary>
      public const string ESFILEEVENTLIST = "FileEventList";
   }
}
