// Stand-in for the SDK's InfoStore service: queries, creates and commits objects in the CMS; each object is made by
// the plug-in of its ProgID ("desktop" category), which gets the object's record through Initialize or Unpack.
using System;
using System.Collections.Generic;
using BusinessObjects.Enterprise.OcaFramework.Oca.InfoStore;
using BusinessObjects.Enterprise.Security.Internal;
using Cms;

namespace BusinessObjects.Enterprise.Infostore.Internal
{
    public partial class InfoStore : IInfoStore
    {
        readonly ISecuritySession m_session;

        public InfoStore( ISecuritySession session ) { m_session = session; }

        public IInfoObjects NewInfoObjectCollection() { return new InfoObjects( m_session ); }

        public IInfoObjects Query( string query )
        {
            CmsResult result = CmsServer.Instance.Query( query );
            InfoObjects objects = new InfoObjects( m_session ) { ResultSize = result.ResultCount };
            foreach ( CmsBag row in result.Rows )
            {
                CmsServer.Instance.Compute( row );
                AbstractInfoObject o = MakePlugin( (string)row["SI_PROGID"] );
                o.Unpack( m_session, objects, new info_wire_ob3( row ) );
                objects.List.Add( o );
            }
            return objects;
        }

        /// <summary>the ProgID's "desktop" object, or a plain InfoObject where no plug-in serves the ProgID</summary>
        internal static AbstractInfoObject MakePlugin( string progId )
        {
            Enterprise.IPluginFactory factory = PluginMgr.FactoryOf( progId );
            return factory == null ? new InfoObject() : (AbstractInfoObject)factory.makePlugin( "desktop" );
        }

        public void Commit( IInfoObjects objects )
        {
            for ( int i = 0; i < objects.Count; i++ )
            {
                AbstractInfoObject o = (AbstractInfoObject)objects[i];
                CmsBag record = o.Bag.Record;
                bool system = record["SI_SYSTEM_OBJECT"] is bool && (bool)record["SI_SYSTEM_OBJECT"];
                bool stored = CmsServer.Instance.Get( o.ID ) != null;
                CmsServer.Instance.ApplyRequests( record );
                CmsServer.Instance.Commit( record, stored ? null : system ? CmsServer.SystemObjects : CmsServer.InfoObjects );
                if ( o.FilesIfUsed != null )
                    o.FilesIfUsed.Upload();
            }
        }
    }

    public partial class InfoObjects : IInfoObjects
    {
        readonly ISecuritySession m_session;
        internal readonly List<IInfoObject> List = new List<IInfoObject>();

        public InfoObjects( ISecuritySession session ) { m_session = session; }

        public int Count { get { return List.Count; } }

        public int ResultSize { get; internal set; }

        public object this[int index] { get { return List[index]; } }

        public IInfoObject Add( string progId )
        {
            AbstractInfoObject o = InfoStore.MakePlugin( progId );
            CmsBag record = CmsServer.Instance.New( Security.Internal.PluginMgr.KindOf( progId ), 0 );
            record["SI_PROGID"] = progId;
            o.Initialize( m_session, this, new ObjectID_Ex( record ), 0 );
            List.Add( o );
            return o;
        }
    }
}
