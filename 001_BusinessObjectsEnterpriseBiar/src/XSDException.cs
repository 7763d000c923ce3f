/*
 * Gives the archive engine one exception type to catch, XSDException, with sixteen nested
 * subclasses derived from it. Each subclass builds a fixed English sentence from its constructor
 * arguments and passes it to one of the two base constructors. The subclasses that take a caught
 * exception keep it as InnerException, so its original type and stack stay reachable.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace BusinessObjects.Enterprise.Biar
{
	/// <summary>
	/// Base of the errors the archive engine raises while reading schemas and archives; each
	/// nested class names one cause.
	/// </summary>
	public class XSDException : Exception
	{
		/// <summary>
		/// Used by the subclasses that have only text; InnerException stays null.
		/// </summary>
		public XSDException(string message) : base(message) {}

		public XSDException(string message, Exception inner) : base(message, inner) {}

		public class CESDKException : XSDException
		{
			/// <summary>
			/// Prefixes the COM error's own message and keeps the COMException as the inner
			/// exception.
			/// </summary>
			public CESDKException(COMException e) : base("The CMS reported an error: " + e.Message, e) {}
		}

		public class DuplicateXSDPrefixException : XSDException
		{
			/// <summary>
			/// With prefix p, namespace a and other namespace b, the message reads "The prefix p of
			/// a is already used by b."
			/// </summary>
			public DuplicateXSDPrefixException(string prefix, string ns, string otherNs)
				: base("The prefix " + prefix + " of " + ns + " is already used by " + otherNs + ".") {}
		}

		public class ImportFileNotFoundException : XSDException
		{
			public ImportFileNotFoundException(string file) : base("The file to import was not found: " + file) {}
		}

		public class ImportFolderNotFoundException : XSDException
		{
			public ImportFolderNotFoundException(string cuid) : base("The folder to import into was not found: " + cuid) {}
		}

		public class ImportParsingException : XSDException
		{
			/// <summary>
			/// This form keeps the failing exception as inner and repeats its message; the string
			/// form below has no inner exception.
			/// </summary>
			public ImportParsingException(Exception e) : base("The archive could not be read: " + e.Message, e) {}

			public ImportParsingException(string message) : base("The archive could not be read: " + message) {}
		}

		public class InputOutputException : XSDException
		{
			/// <summary>
			/// Keeps the IOException's message unchanged, with no prefix added.
			/// </summary>
			public InputOutputException(IOException e) : base(e.Message, e) {}
		}

		public class InvalidEnterpriseSessionException : XSDException
		{
			public InvalidEnterpriseSessionException() : base("The enterprise session is not valid.") {}
		}

		public class InvalidEnumItemException : XSDException
		{
			public InvalidEnumItemException(string enumName, string item)
				: base("The enumeration " + enumName + " has no item " + item + ".") {}
		}

		public class InvalidXSDException : XSDException
		{
			public InvalidXSDException() : base("The schema is not valid.") {}
		}

		public class MissingDependenciesException : XSDException
		{
			public MissingDependenciesException(string missing) : base("Required objects are missing: " + missing) {}
		}

		public class MissingTypeInfoException : XSDException
		{
			public MissingTypeInfoException(string type) : base("No schema describes the type " + type + ".") {}
		}

		public class NameSpaceURIFormatException : XSDException
		{
			/// <summary>
			/// The message is the URI, a colon and the given text, for example "u: bad" from "u"
			/// and "bad"; the three-argument form also keeps a cause.
			/// </summary>
			public NameSpaceURIFormatException(string uri, string message) : base(uri + ": " + message) {}

			public NameSpaceURIFormatException(string uri, string message, Exception inner) : base(uri + ": " + message, inner) {}
		}

		public class UnknownKindException : XSDException
		{
			public UnknownKindException(string kind) : base("The CMS holds no plug-in of kind " + kind + ".") {}
		}

		public class XSDNotFoundException : XSDException
		{
			public XSDNotFoundException(string kind, string version)
				: base("The CMS holds no schema of kind " + kind + " for version " + version + ".") {}
		}

		public class XSDParsingException : XSDException
		{
			public XSDParsingException(string message) : base("The schema could not be read: " + message) {}

			public XSDParsingException(Exception e) : base("The schema could not be read: " + e.Message, e) {}
		}

		public class XSDVersionConflict : XSDException
		{
			/// <summary>
			/// Joins kind and version with a space before the message, as in "Schema k v: text".
			/// </summary>
			public XSDVersionConflict(string kind, string version, string message)
				: base("Schema " + kind + " " + version + ": " + message) {}
		}
	}
}
