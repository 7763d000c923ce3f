using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Runtime.InteropServices;
using BusinessObjects.Enterprise.ZipLib;
using BusinessObjects.Enterprise.Lib.Collections;
using CrystalDecisions.Enterprise;
using InfoObject = CrystalDecisions.Enterprise.InfoObject;
using InfoObjects = CrystalDecisions.Enterprise.InfoObjects;

namespace BusinessObjects.Enterprise.Biar
{
    /// <summary>
    /// Gathers the XML for each exported object in memory and writes the whole document only in
    /// Close, so Close must come after every AddObjects call.
    /// </summary>
    public class XMLExporter
    {
        /// <summary>
        /// Written as the version attribute of the root element and returned by Version.
        /// </summary>
        private const long version = 1200;
        internal const string BIAR_XML_FILENAME = "BusinessObjects.xml";

        //location of outputfile, when outputting to a file
        private string m_fileLocation;
        //option flags from the command line
        private BiarOptions m_options;
        private ZipOutputStream m_zipFile;

        //manages access to the infostore
        private InfoStore m_infoStore;
        //determines relationships between InfoObjects
        private RelationResolver m_relations;
        private DefinitionSpace m_defnSpace;
        private byte m_majorVersion;

        //the various pieces of the output XML
        private ArrayList m_xmlOuts = new ArrayList();
        /// <summary>
        /// Kept in step with m_xmlOuts: both lists are added to together for each object, and Close
        /// pairs them by index.
        /// </summary>
        private ArrayList m_xmlHeaderOuts = new ArrayList();
        //cuids that have been exported
        private Set m_exportedCuids = new Set();
        //xsds(and its dependencies) that were used
        private Set m_usedXSDs = new Set();

        //constructor for XMLExporter that takes the zip file as a parameter (when doing BIAR export)
        //in this case, we don't have a location for the control file
        internal XMLExporter(InfoStore infoStore, XSDManager xsdMgr, BiarOptions options, byte majorVersion, ZipOutputStream zipFile) : this(infoStore, xsdMgr, options, majorVersion)
        {
            m_zipFile = zipFile;
        }

        //constructor for XMLExporter that takes the location of the Nlx file as a parameter (XML export)
        //in this case we don't have a zip file, because we are not exporting to a BIAR
        internal XMLExporter(InfoStore infoStore, XSDManager xsdMgr, BiarOptions options, byte majorVersion, string fileLocation) : this(infoStore, xsdMgr, options, majorVersion)
        {
            m_fileLocation = fileLocation;
        }
        //general constructor for XMLExporter
        //this constructor converts its parameters into member data and registers the InfoObject XSD
        private XMLExporter(InfoStore infoStore, XSDManager xsdMgr, BiarOptions options, byte majorVersion)
        {
            m_infoStore = infoStore;
            m_relations = new RelationResolver(m_infoStore, options);
            m_options = options;
            m_defnSpace = new DefinitionSpace(xsdMgr);
            m_majorVersion = majorVersion;
            //include the appropriate InfoObject XSD
            XSDVersion xsdVer = m_defnSpace.Manager.GetBestOfRelease("InfoObject", m_majorVersion);
            if(xsdVer == null)
                throw new XSDException.XSDNotFoundException("InfoObject", m_majorVersion.ToString());
            // Registering the InfoObject XSD here is required because Close asks for its prefix;
            // when no XSD exists for the major version, construction fails instead.
            m_defnSpace.AddPluginXSD("InfoObject", xsdVer, null);
        }

        /// <summary>
        /// Gets the version of the BIAR file being created.
        /// </summary>
        internal long Version
        {
            get { return version; }
        }
        ///<summary>Adds a collection of objects to the existing XMLExporter.  Objects are exported into the XML.  
        /// Flags are checked to see if the dependencies should be exported</summary>
        internal void AddObjects(InfoObjects infoObjects, Set ids)
        {
            // Each pass exports one generation of objects and then, if dependencies are wanted,
            // queries the ones they reference; the loop ends when a pass finds nothing new.
            while(infoObjects != null)
            {
                Set dependencies = new Set();
                ExportCollection(infoObjects, ids, dependencies);
                if (XMLOptions.isExportDependencies(m_options))
                    infoObjects = GetDependencies(dependencies, infoObjects);
                else
                    infoObjects = null;
            }
        }

        ///<summary>Adds a collection of objects to the existing XMLExporter Strictly meant for use in the ImportWizard</summary>
        internal void AddObjectsForImportWiz(InfoObjects infoObjects, ref Hashtable idLogMsgTable)
        {
            //initialise/clear the idLogMsgTable hashtable
            if(idLogMsgTable == null)
                idLogMsgTable = new Hashtable();
            else
                idLogMsgTable.Clear();

            // Each object ends up mapped to an empty string on success or to the exception text on
            // failure.
            ExportCollectionForImportWiz(infoObjects, idLogMsgTable);
        }

        ///<summary>Writes the BIAR to the zip stream specified in the constructor if one was</summary>
        internal Stream Close()
        {
            try
            {
                Stream outStream = null;
                MemoryStream fileStream = new MemoryStream();
                StreamWriter outputStreamWriter = new StreamWriter(fileStream, new UTF8Encoding());
                //get the prefix used to refer to our XSD in the xml
                string prefix = m_defnSpace.GetPrefixForXSD(m_defnSpace.GetPluginXSD("InfoObject"));
                //write a piece of XML
                WriteCommonHeader(outputStreamWriter, prefix);

                //now iterate over the object, attaching a properties to the header of each object
                for(int i = 0;i < m_xmlOuts.Count;i++)
                {
                    // Each object's header is written right before its body, giving one
                    // header/body pair per exported object.
                    outputStreamWriter.Write(m_xmlHeaderOuts[i].ToString());
                    outputStreamWriter.Write(m_xmlOuts[i].ToString());
                }

                //write the footer for the common XML to the file
                WriteCommonFooter(outputStreamWriter, prefix);

                outStream = new MemoryStream();
                // The document is copied into a new stream before the writer is closed, since
                // closing the writer also closes fileStream.
                fileStream.WriteTo(outStream);
                outputStreamWriter.Close();
                fileStream.Close();
                // Rewound so that both the zip copy and the caller read from the start.
                outStream.Seek(0, SeekOrigin.Begin);

                //append the output to the zip file if the zipfile constructor was used (see constructors)
                if (m_zipFile != null)
                {
                    m_zipFile.PutNextEntry(new ZipEntry(BIAR_XML_FILENAME));
                    byte[] buffer = new byte[65536];
                    int bytes = 0;
                    // Copied in 64 KB chunks until Read returns 0.
                    while((bytes = outStream.Read(buffer,0,buffer.Length)) > 0)
                        m_zipFile.Write(buffer,0,bytes);
                    m_zipFile.CloseEntry();
                    // Rewound again because the zip copy read the stream to its end.
                    outStream.Seek(0, SeekOrigin.Begin);
                }

                return outStream;
            }
            catch(IOException e)
            {
                throw new XSDException.InputOutputException(e);
            }
        }
        //given a set of InfoObject IDs, returns an InfoObjects of all the objects
        private InfoObjects GetDependencies(Set dependencies, InfoObjects infoObjects)
        {
            try
            {
                //remember the objects already exported so they are not exported again
                foreach(InfoObject io in infoObjects)
                    m_exportedCuids.Add(io.CUID);
                //removes constant level objects, Kinds for instance
                ArrayList toRemove = new ArrayList();
                // Removal is done in a second loop because a set cannot change while it is being
                // enumerated.
                foreach(string cuid in dependencies)
                    if(m_exportedCuids.Contains(cuid) || m_relations.isFixedCuid(cuid))
                        toRemove.Add(cuid);
                foreach(string cuid in toRemove)
                    dependencies.Remove(cuid);

                // Returning null ends the loop in AddObjects.
                if(dependencies.Count == 0)
                    return null;

                string queryString = QueryHelper.getCuidSetQuery(dependencies, "*");
                return m_infoStore.Query(queryString);
            }
            catch(COMException e)
            {
                throw new XSDException.CESDKException(e);
            }
        }

        /// <summary>
        /// Perform the functionality requested via the input params.
        /// This is a helper function for calling either ExportCollection or ExportCollectionForImportWiz
        /// </summary>
        /// <param name="infoObjects">The objects to include in the export</param>
        /// <param name="idLogMsgTable">The table to log messages into (can be null)</param>
        /// <param name="ids">The object ids included in this export (can be null)</param>
        /// <param name="dependencies">Collects the cuids of the objects the exported objects depend on</param>
        private void RealExportCollection(InfoObjects infoObjects, Hashtable idLogMsgTable, Set ids, Set dependencies)
        {
            if(infoObjects.Count > 0)
            {
                Property prop;
                //iterate over the components in the incoming collection
                foreach(InfoObject io in infoObjects)
                {
                    prop = null;
                    try
                    {
                        // Any object that has SI_IGNORE, whatever its value, is left out; a failed
                        // lookup is treated as the property being absent.
                        prop = io.Properties["SI_IGNORE"];
                    }
                    catch
                    {
                        prop = null;
                    }

                    if(prop != null)        //ignore it, do not include it in the export
                        continue;        //goes to the next iteration of the containing foreach loop

                    XMLGenerator generator = null;
        
                    //create an xml generator for this object
                    try
                    {
                        // The generator is given the zip stream for a BIAR export, or the file
                        // location otherwise.
                        if(m_zipFile == null)
                            generator = new XMLGenerator(io, m_relations, m_defnSpace, dependencies, m_options, m_majorVersion, m_fileLocation);
                        else
                            generator = new XMLGenerator(io, m_relations, m_defnSpace, dependencies, m_options, m_majorVersion, m_zipFile);
                    }
                    catch(Exception e)
                    {
                        if(idLogMsgTable != null)
                            idLogMsgTable[io.ID] = e.ToString();
                        BiarEngine.writeError("RealExportCollection(): XMLGenerator constructor failed for " + io.ID + ", continuing", e);
                        // A failure for one object is logged and skipped so the rest of the batch
                        // is still exported.
                        continue;
                    }

                    try
                    {
                        //create the XML from the object
                        generator.Generate();
                        //record in the ids collection that we generated XML for this object
                        if(XMLOptions.isOutputIds(m_options) && ids != null)
                            ids.Add(io.ID);

                        //save the xml to a stream (string)
                        m_xmlHeaderOuts.Add(generator.XMLHeader);
                        // Added only after Generate succeeds, so a failed object adds nothing to
                        // either list and the two lists stay aligned.
                        m_xmlOuts.Add(generator.XMLOutput);

                        if(idLogMsgTable != null)
                            idLogMsgTable[io.ID] = string.Empty;
                    }
                    catch(XSDException.XSDNotFoundException e)
                    {
                        if(idLogMsgTable != null)
                            idLogMsgTable[io.ID] = e.ToString();
                        BiarEngine.writeError("RealExportCollection(): No XSD found for #" + io.ID + ", continuing", e);
                    }
                    catch(Exception e)
                    {
                        if(idLogMsgTable != null)
                            idLogMsgTable[io.ID] = e.ToString();

                        BiarEngine.writeError("RealExportCollection(): Error generating XML for #" + io.ID + ", continuing", e);
                    }
                }
            }
        }

        private void ExportCollectionForImportWiz(InfoObjects infoObjects, Hashtable idLogMsgTable)
        {
            // The dependencies collected here are never followed, so the import wizard exports
            // only the objects it is given.
            Set dependencies = new Set();

            //strictly for the ImportWizard
            RealExportCollection(infoObjects, idLogMsgTable, null, dependencies);
        }

        ///<summary>Converts a collection of InfoObjects to XML.  Each object is converted to an array of 
        /// XmlObjects representing the whole object, then we apply the namespace treatment for the xsd:choice
        /// and xsd:choice(s|) fields, then the final string is output</summary>
        private void ExportCollection(InfoObjects infoObjects, Set ids, Set dependencies)
        {
            //strictly for the ImportWizard
            Hashtable idLogMsgTable = null;

            RealExportCollection(infoObjects, idLogMsgTable, ids, dependencies);
        }

        private void WriteCommonHeader(StreamWriter writer, string ioPrefix)
        {
            StringBuilder tbsb = new StringBuilder();
            tbsb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + "\n");
            tbsb.Append("<!-- generated by Business Objects Enterprise  -->" + "\n");
            tbsb.Append("<" + ioPrefix + ":" + "InfoObjects" + " ");
            
            //We have to depend on the InfoObject XSDs to provide the namespaces for all required
            //plugin XSDs.  The reason for this is that we do not know when we access an InfoObject which
            //plugins it contains information for.
            SortedList duplicateXSDFilter = new SortedList(new XSDComparer(), m_defnSpace.TopXSDs.Count);

            foreach(XSDFile xsd in m_defnSpace.TopXSDs)
                duplicateXSDFilter.Add(xsd, null); //value of null is intended, passing in the XSDFile to the constructor is mainly for the comparison with itself

            //declare the prefixes used my the merge Kind Infoobjects
            foreach(XSDFile xsd in duplicateXSDFilter.Keys)
            {
                tbsb.Append("xmlns" + ":" + m_defnSpace.GetPrefixForXSD(xsd) + "=\"" + xsd.NameSpace + "\" ");
            }
            // Declared outright because the schemaLocation attribute below uses the xsi prefix.
            tbsb.Append("xmlns:" + "xsi" + "=\"" + "http://www.w3.org/2001/XMLSchema-instance" + "\" ");

            tbsb.Append("xsi:schemaLocation" + "=\"");
            IDictionaryEnumerator keys = duplicateXSDFilter.GetEnumerator();
            // The loop reads the first key without checking MoveNext, so TopXSDs must hold at
            // least one entry; the InfoObject XSD added in the constructor is expected to supply
            // it.
            keys.MoveNext();
            XSDFile xsdFile;
            while(true)
            {
                xsdFile = (XSDFile)keys.Key;
                // A kind such as A.B points to the file BusinessObjects_A_B.xsd.
                tbsb.Append(xsdFile.NameSpace + " BusinessObjects_" + xsdFile.Kind.Replace('.','_') + ".xsd");
                if(keys.MoveNext())
                    tbsb.Append(" ");
                else //the last one appended doesn't have a space following it
                {
                    tbsb.Append("\" ");
                    break;
                }
            }

            tbsb.Append("version" + "=\"" + version + "\">\n");

            writer.Write(tbsb.ToString());
            writer.Flush();
        }
        private static void WriteCommonFooter(StreamWriter writer, string ioPrefix)
        {
            writer.Write("</" + QualifiedName.ToString(ioPrefix, "InfoObjects") + ">\n");
            writer.Flush();
        }
        private class XSDComparer : System.Collections.IComparer 
        {
            /// <summary>
            /// required for making a sorted collection of XSDFile, ordered by kind
            /// </summary>
            public int Compare(Object o1, Object o2)
            {
                // Ordinal-insensitive culture comparison of Kind; two XSDs with equal Kind count
                // as duplicates.
                return((XSDFile)o1).Kind.CompareTo(((XSDFile)o2).Kind);
            }
        }
    }
}
