// Stand-in for Microsoft.Web.Services2.WebServicesClientProtocol (WSE 2.0): a SOAP client proxy that also
// sends the attachments of RequestSoapContext, and receives those of ResponseSoapContext, as a DIME
// message. A call without attachments goes out as plain SOAP.
using System;
using System.IO;
using System.Net;
using Microsoft.Web.Services2.Attachments;
using Microsoft.Web.Services2.Dime;

namespace Microsoft.Web.Services2
{
	public class WebServicesClientProtocol : System.Web.Services.Protocols.SoapHttpClientProtocol
	{
		private SoapContext requestSoapContext = new SoapContext();
		private SoapContext responseSoapContext = new SoapContext();

		/// <summary>
		/// What goes with the next call; it is sent once, then a new empty one takes its place.
		/// </summary>
		public SoapContext RequestSoapContext
		{
			get { return requestSoapContext; }
		}

		/// <summary>
		/// What came with the last response.
		/// </summary>
		public SoapContext ResponseSoapContext
		{
			get { return responseSoapContext; }
		}

		protected override WebRequest GetWebRequest(Uri uri)
		{
			WebRequest request = base.GetWebRequest(uri);
			AttachmentCollection attachments = requestSoapContext.Attachments;
			requestSoapContext = new SoapContext();
			return attachments.Count == 0 ? request : new DimeWebRequest(request, attachments);
		}

		protected override WebResponse GetWebResponse(WebRequest request)
		{
			WebResponse response = base.GetWebResponse(request);
			responseSoapContext = new SoapContext();
			if (response.ContentType == null || !response.ContentType.StartsWith(DimeRecord.ContentType))
			{
				return response;
			}
			DimeRecord[] records;
			using (Stream stream = response.GetResponseStream())
			{
				records = DimeRecord.ReadMessage(stream);
			}
			for (int i = 1; i < records.Length; i++)
			{
				responseSoapContext.Attachments.Add(new DimeAttachment(records[i].Type, records[i].TypeFormat, new MemoryStream(records[i].Data)));
			}
			return new SoapPartResponse(response, records[0].Data);
		}

		/// <summary>
		/// Keeps the SOAP message the proxy writes, and sends it with the attachments as one DIME message.
		/// </summary>
		private class DimeWebRequest : WebRequest
		{
			private WebRequest inner;
			private AttachmentCollection attachments;
			private MemoryStream soap = new MemoryStream();

			public DimeWebRequest(WebRequest inner, AttachmentCollection attachments)
			{
				this.inner = inner;
				this.attachments = attachments;
			}

			public override string Method { get { return inner.Method; } set { inner.Method = value; } }
			public override Uri RequestUri { get { return inner.RequestUri; } }
			public override WebHeaderCollection Headers { get { return inner.Headers; } set { inner.Headers = value; } }
			public override string ContentType { get { return inner.ContentType; } set { inner.ContentType = value; } }
			public override long ContentLength { get { return soap.Length; } set { } }
			public override int Timeout { get { return inner.Timeout; } set { inner.Timeout = value; } }
			public override ICredentials Credentials { get { return inner.Credentials; } set { inner.Credentials = value; } }
			public override bool PreAuthenticate { get { return inner.PreAuthenticate; } set { inner.PreAuthenticate = value; } }
			public override IWebProxy Proxy { get { return inner.Proxy; } set { inner.Proxy = value; } }

			public override Stream GetRequestStream()
			{
				return soap;
			}

			public override WebResponse GetResponse()
			{
				byte[] message = DimeRecord.WriteMessage(soap.ToArray(), attachments);
				inner.ContentType = DimeRecord.ContentType;
				inner.ContentLength = message.Length;
				using (Stream stream = inner.GetRequestStream())
				{
					stream.Write(message, 0, message.Length);
				}
				return inner.GetResponse();
			}
		}

		/// <summary>
		/// The SOAP record of a DIME response, handed to the proxy as a plain XML response.
		/// </summary>
		private class SoapPartResponse : WebResponse
		{
			private WebResponse inner;
			private byte[] soap;

			public SoapPartResponse(WebResponse inner, byte[] soap)
			{
				this.inner = inner;
				this.soap = soap;
			}

			public override string ContentType { get { return "text/xml; charset=utf-8"; } set { } }
			public override long ContentLength { get { return soap.Length; } set { } }
			public override WebHeaderCollection Headers { get { return inner.Headers; } }
			public override Uri ResponseUri { get { return inner.ResponseUri; } }

			public override Stream GetResponseStream()
			{
				return new MemoryStream(soap);
			}

			public override void Close()
			{
				inner.Close();
			}
		}
	}
}
