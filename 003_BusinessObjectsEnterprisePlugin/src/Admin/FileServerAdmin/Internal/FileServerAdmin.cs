/*
 * Reads a file server's settings and live metrics and writes its settings, all keyed by the
 * strings in FileServerAdminConstants. FileServerAdmin reads settings through the Administrator
 * base's getStringProp and getIntProp, and reads metrics through getStringMetric, getIntMetric and
 * getDoubleMetric. Each setter hands its value to ServiceAdmin.setProperty, and commit calls
 * ServiceAdmin.commit. initialize runs the base setup and then calls initServiceAdmin with
 * "FileServerAdmin". ListActiveFiles parses a metric string as an ObURL and turns each nested
 * property bag into an FRSAdminFile, and FileServerAdminFactory builds the administrator for the
 * "admin" category.
 */
using System;
using System.Text;

using BusinessObjects.Enterprise.Infostore;

using BusinessObjects.Enterprise.Lib.Properties;
using BusinessObjects.Enterprise.Lib.Uri;

using BusinessObjects.Enterprise.Oca;

using BusinessObjects.Enterprise.Admin.Internal;
using BusinessObjects.Enterprise.Desktop.Internal;
using BusinessObjects.Enterprise.Plugin.Desktop.Server;

using BusinessObjects.Enterprise.Exception;

namespace BusinessObjects.Enterprise.Plugin.Admin.FileServerAdmin.Internal {
#region FileServerAdmin
	/// <summary>
	/// This class implements IFileServerAdmin.
	/// </summary>
	internal sealed class FileServerAdmin : Administrator, IFileServerAdmin, IServerAdmin {

		internal FileServerAdmin ():base() {
		}

		/// <summary>
		/// It does the plugin-specific initialization
		/// </summary>
		/// <param name="name"></param>
		/// <param name="admin"></param>
		/// <param name="uri"></param>
		/// <param name="serverObj"></param>
		public override void initialize(string name, Object admin, string uri, BusinessObjects.Enterprise.Infostore.IInfoObject serverObj) {
			base.initialize(name, admin, uri, serverObj);
			// Called after base.initialize, so the service admin is set up once the name, admin,
			// uri and server object have been passed to the base.
			initServiceAdmin ("FileServerAdmin");
		}

		/// <seealso cref="WeltaRen.FileServerAdmin.IFileServerAdmin.RootDirectory"/>
		public string RootDirectory {
			get {
				return getStringProp(FileServerAdminConstants.PROP_FRSROOTDIR);
			}
			set {
				// Writes do not take the read path: the value goes to ServiceAdmin, and commit
				// below calls ServiceAdmin.commit.
				ServiceAdmin.setProperty(FileServerAdminConstants.PROP_FRSROOTDIR, value);
			}
		}

		/// <seealso cref="WeltaRen.FileServerAdmin.IFileServerAdmin.MaxIdleTime"/>
		public int MaxIdleTime {
			get {
				// Read-only view of FRSMaxIdleTime; MaxIdleTimeUpdate below reads the same key and
				// is the only member here that can change it.
				return getIntProp(FileServerAdminConstants.PROP_FRSMAXIDLETIME);
			}
		}
	
		/// <seealso cref="WeltaRen.FileServerAdmin.IFileServerAdmin.MaxIdleTimeUpdate"/>
		public int MaxIdleTimeUpdate {
			get {		
				// Reads and sets the same FRSMaxIdleTime property as MaxIdleTime.
				return getIntProp(FileServerAdminConstants.PROP_FRSMAXIDLETIME);
			}
			set {		
				ServiceAdmin.setProperty(FileServerAdminConstants.PROP_FRSMAXIDLETIME, value);
			}
		}

		/// <seealso cref="WeltaRen.FileServerAdmin.IFileServerAdmin.Hostname"/>
		public string Hostname {
			get {
				// Hostname is a metric, not a property, so it has no setter; the same holds for
				// the byte counters, the connection count and the disk figures below.
				return getStringMetric(FileServerAdminConstants.MET_FRSHOSTNAME);
			}
		}

		/// <seealso cref="WeltaRen.FileServerAdmin.IFileServerAdmin.BytesWritten"/>
		public double BytesWritten {
			get {
				// Byte counts and disk figures come back as double, while ClientConnections uses
				// getIntMetric.
				return getDoubleMetric(FileServerAdminConstants.MET_FRSNUMBYTESWRITTEN);
			}
		}

		/// <seealso cref="WeltaRen.FileServerAdmin.IFileServerAdmin.BytesSent"/>
		public double BytesSent {
			get {
				return getDoubleMetric(FileServerAdminConstants.MET_FRSNUMBYTESSENT);
			}
		}

		/// <seealso cref="WeltaRen.FileServerAdmin.IFileServerAdmin.ClientConnections"/>
		public int ClientConnections { 
			get {
				return getIntMetric(FileServerAdminConstants.MET_FRSNUMCLIENTCONNECTIONS);
			}
		}

		/// <seealso cref="WeltaRen.FileServerAdmin.IFileServerAdmin.AvailableDiskSpace"/>
		public double AvailableDiskSpace { 
			get { 
				return getDoubleMetric(FileServerAdminConstants.MET_FRSAVAILABLEDISKSPACE);
			}
		}

		/// <seealso cref="WeltaRen.FileServerAdmin.IFileServerAdmin.DiskSpaceLeft"/> 
		public double DiskSpaceLeft { 
			get {
 				return getDoubleMetric(FileServerAdminConstants.MET_FRSDISKSPACELEFT);
			}
		}

		/// <seealso cref="WeltaRen.FileServerAdmin.IFileServerAdmin.TotalDiskSpace"/>
		public double TotalDiskSpace { 
			get {
				return getDoubleMetric(FileServerAdminConstants.MET_FRSTOTALDISKSPACE);
			}
		}

		/// <seealso cref="WeltaRen.FileServerAdmin.IFileServerAdmin.AvailableDiskPercent"/>
		public double AvailableDiskPercent { 
			get {
				return getDoubleMetric(FileServerAdminConstants.MET_FRSAVAILABLEDISKPERCENT);
			}
		}

		/// <seealso cref="WeltaRen.FileServerAdmin.IFileServerAdmin.ListActiveFiles"/>
		public IFRSAdminFile[] ListActiveFiles {
			get {
				// The metric is a single string in ObURL form; a null metric makes the property
				// return null, not an empty array.
				string value = getStringMetric(FileServerAdminConstants.MET_FRSLISTACTIVEFILES);
				if (value != null)
				{
					ObURL file;
					try
					{
						file = new ObURL(value);
					}
					catch (SDKException e)
					{
						// A parse failure is rethrown as UriFormatException carrying the raw
						// string and the original exception.
						throw new SDKException.UriFormatException(value, e);
					}
				
					PropertyBag bag = file.Properties;
					// Active files sit in a nested bag under "FileList", with one child bag per
					// file, read by index.
					PropertyBag files = bag.GetPropertyBag(FileServerAdminConstants.FRSFSADMACTIVEFILELIST);
					// The array length follows files.Count: with three child bags, indexes 0, 1
					// and 2 each become one FRSAdminFile; with none, an empty array is returned.
					IFRSAdminFile[] ret = new FRSAdminFile[files.Count];
					for (int i=0; i<ret.Length; i++)
					{
						PropertyBag file2 = files.GetPropertyBag(i);
						ret[i] = new FRSAdminFile(file2);
					}
				
					return ret;
				}
				else
					return null;
			}
		}

		
		public void commit() {
			ServiceAdmin.commit();
		}

	}
#endregion FileServerAdmin


#region FileServerAdminConstants
	/// <summary>
	/// PROP_ keys are read and written as properties, MET_ keys are read as metrics, and the
	/// FRSFSADMACTIVE keys name the fields inside the active file list bag.
	/// </summary>
	internal class FileServerAdminConstants {
		// Constants declaration
		public const string PROP_FRSROOTDIR= "FRSRootDirectory";
		public const string PROP_FRSMAXIDLETIME = "FRSMaxIdleTime";
		public const string PROP_FRSCATEGORY = "FRSCategory";

		public const string MET_FRSHOSTNAME = "FRSHostname";

		public const string MET_FRSNUMBYTESWRITTEN = "FRSNumBytesWritten";
		public const string MET_FRSNUMBYTESSENT = "FRSNumBytesSent";
		public const string MET_FRSLISTACTIVEFILES = "FRSListActiveFiles";
		public const string MET_FRSNUMCLIENTCONNECTIONS = "FRSNumClientConnections";
		public const string MET_FRSAVAILABLEDISKSPACE = "FRSAvailableDiskSpace";
		public const string MET_FRSDISKSPACELEFT = "FRSDiskSpaceLeft";
		public const string MET_FRSTOTALDISKSPACE = "FRSTotalDiskSpace";
		public const string MET_FRSAVAILABLEDISKPERCENT = "FRSAvailableDiskPercent";

		public const string FRSFSADMACTIVEFILENAME = "Name";
		public const string FRSFSADMACTIVENUMREADER = "NumReader";
		public const string FRSFSADMACTIVENUMWRITER = "NumWriter";
		public const string FRSFSADMACTIVEFILELIST = "FileList";
	}
#endregion FileServerAdminConstants


#region FileServerAdminFactory
	internal sealed class FileServerAdminFactory : IPluginFactory {

		public FileServerAdminFactory() : base () {
		}
		
		public object makePlugin(string category) {
			// Only the exact string "admin" yields an administrator; any other category, null
			// included, throws PluginNotFoundException with the category appended to
			// "WeltaRen.FileServerAdmin.".
			if (category == "admin") 
				return new FileServerAdmin();
			else
				throw new SDKException.PluginNotFoundException(
					"WeltaRen.FileServerAdmin." + category);
		}
	}  // of pluginFactory
#endregion FileServerAdminFactory

#region FRSAdminFile
	/// <summary>
	/// Snapshot of one active file entry: the name and the reader and writer counts are read once
	/// in the constructor, and the properties only return those stored values.
	/// </summary>
	internal class FRSAdminFile : IFRSAdminFile {
		private string m_fileName;
		private int m_nReaders; 
		private int m_nWriters; 

		/// <seealso cref="WeltaRen.IFRSAdminFile.Filename"/>
		public virtual string Filename {
			get {
				return m_fileName;
			}
		}

		/// <seealso cref="WeltaRen.IFRSAdminFile.Readers"/>
		public virtual int Readers {
			get {
				return m_nReaders;
			}
		}

		/// <seealso cref="WeltaRen.IFRSAdminFile.Writers"/>
		public virtual int Writers {
			get {
				return m_nWriters;
			}
		}

		internal FRSAdminFile (PropertyBag bag) : base(){
			// Reads the "Name", "NumReader" and "NumWriter" entries of one child bag taken from
			// the "FileList" bag.
			m_fileName = bag.GetString(FileServerAdminConstants.FRSFSADMACTIVEFILENAME);
			m_nReaders = bag.GetInt(FileServerAdminConstants.FRSFSADMACTIVENUMREADER);
			m_nWriters = bag.GetInt(FileServerAdminConstants.FRSFSADMACTIVENUMWRITER);
		}

	}
#endregion FRSAdminFile
}
