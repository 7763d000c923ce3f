// Stand-in for the platform's logging: messages go to System.Diagnostics.Trace; a failed assert is logged, not thrown.
using System.Diagnostics;

namespace BusinessObjects.Foundation.Logging
{
    public partial interface ILogger
    {
        void AssertTrue( bool condition, string message );
        void AssertNotNull( object o, string message );
    }

    public static partial class LoggerManager
    {
        public static ILogger GetLogger( string name ) { return new Logger( name ); }
    }

    public partial class Logger : ILogger
    {
        readonly string m_name;

        public Logger( string name ) { m_name = name; }

        public void AssertTrue( bool condition, string message )
        {
            if ( !condition )
                Trace.TraceWarning( m_name + ": assertion failed: " + message );
        }

        public void AssertNotNull( object o, string message ) { AssertTrue( o != null, message ); }
    }
}
