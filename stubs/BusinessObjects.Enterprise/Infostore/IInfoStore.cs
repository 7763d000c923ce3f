// Stand-in for the SDK's InfoStore interfaces (BusinessObjects.Enterprise.Infostore).
using System.IO;
using BusinessObjects.Enterprise.Properties;

namespace BusinessObjects.Enterprise.Infostore
{
    public partial interface IInfoStore
    {
        /// <summary>the objects a CMS query finds, each made by its ProgID's plug-in</summary>
        IInfoObjects Query( string query );
        IInfoObjects NewInfoObjectCollection();
        /// <summary>stores the objects and uploads the files added to them</summary>
        void Commit( IInfoObjects objects );
    }

    public partial interface IInfoObjects
    {
        int Count { get; }
        /// <summary>the number of objects the query found, before TOP</summary>
        int ResultSize { get; }
        object this[int index] { get; }
        /// <summary>a new object of the ProgID, made by its plug-in and initialised</summary>
        IInfoObject Add( string progId );
    }

    public partial interface IInfoObject
    {
        int ID { get; }
        string Title { get; set; }
        int ParentID { get; set; }
        string ProgID { get; }
        IProperties Properties { get; }
        IFiles Files { get; }
        IProcessingInfo ProcessingInfo { get; }
        ISecurityInfo SecurityInfo { get; }
    }

    public partial interface IProcessingInfo
    {
        IProperties Properties { get; }
    }

    public partial interface ISecurityInfo
    {
        bool CheckRight( int right );
    }

    public partial interface IFiles
    {
        int Count { get; }
        IFile this[int index] { get; }
        /// <summary>adds a local file; it is uploaded when the object is committed</summary>
        void AddFile( string localPath, bool deleteAfterUpload );
        void Replace( int index, string localPath, bool deleteAfterUpload );
    }

    public partial interface IFile
    {
        string Name { get; }
        long Size { get; }
        void Commit();
    }

    public partial interface IRemoteFile : IFile
    {
        /// <summary>fills the buffer with the file's content; false where it can't be read</summary>
        bool Download( byte[] buffer );
    }

    public partial interface ILocalFile : IFile
    {
        FileInfo File { get; }
    }

    public partial interface IContent { }

    public partial interface ISupportJobServer { }

    public partial interface IScheduleOptions { }

    public partial interface IDestinationPlugin
    {
        object ScheduleOptions { get; }
        IProperties Properties { get; }
    }
}
