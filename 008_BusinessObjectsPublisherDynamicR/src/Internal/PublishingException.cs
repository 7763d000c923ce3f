using System;

namespace BusinessObjects.Publisher.DynamicRecipients.Internal
{
	public class PublishingException : System.Exception
	{
		private string message;
		private Exception exp;

		public PublishingException(){}

		/// <summary>
		/// The message and inner exception are kept in private fields and passed to the base Exception.
		/// </summary>
		public PublishingException(string message_, Exception exp_) : base(message_, exp_)
		{
			message = message_;
			exp = exp_;
		}


		public class DataProviderClassNotFound : PublishingException
		{
			public DataProviderClassNotFound(string className, Exception exp) : base(className, exp) {}
		}
	}
}
