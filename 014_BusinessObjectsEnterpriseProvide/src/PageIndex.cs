/*
 * Remembers where one page of a paged query starts and ends by storing the IDs of its first and
 * last items, plus an optional list of query properties to fetch. IsValid compares a freshly
 * fetched page against these IDs to decide whether the stored position still matches the data. A
 * value of -1 marks an ID as not recorded. Serialization leaves such values and a null filter out
 * of the stream, and the deserializing constructor tolerates their absence.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Security.Permissions;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.Enterprise.Providers
{
	/// <summary>
	/// PageIndex provides a way to manage position in <see cref="T:PagingQuery"/>
	/// </summary>
	[Serializable()]
	internal class PageIndex : ISerializable
	{
		#region Private Serialization Constants

		[NonSerialized] private const string SER_FIRSTID = "a";
		[NonSerialized] private const string SER_LASTID  = "b";
		[NonSerialized] private const string SER_FILTER  = "c";

		#endregion

		/// <summary>
		/// -1 means no ID is recorded; GetObjectData skips it, and IsValid treats a missing last ID
		/// as a page that ended short.
		/// </summary>
		private int m_firstItemID = -1;
		private int m_lastItemID  = -1;
		// query properties to return
		private System.Collections.ArrayList m_queryFilter;

		public PageIndex(int firstItemID)
		{
			initialize(firstItemID, -1, null, false);
		}

		public PageIndex(int firstItemID, int lastItemID)
		{
			initialize(firstItemID, lastItemID, null, false);
		}

		/// <summary>
		/// The overloads that take a filter force one to exist: a null filter becomes a new list
		/// holding only "SI_ID".
		/// </summary>
		public PageIndex(int firstItemID, ArrayList queryFilter)
		{
			initialize(firstItemID, -1, queryFilter, true);
		}

		public PageIndex(int firstItemID, int lastItemID, ArrayList queryFilter)
		{
			initialize(firstItemID, lastItemID, queryFilter, true);
		}

		/// <summary>
		/// Each key is read on its own because GetObjectData may have omitted it; a missing key
		/// leaves the field at its default of -1 or null.
		/// </summary>
		private PageIndex(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			try
			{
				m_firstItemID = info.GetInt32(SER_FIRSTID);
			}
			catch (SerializationException)
			{
			}

			try
			{
				m_lastItemID = info.GetInt32(SER_LASTID);
			}
			catch (SerializationException)
			{
			}

			try
			{
                m_queryFilter = (System.Collections.ArrayList)info.GetValue(SER_FILTER, typeof(System.Collections.ArrayList));
			}
			catch (SerializationException)
			{
			}
		} 

		#region ISerializable Members

		[SecurityPermission(SecurityAction.LinkDemand, SerializationFormatter = true)]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			GetObjectData(info, context);
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		private void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (null == info)
			{
				throw new System.ArgumentNullException("info");
			}

			if (m_firstItemID != -1)
			{
				info.AddValue(SER_FIRSTID, m_firstItemID);
			}
			if (m_lastItemID != -1)
			{
				info.AddValue(SER_LASTID, m_lastItemID);
			}

            if (null != m_queryFilter)
			{
				info.AddValue(SER_FILTER, m_queryFilter);
			}
		} // GetObjectData

		#endregion

		public ArrayList QueryFilter
		{
			get
			{
				return m_queryFilter;
			}
		}

		/// <summary>
		/// Example with numItemsPerPage 10: ten objects whose first ID matches and whose tenth ID
		/// equals m_lastItemID pass; with no last ID recorded, ten objects fail because a page
		/// without a last ID is expected to hold fewer than ten.
		/// </summary>
		public bool IsValid (InfoObjects objs, int numItemsPerPage)
		{
			if (null == objs)
			{
				return false;
			}
			// if it's size is greater than numItemsPerPage or 0, then we have a wrong list
			if ((objs.Count == 0) || (objs.Count > numItemsPerPage))
			{
				return false;
			}
			// Checking the validity of the page.
			// We are checking the first element of the list since we are storing
			// just the first and the last item of each page 
				
			// Check the first one
			InfoObject o = objs[1];
			if (o.ID != m_firstItemID)
			{
				return false;
			}
			// A one-item page has no separate last item, so the matching first ID is enough.
			if (numItemsPerPage == 1)
			{
				return true;
			}
			if (m_lastItemID == -1)
			{
				if (objs.Count >= numItemsPerPage)
				{
					return false;
				}
			}
			else
			{
				// Check the last one
				if (objs.Count < numItemsPerPage)
				{
					return false;
				}
				// The earlier checks limit Count to at most numItemsPerPage, and this branch
				// requires at least that many, so this index is exactly the final item.
				InfoObject last = objs[numItemsPerPage];
				if (last.ID != m_lastItemID)
				{
					return false;
				}
			}
			return true;
		}

		private void initialize (int firstItemID, int lastItemID, ArrayList queryFilter, bool forceFilter)
		{
			m_firstItemID = firstItemID;
			m_lastItemID = lastItemID;
			m_queryFilter = queryFilter;
			if (queryFilter == null)
			{
				if (forceFilter)
				{
					m_queryFilter = new ArrayList();
					m_queryFilter.Add(@"SI_ID");
				}
			}
		}
	}
}
