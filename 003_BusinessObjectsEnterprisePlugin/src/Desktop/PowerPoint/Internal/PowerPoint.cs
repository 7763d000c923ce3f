/*
 * Declares the PowerPoint content object, a schedulable content type bound to the
 * "application/vnd.ms-powerpoint" MIME type, and a factory that builds it when asked for the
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

using BusinessObjects.Foundation.Logging;

namespace BusinessObjects.Enterprise.Plugin.Desktop.PowerPoint.Internal
{
    internal sealed class	PowerPoint : BaseSchedulableContentObject, IPowerPoint
    {

        /// <summary>
        /// Hands 0 and the presentation MIME type to the base class; being internal, it can only be
        /// called from this assembly, such as from the factory below.
        /// </summary>
        internal PowerPoint()
            :base(0, "application/vnd.ms-powerpoint")
        {
        }
    }	// ------------------------------------------------------


    // ---------- Plugin factory ----------
    internal sealed class		PowerPointFactory : IPluginFactory
    {
        public PowerPointFactory()
        {
            ;
        }


        public object makePlugin(string category)
        {
			// Any category other than "desktop" throws PluginNotFoundException with the category
			// appended to the plugin name.
			if (category == "desktop")
                return new PowerPoint();
            else
				throw new PluginNotFoundException("CrystalEnterprise.PowerPoint." + category);
        }		// ----------------------------------------
    }	// -----
}
