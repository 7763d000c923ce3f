// Stand-in for the publishing web service that the dialogs' SOAP proxy calls: an HTTP server on 127.0.0.1
// (a free port) answering Login, Logout, BrowseFolder, UploadFileDime and DownloadFileDime, SOAP 1.1
// document/literal in the namespace http://ws.crystalreports.com/publisher. Folders and reports are the
// folders and files under a folder on disk: "\Shared\Sales" is <root>/Shared/Sales, a report is a file
// named <name>.rpt, and an object's id is its path. Login sets a session cookie that the other calls need;
// every failure is answered with a SOAP fault.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using Microsoft.Web.Services2.Attachments;
using Microsoft.Web.Services2.Dime;

namespace PublishingService
{
	public class PublishingServer : IDisposable
	{
		public const string Namespace = "http://ws.crystalreports.com/publisher";
		private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
		private const string SessionCookie = "CRPSESSION";

		private string root;
		private TcpListener listener;
		private Hashtable users = new Hashtable();
		private Hashtable sessions = Hashtable.Synchronized(new Hashtable());

		private class User
		{
			public string Password, FirstName, LastName, ShareFolder;
		}

		/// <summary>
		/// Serves the folders under root; starts listening on a free loopback port.
		/// </summary>
		public PublishingServer(string root)
		{
			this.root = Path.GetFullPath(root);
			listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Thread thread = new Thread(Accept);
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// The address the proxy is given, e.g. http://127.0.0.1:40123/services/CRPublisher.
		/// </summary>
		public string Url
		{
			get { return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/services/CRPublisher"; }
		}

		/// <summary>
		/// An account; its share folder (e.g. \Shared) is made under the root if missing.
		/// </summary>
		public void AddUser(string name, string password, string firstName, string lastName, string shareFolder)
		{
			User user = new User();
			user.Password = password;
			user.FirstName = firstName;
			user.LastName = lastName;
			user.ShareFolder = shareFolder;
			users[name] = user;
			Directory.CreateDirectory(DiskPath(shareFolder));
		}

		public void Dispose()
		{
			listener.Stop();
		}

		private void Accept()
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(delegate
				{
					try
					{
						Serve(client);
					}
					catch (Exception)
					{
						// a connection that broke off
					}
				});
			}
		}

		/// <summary>
		/// One HTTP request and its response, then the connection closes.
		/// </summary>
		private void Serve(TcpClient client)
		{
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				Hashtable headers = new Hashtable(StringComparer.OrdinalIgnoreCase);
				string line = ReadLine(stream);
				while ((line = ReadLine(stream)).Length > 0)
				{
					int colon = line.IndexOf(':');
					headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
				}
				if ("100-continue".Equals(headers["Expect"] as string, StringComparison.OrdinalIgnoreCase))
				{
					Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
				}
				// A body is read only by its Content-Length header, so a request sent in chunks
				// without one is read as empty here. An HTTP/1.1 server must accept chunked
				// request bodies.
				byte[] body = new byte[int.Parse((string)headers["Content-Length"] ?? "0")];
				for (int read = 0, n; read < body.Length; read += n)
				{
					if ((n = stream.Read(body, read, body.Length - read)) <= 0)
					{
						return;
					}
				}
				Response response = Handle(headers, body);
				Write(stream, "HTTP/1.1 " + (response.Fault ? "500 Internal Server Error" : "200 OK") + "\r\n"
					+ "Content-Type: " + response.ContentType + "\r\nContent-Length: " + response.Body.Length + "\r\n"
					+ (response.Cookie != null ? "Set-Cookie: " + SessionCookie + "=" + response.Cookie + "; path=/\r\n" : "")
					+ "Connection: close\r\n\r\n");
				stream.Write(response.Body, 0, response.Body.Length);
			}
		}

		private class Response
		{
			public bool Fault;
			public string ContentType = "text/xml; charset=utf-8";
			public byte[] Body;
			public string Cookie;
		}

		private Response Handle(Hashtable headers, byte[] body)
		{
			Response response = new Response();
			try
			{
				byte[] soap = body;
				AttachmentCollection attachments = new AttachmentCollection();
				if (((string)headers["Content-Type"] ?? "").StartsWith(DimeRecord.ContentType))
				{
					DimeRecord[] records = DimeRecord.ReadMessage(new MemoryStream(body));
					soap = records[0].Data;
					for (int i = 1; i < records.Length; i++)
					{
						attachments.Add(new DimeAttachment(records[i].Type, records[i].TypeFormat, new MemoryStream(records[i].Data)));
					}
				}
				XmlDocument request = new XmlDocument();
				request.Load(new MemoryStream(soap));
				XmlNamespaceManager ns = new XmlNamespaceManager(request.NameTable);
				ns.AddNamespace("soap", SoapNamespace);
				XmlElement call = (XmlElement)request.SelectSingleNode("/soap:Envelope/soap:Body/*", ns);
				if (call == null || call.NamespaceURI != Namespace)
				{
					throw new SoapFault("Client", "The request holds no call of this service.");
				}

				StringWriter text = new StringWriter();
				XmlTextWriter xml = new XmlTextWriter(text);
				xml.WriteStartElement("soap", "Envelope", SoapNamespace);
				xml.WriteStartElement("soap", "Body", SoapNamespace);
				xml.WriteStartElement(call.LocalName + "Response", Namespace);
				AttachmentCollection replyAttachments = new AttachmentCollection();
				if (call.LocalName == "Login")
				{
					response.Cookie = Login(xml, Arg(call, "Username"), Arg(call, "Password"));
				}
				else
				{
					string session = Session(headers);
					User user = (User)users[session];
					switch (call.LocalName)
					{
						case "Logout":
							sessions.Remove(SessionId(headers));
							break;
						case "BrowseFolder":
							WriteObject(xml, "Contents", Resolve(user, Arg(call, "FolderPath"), true), XmlConvert.ToBoolean(Arg(call, "IncludeSubFolders")), 1);
							break;
						case "UploadFileDime":
							WriteObject(xml, "Object", Upload(user, Arg(call, "ParentFolderPath"), Arg(call, "FileName"), attachments), false, 0);
							break;
						case "DownloadFileDime":
							FileInfo file = new FileInfo(Resolve(user, Arg(call, "ObjectID"), false));
							xml.WriteStartElement("CRFileInfo");
							xml.WriteElementString("Name", file.Name);
							xml.WriteElementString("Size", XmlConvert.ToString(file.Length));
							xml.WriteEndElement();
							replyAttachments.Add(new DimeAttachment("application/octet-stream", TypeFormat.MediaType, file.FullName));
							break;
						default:
							throw new SoapFault("Client", "Unknown operation: " + call.LocalName);
					}
				}
				EndEnvelope(xml);
				response.Body = Encoding.UTF8.GetBytes(text.ToString());
				if (replyAttachments.Count > 0)
				{
					response.Body = DimeRecord.WriteMessage(response.Body, replyAttachments);
					response.ContentType = DimeRecord.ContentType;
				}
			}
			catch (Exception e)
			{
				SoapFault fault = e as SoapFault;
				StringWriter text = new StringWriter();
				XmlTextWriter xml = new XmlTextWriter(text);
				xml.WriteStartElement("soap", "Envelope", SoapNamespace);
				xml.WriteStartElement("soap", "Body", SoapNamespace);
				xml.WriteStartElement("soap", "Fault", SoapNamespace);
				xml.WriteElementString("faultcode", "soap:" + (fault != null ? fault.Code : "Server"));
				xml.WriteElementString("faultstring", e.Message);
				EndEnvelope(xml);
				response.Fault = true;
				response.Cookie = null;
				response.Body = Encoding.UTF8.GetBytes(text.ToString());
			}
			return response;
		}

		private static void EndEnvelope(XmlWriter xml)
		{
			xml.WriteEndElement();
			xml.WriteEndElement();
			xml.WriteEndElement();
			xml.Flush();
		}

		private class SoapFault : Exception
		{
			public string Code;

			public SoapFault(string code, string message) : base(message)
			{
				Code = code;
			}
		}

		private string Login(XmlWriter xml, string name, string password)
		{
			User user = (User)users[name ?? ""];
			if (user == null || user.Password != password)
			{
				throw new SoapFault("Client", "The user name or password is not correct.");
			}
			string session = Guid.NewGuid().ToString("N");
			sessions[session] = name;
			xml.WriteStartElement("LoginInfo");
			xml.WriteAttributeString("ServiceVersion", "1.0");
			xml.WriteElementString("FirstName", user.FirstName);
			xml.WriteElementString("LastName", user.LastName);
			xml.WriteElementString("AccessibleShareFolderPaths", user.ShareFolder);
			xml.WriteEndElement();
			return session;
		}

		private static string SessionId(Hashtable headers)
		{
			foreach (string cookie in ((string)headers["Cookie"] ?? "").Split(';'))
			{
				string[] pair = cookie.Trim().Split(new char[] { '=' }, 2);
				if (pair.Length == 2 && pair[0] == SessionCookie)
				{
					return pair[1];
				}
			}
			return "";
		}

		/// <summary>
		/// The user name of the caller's session.
		/// </summary>
		private string Session(Hashtable headers)
		{
			string name = (string)sessions[SessionId(headers)];
			if (name == null)
			{
				throw new SoapFault("Client", "Not logged on, or the session has ended.");
			}
			return name;
		}

		private static string Arg(XmlElement call, string name)
		{
			foreach (XmlNode child in call.ChildNodes)
			{
				if (child.LocalName == name)
				{
					return child.InnerText;
				}
			}
			return null;
		}

		private string DiskPath(string path)
		{
			return Path.Combine(root, path.Trim('\\').Replace('\\', Path.DirectorySeparatorChar));
		}

		/// <summary>
		/// The disk path of a folder (or file) that lies in the user's share folder.
		/// </summary>
		private string Resolve(User user, string path, bool folder)
		{
			string share = user.ShareFolder.TrimEnd('\\');
			path = (path ?? "").TrimEnd('\\');
			if ((path != share && !path.StartsWith(share + "\\")) || Array.IndexOf(path.Split('\\'), "..") >= 0
				|| !(folder ? Directory.Exists(DiskPath(path)) : File.Exists(DiskPath(path))))
			{
				throw new SoapFault("Client", (folder ? "Folder" : "Object") + " not found: " + path);
			}
			return DiskPath(path);
		}

		private string Upload(User user, string parent, string fileName, AttachmentCollection attachments)
		{
			string folder = Resolve(user, parent, true);
			if (attachments.Count != 1 || Path.GetFileName(fileName ?? "") != fileName || fileName.Length == 0)
			{
				throw new SoapFault("Client", "An upload takes a file name and one attachment.");
			}
			string path = Path.Combine(folder, fileName);
			using (FileStream file = File.Create(path))
			{
				attachments[0].Stream.CopyTo(file);
			}
			return path;
		}

		/// <summary>
		/// Writes the folder or file at path as a CRObject, with its children down to depth levels
		/// (all levels when deep).
		/// </summary>
		private void WriteObject(XmlWriter xml, string element, string path, bool deep, int depth)
		{
			bool folder = Directory.Exists(path);
			FileSystemInfo info = folder ? (FileSystemInfo)new DirectoryInfo(path) : new FileInfo(path);
			xml.WriteStartElement(element);
			xml.WriteElementString("Name", folder ? info.Name : Path.GetFileNameWithoutExtension(info.Name));
			xml.WriteElementString("Kind", folder ? "Folder" : Kind(info.Extension));
			xml.WriteElementString("ObjectID", ServicePath(path));
			xml.WriteElementString("ParentID", ServicePath(Path.GetDirectoryName(path)));
			if (!folder)
			{
				xml.WriteElementString("Size", XmlConvert.ToString(((FileInfo)info).Length));
			}
			if (folder && (deep || depth > 0))
			{
				ArrayList children = new ArrayList(Directory.GetFileSystemEntries(path));
				children.Sort(StringComparer.Ordinal);
				foreach (string child in children)
				{
					WriteObject(xml, "Children", child, deep, depth - 1);
				}
			}
			xml.WriteElementString("CreateTime", XmlConvert.ToString(info.CreationTimeUtc, XmlDateTimeSerializationMode.Utc));
			xml.WriteElementString("LastUpdateTime", XmlConvert.ToString(info.LastWriteTimeUtc, XmlDateTimeSerializationMode.Utc));
			xml.WriteEndElement();
		}

		private string ServicePath(string path)
		{
			return "\\" + path.Substring(root.Length).Trim(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '\\');
		}

		private static string Kind(string extension)
		{
			switch (extension.ToLowerInvariant())
			{
				case ".rpt": return "CrystalReport";
				case ".xls": return "Excel";
				case ".pdf": return "Pdf";
				case ".ppt": return "PowerPoint";
				case ".rtf": return "Rtf";
				case ".swf": return "Flash";
				case ".txt": return "Txt";
				case ".doc": return "Word";
			}
			return "Unknown";
		}

		private static string ReadLine(Stream stream)
		{
			StringBuilder line = new StringBuilder();
			int c;
			while ((c = stream.ReadByte()) >= 0 && c != '\n')
			{
				if (c != '\r')
				{
					line.Append((char)c);
				}
			}
			return line.ToString();
		}

		private static void Write(Stream stream, string text)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
		}
	}
}
