// Stand-in for the CMS server's query engine: the part of the CMS query language that the callers send.
// SELECT [EVERY n] [TOP n] (* | count(P) | P, ...) FROM table, ... [WHERE condition] [ORDER BY P [ASC|DESC], ...]
// where a condition joins P = <> != < > <= >= value, P [NOT] IN (values), P [NOT] LIKE 'pattern' with AND, OR, NOT
// and brackets. A dotted P reaches into nested properties.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Cms
{
    public class CmsQuery
    {
        /// <summary>properties that every row keeps, so that the SDK can tell what the object is</summary>
        static readonly string[] s_identity = { "SI_ID", "SI_CUID", "SI_KIND", "SI_PROGID" };

        List<string> m_tokens;
        int m_pos;

        public int Every = -1, Top = -1;
        public bool All, Count;
        public List<string> Select = new List<string>();
        public List<string> Tables = new List<string>();
        Func<CmsBag, bool> m_where = o => true;
        readonly List<KeyValuePair<string, bool>> m_orderBy = new List<KeyValuePair<string, bool>>();

        public static CmsQuery Parse( string text )
        {
            CmsQuery q = new CmsQuery();
            q.m_tokens = Tokenize( text ?? "" );
            q.ParseQuery();
            return q;
        }

        #region parser

        static List<string> Tokenize( string s )
        {
            List<string> tokens = new List<string>();
            int i = 0;
            while ( i < s.Length )
            {
                char c = s[i];
                if ( char.IsWhiteSpace( c ) ) { i++; continue; }
                if ( c == '\'' || c == '"' )
                {
                    StringBuilder sb = new StringBuilder( "'" );
                    i++;
                    while ( i < s.Length )
                    {
                        if ( s[i] == c && i + 1 < s.Length && s[i + 1] == c ) { sb.Append( c ); i += 2; continue; }
                        if ( s[i] == c ) break;
                        sb.Append( s[i++] );
                    }
                    i++;
                    tokens.Add( sb.ToString() );
                    continue;
                }
                if ( "(),*".IndexOf( c ) >= 0 ) { tokens.Add( c.ToString() ); i++; continue; }
                if ( "<>=!".IndexOf( c ) >= 0 )
                {
                    string op = c.ToString();
                    if ( i + 1 < s.Length && "<>=".IndexOf( s[i + 1] ) >= 0 && ( c != '=' ) )
                        op += s[i + 1];
                    tokens.Add( op );
                    i += op.Length;
                    continue;
                }
                int start = i;
                while ( i < s.Length && !char.IsWhiteSpace( s[i] ) && "(),*<>=!'\"".IndexOf( s[i] ) < 0 )
                    i++;
                tokens.Add( s.Substring( start, i - start ) );
            }
            return tokens;
        }

        string Peek { get { return m_pos < m_tokens.Count ? m_tokens[m_pos] : null; } }

        bool Is( string word ) { return Peek != null && string.Equals( Peek, word, StringComparison.OrdinalIgnoreCase ); }

        string Next()
        {
            if ( m_pos >= m_tokens.Count )
                throw new FormatException( "The query ends too early." );
            return m_tokens[m_pos++];
        }

        void Expect( string word )
        {
            string t = Next();
            if ( !string.Equals( t, word, StringComparison.OrdinalIgnoreCase ) )
                throw new FormatException( "Expected " + word + " in the query, found " + t + "." );
        }

        void ParseQuery()
        {
            Expect( "SELECT" );
            while ( Is( "EVERY" ) || Is( "TOP" ) )
            {
                bool every = Is( "EVERY" );
                Next();
                int n = int.Parse( Next(), CultureInfo.InvariantCulture );
                if ( every ) Every = n; else Top = n;
            }
            do
            {
                if ( Is( "*" ) ) { Next(); All = true; }
                else if ( Is( "count" ) )
                {
                    Next(); Expect( "(" ); Select.Add( Next() ); Expect( ")" );
                    Count = true;
                }
                else
                    Select.Add( Next() );
            } while ( Is( "," ) && Next() != null );
            Expect( "FROM" );
            Tables.Add( Next().ToUpperInvariant() );
            while ( Is( "," ) ) { Next(); Tables.Add( Next().ToUpperInvariant() ); }
            if ( Is( "WHERE" ) )
            {
                Next();
                m_where = ParseOr();
            }
            if ( Is( "ORDER" ) )
            {
                Next(); Expect( "BY" );
                do
                {
                    string p = Next();
                    bool desc = false;
                    if ( Is( "DESC" ) ) { Next(); desc = true; }
                    else if ( Is( "ASC" ) ) Next();
                    m_orderBy.Add( new KeyValuePair<string, bool>( p, desc ) );
                } while ( Is( "," ) && Next() != null );
            }
            if ( Peek != null )
                throw new FormatException( "Unexpected " + Peek + " in the query." );
        }

        Func<CmsBag, bool> ParseOr()
        {
            Func<CmsBag, bool> left = ParseAnd();
            while ( Is( "OR" ) )
            {
                Next();
                Func<CmsBag, bool> l = left, r = ParseAnd();
                left = o => l( o ) || r( o );
            }
            return left;
        }

        Func<CmsBag, bool> ParseAnd()
        {
            Func<CmsBag, bool> left = ParseNot();
            while ( Is( "AND" ) )
            {
                Next();
                Func<CmsBag, bool> l = left, r = ParseNot();
                left = o => l( o ) && r( o );
            }
            return left;
        }

        Func<CmsBag, bool> ParseNot()
        {
            if ( Is( "NOT" ) )
            {
                Next();
                Func<CmsBag, bool> inner = ParseNot();
                return o => !inner( o );
            }
            if ( Is( "(" ) )
            {
                Next();
                Func<CmsBag, bool> inner = ParseOr();
                Expect( ")" );
                return inner;
            }
            return ParseCondition();
        }

        Func<CmsBag, bool> ParseCondition()
        {
            string prop = Next();
            bool negate = false;
            if ( Is( "NOT" ) ) { Next(); negate = true; }
            if ( Is( "IN" ) )
            {
                Next(); Expect( "(" );
                List<string> values = new List<string>();
                while ( !Is( ")" ) )
                {
                    values.Add( Next() );
                    if ( Is( "," ) ) Next();
                }
                Expect( ")" );
                return o => values.Exists( v => Compare( o[prop], v ) == 0 ) != negate;
            }
            if ( Is( "LIKE" ) )
            {
                Next();
                Regex like = LikeToRegex( Literal( Next() ) );
                return o => like.IsMatch( Convert.ToString( o[prop], CultureInfo.InvariantCulture ) ?? "" ) != negate;
            }
            string op = Next();
            string value = Next();
            switch ( op )
            {
                case "=": return o => Compare( o[prop], value ) == 0;
                case "<>": case "!=": return o => Compare( o[prop], value ) != 0;
                case "<": return o => Compare( o[prop], value ) < 0;
                case ">": return o => Compare( o[prop], value ) > 0;
                case "<=": return o => Compare( o[prop], value ) <= 0;
                case ">=": return o => Compare( o[prop], value ) >= 0;
            }
            throw new FormatException( "Unknown operator " + op + " in the query." );
        }

        /// <summary>
        /// LIKE: % any run, _ one character, [..] one of the characters inside (so [%] is a plain %)
        /// </summary>
        static Regex LikeToRegex( string pattern )
        {
            StringBuilder re = new StringBuilder( "^" );
            for ( int i = 0; i < pattern.Length; i++ )
            {
                char c = pattern[i];
                if ( c == '%' ) re.Append( ".*" );
                else if ( c == '_' ) re.Append( '.' );
                else if ( c == '[' && pattern.IndexOf( ']', i + 1 ) > i + 1 )
                {
                    int end = pattern.IndexOf( ']', i + 1 );
                    re.Append( '[' ).Append( Regex.Escape( pattern.Substring( i + 1, end - i - 1 ) ).Replace( "]", "\\]" ) ).Append( ']' );
                    i = end;
                }
                else re.Append( Regex.Escape( c.ToString() ) );
            }
            return new Regex( re.Append( '$' ).ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline );
        }

        static string Literal( string token ) { return token.StartsWith( "'" ) ? token.Substring( 1 ) : token; }

        #endregion

        #region comparing

        /// <summary>
        /// compares a stored value with a literal of the query: as numbers where both are numbers (a missing value
        /// counts as 0 then), as a date to the millisecond where the stored value is one, else as text ignoring case
        /// </summary>
        public static int Compare( object stored, string token )
        {
            string literal = Literal( token );
            if ( stored is DateTime )
            {
                DateTime d;
                if ( DateTime.TryParseExact( literal, "yyyy MM dd HH mm ss fff", CultureInfo.InvariantCulture,
                        DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out d )
                    || DateTime.TryParse( literal, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out d ) )
                    return ToMillisecond( (DateTime)stored ).CompareTo( d );
            }
            double number, value;
            if ( double.TryParse( literal, NumberStyles.Float, CultureInfo.InvariantCulture, out number ) )
            {
                if ( stored == null )
                    return 0.0.CompareTo( number );
                if ( TryNumber( stored, out value ) )
                    return value.CompareTo( number );
            }
            if ( stored == null )
                return -1;
            return string.Compare( Text( stored ), literal, StringComparison.OrdinalIgnoreCase );
        }

        static bool TryNumber( object v, out double d )
        {
            if ( v is bool ) { d = (bool)v ? 1 : 0; return true; }
            if ( v is string || v is CmsBag || v is byte[] || v is DateTime )
                return double.TryParse( v as string, NumberStyles.Float, CultureInfo.InvariantCulture, out d );
            d = Convert.ToDouble( v, CultureInfo.InvariantCulture );
            return true;
        }

        static string Text( object v ) { return Convert.ToString( v, CultureInfo.InvariantCulture ); }

        /// <summary>a stored date as the CMS keeps it: in UTC, to the millisecond</summary>
        static DateTime ToMillisecond( DateTime d )
        {
            d = d.ToUniversalTime();
            return d.AddTicks( -( d.Ticks % TimeSpan.TicksPerMillisecond ) );
        }

        /// <summary>order of two stored values: missing first, then numbers, dates and text as Compare does</summary>
        static int CompareStored( object a, object b )
        {
            if ( a == null || b == null )
                return ( a == null ? 0 : 1 ) - ( b == null ? 0 : 1 );
            double x, y;
            if ( TryNumber( a, out x ) && TryNumber( b, out y ) )
                return x.CompareTo( y );
            if ( a is DateTime && b is DateTime )
                return ToMillisecond( (DateTime)a ).CompareTo( ToMillisecond( (DateTime)b ) );
            return string.Compare( Text( a ), Text( b ), StringComparison.OrdinalIgnoreCase );
        }

        #endregion

        /// <summary>
        /// This stub matches every object in the named tables and checks no rights, whereas the CMS
        /// returns only the objects that the querying user may see.
        /// </summary>
        public CmsResult Run( IEnumerable<KeyValuePair<CmsBag, string>> objects )
        {
            List<CmsBag> matches = new List<CmsBag>();
            foreach ( KeyValuePair<CmsBag, string> o in objects )
                if ( Tables.Contains( o.Value ) && m_where( o.Key ) )
                    matches.Add( o.Key );
            matches.Sort( ( a, b ) =>
            {
                foreach ( KeyValuePair<string, bool> key in m_orderBy )
                {
                    int c = CompareStored( a[key.Key], b[key.Key] );
                    if ( c != 0 )
                        return key.Value ? -c : c;
                }
                return CompareStored( a["SI_ID"], b["SI_ID"] );
            } );

            CmsResult result = new CmsResult { ResultCount = matches.Count };
            if ( Count )
            {
                CmsBag row = new CmsBag();
                row.Bag( "SI_AGGREGATE_COUNT" )[Select[0].ToUpperInvariant()] = matches.Count;
                result.Rows.Add( row );
                return result;
            }
            if ( Top >= 0 && matches.Count > Top )
                matches.RemoveRange( Top, matches.Count - Top );
            if ( Every > 0 )
            {
                // per block of n rows the first and the last; a trailing partial block gives only its first
                List<CmsBag> picked = new List<CmsBag>();
                for ( int i = 0; i < matches.Count; i += Every )
                {
                    picked.Add( matches[i] );
                    if ( i + Every <= matches.Count && Every > 1 )
                        picked.Add( matches[i + Every - 1] );
                }
                matches = picked;
            }
            foreach ( CmsBag o in matches )
                result.Rows.Add( Project( o ) );
            return result;
        }

        CmsBag Project( CmsBag o )
        {
            if ( All )
                return o.Clone();
            CmsBag row = new CmsBag();
            foreach ( string p in s_identity )
                if ( o.Contains( p ) )
                    row.Set( p, o[p], o.GetFlags( p ) );
            foreach ( string p in Select )
            {
                object v = o[p];
                if ( v == null )
                    continue;
                row.Set( o.NameOf( p ) ?? p, v is CmsBag ? ( (CmsBag)v ).Clone() : v, o.GetFlags( p ) );
            }
            return row;
        }
    }
}
