// Stand-in for the platform SDK's file access of an object (its FRS files): the contents lie in the stand-in CMS's
// file folder of the object, and the object's SI_FILES (SI_NUM_FILES, SI_FILEn, SI_VALUEn) lists them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Cms;

namespace CrystalDecisions.Enterprise
{
    public partial class InfoObject
    {
        public Files Files { get { return new Files( this ); } }
    }

    public partial class Files : IDisposable
    {
        readonly InfoObject m_object;

        internal Files( InfoObject o ) { m_object = o; }

        internal CmsBag List { get { return m_object.Record.Bag( "SI_FILES" ); } }

        internal string PathOf( string name ) { return System.IO.Path.Combine( CmsServer.Instance.FileFolder( m_object.ID ), name ); }

        public int Count { get { return CmsServer.FileCount( m_object.Record ); } }

        /// <summary>the file at a 1-based position</summary>
        public File this[int index]
        {
            get
            {
                if ( index < 1 || index > Count )
                    throw new COMException( "The file index " + index + " is out of range.", unchecked( (int)0x8002000B ) );
                return new File( this, index );
            }
        }

        /// <summary>
        /// adds a file at the end: from a local path, or (source 1) empty, for a streaming upload; it is named by the
        /// options' DestFileName, else by the local file's name
        /// </summary>
        public File Add( object source, int position, FileOpOptionalInfo options )
        {
            string local = source as string;
            string name = options != null && options.DestFileName != null ? options.DestFileName
                : local != null ? System.IO.Path.GetFileName( local ) : "file" + ( Count + 1 );
            File file = new File( this, CmsServer.ListFile( m_object.Record, 0, name, 0 ) );
            file.Write( local != null ? System.IO.File.ReadAllBytes( local ) : new byte[0], false );
            return file;
        }

        /// <summary>removes the file at a 1-based position; the files after it move up</summary>
        public void Delete( int index )
        {
            int n = Count;
            System.IO.File.Delete( PathOf( (string)List["SI_FILE" + index] ) );
            for ( int i = index; i < n; i++ )
            {
                List["SI_FILE" + i] = List["SI_FILE" + ( i + 1 )];
                List["SI_VALUE" + i] = List["SI_VALUE" + ( i + 1 )];
            }
            List.Remove( "SI_FILE" + n );
            List.Remove( "SI_VALUE" + n );
            List["SI_NUM_FILES"] = n - 1;
        }

        /// <summary>the name under which an exported file of an object is kept beside the archive: cuid.nnn</summary>
        public static string GetNthLocalFilename( string cuid, int n )
        {
            string number = "00" + n;
            return cuid + "." + number.Substring( number.Length - 3 );
        }

        public void Dispose() { }
    }

    public partial class File : IDisposable
    {
        readonly Files m_files;
        readonly int m_index;

        internal File( Files files, int index ) { m_files = files; m_index = index; }

        public string Name { get { return (string)m_files.List["SI_FILE" + m_index]; } }

        public int Size { get { return Convert.ToInt32( m_files.List["SI_VALUE" + m_index] ); } }

        internal string LocalPath { get { return m_files.PathOf( Name ); } }

        internal void Write( byte[] content, bool append )
        {
            Directory.CreateDirectory( System.IO.Path.GetDirectoryName( LocalPath ) );
            using ( FileStream s = new FileStream( LocalPath, append ? FileMode.Append : FileMode.Create ) )
                s.Write( content, 0, content.Length );
            m_files.List["SI_VALUE" + m_index] = (int)new FileInfo( LocalPath ).Length;
        }

        public StreamingFile StreamingFile { get { return new StreamingFile( this ); } }

        /// <summary>copies the content to a local path</summary>
        public void CopyTo( ref object path ) { System.IO.File.Copy( LocalPath, (string)path, true ); }

        public void Overwrite( string localPath, FileOpOptionalInfo options ) { Write( System.IO.File.ReadAllBytes( localPath ), false ); }

        /// <summary>empties the file, for an upload of its new content in chunks</summary>
        public StreamingUploadFile StreamingOverwrite( int size, FileOpOptionalInfo options )
        {
            Write( new byte[0], false );
            return new StreamingUploadFile( this );
        }

        public StreamingUploadFile StreamingUpload { get { return new StreamingUploadFile( this ); } }

        public void Dispose() { }
    }

    /// <summary>reads a file in chunks; an empty chunk ends it</summary>
    public partial class StreamingFile
    {
        const int ChunkSize = 65536;
        readonly File m_file;
        Stream m_stream;

        internal StreamingFile( File file ) { m_file = file; }

        public void OpenFile() { m_stream = System.IO.File.OpenRead( m_file.LocalPath ); }

        public object NextChunk
        {
            get
            {
                byte[] buffer = new byte[ChunkSize];
                int read = m_stream.Read( buffer, 0, buffer.Length );
                Array.Resize( ref buffer, read );
                return buffer;
            }
        }

        public void CloseFile() { m_stream.Dispose(); }
    }

    /// <summary>writes a file in chunks</summary>
    public partial class StreamingUploadFile : IDisposable
    {
        readonly File m_file;

        internal StreamingUploadFile( File file ) { m_file = file; }

        public void PutContent( byte[] chunk ) { m_file.Write( chunk, true ); }

        public void Dispose() { }
    }

    public partial class FileOpOptionalInfo : IDisposable
    {
        public string DestFileName { get; set; }

        public bool UseUniqueName { get; set; }

        public void Dispose() { }
    }
}
