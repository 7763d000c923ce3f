/*
 * Holds the settings of a program object in the info object's processing-info bag. initialize must
 * run first, since it fills both instance fields, builds the helper and seeds defaults for working
 * directory, environment and external dependencies. Most properties pass straight to
 * ProgramInterfaceHelper; environment variables and external dependencies are instead read and
 * written here as indexed lists inside the SI_ENV and SI_EXT_DEPS sub-bags.
 */
using System;
using System.Collections;
using BusinessObjects.Enterprise.Common.Internal;
using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.Lib.Properties;
using BusinessObjects.Enterprise.Properties;
using BusinessObjects.Enterprise.Properties.Internal;
using BusinessObjects.Foundation.Logging;
using BusinessObjects.Enterprise.Lib.Collections;

using BusinessObjects.Enterprise.Common;
using BusinessObjects.Enterprise.Files;
using BusinessObjects.Enterprise.Jobs.Internal;


namespace BusinessObjects.Enterprise.Plugin.Desktop.Program.Internal
{
	/// <summary>
	/// <p> Implementation of a IBinaryProgram. It can execute an external application in the child process
	/// of the job server. </p>
	/// </summary>
	internal sealed class BinaryProgram : IBinaryProgram
	{
		#region Variables
		private static readonly ILogger LOG = LoggerManager.GetLogger(typeof(BinaryProgram).FullName);

		private const int PROPERTY_BAG_FLAG = 134217728;

		private PropertyBag m_processBag;
		private ProgramInterfaceHelper m_programHelper;

		/// <summary>
		/// The three default arrays are parallel, entry i of each belonging together: working
		/// directory defaults to an empty string with no flags, while environment and external
		/// dependencies start as null values flagged as bags.
		/// </summary>
		static private int[]	m_defaultValueIDs = {PropertyIds.SI_WORKINGDIR, PropertyIds.SI_ENV, PropertyIds.SI_EXT_DEPS};
		static private object[] 	m_defaultValues = {"", null, null};
		static private int[] 	m_defaultFlags = {0, PROPERTY_BAG_FLAG, PROPERTY_BAG_FLAG};
		#endregion


		#region Properties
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

		public string[] EnvironmentVars
		{
			get
			{
                // A missing environment bag yields an empty array, never null.
                PropertyBag bag = m_processBag.GetPropertyBag(PropertyIds.SI_ENV);
                if (bag == null)
                    return new String [0];   // no environment variables
            
                PropertyArrayHelper propHelper = new PropertyArrayHelper(bag, PropertyIds.SI_TOTAL);
                String[] des = new String[propHelper.Count];
                int i = 0;
                IEnumerator enumController = propHelper.GetEnumerator();
                while (enumController.MoveNext())
                {
                    PropertyBag tempBag = (PropertyBag)enumController.Current;
                    string name = tempBag.GetString(PropertyIds.SI_NAME);
                    string value = tempBag.GetString(PropertyIds.SI_VALUE);
                    // Each entry is rebuilt as name=value, so a variable named A with value 1
                    // comes back as "A=1".
                    des[i++] = name + '=' + value;
                }
                return des;
			}
			
			set
			{
				if (value == null)
					throw new System.NullReferenceException();
				PropertyBag bag;
				Property propBag = m_processBag.getItem(PropertyIds.SI_ENV);
				if (propBag == null)
					propBag = m_processBag.addItem(PropertyIds.SI_ENV, null, PROPERTY_BAG_FLAG);
				bag = propBag.PropertyBag;
				// The setter only appends and does not clear existing entries; the assertion
				// expects the bag to be empty.
				LOG.AssertTrue(bag.isEmpty(), "getEnvironmentVars(): enroment virable bag should be empty");
            
				PropertyArrayHelper propHelper = new PropertyArrayHelper(bag, PropertyIds.SI_TOTAL);
				// Adds one empty sub-bag per input string, flagged as a bag, which the loop then
				// fills with name and value.
				Property[] props = propHelper.AddAll(new Object[value.Length], PROPERTY_BAG_FLAG);

				for (int i = 0; i < value.Length; i++)
				{
					string x = value[i];
					PropertyBag tempBag = props[i].PropertyBag;

					// Splits at the first '=': "A=1=2" gives name A and value "1=2", "=x" gives an
					// empty name, and a string with no '=' becomes the name with an empty value.
					int index = x.IndexOf('=');
					string name;
					string theValue = "";
					if (index == - 1)
						name = x;
					else
					{
						name = x.Substring(0, (index) - (0));
						theValue = x.Substring(index + 1);
					}
                
					tempBag.SetProperty(PropertyIds.SI_NAME, name);
					tempBag.SetProperty(PropertyIds.SI_VALUE, theValue);
				}
			}
			
		}

		public string[] ExternalDependencies
		{
			get
			{
				// Same empty-array rule as the environment list; here each element is a plain
				// string rather than a sub-bag.
				PropertyBag bag = m_processBag.GetPropertyBag(PropertyIds.SI_EXT_DEPS);
				if (bag == null)
					return new string[0]; // no dependency list
            
				PropertyArrayHelper propHelper = new PropertyArrayHelper(bag, PropertyIds.SI_TOTAL);
				String[] dep = new String[propHelper.Count];
				int i = 0;
				IEnumerator enumController = propHelper.GetEnumerator();
				while (enumController.MoveNext())
				{
					dep[i++] = (String)enumController.Current;
				}

				return dep;
			}
			
			set
			{
				if (value == null)
					throw new System.NullReferenceException();
				PropertyBag bag;
				Property propBag = m_processBag.getItem(PropertyIds.SI_EXT_DEPS);
				if (propBag == null)
					propBag = m_processBag.addItem(PropertyIds.SI_EXT_DEPS, null, PROPERTY_BAG_FLAG);
				bag = propBag.PropertyBag;
				LOG.AssertTrue(bag.isEmpty(), "getEnvironmentVars(): dependencies bag should be empty");

				PropertyArrayHelper propHelper = new PropertyArrayHelper(bag, PropertyIds.SI_TOTAL);
				// Stores the strings directly as elements, with flag 0.
				propHelper.AddAll((object[]) value, 0);
			}
			
		}

		public String FileName
		{
			get
			{
				// the file name is the first one in the list
				return m_programHelper.getFileName();
			}
			
		}

		public string[] FileNames
		{
			get
			{
				return m_programHelper.FileNames;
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
		#endregion


		#region Methods
		/// <summary>
		/// Must run before any other member, since m_processBag and m_programHelper stay null until
		/// here; the processing info must be a PropertyBag.
		/// </summary>
		internal void initialize(IInfoObject object_Renamed)
		{
			m_processBag = (PropertyBag) object_Renamed.ProcessingInfo;
			m_programHelper = new ProgramInterfaceHelper(object_Renamed);
			m_programHelper.setDefaultValues(m_defaultValueIDs, m_defaultValues, m_defaultFlags);
		}

		public void addFile(string filePath)
		{
			// addFile is refused while the helper's fileSize() returns 0, matching the exception's
			// requirement to set a file first.
			if (m_programHelper.fileSize() == 0)
				throw new System.SystemException("setFile() should be called first before this can be called");
			m_programHelper.addFile(filePath);
		}
		#endregion
	}
}
