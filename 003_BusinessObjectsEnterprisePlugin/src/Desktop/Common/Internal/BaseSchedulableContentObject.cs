using System;

using Stream = System.IO.Stream;
using PropertyArrayHelper = BusinessObjects.Enterprise.Lib.Properties.PropertyArrayHelper;
using PropertyBag = BusinessObjects.Enterprise.Lib.Properties.PropertyBag;
using Property = BusinessObjects.Enterprise.Lib.Properties.Property;
using PropertyIds = BusinessObjects.Enterprise.Properties.Internal.PropertyIds;
using Locale = System.Globalization.CultureInfo;

namespace BusinessObjects.Enterprise.Plugin.Desktop.Common.Internal
{
    /// <summary>
    /// Base for report objects whose content is one file in Files, chosen by the index given at
    /// construction, with processing options kept in ProcessingInfo properties.
    /// </summary>
    internal abstract class BaseSchedulableContentObject : BusinessObjects.Enterprise.Infostore.Internal.AbstractSchedulableObject, BusinessObjects.Enterprise.Infostore.IInfoObject, BusinessObjects.Enterprise.Infostore.IContent, BusinessObjects.Enterprise.Infostore.ISupportJobServer
	{
		#region Properties

        public virtual byte[] Content
		{
			get
			{
				BusinessObjects.Enterprise.Infostore.IFiles files = this.Files;
				BusinessObjects.Enterprise.Infostore.IRemoteFile file = (BusinessObjects.Enterprise.Infostore.IRemoteFile)files[m_fileIndex];
				// The buffer is sized from the remote file's reported size, so a file over
				// int.MaxValue bytes cannot be held here.
				byte[] content = new byte[(int)file.Size];
				
				// A failed download yields null rather than a partial buffer, and Commit is then
				// not called.
				if (!file.Download(content))
				{
					return null;
				}

				file.Commit();
				return content;
			}
		}

        public long ContentLength
		{
			get
			{
				BusinessObjects.Enterprise.Infostore.IFiles files = this.Files;
				BusinessObjects.Enterprise.Infostore.IRemoteFile file = (BusinessObjects.Enterprise.Infostore.IRemoteFile)files[m_fileIndex];
				return file.Size;
			}
		}


        public object getPluginProcessingInterface(string kind)
        {
            return new object();
        }

		public void writeContent(Stream stream)
		{
		}

        public Stream InputStream
		{
			get
			{
				return null;
			}	
		}

		/// <summary>
		/// Returns the mime type of the report content.
		/// </summary>
        public virtual String MimeType
		{
			get
			{
				return m_mimeType;
			}
		}
		/// <summary>
		/// Returns or sets whether login to database is needed at the time of report refresh
		/// </summary>
        public virtual bool LogonNeeded
		{
			get
			{
				BusinessObjects.Enterprise.Properties.IProperties props = this.ProcessingInfo.Properties;
				// Throws PropertyNotFoundException when the logon flag is absent, rather than
				// assuming false.
				bool b = (bool)getProp(props, PropertyIds.SI_DBNEEDLOGON);
				return b;
			}
			set
			{
				this.ProcessingInfo.Properties.SetProperty((object)PropertyIds.SI_DBNEEDLOGON, (object)value);
			}
		}
		/// <summary>
        /// Returns or sets the record selection formula for the report
		/// </summary>
        public virtual String RecordFormula
		{
			get
			{
				BusinessObjects.Enterprise.Properties.IProperties props = this.ProcessingInfo.Properties;
				string s = (string)getProp(props, PropertyIds.SI_RECORD_FORMULA);
				return s;
			}
			set
			{
				this.ProcessingInfo.Properties.SetProperty((object)PropertyIds.SI_RECORD_FORMULA, (object)value);
			}
		}
		/// <summary>
		/// Returns or sets the group selection formula for the report
		/// </summary>
        public virtual String GroupFormula
		{
			get
			{
				BusinessObjects.Enterprise.Properties.IProperties props = this.ProcessingInfo.Properties;
				string s = (string)getProp(props, PropertyIds.SI_GROUP_FORMULA);
				return s;
			}
			set
			{
				this.ProcessingInfo.Properties.SetProperty((object)PropertyIds.SI_GROUP_FORMULA, (object)value);
			}
		}
		/// <summary>
		/// Returns or sets if the record and group sections should be turned on when generating the instance
		/// </summary>
        public virtual bool RepositoryEnabled
		{
			get
			{
				// Unlike the properties that follow, a missing repository flag reads as false
				// instead of throwing.
				Property p = (Property)getProperty(PropertyIds.SI_TURNONREPOSITORY);
				if (p == null)
				{
					return false;
				}
				else
				{
					return p.Boolean;
				}
			}
			set			
			{
				this.Properties.SetProperty((object)PropertyIds.SI_TURNONREPOSITORY, (object)value);
			}
		}
		/// <summary>
        /// Returns or sets whether or not to use the current Report Processing Servers or to select a specific server for viewing the report.
		/// </summary>
        public virtual int ViewingServerGroupChoice
		{
			get
			{
				// The machine choice has no default, so reading it before it has been set throws.
				Property p = (Property)getProperty(PropertyIds.SI_MACHINECHOICE);
				if (p == null)
				{
					throw new BusinessObjects.Enterprise.Exception.SDKException.PropertyNotFoundException(PropertyIds.SI_MACHINECHOICE);
				}
				return p.Int;
			}
			set
			{
                this.Properties.SetProperty((object)PropertyIds.SI_MACHINECHOICE, (object)value);				
			}
		}
		/// <summary>
        /// Returns or sets the specific server ID of which report processing server to use when using server selection overriding the current server machines.
		/// </summary>
        public virtual int ViewingServerGroup
		{
			get
			{
				Property p = (Property)getProperty(PropertyIds.SI_MACHINE);
				if (p == null)
				{
					throw new BusinessObjects.Enterprise.Exception.SDKException.PropertyNotFoundException(PropertyIds.SI_MACHINE);
				}
				return p.Int;
			}
			set
			{
				this.Properties.SetProperty((object)PropertyIds.SI_MACHINE, (object)value);
			}
		}
		/// <summary>
		/// Gets or sets whether or not to use Sharing properties on the CR side.
		/// </summary>
        public virtual bool ViewingUseReportSharingSettings
		{
			get
			{
				// A missing share-settings flag reads as false, while the other sharing properties
				// below throw when absent.
				Property p = (Property)this.ProcessingInfo.Properties.GetProperty(PropertyIds.SI_SHARE_SETTINGS);
				if (p == null)
				{
					return false;
				}
				return p.Boolean;
			}
			set
			{
				this.ProcessingInfo.Properties.SetProperty((object)PropertyIds.SI_SHARE_SETTINGS, (object)value);
			}
		}
		/// <summary>
		/// Gets or sets the state of report sharing.
		/// </summary>
        public virtual bool ViewingShareReport
		{
			get
			{
				Property p = (Property)this.ProcessingInfo.Properties.GetProperty(PropertyIds.SI_SHARING);
				if (p == null)
				{
					throw new BusinessObjects.Enterprise.Exception.SDKException.PropertyNotFoundException(PropertyIds.SI_SHARING);
				}
				return p.Boolean;
			}
			set
			{
				this.ProcessingInfo.Properties.SetProperty((object)PropertyIds.SI_SHARING, (object)value);
			}
		}
		/// <summary>
		/// Gets or sets the share interval to refresh. Will not refresh until at least the specified number of milliseconds has passed since the report was last refreshed.
		/// </summary>
        public virtual int ViewingShareInterval
		{
			get
			{
				Property p = (Property)this.ProcessingInfo.Properties.GetProperty(PropertyIds.SI_SHARE_INTERVAL);
				if (p == null)
				{
					throw new BusinessObjects.Enterprise.Exception.SDKException.PropertyNotFoundException(PropertyIds.SI_SHARE_INTERVAL);
				}
				return p.Int;
			}
			set
			{
				this.ProcessingInfo.Properties.SetProperty((object)PropertyIds.SI_SHARE_INTERVAL, (object)value);
			}
		}
		/// <summary>
        /// Gets or sets whether the report should hit the DB on share because the interval expired
		/// </summary>
        public virtual bool ViewingShareHitDBOnRefresh
		{
			get
			{
				Property p = (Property)this.ProcessingInfo.Properties.GetProperty(PropertyIds.SI_RFSH_HITS_DB);
				if (p == null)
				{
					throw new BusinessObjects.Enterprise.Exception.SDKException.PropertyNotFoundException(PropertyIds.SI_RFSH_HITS_DB);
				}
				return p.Boolean;
			}
			set
			{
				this.ProcessingInfo.Properties.SetProperty((object)PropertyIds.SI_RFSH_HITS_DB, (object)value);
			}
		}
		#endregion

		#region Members

		/// <summary>
		/// Mime type of the report content.
		/// </summary>
		private String m_mimeType;

		/// <summary>
		/// index of the report content (file) in AbstractSchedulableObject.Files.
		/// </summary>
		private int m_fileIndex;

		#endregion

		/// <summary>
		/// Creates a new instance of <code>BaseSchedulableContentObject</code>
		/// </summary>
		protected internal BaseSchedulableContentObject(int fileIndex, String mimeType)
		: base()
		{
			// The index is used unchecked by Content and ContentLength, so it must be valid in
			// Files.
			m_fileIndex = fileIndex;
			m_mimeType = mimeType;
		}

		/// <summary>
		/// Builds a localized message from the resource id in the error bag; without SI_RESOURCE_ID
		/// there is nothing to look up, so it throws.
		/// </summary>
		public override string formatJobServerError(Locale locale, BusinessObjects.Enterprise.Properties.IProperties errorBag)
		{
			BusinessObjects.Enterprise.Properties.IProperty prop = errorBag.GetProperty(PropertyIds.SI_RESOURCE_ID);
			if (prop == null)
			{
				throw new BusinessObjects.Enterprise.SDKRuntimeException.PropertyNotFound(PropertyIds.SI_RESOURCE_ID);
			}
			string resId = prop.Value.ToString();
			string msg;
			string tmp = BusinessObjects.Enterprise.Lib.ResMgr.GetString(resId);
			// When the id has no localized text, the "Unknown" text is used, and it is given the
			// id as argument 0 and the substitution text as argument 1.
			bool locExists = (tmp != null);
			if (!locExists)
			{
				tmp = BusinessObjects.Enterprise.Lib.ResMgr.GetString("Unknown");
			}

			BusinessObjects.Enterprise.Properties.IProperty substStrProp = errorBag.GetProperty(PropertyIds.SI_SUBST_STRINGS);
			if (substStrProp == null)
			{
				if (locExists)
				{
					msg = tmp;
				}
				else
				{
					msg = string.Format(tmp, new string[] { resId, "" });
				}
			}
			else
			{
				object value = substStrProp.Value;
				// A bag of substitution strings is expanded into format arguments in order; for an
				// unknown id they are joined into a single argument with no separator, so "a" and
				// "b" become "ab".
				if (value is PropertyBag)
				{
					PropertyArrayHelper bagHelper = new PropertyArrayHelper((PropertyBag)value, PropertyIds.SI_TOTAL);
					if (locExists)
					{
						msg = string.Format(tmp, global::SupportClassPLUGINS.ICollectionSupport.ToArray(bagHelper));
					}
					else
					{
						msg = string.Format(tmp, new string[] { resId, concatenateStrings(global::SupportClassPLUGINS.ICollectionSupport.ToArray(bagHelper)) });
					}
				}
				else
				{
					if (locExists)
					{
						// A single non-bag value becomes argument 0 for known texts.
						msg = string.Format(tmp, new object[] { value.ToString() });
					}
					else
					{
						msg = string.Format(tmp, new string[] { resId, value.ToString() });
					}
				}
			}
			return msg;
		}

		/// <summary>
		/// Joins with no separator; a null element would throw on ToString.
		/// </summary>
		private static string concatenateStrings(object[] strings)
		{
			System.Text.StringBuilder res = new System.Text.StringBuilder();
			for (int i = 0; i < strings.Length; i++)
			{
				Object o = strings[i];
				res.Append(o.ToString());
			}
			return res.ToString();
		}

		/// <summary>
		/// Treats a missing property as an error, so callers never see a null from an absent entry.
		/// </summary>
		private object getProp(BusinessObjects.Enterprise.Properties.IProperties propBag, int propid)
		{
			BusinessObjects.Enterprise.Properties.IProperty prop = propBag.GetProperty(propid);
			if (prop == null)
			{
				throw new BusinessObjects.Enterprise.Exception.SDKException.PropertyNotFoundException(propid);
			}
			return prop.Value;
		}

		public virtual void QueryRepositoryOptions()
		{
            // do nothing...

		}

	}
}
