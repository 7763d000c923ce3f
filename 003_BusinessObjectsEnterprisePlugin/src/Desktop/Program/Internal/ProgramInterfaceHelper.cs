namespace BusinessObjects.Enterprise.Plugin.Desktop.Program.Internal
{
	using Enterprise.Properties;
	using Enterprise.Properties.Internal;
	using Enterprise.Lib.Encryption;
	using AbstractProperty = Enterprise.Lib.Properties.Property;
	using AbstractPropertyBag = Enterprise.Lib.Properties.PropertyBag;
	using Enterprise.Infostore;
	using Enterprise.Infostore.Internal;
	
	/// <summary> This helper class contains a few methods that are commonly used in 
	/// program subtype classes that implement the program interface hierarcy.
	/// 
	/// NOTE: Because these methods are acting on behalf of other classes, the developer
	/// needs to be sure that these methods are thread-safe where it makes sense.
	/// 
	/// </summary>
	/// <seealso cref="IProgram">
	/// </seealso>
	/// <seealso cref="IBinaryProgram">
	/// </seealso>
	/// <seealso cref="IJavaProgram">
	/// </seealso>
	/// <seealso cref="IScriptProgram">
	/// </seealso>
	internal class ProgramInterfaceHelper
	{
		/// <summary>
		/// The first file is treated as the program file in File, getFileName and the result
		/// stream.
		/// </summary>
		private const int FILE_INDEX = 0;
		
		private AbstractPropertyBag m_processBag;
		private IFiles m_files;
		private IInfoObject m_object;
		
		
		internal string File
		{
			set
			{
				// Files are fetched lazily and cached, so every file accessor calls ensureFiles
				// first.
				ensureFiles();
				
				// Keeps exactly one program file: the first set adds it, later sets replace index
				// 0.
				if (m_files.Count == 0)
					m_files.AddFile(value, false);
				else
					m_files.Replace(FILE_INDEX, value, false);
			}
			
		}
		/// <summary>
		/// Returns an empty array when there are no files.
		/// </summary>
		internal string[] FileNames
		{
			get
			{
				ensureFiles();
				string[] fileNames = new string[m_files.Count];
				for (int i = 0; i < m_files.Count; ++i)
				{
					fileNames[i] = getFileName(m_files[i]);
				}
				
				return fileNames;
			}
			
		}
		internal string Args
		{
			get
			{
				return m_processBag.GetString(PropertyIds.SI_ARGS);
			}
			
			set
			{
				m_processBag.SetProperty(PropertyIds.SI_ARGS, value);
			}
			
		}
		internal string UserName
		{
			get
			{
				return m_processBag.GetString(PropertyIds.SI_USER);
			}
			
			set
			{
				m_processBag.SetProperty(PropertyIds.SI_USER, value);
			}
			
		}
		internal string WorkingDir
		{
			get
			{
				return m_processBag.GetString(PropertyIds.SI_WORKINGDIR);
			}
			
			set
			{
				m_processBag.SetProperty(PropertyIds.SI_WORKINGDIR, value);
			}
			
		}
		internal string Password
		{
			set
			{
				// Uses addItem rather than SetProperty so the credential carries the CUD flags;
				// the value is decrypted later through the bag's encrypter.
				m_processBag.addItem(PropertyIds.SI_CRED_KEY, value, (int) (PropertyFlags.PROPAGATE_CUD | PropertyFlags.CUD_UPDATE));
			}
		}
		internal bool PasswordSet
		{
			get
			{
				return !(m_processBag.getItem(PropertyIds.SI_CRED_KEY) == null);
			}
		}
		internal bool PasswordNotEmpty
		{
			get
			{
				// The stored value is decrypted before comparing; a missing property gives false
				// without decrypting.
				AbstractProperty prop = m_processBag.getItem(PropertyIds.SI_CRED_KEY);
				Encryption encripter = m_processBag.Encrypter;
				//owing to the current design, owning passwordSet knowledge is not clean
				return ((prop != null) && (! "".Equals(encripter.decrypt((string) prop.Value))));
			}
			
		}
		
		
        //PRIVATE:
		
		
		internal ProgramInterfaceHelper(IInfoObject object_Renamed)
		{
			m_processBag = (AbstractPropertyBag) object_Renamed.ProcessingInfo;
			m_object = object_Renamed;
		}
		
		// Returns the number of programs stored in this InfoObject
		internal virtual int fileSize()
		{
			ensureFiles();
			
			return m_files.Count;
		}
		
		// Add to files, a program which is downloaded from filePath
		internal virtual void  addFile(string filePath)
		{
			ensureFiles();
			
			m_files.AddFile(filePath, false);
			
			return ;
		}
		
		// Returns the name of the default (first) file
		// If none, returns null
		internal virtual string getFileName()
		{
			ensureFiles();
			
			// There is at least 1 file
			if (m_files.Count > 0)
			{
				IFile file = m_files[FILE_INDEX];
				return getFileName(file);
			}
			else
				return null;
		}
		
		// Set the default values for the given propids
		internal virtual void  setDefaultValues(int[] defaultIDs, object[] defaultValues, int[] defaultFlags)
		{
			// All three arrays are indexed by i, so defaultValues and defaultFlags must be at
			// least as long as defaultIDs.
			for (int i = 0; i < defaultIDs.Length; ++i)
			{
				int id = defaultIDs[i];
				// Only adds missing entries; existing values and flags are never overwritten.
				if (m_processBag.getItem(id) == null)
					m_processBag.addItem(id, defaultValues[i], defaultFlags[i]);
			}
			
			return ;
		}
		
		// Returns the name without the directory path of the file
		internal static System.String getFileName(IFile file)
		{
			// Any file that is not local is cast to IRemoteFile, so a file of a third kind throws
			// an InvalidCastException.
			if (file is ILocalFile)
			{
				ILocalFile lFile = (ILocalFile) file;
				// Name on the local file object, so the directory part is dropped.
				return lFile.File.Name;
			}
			else
			{
				IRemoteFile rFile = (IRemoteFile) file;
				return ((IFile) rFile).Name;
			}
		}
		
		private void  ensureFiles()
		{
			if (m_files == null)
				m_files = m_object.Files;
		}
	}
}
