// Stand-in for the SDK's exceptions (BusinessObjects.Enterprise.Exception.SDKException and its nested kinds).
namespace BusinessObjects.Enterprise.Exception
{
    public partial class SDKException : System.Exception
    {
        public SDKException() { }
        public SDKException( string message ) : base( message ) { }
        public SDKException( System.Exception inner ) : base( inner.Message, inner ) { }
        public SDKException( string message, System.Exception inner ) : base( message, inner ) { }

        /// <summary>an SDK exception for any exception: itself where it is one</summary>
        public static SDKException map( System.Exception e ) { return e as SDKException ?? new UnexpectedException( e ); }

        public partial class PluginNotFoundException : SDKException
        {
            public PluginNotFoundException( string progId ) : base( "plug-in not found: " + progId ) { }
        }

        public partial class UnexpectedException : SDKException
        {
            public UnexpectedException() : base( "unexpected error" ) { }
            public UnexpectedException( System.Exception e ) : base( "unexpected error: " + e.Message, e ) { }
        }

        public partial class UnexpectedValueException : SDKException
        {
            public UnexpectedValueException( object id, object value ) : base( "unexpected value of " + Name( id ) + ": " + value ) { }
        }

        public partial class PropertyNotFoundException : SDKException
        {
            public PropertyNotFoundException( object id ) : base( "property not found: " + Name( id ) ) { }
        }

        public partial class UriFormatException : SDKException
        {
            public UriFormatException( string value, System.Exception e ) : base( "bad URI: " + value, e ) { }
        }

        public partial class NoRightException : SDKException
        {
            public NoRightException( int right ) : base( "the right " + right + " is not granted" ) { }
        }

        public partial class InvalidArgumentException : SDKException
        {
            public InvalidArgumentException( string argument ) : base( "invalid argument: " + argument ) { }
        }

        public partial class ServiceFailureException : SDKException
        {
            public ServiceFailureException( string service, string reason ) : base( "service " + service + " failed: " + reason ) { }
        }

        internal static string Name( object id )
        {
            return id is int ? Lib.Properties.IDHelper.idToName( (int)id ) : System.Convert.ToString( id );
        }
    }
}
