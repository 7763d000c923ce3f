// Stand-in for the SDK's wire form of a property bag (what the packers write and ObURLs carry):
// {name=value,...} where a value is a nested {...}, 'text' (quotes doubled), a number, true/false or @date.
using System;
using System.Globalization;
using System.Text;
using BusinessObjects.Enterprise.Exception;
using Cms;

namespace BusinessObjects.Enterprise.Lib.Properties
{
    public static partial class Wire
    {
        public static string Pack( CmsBag bag )
        {
            StringBuilder sb = new StringBuilder( "{" );
            foreach ( var p in bag )
            {
                if ( sb.Length > 1 )
                    sb.Append( ',' );
                sb.Append( p.Key ).Append( '=' );
                if ( p.Value is CmsBag )
                    sb.Append( Pack( (CmsBag)p.Value ) );
                else if ( p.Value is bool )
                    sb.Append( (bool)p.Value ? "true" : "false" );
                else if ( p.Value is DateTime )
                    sb.Append( '@' ).Append( ( (DateTime)p.Value ).ToString( "o", CultureInfo.InvariantCulture ) );
                else if ( p.Value is int || p.Value is long )
                    sb.Append( Convert.ToString( p.Value, CultureInfo.InvariantCulture ) );
                else
                    sb.Append( '\'' ).Append( Convert.ToString( p.Value, CultureInfo.InvariantCulture ).Replace( "'", "''" ) ).Append( '\'' );
            }
            return sb.Append( '}' ).ToString();
        }

        /// <summary>the bag written at pos; pos moves past it</summary>
        public static CmsBag Unpack( string text, ref int pos )
        {
            CmsBag bag = new CmsBag();
            Expect( text, ref pos, '{' );
            while ( pos < text.Length && text[pos] != '}' )
            {
                int eq = text.IndexOf( '=', pos );
                if ( eq < 0 )
                    throw new SDKException( "bad property bag text: " + text );
                string name = text.Substring( pos, eq - pos );
                pos = eq + 1;
                bag[name] = Value( text, ref pos );
                if ( pos < text.Length && text[pos] == ',' )
                    pos++;
            }
            Expect( text, ref pos, '}' );
            return bag;
        }

        static object Value( string text, ref int pos )
        {
            if ( text[pos] == '{' )
                return Unpack( text, ref pos );
            if ( text[pos] == '\'' )
            {
                StringBuilder sb = new StringBuilder();
                for ( pos++; pos < text.Length; pos++ )
                {
                    if ( text[pos] == '\'' && pos + 1 < text.Length && text[pos + 1] == '\'' )
                        sb.Append( text[pos++] );
                    else if ( text[pos] == '\'' )
                        break;
                    else
                        sb.Append( text[pos] );
                }
                Expect( text, ref pos, '\'' );
                return sb.ToString();
            }
            int end = pos;
            while ( end < text.Length && text[end] != ',' && text[end] != '}' )
                end++;
            string token = text.Substring( pos, end - pos );
            pos = end;
            if ( token == "true" || token == "false" )
                return token == "true";
            if ( token.StartsWith( "@" ) )
                return DateTime.Parse( token.Substring( 1 ), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind );
            long n;
            if ( !long.TryParse( token, NumberStyles.Integer, CultureInfo.InvariantCulture, out n ) )
                throw new SDKException( "bad property value: " + token );
            return n >= int.MinValue && n <= int.MaxValue ? (object)(int)n : n;
        }

        static void Expect( string text, ref int pos, char c )
        {
            if ( pos >= text.Length || text[pos] != c )
                throw new SDKException( "bad property bag text at " + pos + ": " + text );
            pos++;
        }
    }

    public partial interface IBagUnpacker
    {
        void initialize( string raw );
    }

    public partial class WireOb2Unpacker : IBagUnpacker
    {
        internal CmsBag Record = new CmsBag();

        public void initialize( string raw )
        {
            int pos = 0;
            Record = string.IsNullOrEmpty( raw ) ? new CmsBag() : Wire.Unpack( raw, ref pos );
        }
    }

    public partial interface IBagPacker
    {
        object pack( PropertyBag bag, int mask1, int mask2, bool all );
    }

    public partial class WireOb2Packer : IBagPacker
    {
        public object pack( PropertyBag bag, int mask1, int mask2, bool all ) { return Wire.Pack( bag.Record ); }
    }

    public partial struct IBagPacker_Fields
    {
        public const int DEFAULT_MASK = -1;
    }
}
