/*
 * Exposes a shortcut info object's target ID, which is read from and written to the
 * SI_ALIAS_TARGETID property.
 */
namespace BusinessObjects.Enterprise.Plugin.Desktop.Shortcut.Internal
{
    using BusinessObjects.Enterprise.Infostore.Internal;
    using BusinessObjects.Enterprise.Properties.Internal;

    using BusinessObjects.Enterprise.Infostore;

    internal sealed class Shortcut : InfoObject, IShortcut
    {
        // return the Target object of the shortcut
        public int TargetID
        {
            get
            {
                // The value is unboxed directly, so a null value makes the cast throw instead of
                // giving a default.
                int id = (int)getProperty(PropertyIds.SI_ALIAS_TARGETID).Value;
                return (id);
            }
            set { setProp(PropertyIds.SI_ALIAS_TARGETID, value); }
        }

    }
}
