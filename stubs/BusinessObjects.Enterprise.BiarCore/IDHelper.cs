// Stand-in for the platform SDK's property ids: each property name gets an int id, and back.
using System;
using System.Collections.Generic;

namespace BusinessObjects.Enterprise.Lib.Properties
{
    /// <summary>
    /// A purely numeric name is its number. Any other name is a stem and an optional number: each stem gets a block
    /// of ids, so that nameToID("X" + n) == nameToID("X0") + n; a name without a number takes the block's last id.
    /// </summary>
    public static class IDHelper
    {
        const int BlockSize = 0x10000, NoNumber = BlockSize - 1;
        static readonly Dictionary<string, int> s_blocks = new Dictionary<string, int>();
        static readonly List<string> s_stems = new List<string> { "" };

        public static int define( string name ) { return nameToID( name ); }

        public static int nameToID( string name )
        {
            int digits = name.Length;
            while ( digits > 0 && char.IsDigit( name[digits - 1] ) )
                digits--;
            string number = name.Substring( digits );
            int n = NoNumber;
            if ( number.Length > 0 && number.Length < 5 && ( number == "0" || number[0] != '0' ) && int.Parse( number ) < NoNumber )
                n = int.Parse( number );
            else
                digits = name.Length;
            return Block( name.Substring( 0, digits ) ) + n;
        }

        public static string idToName( int id )
        {
            string stem;
            lock ( s_blocks )
                stem = s_stems[id / BlockSize];
            int n = id % BlockSize;
            return n == NoNumber ? stem : stem + n;
        }

        /// <summary>an id given as an int or as its name</summary>
        public static int object2Integer( object id )
        {
            return id is string ? nameToID( (string)id ) : Convert.ToInt32( id );
        }

        static int Block( string stem )
        {
            lock ( s_blocks )
            {
                int block;
                if ( !s_blocks.TryGetValue( stem, out block ) )
                {
                    block = s_stems.Count;
                    s_stems.Add( stem );
                    s_blocks[stem] = block;
                }
                return block * BlockSize;
            }
        }
    }

    public class PropertyFlags
    {
        public const int Null = 0;
    }

    /// <summary>
    /// packs a bag into the CMS wire format, and reads it back; only objects whose own object offers the serial form
    /// use them, and the stand-in SDK's objects do not
    /// </summary>
    public interface IBagPacker
    {
        object pack( PropertyBag bag, int mask1, int mask2, bool flag );
    }

    public interface IBagUnpacker
    {
        void initialize( string text );
    }

    /// <summary>the ids of the properties that the archive engine names</summary>
    public static class PropertyIds
    {
        public static readonly int SI_CHILDREN = IDHelper.nameToID( "SI_CHILDREN" ), SI_CUID = IDHelper.nameToID( "SI_CUID" ),
            SI_DISABLED = IDHelper.nameToID( "SI_DISABLED" ), SI_FILES = IDHelper.nameToID( "SI_FILES" ),
            SI_FLAGS = IDHelper.nameToID( "SI_FLAGS" ), SI_ID = IDHelper.nameToID( "SI_ID" ),
            SI_INSTANCE = IDHelper.nameToID( "SI_INSTANCE" ), SI_INSTANCE_OBJECT = IDHelper.nameToID( "SI_INSTANCE_OBJECT" ),
            SI_KIND = IDHelper.nameToID( "SI_KIND" ), SI_NAME = IDHelper.nameToID( "SI_NAME" ),
            SI_NUM_ALERTS = IDHelper.nameToID( "SI_NUM_ALERTS" ), SI_NUM_FILES = IDHelper.nameToID( "SI_NUM_FILES" ),
            SI_NUM_FOLDERS = IDHelper.nameToID( "SI_NUM_FOLDERS" ), SI_NUM_LOGONS = IDHelper.nameToID( "SI_NUM_LOGONS" ),
            SI_NUM_PROMPTS = IDHelper.nameToID( "SI_NUM_PROMPTS" ), SI_NUM_TEMPLATE_DAYS = IDHelper.nameToID( "SI_NUM_TEMPLATE_DAYS" ),
            SI_NUM_VALUES = IDHelper.nameToID( "SI_NUM_VALUES" ), SI_OWNER = IDHelper.nameToID( "SI_OWNER" ),
            SI_OWNERID = IDHelper.nameToID( "SI_OWNERID" ), SI_PARENT_CUID = IDHelper.nameToID( "SI_PARENT_CUID" ),
            SI_PARENT_FOLDER = IDHelper.nameToID( "SI_PARENT_FOLDER" ), SI_PATH = IDHelper.nameToID( "SI_PATH" ),
            SI_PROCESSINFO = IDHelper.nameToID( "SI_PROCESSINFO" ), SI_PROGID = IDHelper.nameToID( "SI_PROGID" ),
            SI_RIGHTS = IDHelper.nameToID( "SI_RIGHTS" ), SI_SCHEDULEINFO = IDHelper.nameToID( "SI_SCHEDULEINFO" ),
            SI_TOTAL = IDHelper.nameToID( "SI_TOTAL" ), SI_UPDATE_TS = IDHelper.nameToID( "SI_UPDATE_TS" ),
            SI_USERGROUPS = IDHelper.nameToID( "SI_USERGROUPS" ), SI_VALUE = IDHelper.nameToID( "SI_VALUE" );
    }
}
