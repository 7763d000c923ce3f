// Stand-in for the SDK's tracing: messages go to System.Diagnostics.Trace; asserts only log.
using System.Diagnostics;

namespace BusinessObjects.Enterprise.Lib.Tracing
{
    public partial interface ILogger
    {
        bool isDebugEnabled();
        void debug( string message );
        bool isInfoEnabled();
        void info( string message );
        void warn( string message );
        void warn( string message, System.Exception e );
        void assertNotNull( object o, string message );
    }

    public static partial class TraceManager
    {
        public static ILogger getLogger( string name ) { return new TraceLogger( name ); }

        class TraceLogger : ILogger
        {
            readonly string m_name;
            public TraceLogger( string name ) { m_name = name; }
            /// <summary>
            /// Debug and info both report enabled in this stub, whatever trace level is configured.
            /// </summary>
            public bool isDebugEnabled() { return true; }
            public void debug( string message ) { Trace.WriteLine( message, m_name ); }
            public bool isInfoEnabled() { return true; }
            public void info( string message ) { Trace.WriteLine( message, m_name ); }
            public void warn( string message ) { Trace.TraceWarning( m_name + ": " + message ); }
            public void warn( string message, System.Exception e ) { warn( message + " " + e ); }
            public void assertNotNull( object o, string message ) { if ( o == null ) warn( "assertion failed: " + message ); }
        }
    }
}
