// Stand-in for the platform's logging library: writes the messages of the level that BIAR_LOG_LEVEL names and above to
// the standard error stream; a failed assertion is logged, never thrown.
using System;

namespace BusinessObjects.Foundation.Logging
{
    public interface ILogger
    {
        void AssertNotNull( object o );
        void AssertNotNull( object o, string message );
        void AssertTrue( bool condition );
        void AssertTrue( bool condition, string message );
        void Debug( string message, Exception e );
        void Info( string message, Exception e );
        void Warn( string message );
        void Warn( string message, Exception e );
        void Error( string message );
        void Error( string message, Exception e );
        void Fatal( string message, Exception e );
    }

    public static class LoggerManager
    {
        /// <summary>the lowest level written: DEBUG, INFO, WARN, ERROR or FATAL, from BIAR_LOG_LEVEL; none where it is not set</summary>
        static readonly int s_level = Array.IndexOf( Logger.Levels, ( Environment.GetEnvironmentVariable( "BIAR_LOG_LEVEL" ) ?? "" ).ToUpperInvariant() );

        public static ILogger GetLogger( string name ) { return new Logger( name ); }

        public static ILogger GetLogger( Type type ) { return new Logger( type.Name ); }

        class Logger : ILogger
        {
            internal static readonly string[] Levels = { "DEBUG", "INFO", "WARN", "ERROR", "FATAL" };
            readonly string m_name;

            internal Logger( string name ) { m_name = name; }

            void Write( int level, string message, Exception e )
            {
                if ( s_level >= 0 && level >= s_level )
                    Console.Error.WriteLine( Levels[level] + " " + m_name + ": " + message + ( e == null ? "" : " (" + e.GetType().Name + ": " + e.Message + ")" ) );
            }

            public void AssertNotNull( object o ) { AssertTrue( o != null, "null" ); }
            public void AssertNotNull( object o, string message ) { AssertTrue( o != null, message ); }
            public void AssertTrue( bool condition ) { AssertTrue( condition, "assertion failed" ); }
            public void AssertTrue( bool condition, string message ) { if ( !condition ) Write( 3, "ASSERT " + message, null ); }
            public void Debug( string message, Exception e ) { Write( 0, message, e ); }
            public void Info( string message, Exception e ) { Write( 1, message, e ); }
            public void Warn( string message ) { Write( 2, message, null ); }
            public void Warn( string message, Exception e ) { Write( 2, message, e ); }
            public void Error( string message ) { Write( 3, message, null ); }
            public void Error( string message, Exception e ) { Write( 3, message, e ); }
            public void Fatal( string message, Exception e ) { Write( 4, message, e ); }
        }
    }
}
