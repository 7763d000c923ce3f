// Stand-in for the SDK's property bag: a view of a CMS record (Cms.CmsBag); int ids are turned into the CMS's
// property names by IDHelper. The credential key (SI_CRED_KEY) is kept encrypted by the bag's Encrypter.
using System;
using BusinessObjects.Enterprise.Properties;
using Cms;

namespace BusinessObjects.Enterprise.Lib.Properties
{
    public partial class PropertyBag : IProperties
    {
        CmsBag m_record;

        public PropertyBag() : this( new CmsBag() ) { }

        public PropertyBag( CmsBag record )
        {
            m_record = record;
            Encrypter = Encryption.EncryptionFactory.DefaultEncryption;
        }

        /// <summary>the CMS record this bag shows</summary>
        public CmsBag Record { get { return m_record; } protected set { m_record = value; } }

        public Encryption.Encryption Encrypter { get; set; }

        public int Count { get { return m_record.Count; } }

        public bool isEmpty() { return m_record.Count == 0; }

        public static string NameOf( object id )
        {
            return id is string ? (string)id : IDHelper.idToName( Convert.ToInt32( id ) );
        }

        public Property getItem( object id )
        {
            string name = NameOf( id );
            return m_record.Contains( name ) ? new Property( this, name ) : null;
        }

        public IProperty GetProperty( object id ) { return getItem( id ); }

        public void SetProperty( object id, object value )
        {
            string name = NameOf( id );
            Store( name, value, m_record.GetFlags( name ) );
        }

        public IProperty Add( object id, object value, PropertyFlags flags ) { return addItem( id, value, (int)flags ); }

        /// <summary>adds or replaces a property; a null value adds an empty nested bag</summary>
        public Property addItem( object id, object value, int flags )
        {
            string name = NameOf( id );
            Store( name, value ?? new CmsBag(), flags );
            return new Property( this, name );
        }

        void Store( string name, object value, int flags )
        {
            if ( value is PropertyBag )
                value = ( (PropertyBag)value ).Record;
            else if ( value is string && Encrypter != null && name == "SI_CRED_KEY" )
                value = Encrypter.encrypt( (string)value );
            m_record.Set( name, value, flags );
        }

        public bool Remove( object id ) { return m_record.Remove( NameOf( id ) ); }

        public PropertyBag GetPropertyBag( object id )
        {
            Property p = getItem( id );
            return p == null ? null : p.PropertyBag;
        }

        public string GetString( object id )
        {
            Property p = getItem( id );
            return p == null ? null : p.String;
        }

        public int GetInt( object id ) { return getItem( id ).Int; }

        public DateTime GetDate( object id ) { return getItem( id ).Date; }

        /// <summary>takes the properties that an unpacker read from the wire</summary>
        public void unpack( IBagUnpacker unpacker )
        {
            foreach ( System.Collections.Generic.KeyValuePair<string, object> p in ( (WireOb2Unpacker)unpacker ).Record )
                m_record.Set( p.Key, p.Value, ( (WireOb2Unpacker)unpacker ).Record.GetFlags( p.Key ) );
        }
    }
}
