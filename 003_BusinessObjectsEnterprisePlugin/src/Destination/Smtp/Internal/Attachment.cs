/*
 * Views one attachment entry, a nested property bag holding a MIME type and an embed name. The
 * getters and setters read and write that bag directly, so any change lands in the bag the caller
 * passed in and needs no separate step here.
 */
using BusinessObjects.Enterprise.Properties.Internal;
using static BusinessObjects.Enterprise.Exception.SDKException;

namespace BusinessObjects.Enterprise.Plugin.Destination.Smtp.Internal
{
    using Lib = BusinessObjects.Enterprise.Lib.Properties;

    internal class Attachment : IAttachment
    {
        #region IAttachment Members

        public virtual string MimeType
        {
            get
            {
                return (string)this.getProp(PropertyIds.SI_MIMETYPE);
            }

            set
            {
                this.m_props.SetProperty(PropertyIds.SI_MIMETYPE, value);
            }
        } //MimeType

        public virtual string EmbedName
        {
            get
            {
                return (string)this.getProp(PropertyIds.SI_EMBED_NAME);
            }

            set
            {
                this.m_props.SetProperty(PropertyIds.SI_EMBED_NAME, value);
            }
        } //EmbedName

        #endregion

        #region implementation

        internal Attachment(Lib.PropertyBag props)
        {
            m_props = props;
        }

        /// <summary>
        /// Both getters go through this lookup. When the bag has no item for the id, it throws
        /// PropertyNotFoundException, named with IDHelper.idToName, so a missing property is an
        /// exception rather than a null.
        /// </summary>
        private object getProp(int id)
        {
            Lib.Property prop = m_props.getItem(id);
            if (prop == null)
            {
                throw new PropertyNotFoundException(
                    Lib.IDHelper.idToName(id));
            }
            return prop.Value;
        }
        #endregion

        #region Declarations
        private Lib.PropertyBag m_props;
        #endregion
    }
}
