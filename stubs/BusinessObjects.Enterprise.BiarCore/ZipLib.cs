// Stand-in for the platform's zip library, handing on to System.IO.Compression.
using System;
using System.IO;
using System.IO.Compression;

namespace BusinessObjects.Enterprise.ZipLib
{
    public class ZipEntry
    {
        public ZipEntry( string name ) { Name = name; }

        public string Name { get; private set; }

        public long Size { get; set; }

        internal ZipArchiveEntry Entry;
    }

    /// <summary>writes a zip file entry by entry: PutNextEntry, Write, CloseEntry, and Close at the end</summary>
    public class ZipOutputStream : Stream
    {
        readonly ZipArchive m_archive;
        Stream m_entry;

        public ZipOutputStream( string path )
        {
            m_archive = new ZipArchive( new FileStream( path, FileMode.Create ), ZipArchiveMode.Create );
            Level = 6;
        }

        /// <summary>0 stores, 1 to 9 compress (the highest levels best)</summary>
        public int Level { get; set; }

        public void PutNextEntry( ZipEntry entry )
        {
            CloseEntry();
            CompressionLevel level = Level == 0 ? CompressionLevel.NoCompression : Level < 6 ? CompressionLevel.Fastest : CompressionLevel.Optimal;
            m_entry = m_archive.CreateEntry( entry.Name, level ).Open();
        }

        public void CloseEntry()
        {
            if ( m_entry != null )
                m_entry.Dispose();
            m_entry = null;
        }

        public override void Write( byte[] buffer, int offset, int count )
        {
            if ( m_entry == null )
                throw new IOException( "No zip entry is open." );
            m_entry.Write( buffer, offset, count );
        }

        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                CloseEntry();
                m_archive.Dispose();
            }
            base.Dispose( disposing );
        }

        public override void Flush() { if ( m_entry != null ) m_entry.Flush(); }
        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public override int Read( byte[] buffer, int offset, int count ) { throw new NotSupportedException(); }
        public override long Seek( long offset, SeekOrigin origin ) { throw new NotSupportedException(); }
        public override void SetLength( long value ) { throw new NotSupportedException(); }
    }

    /// <summary>reads the entries of a zip file</summary>
    public class ZipFile : IDisposable
    {
        readonly ZipArchive m_archive;

        public ZipFile( string path ) { m_archive = ZipFile.Open( path ); }

        static ZipArchive Open( string path ) { return new ZipArchive( new FileStream( path, FileMode.Open, FileAccess.Read ), ZipArchiveMode.Read ); }

        /// <summary>the entry of that name, or null</summary>
        public ZipEntry GetEntry( string name )
        {
            ZipArchiveEntry e = m_archive.GetEntry( name );
            return e == null ? null : new ZipEntry( name ) { Size = e.Length, Entry = e };
        }

        public Stream GetInputStream( ZipEntry entry ) { return entry.Entry.Open(); }

        public void Dispose() { m_archive.Dispose(); }
    }
}
