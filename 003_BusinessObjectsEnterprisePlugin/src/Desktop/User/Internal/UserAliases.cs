using System;
using BusinessObjects.Enterprise.OcaFramework.Oca.InfoStore;
using BusinessObjects.Enterprise.Properties;
using BusinessObjects.Enterprise.Properties.Internal;
using BusinessObjects.Enterprise.Security;
using BusinessObjects.Enterprise.Security.Internal;

namespace BusinessObjects.Enterprise.Plugin.Desktop.User.Internal {
	/// <summary>
	/// Provides for management of user alias objects in a user.
	/// </summary>
	internal sealed class UserAliases: Properties.Internal.AbstractSDKSet, IUserAliases {
		private ISecuritySession m_session;

		//Don't allow other instantiation to occur
        private UserAliases() { }

        /// <summary>
        /// The set counts its items in SI_TOTAL and keys them by alias name.
        /// </summary>
        internal UserAliases(BusinessObjects.Enterprise.Lib.Properties.PropertyBag bag, ISecuritySession session)
			: base(bag, PropertyIds.SI_TOTAL, UserAlias.KEY_ID, false) {
			// A session is required because new aliases use it to look up installed authentication
			// plugins.
			if(session == null)
				throw new System.ArgumentNullException("session");
			m_session = session;
   		}

		public IUserAlias add(string aliasName, string aliasId, bool disabled) 
		{
            // add and addExisting behave the same: both take an explicit ID.
            return addExisting(aliasName, aliasId, disabled);
		}

		public IUserAlias addExisting(string aliasName, string aliasId, bool disabled) 
		{
            UserAlias alias = new UserAlias(m_session);
            alias.initialize(aliasName, aliasId, disabled);
            // A false result means an alias with this name already exists, and the existing entry
            // is returned instead.
            if (addNewObjectToCollection(alias))
                return alias;
            else
            {
                //Maintain old behavior. The SDK client can obtain the alias from the set.
                UserAlias newAlias = (UserAlias)base[aliasName];
                return newAlias;
            }
		}
	
		public IUserAlias addNew(string aliasName, bool disabled) {
            UserAlias alias = new UserAlias(m_session);
            alias.initialize(aliasName, disabled);
            if (addNewObjectToCollection(alias))
                return alias;
            else
            {
                //Maintain old behavior. The SDK client can obtain the alias from the set.
                UserAlias newAlias = (UserAlias)base[aliasName];
                return newAlias;
            }
		}
	
		protected override object createCollectionObject(int index) {
			// Each element is wrapped around the bag already stored at its index, and it shares
			// this set's session.
			return new UserAlias((IProperties)m_bag.get(index), m_session);
		}
	}
}
