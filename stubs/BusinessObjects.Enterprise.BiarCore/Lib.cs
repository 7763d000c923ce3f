// Stand-in for the platform SDK's library types that the archive engine uses: sets, maps, encryption, hex text,
// and the namespaces it imports.
using System;
using System.Collections;
using System.Text;

namespace BusinessObjects.Enterprise.Lib
{
    /// <summary>an object that hands out its properties in the CMS wire format</summary>
    public interface ISInfoObjectSerial
    {
        string Serialize();
        void Deserialize( string text );
    }
}

namespace BusinessObjects.Enterprise.Lib.Collections
{
    /// <summary>a set of objects</summary>
    public class Set : IEnumerable
    {
        readonly Hashtable m_items;

        public Set() { m_items = new Hashtable(); }

        public Set( int capacity ) { m_items = new Hashtable( capacity ); }

        public int Count { get { return m_items.Count; } }

        /// <summary>adds an element; false where it is there already</summary>
        public bool Add( object element )
        {
            if ( m_items.ContainsKey( element ) )
                return false;
            m_items.Add( element, element );
            return true;
        }

        public bool Contains( object element ) { return m_items.ContainsKey( element ); }

        public void Remove( object element ) { m_items.Remove( element ); }

        public IEnumerator GetEnumerator() { return m_items.Keys.GetEnumerator(); }
    }

    /// <summary>a map whose string keys ignore case</summary>
    public class CaseInsensMap : Hashtable
    {
        public CaseInsensMap() : base( StringComparer.OrdinalIgnoreCase ) { }
    }

    public class BitArray
    {
    }
}

namespace BusinessObjects.Enterprise.Lib.Encryption
{
    /// <summary>the encryption of stored secrets</summary>
    public abstract class Encryption
    {
        public abstract string encrypt( string text );
        public abstract string decrypt( string text );
    }

    public static class EncryptionFactory
    {
        static readonly Encryption s_default = new Base64Encryption();

        public static Encryption DefaultEncryption { get { return s_default; } }

        /// <summary>the stand-in keeps secrets as Base64 text: reversible, and visibly not the clear text</summary>
        class Base64Encryption : Encryption
        {
            public override string encrypt( string text ) { return Convert.ToBase64String( Encoding.UTF8.GetBytes( text ) ); }

            public override string decrypt( string text ) { return Encoding.UTF8.GetString( Convert.FromBase64String( text ) ); }
        }
    }
}

namespace BusinessObjects.Enterprise.Lib.Misc.Utils
{
    public static class HexAsciiConverter
    {
        public static string BinToHexString( byte[] bytes )
        {
            StringBuilder sb = new StringBuilder( bytes.Length * 2 );
            foreach ( byte b in bytes )
                sb.Append( b.ToString( "X2" ) );
            return sb.ToString();
        }
    }
}

namespace BusinessObjects.Enterprise.Lib.Path
{
    public interface IPath { }

    public class Path : IPath { }
}

// namespaces the engine imports and takes nothing from
namespace BusinessObjects.Enterprise.Lib.InfoObjects { class Placeholder { } }
namespace BusinessObjects.Enterprise.Lib.Query.SqlGeneration { class Placeholder { } }
namespace BusinessObjects.Enterprise.Lib.Plugins.Adaptive.Query.DataType { class Placeholder { } }
namespace BusinessObjects.Enterprise.Lib.Exceptions { class Placeholder { } }
namespace BusinessObjects.Enterprise.Lib.Common { class Placeholder { } }
namespace BusinessObjects.Enterprise.Lib.Api { class Placeholder { } }
namespace BusinessObjects.Enterprise.Lib.Strings { class Placeholder { } }
namespace BusinessObjects.Enterprise.Lib.Interfaces { class Placeholder { } }
namespace BusinessObjects.Enterprise.Bizlogic.XSD { class Placeholder { } }

namespace BusinessObjects.Enterprise.OcaFramework
{
    using BusinessObjects.Enterprise.Lib.Properties;

    public static class IBagPacker_Fields
    {
        public const int DEFAULT_MASK = -1;
    }

    /// <summary>the CMS wire format is not available here; no stand-in object offers it</summary>
    public class WireOb3Packer : IBagPacker
    {
        public object pack( PropertyBag bag, int mask1, int mask2, bool flag ) { throw new NotSupportedException( "The wire format of the CMS is not available here." ); }
    }

    public class WireOb3Unpacker : IBagUnpacker
    {
        public void initialize( string text ) { throw new NotSupportedException( "The wire format of the CMS is not available here." ); }
    }
}
