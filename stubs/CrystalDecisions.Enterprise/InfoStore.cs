// Stand-in for the platform SDK's InfoStore service: queries and commits objects in the stand-in CMS.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Cms;

namespace CrystalDecisions.Enterprise
{
    public partial class InfoStore : EnterpriseService
    {
        /// <summary>kinds that the CMS keeps in CI_SYSTEMOBJECTS and CI_APPOBJECTS; every other kind is in CI_INFOOBJECTS</summary>
        static readonly Dictionary<string, string> s_tables = new Dictionary<string, string>( StringComparer.OrdinalIgnoreCase )
        {
            { "User", CmsServer.SystemObjects }, { "UserGroup", CmsServer.SystemObjects }, { "Server", CmsServer.SystemObjects },
            { "ServerGroup", CmsServer.SystemObjects }, { "Event", CmsServer.SystemObjects }, { "LicenseKey", CmsServer.SystemObjects },
            { "Connection", CmsServer.SystemObjects }, { "ClientAction", CmsServer.AppObjects },
            { "ClientActionSet", CmsServer.AppObjects }, { "DeltaStore", CmsServer.AppObjects }, { "CustomRole", CmsServer.AppObjects },
            { "Category", CmsServer.InfoObjects }, { "PersonalCategory", CmsServer.InfoObjects },
        };

        readonly EnterpriseSession m_session;

        /// <summary>
        /// Interface stays null for the InfoStore in this stub, whereas the SDK's service carries
        /// its underlying service object there.
        /// </summary>
        internal InfoStore( EnterpriseSession session ) : base( null ) { m_session = session; }

        public EnterpriseSession EnterpriseSession { get { return m_session; } }

        public InfoObjects Query( string query )
        {
            InfoObjects result = new InfoObjects( this );
            if ( query == null )
                return result;
            CmsResult rows;
            try
            {
                rows = CmsServer.Instance.Query( query );
            }
            catch ( FormatException e )
            {
                throw new COMException( "The query is not valid: " + e.Message, unchecked( (int)0x80042a0d ) );
            }
            foreach ( CmsBag row in rows.Rows )
                result.AddObject( InfoObject.Create( row, result ) );
            result.ResultCount = rows.ResultCount;
            return result;
        }

        public InfoObjects NewInfoObjectCollection() { return new InfoObjects( this ); }

        /// <summary>stores every object of the collection; an object read with only some properties keeps the others</summary>
        public void Commit( InfoObjects objects )
        {
            foreach ( InfoObject o in objects )
            {
                CmsBag record = o.Record;
                CmsBag stored = CmsServer.Instance.Get( o.ID );
                if ( stored != null )
                {
                    foreach ( KeyValuePair<string, object> p in record )
                        stored.Set( p.Key, p.Value, record.GetFlags( p.Key ) );
                    foreach ( string name in o.DeletedProperties )
                        stored.Remove( name );
                    record = stored;
                }
                string table;
                if ( !s_tables.TryGetValue( o.Kind ?? "", out table ) )
                    table = CmsServer.InfoObjects;
                CmsServer.Instance.Commit( record, stored == null ? table : null );
                o.DeletedProperties.Clear();
            }
        }
    }
}
