using System;
using System.Runtime.Serialization;

namespace BusinessObjects.Enterprise.Providers
{
	#region EventArgs

	/// <summary>
	/// Provides data for the SYVOTIXOperationFailed event.
	/// </summary>
	public class SYVOTIXOperationFailedEventArgs : EventArgs 
	{
		#region Fields

		/// <summary>
		/// The message passed in when the failure is reported. It is never changed afterwards.
		/// </summary>
		private string m_message;

		#endregion

		#region Constructors

		/// <summary>
		/// Prevents a default instance of the SYVOTIXOperationFailedEventArgs class from being created.
		/// </summary>
		private SYVOTIXOperationFailedEventArgs()
		{
		}
		
		/// <summary>
		/// Initialize a new SYVOTIXOperationFailedEventArgs object.
		/// </summary>
		/// <param name="message">A message that describes the event.</param>
		internal SYVOTIXOperationFailedEventArgs(string message)
			: this()
		{
			m_message = message;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the message that describes the event.
		/// </summary>
		/// <value>
		/// The message that describes the event.
		/// </value>
		public string Message
		{
			get { return m_message; }
		}

		#endregion
	}
	
	#endregion

	#region Exceptions
	
	/// <summary>
	/// Represents an enterprise specific runtime error that is thrown by enterprise system objects.
	/// </summary>
	[Serializable()] 
	public abstract class EnterpriseException : Exception
	{
		#region Constructors

		/// <summary>
		/// The message constructors are internal, so only this assembly can raise these exceptions
		/// with a message.
		/// </summary>
		internal EnterpriseException()
		{
		}
		
		internal EnterpriseException(string message) : base (message)
		{
		}
		internal EnterpriseException(string message, Exception innerException) : base (message, innerException)
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="EnterpriseException"></see> class with serialized data.
		/// </summary>
		/// <param name="info"> the object that holds the serialized object data. </param>
		/// <param name="context"> the contextual information about the source or destination.</param>
		protected EnterpriseException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		#endregion
	}

	/// <summary>
	/// Thrown when an authentication token is used to log on to the enterprise, but the load token operation fails.
	/// </summary>
	[Serializable()]
	public class TokenLogonFailedException : EnterpriseException
	{
		#region Constructors

		/// <summary>
		/// No extra state beyond the base exception.
		/// </summary>
		internal TokenLogonFailedException()
		{
		}
		
		// Constructor with message
		internal TokenLogonFailedException(string msg) : base (msg)
		{
		}
		
		// Constructor with message
		internal TokenLogonFailedException(string msg, Exception innerException) : base (msg, innerException)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TokenLogonFailedException"></see> class with serialized data.
		/// </summary>
		/// <param name="info"> the object that holds the serialized object data. </param>
		/// <param name="context"> the contextual information about the source or destination.</param>
		protected TokenLogonFailedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		#endregion
	}
	
	/// <summary>
	/// Represents an exception thrown by the query processor wrapper.
	/// </summary>
	[Serializable()]
	public class DataSourceException : EnterpriseException
	{
		#region Constructors

		/// <summary>
		/// Wraps failures from the query processor. innerException keeps the original cause.
		/// </summary>
		internal DataSourceException()
		{
		}
		internal DataSourceException(string message) : base(message)
		{
		}
		internal DataSourceException(string message, Exception innerException) : base(message, innerException)
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="DataSourceException"></see> class with serialized data.
		/// </summary>
		/// <param name="info"> the object that holds the serialized object data. </param>
		/// <param name="context"> the contextual information about the source or destination.</param>
		protected DataSourceException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		#endregion
	}
	#endregion
}
