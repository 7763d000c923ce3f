// Stand-in for the SDK's runtime exceptions (namespace BusinessObjects.Enterprise.SDKRuntimeException).
using BusinessObjects.Enterprise.Exception;

namespace BusinessObjects.Enterprise.SDKRuntimeException
{
    public partial class UnexpectedException : System.Exception
    {
        public UnexpectedException() : base( "unexpected error" ) { }
    }

    public partial class UnexpectedValueException : System.Exception
    {
        public UnexpectedValueException( object id, object value ) : base( "unexpected value of " + SDKException.Name( id ) + ": " + value ) { }
    }

    public partial class PropertyNotFound : System.Exception
    {
        public PropertyNotFound( object id ) : base( "property not found: " + SDKException.Name( id ) ) { }
    }
}
