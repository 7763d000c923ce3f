/*
 * Fixed snapshot of one monitored file, which copies the file name and the last notification time
 * out of the entry's property bag when it is constructed.
 */
namespace BusinessObjects.Enterprise.Plugin.Admin.eventserveradmin.Internal
{
   using System;
   using Lib = BusinessObjects.Enterprise.Lib;
   
   internal class EventServerAdminFile
      : IEventServerAdminFile
   {
      private string m_filename;
      private DateTime m_lastNotifiedTime;

      public virtual string Filename
      {
         get { return m_filename; }
      }
   
      public virtual DateTime LastNotifiedTime
      {
         get { return m_lastNotifiedTime; }
      }

      /// <summary>
      /// Reads only the Filename and LastNotifiedTime keys and keeps no reference to the bag after
      /// construction.
      /// </summary>
      internal EventServerAdminFile(Lib.Properties.PropertyBag bag) 
      {
         m_filename
            = bag.GetString(EventServerAdminConstants.ESFILEEVENTFILENAME);

         m_lastNotifiedTime
            = bag.GetDate(EventServerAdminConstants.ESFILEEVENTLASTNOTIFIEDTIME);
      }
   }
}
