using System;
using BusinessObjects.Enterprise.OcaFramework.Oca.InfoStore;
using BusinessObjects.Enterprise.Properties;
using BusinessObjects.Enterprise.Properties.Internal;
using BusinessObjects.Enterprise.Security;
using BusinessObjects.Enterprise.Lib.Properties;
using BusinessObjects.Enterprise.Plugin.Desktop;
using BusinessObjects.Enterprise.Security.Internal;
using BusinessObjects.Foundation.Logging;
namespace BusinessObjects.Enterprise.Plugin.Desktop.User.Internal {
	/// <summary>
	/// This class encapsulates the properties of a user alias and provides validation.
	/// </summary>
	internal sealed class UserAlias: IUserAlias, ISDKElement {

		/// <summary>
		/// Logger used only for the not-null assertions on the properties read below.
		/// </summary>
		private static readonly ILogger LOG = LoggerManager.GetLogger(typeof(UserAlias).FullName);
        /// <summary>
        /// Aliases in a set are keyed by their name property, so two aliases with the same name
        /// count as the same entry.
        /// </summary>
        internal static readonly int KEY_ID = PropertyIds.SI_NAME;
		private IProperties m_aliasProperties;
		private IPluginInfo[] m_pluginInfo;
		private ISecuritySession m_session;

		public string ID {
			get {
				// The stored ID has the form "authentication:id", for example "secWinAD:S-1-5-21"
				// gives ID "S-1-5-21".
				Property prop = (Property)m_aliasProperties.GetProperty(PropertyIds.SI_ID) ;
				LOG.AssertNotNull(prop, "prop");
				string combinedID = prop.String;
				// With no colon IndexOf returns -1, so Idx+1 is 0 and the whole stored value is
				// returned unchanged.
				int Idx = combinedID.IndexOf(":");

				//Remove the authentication portion of the property value before returning.
				string id = combinedID.Substring(Idx+1);
				return id;
			}
		}


		public string Name {
			get {
                Property prop = (Property)m_aliasProperties.GetProperty(PropertyIds.SI_NAME);
				LOG.AssertNotNull(prop, "prop");
				return prop.String;
			}
		}

		public string Authentication {
			get {
                // Authentication is the part of the stored ID before the first colon;
                // "secLDAP:cn=x" gives "secLDAP".
                Property prop = (Property)m_aliasProperties.GetProperty(PropertyIds.SI_ID);
				LOG.AssertNotNull(prop, "prop");
				string combinedID = prop.String;
				// A stored ID without a colon makes Idx -1, and Substring then throws
				// ArgumentOutOfRangeException.
				int Idx = combinedID.IndexOf(":");
				return combinedID.Substring(0, Idx);
			}
		}

        public int Type 
        {
            get
            {
                // The comparison ignores case, so "SECENTERPRISE" also maps to ENTERPRISE; every
                // other prefix is THIRD_PARTY.
                return (String.Compare("secEnterprise", Authentication, true) == 0)
                    ? IUserAlias_Fields.ENTERPRISE : IUserAlias_Fields.THIRD_PARTY;
            }
        }

		public bool Disabled {
			get {
				Property prop = (Property)m_aliasProperties.GetProperty(PropertyIds.SI_DISABLED);
				LOG.AssertNotNull(prop, "prop");
				return prop.Boolean;
			}
			set {
				// Written straight to the bag with no null check, unlike the getter, which asserts
				// that the property exists.
				m_aliasProperties.SetProperty(PropertyIds.SI_DISABLED, value);
			}
		}

		/// <summary>
		/// Initializes a new UserAlias object by creating a new bag.
		/// </summary>
		internal UserAlias(ISecuritySession session) {
			m_aliasProperties = new SDKPropertyBag();
			m_session = session;
			m_pluginInfo = null;
		}

		/// <summary>
		/// Initializes a new UserAlias object using a given property bag of the user alias.
		/// </summary>
		internal UserAlias(IProperties aliasProperties, ISecuritySession session) {
			m_aliasProperties = aliasProperties;
			m_session = session;
			m_pluginInfo = null;
		}
		
		/// <summary>
		/// Handles validation of a user alias name for creation of a user alias.
		/// </summary>
		/// <exception cref="ArgumentException">
		/// Thrown when the supplied name is empty, does not have the required authentication prefix
		/// or uses Enterprise authentication.
		/// </exception>
		/// <exception cref="ArgumentNullException">Thrown when the supplied name is null.</exception>
        internal void checkName(string name) 
        {
			//Null names should always raise an exception
			if(name == null) 
				throw new System.ArgumentNullException("name", name);

			//Empty names should always raise an exception
			if(name.Length == 0)
				throw new System.ArgumentException(name, "name");

			//Parse the name to determine if it contains a colon in the correct position and
			//includes a valid authentication type
			int idx = name.IndexOf(":");
			// A name such as ":x" passes here with an empty authentication prefix, because only a
			// missing colon is rejected.
			if(idx < 0)
				//Colon must be in the name to separate the authentication type and the name
				throw new System.ArgumentException(name, "name");
			string authentication = name.Substring(0, idx);

			// Crystal Alias not supported to be added.
			if(String.CompareOrdinal(authentication, "secEnterprise") == 0)
				throw new System.ArgumentException(authentication);
		}

		/// <summary>
		/// Handles validation of a user alias ID for creation of a user alias.
		/// </summary>
		/// <exception cref="ArgumentException">
		/// Thrown when the supplied ID does not have the required authentication prefix, uses Enterprise
		/// authentication or names an authentication type that is not installed.
		/// </exception>
        internal void checkID(string id) 
        {
			//Parse the name to determine if it contains a colon in the correct position and
			//includes a valid authentication type
			int idx = id.IndexOf(":");
			// The ID is not checked for null, so a null ID throws NullReferenceException at the
			// IndexOf call above.
			if(idx < 0)
				//Colon must be in the ID to separate the authentication type and the actual ID
				throw new System.ArgumentException(id);
			string authentication = id.Substring(0, idx);

			//Verify if the Authentication prefix is valid. The validity is dependent on the
			//Authentication plugins that are installed on the server.
			if (String.CompareOrdinal(authentication, "secEnterprise") == 0)
				//Crystal Alias not supported to be added.
				throw new System.ArgumentException(authentication);

			//Obtain the Authentication plugins installed on the server
			if(m_session != null) {

				IPluginMgr pluginMgr;
				// Installed authentication plugins are fetched once per alias instance and cached
				// for later checks.
				if(m_pluginInfo == null) {
					try {
						pluginMgr = (IPluginMgr)OccaManager.Internal.OCCAMgrFactory.OCCAMgr.getOCCAFactory("PluginDistribution").MakeOcca(string.Empty, m_session);
						// The SDKException catch below covers only this lookup, and it returns
						// without checking the prefix.
						m_pluginInfo = pluginMgr.GetPlugins("auth");
					}
					catch(BusinessObjects.Enterprise.Exception.SDKException) {
						//If the Authentication plugins cannot be obtained, just assume the authentication prefix
						//is good, no more verification can be done.
						return;
					}
				}
				
				//Verify that the prefix of the name is same as one of the Authentication plugin names
				bool found = false;
				// The prefix must match a plugin ProgID exactly, with case significant, unlike the
				// comparison in Type.
				for(int i=0; i < m_pluginInfo.Length; i++) {
					if( (String.CompareOrdinal(authentication, m_pluginInfo[i].ProgID.ToString()) == 0) ) {
						found = true;
						break;
					}
				}
				if(!found)
					throw new System.ArgumentException(id);
			}
		}

		internal void CheckParams(string name, string id) 
		{
			//Verify the supplied name and ID
			checkName(name);
			// The name is checked first, so a bad name is reported even when the ID is also bad.
			checkID(id);
		}

		/// <summary>
		/// Applies the constructed Authentication prefixed name and ID to a new user alias.
		/// This should only be called locally.
		/// </summary>
		/// <exception cref="ArgumentException">
		/// Thrown when the supplied name or ID does not have the required Authentication type prefix.
		/// </exception>
		/// <exception cref="ArgumentNullException">Thrown when the supplied name is null.</exception>
		internal void initialize(string name, string id, bool disabled) 
		{
			// Both values are validated before any property is written, so a rejected alias leaves
			// the bag untouched.
			CheckParams(name, id);

            m_aliasProperties.SetProperty(PropertyIds.SI_NAME, name);
            m_aliasProperties.SetProperty(PropertyIds.SI_ID, id);
            m_aliasProperties.SetProperty(PropertyIds.SI_DISABLED, disabled);
		}

		/// <summary>
		/// Applies the supplied name to the property to assign to the new user alias.
		/// This should only be called locally.
		/// </summary>
		/// <exception cref="ArgumentException">Thrown when the supplied name is not valid.</exception>
		/// <exception cref="ArgumentNullException">Thrown when the supplied name is null.</exception>
		internal void initialize(string name, bool disabled) {

			//Verify the supplied name
			checkName(name);
            // This overload sets no SI_ID, so reading ID or Authentication on such an alias finds
            // no property.
            m_aliasProperties.SetProperty(PropertyIds.ADM_ALIAS_NAME, name);
            m_aliasProperties.SetProperty(PropertyIds.SI_NAME, name);
            m_aliasProperties.SetProperty(PropertyIds.SI_DISABLED, disabled);
		}

		/// <summary>
		/// Applies a property bag of an existing or new alias
		/// to the current instance of the user alias.
		/// </summary>
		public void assumeProperties(IProperties bag) {

			//Copy the name if it exists
			copyProperty(PropertyIds.SI_NAME, bag);

			//Copy the ID if it exists
			copyProperty(PropertyIds.SI_ID, bag);

			//Copy the Disabled indicator if it exists
			copyProperty(PropertyIds.SI_DISABLED, bag);

			// All four values are copied into the incoming bag before it replaces the current one,
			// so values set earlier survive the swap.
			copyProperty(PropertyIds.ADM_ALIAS_NAME, bag);

			// From here on the alias reads and writes the supplied bag, not the one built in the
			// constructor.
			m_aliasProperties = bag;
		}

		public void copy(IProperties properties) {}

		public override int GetHashCode() 
		{
			// Hashing and equality both use Name, matching the name key used by the alias set.
			return Name.GetHashCode();
		}

		public override bool Equals(object obj) 
		{
			if (obj is UserAlias)
			{
				UserAlias userAlias = (UserAlias)obj;
				return userAlias.Name.Equals(this.Name);
			}
			return false;
		}
	
		/// <summary>
        /// Outputs a string representation of the object 
		/// </summary>
		public override string ToString()
		{
			// This calls ID and Authentication, so it throws if SI_ID is missing or has no colon.
			return (String.Format("ID={0},Authentication={1},Name={2},Type={3},Disabled={4}",
				ID.ToString(), Authentication, Name, Type.ToString(), Disabled.ToString()));
		}

		/// <summary>
		/// Reads a property from the source bag and places it in the destination bag.
		/// </summary>
		private void copyProperty(int id, IProperties bag) {
			// Properties absent from the current bag are skipped, so the destination keeps its own
			// value for them.
			IProperty prop = m_aliasProperties.GetProperty(id);
			if(prop != null) {
				bag.SetProperty(id, prop.Value);
			}
		}
	}
}
