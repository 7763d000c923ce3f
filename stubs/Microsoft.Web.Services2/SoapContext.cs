// Stand-in for Microsoft.Web.Services2.SoapContext (WSE 2.0): what travels with one SOAP message besides
// its XML; here only the attachments.
using Microsoft.Web.Services2.Attachments;

namespace Microsoft.Web.Services2
{
	public class SoapContext
	{
		private AttachmentCollection attachments = new AttachmentCollection();

		public AttachmentCollection Attachments
		{
			get { return attachments; }
		}
	}
}
