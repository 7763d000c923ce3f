using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace BusinessObjects.Enterprise.Biar.Support
{
	/// <summary>
	/// A source of XML text for the parsers.
	/// </summary>
	public class XmlSourceSupport
	{
		private TextReader m_reader;

		public XmlSourceSupport(TextReader reader)
		{
			m_reader = reader;
		}

		public TextReader Reader
		{
			get { return m_reader; }
		}

		public void Close()
		{
			m_reader.Close();
		}
	}

	/// <summary>
	/// The attributes of an element as a SAX parser reports them: qualified names, no local names.
	/// </summary>
	public class SaxAttributesSupport
	{
		private List<KeyValuePair<string, string>> m_items = new List<KeyValuePair<string, string>>();

		internal void Add(string qName, string value)
		{
			m_items.Add(new KeyValuePair<string, string>(qName, value));
		}

		public int GetLength() { return m_items.Count; }

		public string GetFullName(int index) { return m_items[index].Key; }

		public string GetLocalName(int index) { return ""; }

		public string GetValue(int index) { return m_items[index].Value; }

		/// <summary>the value of the attribute of that qualified name, or null</summary>
		public string GetValue(string qName)
		{
			foreach (KeyValuePair<string, string> item in m_items)
				if (item.Key == qName)
					return item.Value;
			return null;
		}
	}

	/// <summary>
	/// Receives the events of the SAX parser; the parsers override what they handle.
	/// </summary>
	public class XmlSaxDefaultHandler
	{
		public virtual void startElement(string uri, string localName, string qName, SaxAttributesSupport attributes) {}

		public virtual void endElement(string uri, string localName, string qName) {}

		public virtual void characters(char[] ch, int start, int length) {}
	}

	/// <summary>
	/// A SAX parser over XmlReader. It is not namespace aware: names come as written, xmlns declarations
	/// as attributes, and whitespace between elements is not reported.
	/// </summary>
	public class XmlSAXDocumentManager
	{
		public static XmlSAXDocumentManager NewInstance() { return new XmlSAXDocumentManager(); }

		public static XmlSAXDocumentManager CloneInstance(XmlSAXDocumentManager manager) { return new XmlSAXDocumentManager(); }

		public void parse(XmlSourceSupport source, XmlSaxDefaultHandler handler)
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.IgnoreWhitespace = true;
			settings.IgnoreComments = true;
			settings.IgnoreProcessingInstructions = true;
			using (XmlReader reader = XmlReader.Create(source.Reader, settings))
			{
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case XmlNodeType.Element:
							SaxAttributesSupport attributes = new SaxAttributesSupport();
							string name = reader.Name;
							bool empty = reader.IsEmptyElement;
							while (reader.MoveToNextAttribute())
								attributes.Add(reader.Name, reader.Value);
							handler.startElement("", "", name, attributes);
							if (empty)
								handler.endElement("", "", name);
							break;
						case XmlNodeType.EndElement:
							handler.endElement("", "", reader.Name);
							break;
						case XmlNodeType.Text:
						case XmlNodeType.CDATA:
						case XmlNodeType.SignificantWhitespace:
							char[] text = reader.Value.ToCharArray();
							handler.characters(text, 0, text.Length);
							break;
					}
				}
			}
		}
	}

	public class XmlParserSupportClass
	{
		/// <summary>loads the source's text into the document and hands it back</summary>
		public static XmlDocument ParseDocument(XmlDocument document, XmlSourceSupport source)
		{
			document.Load(source.Reader);
			return document;
		}
	}
}
