/*
 * Declares the PDF content object, a schedulable content type fixed to the "application/pdf" MIME
 * type, and the factory that creates it for the "desktop" category.
 */
using BusinessObjects.Enterprise.Common.Internal;
using BusinessObjects.Enterprise.Files;
using BusinessObjects.Enterprise.Files.Internal;
using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.Properties;
using BusinessObjects.Enterprise.Properties.Internal;
using BusinessObjects.Enterprise.Data;
using static BusinessObjects.Enterprise.Exception.SDKException;

using BusinessObjects.Enterprise.Plugin.Desktop.Common.Internal;

using BusinessObjects.Foundation.Logging;

namespace BusinessObjects.Enterprise.Plugin.Desktop.Pdf.Internal
{
    internal sealed class	Pdf : BaseSchedulableContentObject, IPdf
    {
        /// <summary>
        /// Passes 0 and the PDF MIME type to the base class; the constructor is internal, so only
        /// code in this assembly, such as the factory, can create one.
        /// </summary>
        internal Pdf()
            :base(0, "application/pdf")
        {
        }
    }	// ------------------------------------------------------

    // ---------- Plugin factory ----------
    internal sealed class		PdfFactory : IPluginFactory
    {
        public PdfFactory()
        {
			;
        }


        public object makePlugin(string category)
        {
			// Other categories throw PluginNotFoundException with the category appended.
			if (category == "desktop")
                return new Pdf();
            else
				throw new PluginNotFoundException("CrystalEnterprise.Pdf." + category);
        }		// ----------------------------------------
    }	// -----
}
