/*
 * Presents a bag of output files as attachments. Each entry is its own nested bag, and
 * createCollectionObject wraps it in an Attachment when asked.
 */
using static BusinessObjects.Enterprise.Exception.SDKException;
using BusinessObjects.Enterprise.Properties;
using BusinessObjects.Enterprise.Properties.Internal;

namespace BusinessObjects.Enterprise.Plugin.Destination.Smtp.Internal
{
   using Lib = BusinessObjects.Enterprise.Lib.Properties;

   internal sealed class Attachments : AbstractSDKList, IAttachments
   {
      private Attachments() {}

      internal Attachments(Lib.PropertyBag bag)
         : base(bag, PropertyIds.SI_TOTAL, -1, false, false)
      {
      } //constructor

      /// <summary>
      /// Adds a fresh nested bag flagged for the InfoView list and writes both fields into it. It
      /// then returns the object the base list adds for it, cast to IAttachment.
      /// </summary>
      public IAttachment add(string mimeType, string embedName)
      {
        Lib.PropertyBag bag = this.m_bag.Add(null, (int)PropertyFlags.INCLUDE_IN_INFOVIEW_LIST).PropertyBag;
        bag.addItem(PropertyIds.SI_MIMETYPE, mimeType, 0);
        bag.addItem(PropertyIds.SI_EMBED_NAME, embedName, 0);
        return (IAttachment)this.AddNewObjectToCollection();
      }

      protected override object createCollectionObject(int index)
      {
         return new Attachment((Lib.PropertyBag)m_bag.get(index));
      }
   }
} // namespace
