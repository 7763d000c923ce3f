// Stand-in for the SDK's object URL: a class name and a property bag, written as ClassName{...} (see Wire).
using BusinessObjects.Enterprise.Exception;
using BusinessObjects.Enterprise.Lib.Properties;

namespace BusinessObjects.Enterprise.Lib.Uri
{
    public partial class ObURL
    {
        public ObURL()
        {
            Properties = new PropertyBag();
        }

        public ObURL( string text )
        {
            int brace = text == null ? -1 : text.IndexOf( '{' );
            if ( brace < 0 )
                throw new SDKException( "not an object URL: " + text );
            ClassName = text.Substring( 0, brace );
            Properties = new PropertyBag( Wire.Unpack( text, ref brace ) );
        }

        public string ClassName { get; set; }

        public PropertyBag Properties { get; private set; }

        public override string ToString() { return ClassName + Wire.Pack( Properties.Record ); }
    }

    public static partial class ObURLPacker
    {
        /// <summary>the property of a nested record that holds its class name</summary>
        public const string CLASS_NAME = "__class";
    }
}
