// Stand-in for Microsoft.Web.Services2.Dime (WSE 2.0): DIME attachments and the DIME message format
// (Direct Internet Message Encapsulation): a row of records, each a 12-byte header, then its id, type and
// data, each padded to 4 bytes. The first record holds the SOAP envelope.
using System;
using System.Collections;
using System.IO;
using System.Text;
using Microsoft.Web.Services2.Attachments;

namespace Microsoft.Web.Services2.Dime
{
	public enum TypeFormat
	{
		Unchanged = 0,
		MediaType = 1,
		AbsoluteUri = 2,
		Unknown = 3,
		None = 4
	}

	public class DimeAttachment : Attachment
	{
		private TypeFormat typeFormat;

		/// <summary>
		/// An attachment holding the bytes of the file at path, read now.
		/// </summary>
		public DimeAttachment(string contentType, TypeFormat typeFormat, string path)
			: this(contentType, typeFormat, new MemoryStream(File.ReadAllBytes(path)))
		{
		}

		public DimeAttachment(string contentType, TypeFormat typeFormat, Stream stream) : base(contentType, stream)
		{
			this.typeFormat = typeFormat;
		}

		public TypeFormat TypeFormat
		{
			get { return typeFormat; }
		}
	}

	/// <summary>
	/// One record of a DIME message.
	/// </summary>
	public class DimeRecord
	{
		public const string SoapEnvelopeType = "http://schemas.xmlsoap.org/soap/envelope/";
		public const string ContentType = "application/dime";

		public string Id;
		public string Type;
		public TypeFormat TypeFormat;
		public byte[] Data;

		public DimeRecord(string id, string type, TypeFormat typeFormat, byte[] data)
		{
			Id = id;
			Type = type;
			TypeFormat = typeFormat;
			Data = data;
		}

		/// <summary>
		/// The SOAP envelope as the first record, then the attachments.
		/// </summary>
		public static byte[] WriteMessage(byte[] soap, AttachmentCollection attachments)
		{
			ArrayList records = new ArrayList();
			records.Add(new DimeRecord("uuid:" + Guid.NewGuid(), SoapEnvelopeType, TypeFormat.AbsoluteUri, soap));
			foreach (Attachment attachment in attachments)
			{
				MemoryStream data = new MemoryStream();
				attachment.Stream.Position = 0;
				attachment.Stream.CopyTo(data);
				DimeAttachment dime = attachment as DimeAttachment;
				records.Add(new DimeRecord("uuid:" + Guid.NewGuid(), attachment.ContentType, dime != null ? dime.TypeFormat : TypeFormat.MediaType, data.ToArray()));
			}
			MemoryStream message = new MemoryStream();
			for (int i = 0; i < records.Count; i++)
			{
				DimeRecord record = (DimeRecord)records[i];
				byte[] id = Encoding.ASCII.GetBytes(record.Id);
				byte[] type = Encoding.ASCII.GetBytes(record.Type);
				// version 1, message begin on the first record, message end on the last, no chunks
				message.WriteByte((byte)(0x08 | (i == 0 ? 0x04 : 0) | (i == records.Count - 1 ? 0x02 : 0)));
				message.WriteByte((byte)((int)record.TypeFormat << 4));
				WriteBigEndian(message, 0, 2);
				WriteBigEndian(message, id.Length, 2);
				WriteBigEndian(message, type.Length, 2);
				WriteBigEndian(message, record.Data.Length, 4);
				WritePadded(message, id);
				WritePadded(message, type);
				WritePadded(message, record.Data);
			}
			return message.ToArray();
		}

		/// <summary>
		/// The records of a DIME message, up to the one that ends it.
		/// </summary>
		public static DimeRecord[] ReadMessage(Stream stream)
		{
			ArrayList records = new ArrayList();
			bool end = false;
			while (!end)
			{
				byte[] header = ReadPadded(stream, 12);
				if ((header[0] >> 3) != 1 || (header[0] & 0x01) != 0)
				{
					throw new InvalidDataException("Not a DIME version 1 record, or a chunked one.");
				}
				end = (header[0] & 0x02) != 0;
				ReadPadded(stream, header[2] << 8 | header[3]);
				string id = Encoding.ASCII.GetString(ReadPadded(stream, header[4] << 8 | header[5]));
				string type = Encoding.ASCII.GetString(ReadPadded(stream, header[6] << 8 | header[7]));
				byte[] data = ReadPadded(stream, header[8] << 24 | header[9] << 16 | header[10] << 8 | header[11]);
				records.Add(new DimeRecord(id, type, (TypeFormat)(header[1] >> 4), data));
			}
			return (DimeRecord[])records.ToArray(typeof(DimeRecord));
		}

		private static void WriteBigEndian(Stream stream, int value, int bytes)
		{
			for (int shift = (bytes - 1) * 8; shift >= 0; shift -= 8)
			{
				stream.WriteByte((byte)(value >> shift));
			}
		}

		private static void WritePadded(Stream stream, byte[] bytes)
		{
			stream.Write(bytes, 0, bytes.Length);
			stream.Write(new byte[3], 0, (4 - bytes.Length % 4) % 4);
		}

		private static byte[] ReadPadded(Stream stream, int length)
		{
			byte[] bytes = new byte[length];
			int read = 0;
			int padding = (4 - length % 4) % 4;
			while (read < length + padding)
			{
				int n = read < length ? stream.Read(bytes, read, length - read) : stream.Read(new byte[padding], 0, length + padding - read);
				if (n <= 0)
				{
					throw new EndOfStreamException("The DIME message ends inside a record.");
				}
				read += n;
			}
			return bytes;
		}
	}
}
