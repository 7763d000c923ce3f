/*
 * Exposes a nested property bag as a list of output-file values. Add stores the value straight
 * into the bag and registers it with the base list, and createCollectionObject hands back the raw
 * bag entry, so the items are the stored values themselves.
 */
using static BusinessObjects.Enterprise.Exception.SDKException;
using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.Properties;
using BusinessObjects.Enterprise.Properties.Internal;

namespace BusinessObjects.Enterprise.Plugin.Destination.Internal
{
   using Lib = BusinessObjects.Enterprise.Lib.Properties;

   internal sealed class DestinationFiles : AbstractSDKList
   {
      private DestinationFiles() {} //DestinationFiles

      public DestinationFiles(Lib.PropertyBag bag)
         : base(bag, PropertyIds.SI_TOTAL, -1, false, false)
      {
      } //constructor

      public int Add(object value)
      {
         m_bag.Add(value);

         AddNewObjectToCollection();

         // Always returns -1, never the new item's index.
         return -1;
      } //Add

      protected override object createCollectionObject(int index)
      {
         return m_bag.get(index);
      } //createCollectionObject
   } //DestinationFiles

} //namespace
