// Stand-in for the SDK's encryption of stored credentials: a reversible scrambling of the text, kept as Base64.
using System;
using System.Text;

namespace BusinessObjects.Enterprise.Lib.Encryption
{
    public abstract partial class Encryption
    {
        public abstract string encrypt( string text );
        public abstract string decrypt( string text );
    }

    public static partial class EncryptionFactory
    {
        static readonly Encryption s_default = new ScrambleEncryption();

        public static Encryption DefaultEncryption { get { return s_default; } }

        class ScrambleEncryption : Encryption
        {
            static byte[] Scramble( byte[] b )
            {
                for ( int i = 0; i < b.Length; i++ )
                    b[i] ^= (byte)( 0x5A + i * 7 );
                return b;
            }

            public override string encrypt( string text )
            {
                return text == null ? null : Convert.ToBase64String( Scramble( Encoding.UTF8.GetBytes( text ) ) );
            }

            public override string decrypt( string text )
            {
                return text == null ? null : Encoding.UTF8.GetString( Scramble( Convert.FromBase64String( text ) ) );
            }
        }
    }
}
