/*
 * Exposes a script program's settings over an InfoObject. Every property delegates to a
 * ProgramInterfaceHelper built on that object, which reads and writes the object's processing-info
 * bag and its file list. initialize must be called before any property, because the helper is null
 * until then. It adds empty-string defaults only for arguments and working directory.
 */
namespace BusinessObjects.Enterprise.Plugin.Desktop.Program.Internal
{
	using Enterprise.Properties;
	using AbstractProperty = Enterprise.Lib.Properties.Property;
	using AbstractPropertyBag = Enterprise.Lib.Properties.PropertyBag;
	using Enterprise.Properties.Internal;
	using Enterprise.Infostore;
	
	/// <summary> Script implementation of the IScriptProgram interface.
	/// 
	/// </summary>
	/// <seealso cref="IScriptProgram">
	/// </seealso>
	
	
	internal sealed class ScriptProgram : IScriptProgram
	{
		private AbstractPropertyBag m_processBag;
		private ProgramInterfaceHelper m_programHelper;
		
		/// <summary>
		/// These are parallel arrays: each index pairs a property id with its default value and
		/// flags, so their lengths must match. For example, index 1 gives SI_WORKINGDIR the value
		/// "" with flag 0.
		/// </summary>
		private static readonly int[] m_defaultValueIDs = new int[]{PropertyIds.SI_ARGS, PropertyIds.SI_WORKINGDIR};
		private static readonly object[] m_defaultValues = new object[]{"", ""};
		private static readonly int[] m_defaultFlags = new int[]{0, 0};
		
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
		
		public string FileName
		{
			get
			{
				// This is null when the object has no files; otherwise it is the first file's name
				// without its path.
				return m_programHelper.getFileName();
			}
		}
		
		
		public string File
		{
			set
			{
				// The helper adds the file when the list is empty, and otherwise replaces the file
				// at index 0.
				m_programHelper.File = value;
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
		public string Password
		{
			set
			{
				// Write-only: the value is stored under SI_CRED_KEY and can only be checked
				// through PasswordSet or PasswordNotEmpty.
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

		internal ScriptProgram()
		{
		}
		
		/// <summary>
		/// Defaults are added only for ids missing from the bag, so existing arguments or a working
		/// directory survive repeated initialization.
		/// </summary>
		internal void  initialize(IInfoObject object_Renamed)
		{
			m_processBag = (AbstractPropertyBag) object_Renamed.ProcessingInfo;
			m_programHelper = new ProgramInterfaceHelper(object_Renamed);
			
			m_programHelper.setDefaultValues(m_defaultValueIDs, m_defaultValues, m_defaultFlags);
		}
	}
}
