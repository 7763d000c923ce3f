// Stand-in for the SDK's property id helper: the CMS keeps properties by name, the SDK by id.
using System.Collections.Generic;
using System.Reflection;
using BusinessObjects.Enterprise.Properties.Internal;

namespace BusinessObjects.Enterprise.Lib.Properties
{
    public static partial class IDHelper
    {
        static Dictionary<int, string> s_names;

        /// <summary>
        /// the name of the PropertyIds constant; SI_FOLDER_NAME0 + n gives SI_FOLDER_NAMEn; any other id (an item of a
        /// list) is its number
        /// </summary>
        public static string idToName( int id )
        {
            if ( s_names == null )
            {
                Dictionary<int, string> names = new Dictionary<int, string>();
                foreach ( FieldInfo f in typeof( PropertyIds ).GetFields( BindingFlags.Public | BindingFlags.Static ) )
                    names[(int)f.GetValue( null )] = f.Name;
                s_names = names;
            }
            string name;
            if ( s_names.TryGetValue( id, out name ) )
                return name;
            if ( id > PropertyIds.SI_FOLDER_NAME0 && id < PropertyIds.SI_FOLDER_NAME0 + 1000 )
                return "SI_FOLDER_NAME" + ( id - PropertyIds.SI_FOLDER_NAME0 );
            return id.ToString();
        }
    }
}
