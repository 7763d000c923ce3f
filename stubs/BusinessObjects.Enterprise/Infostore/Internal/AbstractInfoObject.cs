// Stand-in for the SDK's InfoObject base: an object's properties are a view of its CMS record; the InfoStore hands the
// record to the plug-in (Initialize for a new object, Unpack for a loaded one).
using BusinessObjects.Enterprise.Lib.Properties;
using BusinessObjects.Enterprise.OcaFramework.Oca.InfoStore;
using BusinessObjects.Enterprise.Properties;
using BusinessObjects.Enterprise.Properties.Internal;
using BusinessObjects.Enterprise.Security.Internal;

namespace BusinessObjects.Enterprise.Infostore.Internal
{
    public abstract partial class AbstractInfoObject : IInfoObject
    {
        PropertyBag m_props;
        ISecuritySession m_session;
        Files m_files;

        public virtual IProperties Properties { get { return m_props; } }

        public virtual IFiles Files { get { return m_files ?? ( m_files = new Files( this ) ); } }

        /// <summary>the processing options: the SI_PROCESSINFO bag, made on first use</summary>
        public virtual IProcessingInfo ProcessingInfo
        {
            get
            {
                return new ProcessingInfo( m_props.Record.Bag( "SI_PROCESSINFO" ) ) { Encrypter = m_props.Encrypter };
            }
        }

        public virtual ISecurityInfo SecurityInfo { get { return new SecurityInfo( m_session ); } }

        public int ID { get { return m_props.getItem( PropertyIds.SI_ID ).Int; } }

        public string Title
        {
            get { return m_props.GetString( PropertyIds.SI_NAME ); }
            set { setProp( PropertyIds.SI_NAME, value ); }
        }

        public int ParentID
        {
            get { return m_props.getItem( PropertyIds.SI_PARENTID ).Int; }
            set { setProp( PropertyIds.SI_PARENTID, value ); }
        }

        public string ProgID { get { return m_props.GetString( PropertyIds.SI_PROGID ); } }

        public virtual bool DeepCopySupported { get { return false; } }

        /// <summary>a new object: its record is the one the CMS made for it</summary>
        public virtual void Initialize( ISecuritySession session, IInfoObjects collection, ObjectID_Ex id, short type )
        {
            m_session = session;
            m_props = new PropertyBag( id.Record );
        }

        /// <summary>a loaded object: its record is the one the query returned</summary>
        public virtual void Unpack( ISecuritySession session, IInfoObjects collection, info_wire_ob3 obj )
        {
            m_session = session;
            m_props = new PropertyBag( obj.Record );
        }

        protected IProperty getProperty( int id ) { return m_props.getItem( id ); }

        protected void setProp( int id, object value ) { m_props.SetProperty( id, value ); }

        protected void setProperty( int id, object value ) { m_props.SetProperty( id, value ); }

        protected ISecuritySession getSession() { return m_session; }

        internal PropertyBag Bag { get { return m_props; } }

        internal Files FilesIfUsed { get { return m_files; } }
    }

    public partial class InfoObject : AbstractInfoObject
    {
    }

    public abstract partial class AbstractSchedulableObject : InfoObject
    {
        /// <summary>the text of a job server's error; objects that run no job have none</summary>
        public virtual string formatJobServerError( System.Globalization.CultureInfo locale, IProperties errorBag ) { return null; }
    }

    /// <summary>the processing options of an object: a bag that is also its own Properties</summary>
    public partial class ProcessingInfo : PropertyBag, IProcessingInfo
    {
        public ProcessingInfo( Cms.CmsBag record ) : base( record ) { }

        public IProperties Properties { get { return this; } }
    }

    /// <summary>rights of the session's user on an object: the Administrator has every right</summary>
    public partial class SecurityInfo : ISecurityInfo
    {
        readonly ISecuritySession m_session;

        public SecurityInfo( ISecuritySession session ) { m_session = session; }

        public bool CheckRight( int right ) { return m_session != null && m_session.UserID == Cms.CmsServer.AdministratorId; }
    }
}
