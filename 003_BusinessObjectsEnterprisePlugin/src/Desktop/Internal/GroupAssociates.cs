/*
 * Presents one kind of group association, sub groups, members or parent groups, as a set backed by
 * bags in a top-level property bag. The constructor's type picks three bag IDs: current list,
 * pending additions and pending removals. Reads take a shared reader lock; removal takes the
 * writer lock, moves the entry from the current list into removals and drops it from additions
 * when that bag exists. Each bag gets a PropertyArrayHelper on first use, which creates the bag if
 * missing.
 */
using System;
using System.Collections;
using System.Threading;

using BusinessObjects.Enterprise.Common;
using static BusinessObjects.Enterprise.Exception.SDKException;
using BusinessObjects.Enterprise.Lib.Collections;
using BusinessObjects.Enterprise.Lib.Properties;
using BusinessObjects.Enterprise.Properties;
using BusinessObjects.Enterprise.Properties.Internal;

using BusinessObjects.Foundation.Logging;

namespace BusinessObjects.Enterprise.Plugin.Desktop.Internal
{
	/// <summary> Collection implementation for associations between groups and members and groups and sub groups.
	/// </summary>
	public class GroupAssociates : Set
	{
		#region Constants
		public const int SUB_GROUP = 0;
		public const int GROUP_MEMBER = 1;
		public const int PARENT_GROUP = 2;

		private const int PROPERTY_BAG_FLAG = 134217728;
		#endregion


		#region Variables
		private static readonly ILogger LOG = LoggerManager.GetLogger(typeof(GroupAssociates).FullName);
		
		private int						m_type;	//type of association: parent, child or member
		private PropertyBag				m_topLevelBag;
		private int 					m_groupBagID;
		private int						m_addBagID;
		private int						m_remBagID;
		private PropertyArrayHelper		m_groupBagHelper;
		private PropertyArrayHelper		m_addBagHelper;
		private PropertyArrayHelper		m_remBagHelper;
		private ReaderWriterLock		m_rwLock;
		#endregion


		#region Inner Classes
		/// <summary>
		/// Enumerator whose Current both returns the item at the position and advances it, while
		/// MoveNext only reports whether items remain; remove deletes the item last returned.
		/// </summary>
		private class AssociatesIterator : IEnumerator
		{
			#region Constructors and Destructors
			public AssociatesIterator(GroupAssociates enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
			#endregion


			#region Properties
			public virtual object Current
			{
				get
				{
					if (MoveNext())
					{
						m_last = m_pos++;
						return Enclosing_Instance.get_Renamed(m_last);
					}
					throw new System.ArgumentOutOfRangeException();
				}
				
			}
			public GroupAssociates Enclosing_Instance
			{
				get
				{
					return enclosingInstance;
				}
				
			}
			
			#endregion


			#region Methods
			private void InitBlock(GroupAssociates enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}


			public virtual bool MoveNext()
			{
				return m_pos < ((Hashtable)Enclosing_Instance).Count;
			}
			
			public virtual void  remove()
			{
				if (m_last < 0)
					throw new System.SystemException();
				Enclosing_Instance.remove(m_last);
				// Shifting the position back keeps the next Current from skipping an item: with
				// position 3 and last 2, removing index 2 moves the old index 3 to 2, and the
				// position becomes 2.
				if (m_last < m_pos)
					m_pos--;
				m_last = - 1;
			}


			public virtual void Reset()
			{
			}
			#endregion


			private GroupAssociates enclosingInstance;
			private int m_pos = 0;
			private int m_last = - 1;
		}
		#endregion
		
		
		/// <summary>
		/// Reading the count goes through GroupBagHelper, so it can add an empty current-list bag
		/// to the top-level bag if none exists yet.
		/// </summary>
		public override int Count
		{
			get
			{
				lock_Renamed();
				try
				{
					return GroupBagHelper.Count;
				}
				finally
				{
					unlock();
				}
			}
		}
		
		private int BagIDs
		{
			set
			{
				// An unknown type only trips the logged assertion and leaves all three bag IDs at
				// 0.
				switch (value)
				{
					
					case SUB_GROUP: 
						m_groupBagID = PropertyIds.SI_SUBGROUPS;
						m_addBagID = PropertyIds.SI_ADM_ADD_SUBGROUPS;
						m_remBagID = PropertyIds.SI_ADM_DEL_SUBGROUPS;
						break;
					
					case GROUP_MEMBER: 
						m_groupBagID = PropertyIds.SI_GROUP_MEMBERS;
						m_addBagID = PropertyIds.SI_ADM_ADD_MEMBERS;
						m_remBagID = PropertyIds.SI_ADM_DEL_MEMBERS;
						break;
					
					case PARENT_GROUP: 
						m_groupBagID = PropertyIds.SI_USERGROUPS;
						m_addBagID = PropertyIds.SI_ADM_ADD_PARENTS;
						m_remBagID = PropertyIds.SI_ADM_DEL_PARENTS;
						break;
					
					default: 
						LOG.AssertTrue(false, "Assertion failed");
						break;
					
				}
			}
		}
		
		private PropertyArrayHelper GroupBagHelper
		{
			get
			{
				// First access creates both the helper and, when missing, the bag itself; later
				// calls reuse the cached helper.
				if (m_groupBagHelper == null)
					m_groupBagHelper = new PropertyArrayHelper(findPropertyBag(m_groupBagID, true), PropertyIds.SI_TOTAL);
				return m_groupBagHelper;
			}
			
		}
		private PropertyArrayHelper AddBagHelper
		{
			get
			{
				if (m_addBagHelper == null)
					m_addBagHelper = new PropertyArrayHelper(findPropertyBag(m_addBagID, true), PropertyIds.SI_TOTAL);
				return m_addBagHelper;
			}
			
		}
		private PropertyArrayHelper RemBagHelper
		{
			get
			{
				if (m_remBagHelper == null)
					m_remBagHelper = new PropertyArrayHelper(findPropertyBag(m_remBagID, true), PropertyIds.SI_TOTAL);
				return m_remBagHelper;
			}
			
		}

		
		public GroupAssociates(int type, IProperties topLevelBag)
		{
			m_type = type;
			// The cast requires the bag to be a PropertyBag, since findPropertyBag uses its
			// getItem and addItem.
			m_topLevelBag = (PropertyBag) topLevelBag;
			m_rwLock = new ReaderWriterLock();
			BagIDs = type;
		}


        public override IEnumerator GetEnumerator()
        {
            return new AssociatesIterator(this);
        }
		
		private Object get_Renamed(int index)
		{
			lock_Renamed();
			try
			{
				return GroupBagHelper.get (index);
			}
			finally
			{
				unlock();
			}
		}
		private Object remove(int index)
		{
			// Takes the writer lock so no reader sees the current list while the entry moves
			// between bags.
			lockModify();
			try
			{
				PropertyArrayHelper propGroupIds = GroupBagHelper;
				// The item is read before removal so the same value can be recorded in the
				// removals bag.
				Object removed = propGroupIds.get (index);
				propGroupIds.Remove(index);
				
				// add to removals
				PropertyArrayHelper removeBag = RemBagHelper;
				removeBag.Add (removed);
				
				// remove from the added one
				PropertyBag bag = findPropertyBag(m_addBagID, false);
				if (bag != null)
				{
					PropertyArrayHelper addBag = AddBagHelper;
					SupportClassPLUGINS.ICollectionSupport.Remove(addBag, removed);
				}

				return removed;
			}
			finally
			{
				unlock();
			}
		}
		
		private PropertyBag findPropertyBag(System.Object id, bool createIfNotFound)
		{
			Property p = m_topLevelBag.getItem(id);
			if (p != null)
				return (PropertyBag) p.Value;
			
			if (!createIfNotFound)
				return null;
			
			p = m_topLevelBag.addItem(id, null, PROPERTY_BAG_FLAG);
			return (PropertyBag) p.Value;
		}

		private void  lock_Renamed()
		{
			m_rwLock.AcquireReaderLock(Timeout.Infinite);
		}
		private void  lockModify()
		{
			m_rwLock.AcquireWriterLock(Timeout.Infinite);
		}
		/// <summary>
		/// Releases whichever lock the calling thread holds, checking the reader lock first, and
		/// throws if it holds neither.
		/// </summary>
		private void  unlock()
		{
			if (m_rwLock.IsReaderLockHeld)
				m_rwLock.ReleaseReaderLock();
			else if (m_rwLock.IsWriterLockHeld)
				m_rwLock.ReleaseWriterLock();
			else
				throw new System.ApplicationException("no lock held");
		}
	}
}
