/*
 * A typed list of Root objects that reports any change to itself or to its members through one
 * CollectionChanged event. CollectionBase hooks attach a shared handler to each Root's RootChanged
 * event on insert or set and detach it on remove, set or clear. Each change then raises
 * CollectionChanged. Only the item list is serialized. On deserialization, the constructor
 * rebuilds the handler before re-adding the items so they are hooked again. Subscribers to
 * CollectionChanged are not serialized and must attach again afterwards.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace BusinessObjects.Enterprise.Providers
{
	/// <summary>
	/// SYVOTIX Hierarchy Dataset roots
	/// </summary>
	[Serializable()]
	public sealed class RootCollection : System.Collections.CollectionBase, ISerializable
	{
		#region Private Serialization Constants

		[NonSerialized] private const string SER_INNERLIST = "a";

		#endregion

		#region Implementation Storage

		/// <summary>
		/// Both delegates are excluded from serialization, so a deserialized collection starts with
		/// no CollectionChanged subscribers.
		/// </summary>
		[NonSerialized] private System.EventHandler m_collectionChanged;
		[NonSerialized] private System.EventHandler m_rootItemChangedEventHandler;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a new instance of the <c>RootCollection</c> class.
		/// </summary>
		public RootCollection()
		{
			// One handler instance serves every contained Root and is also the one detached on
			// removal.
			m_rootItemChangedEventHandler = new System.EventHandler(this.DoRootItemChanged);
		}

		#endregion

		#region Public member functions and properties

		/// <summary>
		/// Assigning through the indexer goes through OnValidate and OnSetComplete, so the replaced
		/// item is unhooked and the new one hooked.
		/// </summary>
		public Root this[int index]
		{
			get
			{
				return (Root) List[index];
			}
			set
			{
				List[index] = value;
			}
		}

		public int Add(Root value)
		{
			return List.Add(value);
		}

		public int IndexOf(Root value)
		{
			return List.IndexOf(value);
		}

		public void Insert(int index, Root value)
		{
			List.Insert(index, value);
		}

		public void Remove(Root value)
		{
			List.Remove(value);
		}

		public bool Contains(Root value)
		{
			return List.Contains(value);
		}

		public void CopyTo(Root[] array, int index)
		{
			List.CopyTo(array, index);
		}

		#endregion

		#region Internal member functions and properties

		/// <summary>
		/// Synchronized accessors lock on the instance while the delegate field is combined, so
		/// concurrent subscribe and unsubscribe calls do not lose each other.
		/// </summary>
		internal event System.EventHandler CollectionChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] 
			add
			{
				m_collectionChanged += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				m_collectionChanged -= value;
			}
		}

		#endregion

		#region Overridden members

		protected override void OnInsertComplete(int index, object value)
		{
			Root targetRoot = (Root) value;
			// attach event
			targetRoot.RootChanged += m_rootItemChangedEventHandler;
			OnCollectionChanged(EventArgs.Empty);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			Root targetRoot = (Root) value;
			// detach event
			targetRoot.RootChanged -= m_rootItemChangedEventHandler;
			OnCollectionChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Both sides must be handled, or the replaced Root would keep raising changes into this
		/// collection.
		/// </summary>
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			// Unhook previous event
			Root targetRoot = (Root) oldValue;
			// detach event
			targetRoot.RootChanged -= m_rootItemChangedEventHandler;
			// attach event
			targetRoot = (Root) newValue;
			targetRoot.RootChanged += m_rootItemChangedEventHandler;
			OnCollectionChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Clear does not call OnRemoveComplete for each item, so handlers are detached here while
		/// InnerList still holds the items.
		/// </summary>
		protected override void OnClear()
		{
			foreach (Root targetRoot in InnerList)
			{
				// detach event
				targetRoot.RootChanged -= m_rootItemChangedEventHandler;
			}
		}

		protected override void OnClearComplete()
		{
			OnCollectionChanged(EventArgs.Empty);
		}

		/// <summary>
		/// The exact-type check rejects subclasses of Root as well as unrelated objects.
		/// </summary>
		protected override void OnValidate(object value)
		{
			if (value.GetType() != typeof (Root))
			{
				throw new ArgumentException(string.Format(ResourceMgr.GetString("IDS_ERR_INVALID_TYPE"), typeof(Root).ToString()), "value");
			}
		}

		#endregion

		#region Private helpers

		/// <summary>
		/// Firing does nothing when nothing is subscribed.
		/// </summary>
		private void OnCollectionChanged (EventArgs eventArgs)
		{
			if (null != m_collectionChanged)
			{
				m_collectionChanged (this, eventArgs);
			}
		}

		/// <summary>
		/// A change inside any member Root is reported as a change of the whole collection, and the
		/// Root's event arguments are passed through.
		/// </summary>
		private void DoRootItemChanged (object caller, EventArgs args)
		{
			OnCollectionChanged(args);
		}

		private RootCollection(SerializationInfo info, StreamingContext context)
		{
			// The handler must exist before Add runs below, because OnInsertComplete attaches it
			// to each restored item.
			m_rootItemChangedEventHandler = new System.EventHandler(this.DoRootItemChanged);

			// stream in the serialize item list
			ArrayList serializedRoots = null;
			try
			{
				// A stream without the list key yields an empty collection rather than an error.
				serializedRoots = (ArrayList)info.GetValue (SER_INNERLIST, typeof(ArrayList));
			}
			catch (SerializationException)
			{
			}

			// Set our item list from the stream
            if (serializedRoots != null)
            {
                foreach (Object item in serializedRoots)
                {
                    // Items go through Add instead of straight into InnerList so that validation
                    // and event hookup apply to them.
                    Add ((Root) item);
                }
            }
		} 

		/// <summary>
		/// Add the Roots and its options to the serialization stream.
		/// </summary>
		/// <param name="info">The serialization metadata to add the information to.</param>
		/// <param name="context">The serialization stream details (streaming context).</param>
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

			// Persist the item list
			info.AddValue(SER_INNERLIST, InnerList);
		} // GetObjectData

		#endregion

		#region Overridden functions
		#endregion

		#endregion
	} // RootCollection
} // BusinessObjects.Enterprise.Providers
