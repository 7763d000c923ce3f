using System;
using BusinessObjects.Enterprise.Lib.Collections;
using CrystalDecisions.Enterprise;
using BusinessObjects.Foundation.Logging;
using BusinessObjects.Enterprise.ZipLib;
using System.Collections;
using System.IO;
using System.Text;

namespace BusinessObjects.Enterprise.Biar {

	// This object migrates InfoObjects from one SYVOTIX system
	// another using an XML based file format.

	public class BiarEngine {

		private static readonly ILogger LOG =  LoggerManager.GetLogger("BusinessObjects.Enterprise.Biar.BiarEngine");


		public struct ImportResult {
        
			private InfoObjects m_Objects;
			private bool m_ObjectsHashVerified;

			public InfoObjects Objects {
				get {
					return m_Objects;
				}
			}


			public bool ObjectsVerified {
				get {
					return m_ObjectsHashVerified;
				}
			}



			internal ImportResult(InfoObjects obs, bool hashVerified) {
				m_Objects = obs;
				m_ObjectsHashVerified = hashVerified;
			}
		}

		private EnterpriseSession			m_enterpriseSession;
		private InfoStore					m_infoStore = null;
		private XSDManager					m_xsdMgr = null;

		// A BiarEngine instance is initialised with an EnterpriseSession
		// as this is required for registering the plugins with Crystal
		// Enterprise.

		public BiarEngine(EnterpriseSession enterpriseSession) {
			if (enterpriseSession != null) {
				try {
					m_enterpriseSession = enterpriseSession;
					   m_infoStore = (InfoStore)m_enterpriseSession.GetService("InfoStore");
					m_xsdMgr = new XSDManager(m_enterpriseSession, m_infoStore);
				}
				catch (System.Runtime.InteropServices.COMException comEx) {
					throw new XSDException.CESDKException(comEx);
				}

			}
			else {           
				throw new XSDException.InvalidEnterpriseSessionException();
			}
		}

		public BiarEngine(InfoStore infoStore, XSDManager xsdMgr) {
			m_xsdMgr = xsdMgr;
			m_infoStore = infoStore;
			m_enterpriseSession = infoStore.EnterpriseSession;
		}


		// exportToXML - export the objects passed to a biar file to the location on the current machine given by biarFileName
		//               returns a set containing ids of all objects exported

		public Set ExportToXML(InfoObjects infoObjects, string biarFileName, BiarOptions options) {
		
			try
			{	
				FileInfo fileInfo = new FileInfo (biarFileName);
				
				using (ZipOutputStream outStream = new ZipOutputStream(
					fileInfo.FullName)) {
	    			// Entries after this point are written at the highest zlib compression level,
	    			// trading speed for archive size.
	    			outStream.Level = 9;  // Highest compression

					Set ids = new Set(infoObjects.Count);

					// The literal 3 is passed through unchanged to every exporter created in this
					// class.
					XMLExporter xmlExporter = new XMLExporter (m_infoStore, m_xsdMgr, options, 3, outStream);

					// The version entry is written before any object data, so it is the first
					// entry in the archive.
					addBiarInfo(outStream, xmlExporter.Version);
					
					xmlExporter.AddObjects (infoObjects, ids);

					// Close finishes the exporter's output while the zip stream is still open; the
					// using block then closes the zip file itself.
					xmlExporter.Close();
					return ids;
				}
			}
			catch (IOException ioe)
			{
				throw new XSDException.InputOutputException (ioe);
			}
		}


		// exportToXML - export the objects passed to a biar file.
		//               Returns a stream and a set containing ids of all objects exported

		public Stream ExportToXML(InfoObjects infoObjects, string fileLocation, Set ids, BiarOptions options) {
			XMLExporter xmlExporter = new XMLExporter (m_infoStore, m_xsdMgr, options, 3, fileLocation);

			xmlExporter.AddObjects (infoObjects, ids);
			
			return xmlExporter.Close();
		}



		// exportToXML - export the objects passed to a file only.
		//               Returns a set containing ids of all objects exported
		public Set ExportToXML(InfoObjects infoObjects, string xmlFileName, string fileLocation, BiarOptions options) {
			
			// Filled by AddObjects with the ids of every exported object.
			Set ids = new Set(infoObjects.Count);					// returned to caller
			XMLExporter xmlExporter = new XMLExporter (m_infoStore, m_xsdMgr, options, 3, fileLocation);
			xmlExporter.AddObjects (infoObjects, ids);
			Stream infoObjectsStream = xmlExporter.Close();

			// write out the infoObjects stream
			StreamReader infoObjReader = new StreamReader(infoObjectsStream, System.Text.Encoding.UTF8);
			// This second reader wraps the same base stream, so reading through it consumes the
			// data the first reader would see.
			StreamReader outputReader = new StreamReader (infoObjReader.BaseStream, infoObjReader.CurrentEncoding);

			// Write the data to the new file.
			FileStream outputStream = new FileStream (xmlFileName, FileMode.Create);
							
			string value;
			byte[] b;
			// ReadToEnd keeps the line terminators, so the output file holds the lines with their
			// original line breaks.
			while (outputReader.Peek() != -1)
			{
				value = outputReader.ReadToEnd ();
				b = Encoding.UTF8.GetBytes(value);
				outputStream.Write(b,0, b.Length);
			}
			outputStream.Flush();  
			outputStream.Close();

			return ids;
		}


		// importFromBiar - import a biar from the file specified, files will be extracted
		//					to the location in fileLocation.
		//
		//					rootFolderCUID holds the cluuid of the folder the objects will be imported into.
		//
		//					If parameters are needed for the import, they can be passed
		//					as a map of String-String pairs
		public ImportResult ImportFromXML (string xmlFile, string fileLocation, string rootFolderCUID, IDictionary parameters, BiarOptions options) {
			XMLImporter xmlImporter = new XMLImporter (m_infoStore, m_xsdMgr, xmlFile, rootFolderCUID, parameters, options, fileLocation);
			xmlImporter.ImportFromXML();
			return new ImportResult(xmlImporter.ImportedObjects, xmlImporter.ObjectsVerified);
		}

		// Import from a biar file.
		// If the XML is embedded in the biar, use this method.
		public ImportResult ImportFromXML (string biarFile, string rootFolderCUID, IDictionary parameters, BiarOptions options) {
			XMLImporter xmlImporter = new XMLImporter (m_infoStore, m_xsdMgr, biarFile, rootFolderCUID, parameters, options);
			xmlImporter.ImportFromXML();
			return new ImportResult(xmlImporter.ImportedObjects, xmlImporter.ObjectsVerified);
		}


		// Import by processing XML contained in a string.
		public ImportResult ImportFromXMLString (string xmlContent, string rootFolderCUID, IDictionary parameters, BiarOptions options) {
			// The trailing true makes the first argument be read as XML text rather than as a file
			// path.
			XMLImporter xmlImporter = new XMLImporter (m_infoStore, m_xsdMgr, xmlContent, rootFolderCUID, parameters, options, true);
			xmlImporter.ImportFromXML();
			return new ImportResult(xmlImporter.ImportedObjects, xmlImporter.ObjectsVerified);
		}



		// ImportOnlyIntoFRS - get the files of the given infoObjects from the xml file specified,
		//					   files are taken from the location in fileLocation.
		public void ImportOnlyIntoFRS (string xmlFile, string fileLocation, InfoObjects infoObjects, Set objectIds) {
			// An empty root folder cuid, no parameters and zero options are passed because only
			// the files of the given objects are fetched, not the objects themselves.
			XMLImporter xmlImporter = new XMLImporter (m_infoStore, m_xsdMgr, xmlFile, "", null, 0, fileLocation);
			xmlImporter.GetFilesForInfoObjects (infoObjects, objectIds);
		}

		// Get the files from a biar file.
		// If the XML is embedded in the biar, use this method.
		public void ImportOnlyIntoFRS (string biarFile, InfoObjects infoObjects, Set objectIds) {
			XMLImporter xmlImporter = new XMLImporter (m_infoStore, m_xsdMgr, biarFile, "", null, 0);
			xmlImporter.GetFilesForInfoObjects (infoObjects, objectIds);
		}


		//
		// LOGGING CODE
		//
		public static void writeAssert(bool assertion, string message) {
			LOG.AssertTrue(assertion, message);
			// Assert messages always go to standard error, whether or not the assertion holds.
			System.Console.Error.Write(message);
		}

		public static void writeFatal(string message, Exception e) {
			LOG.Fatal(message, e);
			System.Console.Error.Write(message);
			if (e != null) System.Console.Error.Write(e);
		}

		public static void writeError(string message, Exception e) {
			LOG.Error(message, e);
			System.Console.Error.Write(message);
			if (e != null) System.Console.Error.Write(e);
		}

		/// <summary>
		/// Warning, info and debug messages go only to the logger, never to standard error.
		/// </summary>
		public static void writeWarn(string message, Exception e) {
			LOG.Warn(message, e);
		}

		public static void writeInfo(string message, Exception e) {
			LOG.Info(message, e);
		}

		public static void writeDebug(string message, Exception e) {
			LOG.Debug(message, e);
		}


		// Biar version and info handling methods...
		private const string VERSION_INFO_FILENAME  = "version.info";

		internal const string BIARVERSION_PROP = "biarVersion";


		// Adds the biar info to the biar archive
		internal void addBiarInfo(ZipOutputStream outStream, long version) {
			// The version file is a plain zip entry holding "name=value" lines, read back by
			// getBiarInfo.
			outStream.PutNextEntry (new ZipEntry(VERSION_INFO_FILENAME));
			StreamWriter writer = null;

			try {
				writer = new StreamWriter(outStream);

				writeBiarProp(writer, BIARVERSION_PROP, version.ToString());
				
				// The writer must be flushed before the entry is closed; closing the writer would
				// also close the zip stream, so it is left open.
				writer.Flush();

			}
			finally {
				outStream.CloseEntry();
			}
		}

		private void writeBiarProp(StreamWriter writer, string propName, string propValue) {
			writer.WriteLine(propName + "=" + propValue);
		}

		public BiarInfo getBiarInfo (string biarFilename) {
			ZipFile zipfile = new ZipFile(biarFilename);
			ZipEntry entry = zipfile.GetEntry (VERSION_INFO_FILENAME);
			
			// An archive with no version entry yields a BiarInfo whose version is 0.
			if(entry == null) {
				return new BiarInfo();
			}

			Stream s  = null;
			StreamReader reader= null;
			try {
				s = zipfile.GetInputStream (entry);
				reader = new StreamReader (s);

				return new BiarInfo (readPropsFromFile (reader));
			}
			finally {
				// Closing the reader also closes the entry stream under it.
				if (reader != null) reader.Close();
			}

		}

		private System.Collections.Hashtable readPropsFromFile(StreamReader inputReader) {
			System.Collections.Hashtable readerProps = new System.Collections.Hashtable();
			
			string currStr = inputReader.ReadLine();
			while (currStr != null) {
				// Each line must contain "=": a line without one throws at parts[1], and a
				// duplicate name throws in Add. A value that itself contains "=" is cut at the
				// second "=".
				string[] parts = currStr.Split ('=');
				readerProps.Add (parts[0], parts[1]);
				currStr = inputReader.ReadLine();
			}
			return readerProps;
		}
    }
}
