// Stand-in for Microsoft.Web.Services2.Attachments (WSE 2.0): an attachment is a content type and a stream
// of bytes sent next to the SOAP message.
using System.Collections;
using System.IO;

namespace Microsoft.Web.Services2.Attachments
{
	public abstract class Attachment
	{
		private string contentType;
		private Stream stream;

		protected Attachment(string contentType, Stream stream)
		{
			this.contentType = contentType;
			this.stream = stream;
		}

		public string ContentType
		{
			get { return contentType; }
		}

		public Stream Stream
		{
			get { return stream; }
		}
	}

	public class AttachmentCollection : CollectionBase
	{
		public void Add(Attachment attachment)
		{
			List.Add(attachment);
		}

		public Attachment this[int index]
		{
			get { return (Attachment)List[index]; }
		}
	}
}
