/*
 * Exposes a user group's SI_ALIASES property bag as a set of UserGroupAlias objects, passing
 * SI_TOTAL to the base set and SI_NAME as the key id. New aliases are built on their own bag with
 * the set's session, validated by initialize, and then passed to addNewObjectToCollection. Stored
 * entries are wrapped on demand by createCollectionObject.
 */
using System;
using BusinessObjects.Enterprise.OcaFramework.Oca.InfoStore;
using BusinessObjects.Enterprise.Properties;
using BusinessObjects.Enterprise.Properties.Internal;
using BusinessObjects.Enterprise.Security;
using BusinessObjects.Enterprise.Security.Internal;
using BusinessObjects.Enterprise.Lib.Properties;
using BusinessObjects.Enterprise.Lib.Collections;
using BusinessObjects.Enterprise.Plugin.Desktop;
using BusinessObjects.Enterprise.Plugin.Desktop.UserGroup;
using BusinessObjects.Enterprise.Plugin.Desktop.Internal;

namespace BusinessObjects.Enterprise.Plugin.Desktop.UserGroup.Internal {
    /// <summary>
    /// Provides for management of user group alias objects in a user group.
    /// </summary>
    internal sealed class UserGroupAliases : Properties.Internal.AbstractSDKSet, IUserGroupAliases {

        private BusinessObjects.Enterprise.Security.Internal.ISecuritySession m_session;

        private UserGroupAliases() {}

        internal UserGroupAliases(BusinessObjects.Enterprise.Lib.Properties.PropertyBag bag,
            BusinessObjects.Enterprise.Security.Internal.ISecuritySession session)
            : base(bag, PropertyIds.SI_TOTAL, UserGroupAlias.KEY_ID, false)
        {
            // The session is required because every alias this set creates or wraps receives it,
            // and checkID uses it to look up authentication plugins.
            if (session == null)
                throw new System.ArgumentNullException("session");

            m_session = session;
        }

        public IUserGroupAlias addNew(string aliasName, bool disabled)
        {
            UserGroupAlias alias = new UserGroupAlias(m_session);
            alias.initialize(aliasName,  disabled );
            // Validation exceptions from initialize propagate before anything is added. If
            // addNewObjectToCollection returns false, null is returned, not the new alias or any
            // existing entry.
            return addNewObjectToCollection(alias) ? alias : null;
        }

        public IUserGroupAlias addExisting(string aliasName, string aliasId, bool disabled)
        {
            UserGroupAlias alias = new UserGroupAlias(m_session);
            alias.initialize(aliasName, aliasId, disabled);
            return addNewObjectToCollection(alias) ? alias : null;
        }

        public IUserGroupAlias add(string aliasName, bool disabled) 
        {
            // Same as addNew, so only the name is validated and no ID is stored.
            return addNew( aliasName, disabled );
        }

        protected override object createCollectionObject(int index)
        {
            // Each call wraps the bag entry at index in a fresh UserGroupAlias, so its plugin
            // cache starts empty.
            return new UserGroupAlias((IProperties)m_bag.get(index), m_session);
        }
    }
}
