/*
 * Defines a custom-role info object whose rights and intended plugins are views over its own
 * property bag, plus the factory that creates it. CustomRole lazily wraps the SI_ROLE_RIGHTS child
 * bag in a RoleRights set and the SI_INTENDED_PLUGINS child bag in an IntendedPlugins set, and
 * creates either bag if it is absent. RoleRights stores each right as a RoleRight over a bag that
 * holds its id, type and granted flag. IntendedPlugins guards reads and writes with a
 * reader-writer lock and is enumerated by index through its own iterator.
 */
using System;
using System.Threading;
using IPluginContext = BusinessObjects.Enterprise.Properties.IProperties;
using IProperties = BusinessObjects.Enterprise.Properties.IProperties;
using Property = BusinessObjects.Enterprise.Lib.Properties.Property;
using SDKException = BusinessObjects.Enterprise.Exception.SDKException;
using PropertyIds = BusinessObjects.Enterprise.Properties.Internal.PropertyIds;
using PropertyBag = BusinessObjects.Enterprise.Lib.Properties.PropertyBag;
using ISDKElement = BusinessObjects.Enterprise.Properties.Internal.ISDKElement;

using BusinessObjects.Enterprise.Lib.Properties;
using BusinessObjects.Enterprise.Lib.Collections;
using BusinessObjects.Enterprise.Plugins.Common.Internal;

namespace BusinessObjects.Enterprise.Plugin.Desktop.CustomRole.Internal
{
	internal sealed class CustomRole : BusinessObjects.Enterprise.Infostore.Internal.InfoObject, ICustomRole
	{
		/// <summary>
		/// Flag value passed to addItem when the SI_ROLE_RIGHTS child bag has to be created.
		/// </summary>
		private const int LIST_AS_CHILD = 134217728;

		private IRoleRights m_roleRights;
		private Set m_intendedPlugins;

        public IRoleRights RoleRights
        {
            get
            {
                // Built once and cached, so every caller shares one RoleRights over the same bag
                // and sees the others' changes.
                if (m_roleRights == null)
                {
                    PropertyBag b = (PropertyBag)Properties;
                    PropertyBag roleRightsBag = b.GetPropertyBag(PropertyIds.SI_ROLE_RIGHTS);
                    // A role with no SI_ROLE_RIGHTS entry gets an empty one added here, so even a
                    // read leaves that entry in the object's properties.
                    if (roleRightsBag == null)
                    {
                        Property p = b.addItem(PropertyIds.SI_ROLE_RIGHTS, null, LIST_AS_CHILD);
                        roleRightsBag = p.PropertyBag;
                    }
                    m_roleRights = new RoleRights(roleRightsBag);
                }
                return m_roleRights;
            }
        }

        public Set IntendedPlugins
        {
            get
            {
                // Locks on this role so that two threads reading IntendedPlugins at once cannot
                // each create their own wrapper.
                lock (this)
                {
                    if (m_intendedPlugins == null)
                    {
                        m_intendedPlugins = new IntendedPlugins(Properties);
                    }
                    return m_intendedPlugins;
                }
            }
        }

        public CustomRole()
        {
        }
	}

	internal sealed class CustomRoleFactory : IPluginFactory
	{
        public CustomRoleFactory()
        {
        }

        /// <summary>
        /// Only the exact, case-sensitive category "desktop" is supported; any other value throws
        /// PluginNotFoundException with a name built from the category.
        /// </summary>
        public object makePlugin(string category)
        {
            if (category == "desktop")
                return new CustomRole();
            else
                throw new SDKException.PluginNotFoundException("CrystalEnterprise.CustomRole." + category);
        }
    }

    /// <summary>
    /// This class is a specialization of the Set class that adds objects to the SI_INTENDED_PLUGINS subset of the
    /// properties passed into the constructor of the class.
    /// </summary>
    public class IntendedPlugins : Set
	{
        private const int LIST_AS_CHILD = 134217728;

        /// <summary>
        /// The owning object's full property bag; the intended plugins live in its
        /// SI_INTENDED_PLUGINS child.
        /// </summary>
        private PropertyBag m_bag;
        private PropertyArrayHelper m_bagHelper;
        /// <summary>
        /// Count and get_Renamed take shared reader locks, while add and remove take the exclusive
        /// writer lock.
        /// </summary>
        private ReaderWriterLock m_rwLock;

        public IntendedPlugins(IPluginContext bag)
		{
            m_bag = (PropertyBag) bag;
            m_rwLock = new ReaderWriterLock();
		}

		/// <summary>
		/// Returns the size of this set.
		/// </summary>
		/// <returns> The size of the set </returns>
		public override int Count
		{
			get
			{
				// The read lock keeps add from changing the bag while the count is read, and the
				// finally block always releases it.
				lock_Renamed();
				try
				{
					PropertyArrayHelper helper = GroupBagHelper;
					return helper.Count;

				}
				finally
				{
					unlock();
				}
			}
		}

		private PropertyArrayHelper GroupBagHelper
		{
			get
			{
				// Created once, so getPropertyBag runs only on first use and the helper stays
				// bound to the bag that was found or created then.
				if (m_bagHelper == null)
				{
					m_bagHelper = new PropertyArrayHelper(getPropertyBag(), PropertyIds.SI_TOTAL);
				}
				return m_bagHelper;

			}
		}

		public virtual bool add(object groupId)
		{
			lockModify();
			try
			{
				PropertyArrayHelper helper = GroupBagHelper;
				// The method returns true whatever Add does with a value that is already present.
				helper.Add(groupId);
				return true;
			}
			finally
			{
				unlock();
			}
		}

		public override System.Collections.IEnumerator GetEnumerator()
		{
			return new IntendedPluginsIterator(this);
		}

		private object get_Renamed(int index)
		{
			lock_Renamed();
			try
			{
				PropertyArrayHelper helper = GroupBagHelper;
				return helper.get(index);
			}
			finally
			{
				unlock();
			}
		}

		private object remove(int index)
		{
			lockModify();
			try
			{
				PropertyArrayHelper helper = GroupBagHelper;

				object val = helper.get(index);

				return val;
			}
			finally
			{
				unlock();
			}
		}

		/// <summary>
		/// Returns the <seealso cref="PropertyBag"/> that contains the collection of intended plugins.
		/// </summary>
		/// <returns> the <seealso cref="PropertyBag"/> that contains the collection of intended plugins. </returns>
		private PropertyBag getPropertyBag()
		{
			// A missing child bag is added empty, so the first Count or add on a role without
			// intended plugins writes that entry into its properties.
			Property p = m_bag.getItem(PropertyIds.SI_INTENDED_PLUGINS);
            if (p != null)
                return (PropertyBag)p.Value;
            else
            {
                p = m_bag.addItem(PropertyIds.SI_INTENDED_PLUGINS, null, LIST_AS_CHILD);
                return (PropertyBag)p.Value;
            }
		}

		private void lock_Renamed()
		{
			m_rwLock.AcquireReaderLock(Timeout.Infinite);
		}

		private void lockModify()
		{
			m_rwLock.AcquireWriterLock(Timeout.Infinite);
		}

		private void unlock()
		{
			// Releases whichever lock the calling thread holds, checking the reader lock first;
			// calling it while holding neither throws ApplicationException, so each call must
			// follow lock_Renamed or lockModify.
			if (m_rwLock.IsReaderLockHeld)
				m_rwLock.ReleaseReaderLock();
			else if (m_rwLock.IsWriterLockHeld)
				m_rwLock.ReleaseWriterLock();
			else
				throw new System.ApplicationException("no lock held");
		}

        private class IntendedPluginsIterator : System.Collections.IEnumerator
        {
            public IntendedPluginsIterator(IntendedPlugins enclosingInstance)
            {
                InitBlock(enclosingInstance);
            }

            public virtual object Current
            {
                get
                {
                    if (MoveNext())
                    {
                        return Enclosing_Instance.get_Renamed(m_last = m_pos++);
                    }
                    else
                    {
                        throw new System.ArgumentOutOfRangeException();
                    }
                }

            }

            private IntendedPlugins enclosingInstance;
            public IntendedPlugins Enclosing_Instance
            {
                get
                {
                    return enclosingInstance;
                }

            }
           
            /// <summary>
            /// Index of the next element to hand out; MoveNext compares it with the live Count on
            /// every call.
            /// </summary>
            private int m_pos = 0;
            /// <summary>
            /// Index of the element most recently returned, or -1 when there is nothing to remove.
            /// </summary>
            private int m_last = -1;
            private void InitBlock(IntendedPlugins enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }
            public virtual bool MoveNext()
            {
                return (m_pos < Enclosing_Instance.Count);
            }
            public virtual void remove()
            {
                // Only one call is allowed per returned element, because m_last is reset to -1
                // below and a second call throws.
                if (m_last < 0)
                    throw new System.SystemException();
                Enclosing_Instance.remove(m_last);
                // Steps m_pos back by one when the removed index lies before it; for example,
                // after index 2 is returned m_pos is 3, and it drops to 2.
                if (m_last < m_pos)
                    m_pos--;
                m_last = -1;
            }
            public virtual void Reset()
            {
            }
        }
    }

	/// <summary>
	/// A single role right whose id, type and granted flag live in a property bag, either a new one
	/// of its own or one owned by a RoleRights collection.
	/// </summary>
	internal sealed class RoleRight : IRoleRight, ISDKElement
	{
		/// <summary>
		/// Passed to RoleRights as the collection key, so rights are looked up by their id.
		/// </summary>
		internal static readonly int KEY_ID = PropertyIds.SI_ROLE_RIGHT_ID;

		private IProperties m_roleRightProps = null;

		internal RoleRight(long id, long type, bool granted)
		{
			m_roleRightProps = new BusinessObjects.Enterprise.Properties.Internal.SDKPropertyBag();
			m_roleRightProps.SetProperty((object)PropertyIds.SI_ROLE_RIGHT_ID, (object)id);
			m_roleRightProps.SetProperty((object)PropertyIds.SI_ROLE_RIGHT_TYPE, (object)type);
			m_roleRightProps.SetProperty((object)PropertyIds.SI_ROLE_RIGHT_GRANTED, (object)granted);
		}

		internal RoleRight(IProperties bag)
		{
			m_roleRightProps = bag;
		}

		/// <summary>
		/// Copies id, type and granted from the current bag into bag, skipping any that are
		/// missing, then reads and writes through bag from then on; assumeProperties below does the
		/// same.
		/// </summary>
		internal void AssumeProperties(IProperties bag)
		{
			CopyProperty(PropertyIds.SI_ROLE_RIGHT_ID, bag);
			CopyProperty(PropertyIds.SI_ROLE_RIGHT_TYPE, bag);
			CopyProperty(PropertyIds.SI_ROLE_RIGHT_GRANTED, bag);

			m_roleRightProps = bag;

		}

		private void CopyProperty(int id, IProperties bag)
		{
			BusinessObjects.Enterprise.Properties.IProperty p = m_roleRightProps.GetProperty(id);
			if (p != null)
			{
				bag.SetProperty((object)id, (object)p.Value);
			}
		}

		public void copy(IProperties props)
		{
		}

		public void assumeProperties(IProperties props)
		{
			CopyProperty(PropertyIds.SI_ROLE_RIGHT_ID, props);
			CopyProperty(PropertyIds.SI_ROLE_RIGHT_TYPE, props);
			CopyProperty(PropertyIds.SI_ROLE_RIGHT_GRANTED, props);

			m_roleRightProps = props;
		}

		public long Id
		{
			get
			{
				return (long) m_roleRightProps.GetProperty(PropertyIds.SI_ROLE_RIGHT_ID).Value;
			}
		}

		public long Type
		{
			get
			{
				return (long) m_roleRightProps.GetProperty(PropertyIds.SI_ROLE_RIGHT_TYPE).Value;
			}
		}

		public bool Granted
		{
			get
			{
				return (bool) m_roleRightProps.GetProperty(PropertyIds.SI_ROLE_RIGHT_GRANTED).Value;
			}
		}

        /// <summary>
        /// Granted is ignored, so RemoveRoleRight can match a stored right with a probe built with
        /// any granted value.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is RoleRight)
            {
                RoleRight rr = (RoleRight)obj;
                return rr.Id == this.Id && rr.Type == this.Type;
            }
            else
                return false;
        }

    }

	internal sealed class RoleRights : BusinessObjects.Enterprise.Properties.Internal.AbstractSDKSet, IRoleRights, BusinessObjects.Enterprise.Properties.ISDKSet
	{
		internal RoleRights() : base()
		{
		}

		public RoleRights(PropertyBag bag) : base(bag, PropertyIds.SI_TOTAL, (object) RoleRight.KEY_ID, false)
		{
		}

		/// <summary>
		/// If addNewObjectToCollection rejects the new right, the entry already stored under the
		/// same id is returned instead.
		/// </summary>
		public IRoleRight AddRoleRight(long id, long type, bool granted)
		{
			RoleRight rr = new RoleRight(id, type, granted);
			if (addNewObjectToCollection(rr))
				return rr;
			else
				return (RoleRight) this[id];
		}

		public bool RemoveRoleRight(long id, long type)
		{
			RoleRight rr = new RoleRight(id, type, true);
			return remove(rr);
		}

		/// <summary>
		/// Wraps the bag stored at index in the collection, so changes made through the RoleRight
		/// land in the role's own properties.
		/// </summary>
		protected override object createCollectionObject(int index)
		{
			return new RoleRight((IProperties) m_bag.get(index));
		}
	}
}
