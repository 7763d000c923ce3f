/*
 * Models a server group info object whose member servers and sub-groups are kept in two property
 * bags. Initialize runs the base setup, marks the object as a system object with parent ID 17, and
 * adds both bags empty. getServers and getSubGroups each build a GroupAssociates view over this
 * object's properties on their first call, inside a lock on the instance, and return that same
 * view afterwards.
 */
namespace BusinessObjects.Enterprise.Plugin.Desktop.ServerGroup.Internal
{
    using System;

    using static BusinessObjects.Enterprise.Exception.SDKException;
    using BusinessObjects.Enterprise.Properties;
    using BusinessObjects.Enterprise.Properties.Internal;
    using BusinessObjects.Enterprise.Lib.Properties;
    using BusinessObjects.Enterprise.Infostore.Internal;
    using BusinessObjects.Enterprise.Security.Internal;
    using BusinessObjects.Enterprise.OcaFramework.Oca.InfoStore;
    using BusinessObjects.Enterprise.Infostore;
    using BusinessObjects.Enterprise.Plugin.Desktop.Internal;
    using BusinessObjects.Enterprise.Lib.Collections;

    internal sealed class ServerGroup : InfoObject, IServerGroup
    {
        private Set m_servers = null;
        private Set m_subGroups = null;

        internal ServerGroup()
		{
		}

        public override void Initialize(ISecuritySession session, IInfoObjects collection, ObjectID_Ex id, short type)
        {
            // Base initialization runs first; the writes below go into the properties it sets up.
            base.Initialize(session, collection, id, type);

            setProp(PropertyIds.SI_PARENTID, 17);
            setProp(PropertyIds.SI_SYSTEM_OBJECT, true);

            // add sub groups and server group member
            Properties.Add(PropertyIds.SI_SUBGROUPS, null, PropertyFlags.BAG);
            Properties.Add(PropertyIds.SI_GROUP_MEMBERS, null, PropertyFlags.BAG);
        }

        // get the servers in the group
        public Set getServers()
        {
            object monitor;

            monitor = this;
            lock (monitor)
            {
                // The lock stops two concurrent first calls from creating separate views; this
                // view reads the group-member bag that Initialize added.
                if (m_servers == null)
                {
                    m_servers =
                        new GroupAssociates(GroupAssociates.GROUP_MEMBER, this.Properties);
                }
            }

            return m_servers;
        }

        // get the sub groups (which are server groups).
        public Set getSubGroups()
        {
            object monitor;

            monitor = this;
            lock (monitor)
            {
                if (m_subGroups == null)
                {
                    m_subGroups =
                        new GroupAssociates(GroupAssociates.SUB_GROUP, this.Properties);
                }
            }
            return m_subGroups;
        }
    }
}
