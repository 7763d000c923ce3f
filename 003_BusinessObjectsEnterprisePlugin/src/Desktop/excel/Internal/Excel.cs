/*
 * Declares the Excel content object, a schedulable content type tied to the
 * "application/vnd.ms-excel" MIME type, along with the factory that returns a new instance for the
 * "desktop" category.
 */
using BusinessObjects.Enterprise.Common.Internal;
using BusinessObjects.Enterprise.Data;
using static BusinessObjects.Enterprise.Exception.SDKException;
using BusinessObjects.Enterprise.Files;
using BusinessObjects.Enterprise.Files.Internal;
using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.Properties;
using BusinessObjects.Enterprise.Properties.Internal;

using BusinessObjects.Enterprise.Plugin.Desktop.Common.Internal;
using BusinessObjects.Enterprise.Plugin.Desktop.excel;
using BusinessObjects.Enterprise.Plugin.Desktop.excel.Internal;

using BusinessObjects.Foundation.Logging;

namespace BusinessObjects.Enterprise.Plugin.Desktop.excel.Internal
{
    internal sealed class	Excel : BaseSchedulableContentObject, IExcel
    {
        /// <summary>
        /// Supplies 0 and the spreadsheet MIME type to the base class; the internal constructor
        /// limits creation to this assembly, for example the factory below.
        /// </summary>
        internal Excel()
            :base(0, "application/vnd.ms-excel")
        {
        }
    }	// ------------------------------------------------------


    // ---------- Plugin factory ----------
    internal sealed class		ExcelFactory : IPluginFactory
    {
        public ExcelFactory()
        {
            ;
        }


        public object makePlugin(string category)
        {
            // Every category except "desktop" throws PluginNotFoundException, with the category
            // added to the plugin name.
            if (category == "desktop")
                return new Excel();
            else
                throw new PluginNotFoundException("CrystalEnterprise.Excel." + category);
        }		// ----------------------------------------
    }	// -----
}
