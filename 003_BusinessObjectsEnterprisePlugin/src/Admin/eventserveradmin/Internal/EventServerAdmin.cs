/*
 * Administers an event server through the "EventServerAdmin" service admin, with one writable
 * setting, the file poll time. It also reads metrics for the host name, the event count and the
 * list of monitored files. The file list arrives as one serialized string, which is parsed as an
 * ObURL and turned into one EventServerAdminFile per entry. commit forwards to the service admin.
 */
namespace BusinessObjects.Enterprise.Plugin.Admin.eventserveradmin.Internal
{
   using System;
   using ExceptionSDK = BusinessObjects.Enterprise.Exception.SDKException;

   using BusinessObjects.Enterprise.Admin.Internal;
   using BusinessObjects.Enterprise.Infostore;
   

   internal class EventServerAdmin
      : Administrator
      , IEventServerAdmin
   {
      /// <summary>
      /// Read from the server property with getIntProp but written through
      /// ServiceAdmin.setProperty.
      /// </summary>
      public virtual int FilePollTime
      {
         get { return getIntProp(EventServerAdminConstants.PROP_ESFILEPOLLTIME); }
         set { ServiceAdmin.setProperty(EventServerAdminConstants.PROP_ESFILEPOLLTIME, value); }
      }

      public virtual string Hostname
      {
         get { return getStringMetric(EventServerAdminConstants.MET_ESHOSTNAME); }
      }

      public virtual IEventServerAdminFile[] ListFileMonitored
      {
         get
         {
            string serialized
               = getStringMetric(EventServerAdminConstants.MET_ESLISTFILEMONITORED);

            // A missing metric yields null rather than an empty array; a metric whose file list
            // has no entries yields a zero-length array.
            if (serialized != null)
            {
               Lib.Uri.ObURL url = null;
               try
               {
                  url = new Lib.Uri.ObURL(serialized);
               }
               catch (ExceptionSDK e)
               {
                  // A parse failure is rethrown as UriFormatException carrying the raw metric
                  // string and the original error.
                  throw new ExceptionSDK.UriFormatException(serialized, e);
               }

               Lib.Properties.PropertyBag bag = url.Properties;
               Lib.Properties.PropertyBag fileList = bag.GetPropertyBag(
                  EventServerAdminConstants.ESFILEEVENTLIST);
            
               IEventServerAdminFile[] files
                  = new IEventServerAdminFile[fileList.Count];
               
               // Entries are read by position, 0 to Count - 1 of the FileEventList bag, so the
               // array keeps the order stored there.
               for (int i = 0; i < files.Length; i++)
               {
                  Lib.Properties.PropertyBag eventBag
                     = fileList.GetPropertyBag(i);
                  files[i] = new EventServerAdminFile(eventBag);
               }

               return files;

            }

            return null;
         }
      }

      public virtual int Events
      {
         get { return getIntMetric(EventServerAdminConstants.MET_ESNUMEVENTS); }
      }

      internal EventServerAdmin()
      {
      }

      public override void initialize(
         string name,
         object admin,
         string uri,
         BusinessObjects.Enterprise.Infostore.IInfoObject serverObj)
      {
         //Call the base to initialize properties...
         base.initialize(name, admin, uri, serverObj);
         //Initialize the service admin that is wrapped by this adhoc admin
         initServiceAdmin("EventServerAdmin");
      }
      public virtual void commit()
      {
         ServiceAdmin.commit();
      }
   }
}
