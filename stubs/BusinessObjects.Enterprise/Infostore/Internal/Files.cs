// Stand-in for the SDK's files of an object: the files the CMS keeps for it (listed in SI_FILES) and the local files
// added to it, which are uploaded when the object is committed.
using System;
using System.Collections.Generic;
using System.IO;
using Cms;

namespace BusinessObjects.Enterprise.Infostore.Internal
{
    public partial class Files : IFiles
    {
        readonly AbstractInfoObject m_owner;
        readonly List<LocalFile> m_pending = new List<LocalFile>();

        public Files( AbstractInfoObject owner ) { m_owner = owner; }

        CmsBag Listed { get { return m_owner.Bag.Record["SI_FILES"] as CmsBag; } }

        int RemoteCount { get { return Listed == null || Listed["SI_NUM_FILES"] == null ? 0 : Convert.ToInt32( Listed["SI_NUM_FILES"] ); } }

        public int Count { get { return RemoteCount + m_pending.FindAll( f => f.Index < 0 ).Count; } }

        public IFile this[int index]
        {
            get
            {
                LocalFile replaced = m_pending.Find( f => f.Index == index );
                if ( replaced != null )
                    return replaced;
                if ( index < RemoteCount )
                    return new RemoteFile( m_owner.ID, (string)Listed["SI_FILE" + ( index + 1 )] );
                return m_pending.FindAll( f => f.Index < 0 )[index - RemoteCount];
            }
        }

        public void AddFile( string localPath, bool deleteAfterUpload ) { m_pending.Add( new LocalFile( localPath, -1, deleteAfterUpload ) ); }

        public void Replace( int index, string localPath, bool deleteAfterUpload )
        {
            m_pending.RemoveAll( f => f.Index == index );
            m_pending.Add( new LocalFile( localPath, index, deleteAfterUpload ) );
        }

        /// <summary>uploads the local files to the CMS (after the object itself is stored there)</summary>
        internal void Upload()
        {
            int id = m_owner.ID;
            foreach ( LocalFile f in m_pending )
            {
                string name = f.Index >= 0 && f.Index < RemoteCount ? (string)Listed["SI_FILE" + ( f.Index + 1 )] : f.Name;
                CmsServer.Instance.PutFile( id, name, File.ReadAllBytes( f.File.FullName ) );
                if ( f.DeleteAfterUpload )
                    f.File.Delete();
            }
            m_pending.Clear();
            m_owner.Bag.Record.Set( "SI_FILES", CmsServer.Instance.Get( id )["SI_FILES"], 0 );
        }
    }

    public partial class RemoteFile : IRemoteFile
    {
        readonly int m_objectId;

        public RemoteFile( int objectId, string name )
        {
            m_objectId = objectId;
            Name = name;
        }

        public string Name { get; private set; }

        public long Size
        {
            get
            {
                byte[] content = CmsServer.Instance.GetFile( m_objectId, Name );
                return content == null ? 0 : content.Length;
            }
        }

        public bool Download( byte[] buffer )
        {
            byte[] content = CmsServer.Instance.GetFile( m_objectId, Name );
            if ( content == null || buffer.Length < content.Length )
                return false;
            Array.Copy( content, buffer, content.Length );
            return true;
        }

        /// <summary>nothing to send: the content is what the CMS keeps</summary>
        public void Commit() { }
    }

    public partial class LocalFile : ILocalFile
    {
        internal readonly int Index;
        internal readonly bool DeleteAfterUpload;

        public LocalFile( string path, int index, bool deleteAfterUpload )
        {
            File = new FileInfo( path );
            Index = index;
            DeleteAfterUpload = deleteAfterUpload;
        }

        public FileInfo File { get; private set; }
        public string Name { get { return File.Name; } }
        public long Size { get { return File.Length; } }
        public void Commit() { }
    }
}
