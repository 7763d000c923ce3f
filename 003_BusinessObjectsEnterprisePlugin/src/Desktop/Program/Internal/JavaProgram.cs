/*
 * Exposes a Java program's launch settings, which are stored on an InfoObject. Classpath and
 * MainClass are read and written directly on the object's processing-info property bag. Arguments,
 * working directory, file, user name and password go through a ProgramInterfaceHelper bound to the
 * same object. initialize must run before any property is used, because both fields stay null
 * until then. It adds empty-string defaults for arguments, classpath, JVM options, main class and
 * JVM path, and leaves any of these already present unchanged.
 */
namespace BusinessObjects.Enterprise.Plugin.Desktop.Program.Internal
{
	using Enterprise.Properties;
	using AbstractProperty = Enterprise.Lib.Properties.Property;
	using AbstractPropertyBag = Enterprise.Lib.Properties.PropertyBag;
	using Enterprise.Properties.Internal;
	using Enterprise.Infostore;
	
	/// <summary> Java implementation of the IJavaProgram interface.
	/// 
	/// </summary>
	/// <seealso cref="IJavaProgram">
	/// </seealso>
	internal sealed class JavaProgram : IJavaProgram
	{
		private AbstractPropertyBag m_processBag;
		private ProgramInterfaceHelper m_programHelper;
		
		/// <summary>
		/// The three arrays are parallel: entry i of each gives a property id, its default value
		/// and its flags, so they must keep the same length and order. For example, index 1 pairs
		/// SI_CLASSPATH with "" and flag 0.
		/// </summary>
		private static readonly int[] m_defaultValueIDs = new int[]{PropertyIds.SI_ARGS, PropertyIds.SI_CLASSPATH, PropertyIds.SI_JVMOPTIONS, PropertyIds.SI_JAVA_MAIN_CLASS, PropertyIds.SI_JVMPATH};
		private static readonly object[] m_defaultValues = new object[]{"", "", "", "", ""};
		private static readonly int[] m_defaultFlags = new int[]{0, 0, 0, 0, 0};
		
		public string Args
		{
			get
			{
				return m_programHelper.Args;
			}
			
			set
			{
				m_programHelper.Args = value;
			}
			
		}
		public string Classpath
		{
			get
			{
				return m_processBag.GetString(PropertyIds.SI_CLASSPATH);
			}
			
			set
			{
				m_processBag.SetProperty(PropertyIds.SI_CLASSPATH, value);
			}
			
		}
		public string FileName
		{
			get
			{
				// Returns the first file's name without its directory, or null when the object has
				// no files.
				return m_programHelper.getFileName();
			}
		}
		public string MainClass
		{
			get
			{
				return m_processBag.GetString(PropertyIds.SI_JAVA_MAIN_CLASS);
			}
			
			set
			{
				m_processBag.SetProperty(PropertyIds.SI_JAVA_MAIN_CLASS, value);
			}
			
		}
		public string WorkingDir
		{
			get
			{
				return m_programHelper.WorkingDir;
			}
			
			set
			{
				m_programHelper.WorkingDir = value;
			}
			
		}
		public string File
		{
			set
			{
				// Adds the path as the first file when there are none, and otherwise replaces the
				// file at index 0.
				m_programHelper.File = value;
			}
			
		}
		public string UserName
		{
			get
			{
				return m_programHelper.UserName;
			}
			
			set
			{
				m_programHelper.UserName = value;
			}
			
		}
		/// <summary>
		/// Write-only: the helper stores the value under SI_CRED_KEY with propagate and update
		/// flags. PasswordSet reports whether that property exists, and PasswordNotEmpty decrypts
		/// it and compares it with "".
		/// </summary>
		public string Password
		{
			set
			{
				m_programHelper.Password = value;
			}
			
		}
		public bool PasswordNotEmpty
		{
			get
			{
				return m_programHelper.PasswordNotEmpty;
			}
			
		}
		public bool PasswordSet
		{
			get
			{
				return m_programHelper.PasswordSet;
			}
			
		}
		
		
        //PRIVATE:
		
		internal JavaProgram()
		{
		}
		
		/// <summary>
		/// Both fields read from the same InfoObject, so the helper and Classpath or MainClass work
		/// on one bag. Defaults are only added for ids the bag lacks, which makes repeated calls
		/// harmless.
		/// </summary>
		internal void  initialize(IInfoObject object_Renamed)
		{
			m_processBag = (AbstractPropertyBag) object_Renamed.ProcessingInfo;
			m_programHelper = new ProgramInterfaceHelper(object_Renamed);
			
			m_programHelper.setDefaultValues(m_defaultValueIDs, m_defaultValues, m_defaultFlags);
		}
	}
}
