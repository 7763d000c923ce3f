/*
 * Represents a user group as an InfoObject. Initialize marks it as a system object under the
 * SEC_ID_USERGROUP_FOLDER parent. Four getters wrap parts of the group's property bag as
 * collections: getSubGroups, getUsers and getParentGroups each build a GroupAssociates view over
 * the same Properties with a different kind, and getAliases finds or creates the SI_ALIASES
 * sub-bag and hands it to UserGroupAliases with the group's session. Each getter locks the
 * instance and caches its result, so repeated or concurrent calls on one group get the same
 * collection object.
 */
using BusinessObjects.Enterprise.Security;
using BusinessObjects.Enterprise.Security.Internal;
using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.Infostore.Internal;
using BusinessObjects.Enterprise.OcaFramework.Oca.InfoStore;
using BusinessObjects.Enterprise.Properties;
using BusinessObjects.Enterprise.Properties.Internal;
using BusinessObjects.Enterprise.Lib.Properties;
using BusinessObjects.Enterprise.Lib.Collections;
using BusinessObjects.Enterprise.Plugin.Desktop.Internal;
using BusinessObjects.Enterprise.Infostore.Query;
using BusinessObjects.Enterprise.OcaFramework.Oca.Exceptions;

namespace BusinessObjects.Enterprise.Plugin.Desktop.UserGroup.Internal {
    internal sealed class UserGroup : InfoObject, IUserGroup
    {
	    public const int SEC_ID_USERGROUP_FOLDER = 20;

	    private Set m_users;
	    private Set m_parents;
	    private Set m_subGroups;
        private IUserGroupAliases m_aliases;

	    internal UserGroup() {}

	    public override void Initialize(ISecuritySession session, IInfoObjects collection, ObjectID_Ex id, short type) {
		     base.Initialize(session, collection, id, type);
		    // Every group set up through Initialize is flagged as a system object and parented to
		    // SEC_ID_USERGROUP_FOLDER (20).
		    setProp(PropertyIds.SI_SYSTEM_OBJECT, true);
		    setProp(PropertyIds.SI_PARENTID, SEC_ID_USERGROUP_FOLDER);
	    }

	    public Set getSubGroups() {
            lock (this)
            {
                // The GroupAssociates is built on the first call only. Later calls return the
                // cached view, which reads the group's Properties with the SUB_GROUP kind.
                if (m_subGroups == null)
                    m_subGroups = new GroupAssociates(GroupAssociates.SUB_GROUP, Properties);
                return m_subGroups;
            }
	    }

        public Set getUsers()
        {
            lock (this)
            {
                if (m_users == null)
                    m_users = new GroupAssociates(GroupAssociates.GROUP_MEMBER, Properties);
                return m_users;
            }
        }

        public Set getParentGroups()
        {
            lock (this)
            {
                if (m_parents == null)
                    m_parents = new GroupAssociates(GroupAssociates.PARENT_GROUP, Properties);
                return m_parents;
            }
        }

        /// <summary>
        /// Get the collection of aliases owned by the group
        /// </summary>
        /// <returns>Collection of aliases owned by the group</returns>
        public IUserGroupAliases getAliases()
        {
            lock (this)
            {
                if (m_aliases == null)
                {
                    // The aliases live in the SI_ALIASES sub-bag of the group's own properties. A
                    // group without one gets an empty entry added with SUB_OBJECTS_NEEDED, so
                    // aliases added later are stored on the group itself and not in a detached
                    // bag.
                    PropertyBag aliasPropBag = ((PropertyBag)this.Properties).GetPropertyBag(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_ALIASES );

                    if (aliasPropBag == null)
                    {
                        Property p = ((PropertyBag)this.Properties).addItem( BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_ALIASES, null, (int)PropertyFlags.SUB_OBJECTS_NEEDED );
                        aliasPropBag = p.PropertyBag;
                    }

                    // UserGroupAliases throws ArgumentNullException if getSession() returns null.
                    // In that case m_aliases stays null and the next call tries again.
                    m_aliases = new UserGroupAliases( aliasPropBag, getSession() );
                }

                return m_aliases;
            }
        }

    }
}
