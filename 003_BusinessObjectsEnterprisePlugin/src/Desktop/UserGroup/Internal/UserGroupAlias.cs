/*
 * Wraps one user group alias held in a property bag, whose SI_NAME and SI_ID values carry an
 * authentication prefix before a colon. The getters split these values at the first colon: ID
 * keeps the part after it from SI_ID, Authentication keeps the part before it from SI_NAME, and
 * Type compares that prefix with secEnterprise. The initialize overloads validate through
 * checkName and checkID before writing to the bag, and assumeProperties later moves those values
 * into the collection's bag and adopts it. checkID may query the server's authentication plugins
 * through the session and caches the list on the instance.
 */
using System;
using BusinessObjects.Enterprise.OcaFramework.Oca.InfoStore;
using BusinessObjects.Enterprise.OcaFramework.Oca.InfoStore.Common;
using BusinessObjects.Enterprise.Properties;
using BusinessObjects.Enterprise.Properties.Internal;
using BusinessObjects.Enterprise.Security;
using BusinessObjects.Enterprise.Security.Internal;
using BusinessObjects.Enterprise.Lib.Properties;
using BusinessObjects.Enterprise.Plugin.Desktop;
using BusinessObjects.Enterprise.Plugin.Desktop.UserGroup;
using BusinessObjects.Foundation.Logging;

namespace BusinessObjects.Enterprise.Plugin.Desktop.UserGroup.Internal {

    internal class UserGroupAlias : IUserGroupAlias, BusinessObjects.Enterprise.Properties.Internal.ISDKElement {

        private static readonly ILogger LOG = LoggerManager.GetLogger(typeof(UserGroupAlias).FullName);	
        /// <summary>
        /// UserGroupAliases passes this to its base set as the key property id. It is SI_NAME, the
        /// same value that Equals and GetHashCode compare.
        /// </summary>
        internal static readonly int KEY_ID = PropertyIds.SI_NAME;

        private BusinessObjects.Enterprise.Properties.IProperties m_aliasProperties;

        protected internal BusinessObjects.Enterprise.Security.Internal.ISecuritySession m_session;
        /// <summary>
        /// Holds the authentication plugin list fetched by checkID. It stays null until a fetch
        /// succeeds, and later checks on this instance then reuse it.
        /// </summary>
        protected internal IPluginInfo[] m_pluginInfo;

        public string ID        
        {
            get
            {
                Property prop = (Property)m_aliasProperties.GetProperty(PropertyIds.SI_ID);
                // An alias with no SI_ID, such as one set up only through initialize(name,
                // disabled), makes this getter throw NullReferenceException, and ToString with it.
                if( prop == null )
                    throw new System.NullReferenceException();

                string ID = prop.String;
                // For the value secLDAP:cn=G, Idx is 7 and the result is cn=G. With no colon, Idx
                // is -1 and Substring(0) returns the whole value.
                int Idx = ID.IndexOf(":");

                // Remove the authentication portion of the property value before returning.
                return ID.Substring(Idx+1);
            }
        }

        public string Name
        {
            get
            {
                Property prop = (Property)m_aliasProperties.GetProperty(PropertyIds.SI_NAME);
                LOG.AssertNotNull(prop, "prop");
                return prop.String;
            }
        }

        public string Authentication
        {
            get
            {
                // The prefix is taken from SI_NAME. checkName ensures a colon in names written by
                // initialize; a stored name without one makes Substring(0, -1) throw
                // ArgumentOutOfRangeException.
                Property prop = (Property)m_aliasProperties.GetProperty(PropertyIds.SI_NAME);
                LOG.AssertNotNull(prop, "prop");
                string combinedID = prop.String;
                int Idx = combinedID.IndexOf(":");
                return combinedID.Substring(0, Idx);
            }
        }

        public int Type
        {
            get
            {
                // The comparison ignores case, so a prefix of SECENTERPRISE also yields
                // ENTERPRISE. Any other prefix yields THIRD_PARTY.
                return (String.Compare("secEnterprise", Authentication, true) == 0)
                    ? IUserGroupAlias_Fields.ENTERPRISE : IUserGroupAlias_Fields.THIRD_PARTY;
            }
        }

        public bool Disabled
        {
            get
            {
                Property prop = (Property)m_aliasProperties.GetProperty(PropertyIds.SI_DISABLED);
                LOG.AssertNotNull(prop, "prop");
                return prop.Boolean;
            }
            set
            {
                bool disabled = value ? true : false;
                m_aliasProperties.SetProperty(PropertyIds.SI_DISABLED, disabled);
            }
        }

        internal UserGroupAlias(BusinessObjects.Enterprise.Properties.IProperties aliasProperties,
            BusinessObjects.Enterprise.Security.Internal.ISecuritySession session)
        {
            m_aliasProperties = aliasProperties;
            m_session = session;
            m_pluginInfo = null;
        }

        internal UserGroupAlias(BusinessObjects.Enterprise.Security.Internal.ISecuritySession session)
        {
            m_aliasProperties = new BusinessObjects.Enterprise.Properties.Internal.SDKPropertyBag();
            m_session = session;
            m_pluginInfo = null;
        }

        /// <summary>
        /// Rejects a null name with NullReferenceException, an empty name with ArgumentException
        /// and a name with no colon with ArgumentException. Unlike checkID, it accepts a
        /// secEnterprise prefix and does not consult the plugin list.
        /// </summary>
        internal virtual void checkName( string name )
        {
            if( name == null )
                throw new System.NullReferenceException();

            if( name.Length == 0 )
                throw new System.ArgumentException();

            if( name.IndexOf( ":" ) == -1 )
                throw new System.ArgumentException( name );
        }

        /// <summary>
        /// A null id makes IndexOf throw NullReferenceException. The prefix before the first colon
        /// must not be exactly secEnterprise. When a session exists, it must also equal the ProgID
        /// of an installed authentication plugin; for id secLDAP:123, the prefix secLDAP passes
        /// only if some plugin's ProgID is secLDAP. With no session, only the colon and
        /// secEnterprise checks apply.
        /// </summary>
        internal virtual void checkID( string id )
        {
            int Idx = id.IndexOf( ":" );
            if( Idx == -1 )
                throw new System.ArgumentException( id );

            string authentication = id.Substring( 0, Idx );

            // Crystal Alias not supported to be added.
            if( string.CompareOrdinal( authentication, "secEnterprise" ) == 0 )
                throw new System.ArgumentException( authentication );

            // Verify that the authentication prefix matches one of
            // the authentication plugins installed on the server.
            // If they cannot be obtained, we assume the
            // authentication prefix is good.
            if( m_session != null )
            {
                if( m_pluginInfo == null )
                {
                    try
                    {
                        IPluginMgr pluginMgr = (IPluginMgr)BusinessObjects.Enterprise.OccaManager.Internal.OCCAMgrFactory.OCCAMgr.getOCCAFactory( "PluginDistribution" ).MakeOcca( string.Empty, m_session );
                        m_pluginInfo = pluginMgr.GetPlugins( "auth" );
                    }
                    catch( BusinessObjects.Enterprise.Exception.SDKException )
                    {
                        // An SDKException during the fetch leaves m_pluginInfo null and accepts
                        // the prefix without checking it. The next call on this instance tries the
                        // fetch again.
                        return ;
                    }
                }

                bool found = false;

                // The search is linear and uses ordinal comparison, so the prefix must match a
                // ProgID exactly, including case.
                for( int i=0; i < m_pluginInfo.Length; i++ )
                {
                    if( string.CompareOrdinal( authentication, m_pluginInfo[i].ProgID.ToString() ) == 0 )
                    {
                        found = true;
                        break;
                    }
                }

                if( !found )
                    throw new System.ArgumentException( id );
            }
        }

        /// <summary>
        /// Only the name is validated here. The same name goes into both ADM_ALIAS_NAME and
        /// SI_NAME, and no SI_ID is written.
        /// </summary>
        internal virtual void initialize( string name, bool disabled )
        {
            checkName( name );

            m_aliasProperties.SetProperty( PropertyIds.ADM_ALIAS_NAME, name );
            m_aliasProperties.SetProperty( PropertyIds.SI_NAME, name );
            m_aliasProperties.SetProperty( PropertyIds.SI_DISABLED, disabled );
        }

        /// <summary>
        /// Both checks run before any property is written, so a failed check leaves the bag
        /// unchanged.
        /// </summary>
        internal virtual void initialize( string name, string id, bool disabled )
        {
            checkName( name );
            checkID( id );

            m_aliasProperties.SetProperty( PropertyIds.SI_NAME, name );
            m_aliasProperties.SetProperty( PropertyIds.SI_ID, id );
            m_aliasProperties.SetProperty( PropertyIds.SI_DISABLED, disabled );
        }

        /// <summary>
        /// Values already set on this alias, for example by initialize on its own SDKPropertyBag,
        /// are copied into the supplied bag before that bag is adopted; swapping first would copy
        /// the bag onto itself. Ids absent here keep whatever the supplied bag already holds.
        /// </summary>
        public virtual void assumeProperties(BusinessObjects.Enterprise.Properties.IProperties bag)
        {
            copyProperty(PropertyIds.ADM_ALIAS_NAME, bag);
            copyProperty(PropertyIds.SI_NAME, bag);
            copyProperty(PropertyIds.SI_ID, bag);
            copyProperty(PropertyIds.SI_DISABLED, bag);

            m_aliasProperties = bag;
        }

        public virtual void copy(BusinessObjects.Enterprise.Properties.IProperties properties) { }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        /// <summary>
        /// Equality and the hash both use Name with ordinal, case-sensitive string equality. Two
        /// aliases with the same SI_NAME are therefore equal whatever their ID or Disabled values.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is UserGroupAlias)
            {
                UserGroupAlias userGroupAlias = (UserGroupAlias)obj;
                return userGroupAlias.Name.Equals(this.Name);
            }
            return false;
        }

        public override string ToString()
        {
            return "ID=" + ID + ", Authentication=" + Authentication + ", Name=" + Name + ",Type=" + Type + ",Disabled=" + Disabled;
        }

        private void copyProperty( int id, BusinessObjects.Enterprise.Properties.IProperties bag )
        {
            // Copies only properties present in the current bag, writing their Value under the
            // same id.
            BusinessObjects.Enterprise.Properties.IProperty prop = m_aliasProperties.GetProperty( id );
            if( prop != null )
                bag.SetProperty( id, prop.Value );
        }
    }
}
