using System;
using System.Reflection;
using System.Runtime.InteropServices;

using CrystalDecisions.Enterprise;	// InfoObject.

namespace BusinessObjects.Enterprise.Desktop
{
	public partial class DeltaStore : InfoObject, IDisposable
	{
		#region Internal Properties (not for customer use)

		internal ISDeltaStore Interface
		{
			get
			{
				// Getting the IUnknown and asking for a typed wrapper performs a COM
				// QueryInterface for ISDeltaStore. A cast alone would only succeed if the runtime
				// wrapper already exposed that interface.
				IntPtr punk = Marshal.GetIUnknownForObject(m_Impl);
				Object obj = Marshal.GetObjectForIUnknown(punk);
				// GetIUnknownForObject added a reference to punk, so it is released here once the
				// typed wrapper holds its own reference. Skipping this would leak one native
				// reference on every property read.
				Marshal.Release(punk);
				return (ISDeltaStore)obj;
			}
		}

		#endregion

		#region Constructor/Destructor
        /// <summary>
        /// Constructs an DeltaStore object based on an existing PluginInterface object. It is an explicit way of accessing an underline object.
        /// E.g. DeltaStore da = (DeltaStore)coll[0];
        /// </summary>
        /// <param name="existingObject">An underline PluginInterface object</param>
		public DeltaStore(PluginInterface existingObject):base(existingObject)
		{
			// The store interface is obtained from the plugin's native object through
			// QueryInterface. If that object does not implement ISDeltaStore, the call throws here
			// and construction fails.
			IntPtr punk = Marshal.GetIUnknownForObject(existingObject.Interface);
			Object obj = Marshal.GetObjectForIUnknown(punk);
			// This balances the AddRef from GetIUnknownForObject. m_Impl keeps the native object
			// alive through its runtime callable wrapper, not through punk.
			Marshal.Release(punk);
			m_Impl = (ISDeltaStore)obj;
		}

		/// <summary>
		/// Converts a PluginInterface reference into an DeltaStore 
		/// </summary>
		/// <param name="existingObject">Object to convert</param>
		/// <returns><c>DeltaStore</c></returns>
		public static explicit operator DeltaStore(PluginInterface existingObject)
		{
			return new DeltaStore(existingObject);
		}

        /// <summary>
        /// The base class receives the same native object seen as ISInfoObject, so both views refer
        /// to one underlying store.
        /// </summary>
        internal DeltaStore(ISDeltaStore impl) : base((ISInfoObject)impl) { m_Impl = impl; }

		~DeltaStore()
		{
			// A finalizer runs in no guaranteed order relative to other finalizable objects.
			// Calling Dispose from here releases the COM reference even if the caller never
			// disposed the object.
			Dispose();
            
		}

		/// <summary>
		/// Free Interface object 
		/// </summary>
		/// <remarks>Once called objects based on this class become invalide and will thrown an exception if used
		/// Always make a call to Dispose methor when you are finished using the object
		/// </remarks>
		/// <returns>None</returns>
		public override void Dispose()
		{
			// The null check makes Dispose safe to call more than once. A second call skips
			// ReleaseComObject instead of releasing an already detached wrapper.
			if (m_Impl != null)
			{
			      // This decrements the runtime callable wrapper's reference count immediately
			      // rather than waiting for garbage collection. Any other managed reference to the
			      // same wrapper becomes unusable once the count reaches zero.
			      if (Marshal.IsComObject(m_Impl)) Marshal.ReleaseComObject(m_Impl);
			      // Clearing the field is what the public members test to throw
			      // ObjectDisposedException after disposal.
			      m_Impl = null;
			}
			
			base.Dispose();	
			// After the native reference is released, the finalizer has nothing left to do, so it
			// is suppressed to avoid a redundant Dispose during collection.
			GC.SuppressFinalize(this);
		}
		#endregion

		#region Public Properties and Methods


        /// <summary>
        /// Sets key value pair where it uses cUID as  a key and delta as the stored value 
        /// </summary>
        /// <param name="cUID">Store <c>CUID</c> of the object being stored</param>
        /// <param name="delta">a string representation of the delta. The exact contents of the delta is known only to the subscriber/processor of the delta</param>		
		public void SetDeltaParams (String cUID, String delta )
		{
			// Every public member checks m_Impl first, so use after Dispose raises
			// ObjectDisposedException instead of a null reference or a call on a released COM
			// object.
			if( m_Impl == null)
				throw new ObjectDisposedException(GetType().ToString());
			
            m_Impl.SetDeltaParams(cUID,delta);
			// KeepAlive keeps m_Impl reachable until the native call has returned. Without it, the
			// finalizer could release the wrapper while the call is still in progress.
			GC.KeepAlive(m_Impl);
		}

        /// <summary>
        /// Uses <see cref="InfoObject"/> to set key value pair where it uses cUID as  a key and delta as the stored value 
        /// </summary>
        /// <param name="pInfoObject">An existing <c>InfoObject</c></param>
		public void SetDeltaInfoObject (InfoObject pInfoObject)		
		{
			if( m_Impl == null)
				throw new ObjectDisposedException(GetType().ToString());
			
            // pInfoObject is dereferenced without a check, so passing null throws
            // NullReferenceException before the native call.
            m_Impl.SetDeltaInfoObject(pInfoObject.Interface);
			GC.KeepAlive(m_Impl);
		}

        /// <summary>
        /// Uses <see cref="InfoObjects"/> to set a number of key value pairs where it uses cUID as  a key and delta as the stored value 
        /// </summary>
        /// <param name="pInfoObjects">Pointer to an existing <c>InfoObjects</c> collection</param>
		public void SetDeltaInfoObjects (InfoObjects pInfoObjects)	
		{
			if( m_Impl == null)
				throw new ObjectDisposedException(GetType().ToString());
			
            // pInfoObjects is dereferenced without a check, so passing null throws
            // NullReferenceException before any native call.
            m_Impl.SetDeltaInfoObjects(pInfoObjects.Interface);
			GC.KeepAlive(m_Impl);
		}

        /// <summary>
        /// Sets the delta for the model
        /// </summary>
        /// <param name="delta">String representation of the delta. The exact content of the delta is known only to the subscriber/processor of the delta</param>
		public void SetModelDelta (String delta)					
		{
			if( m_Impl == null)
				throw new ObjectDisposedException(GetType().ToString());
			
            m_Impl.SetModelDelta(delta);
			GC.KeepAlive(m_Impl);
		}

        /// <summary>
        /// Stores Model using existing infoobject
        /// </summary>
        /// <param name="pInfoObject">An <c>InfoObject</c></param>
		public void SetModelInfoObject (InfoObject pInfoObject)
		{
			if( m_Impl == null)
				throw new ObjectDisposedException(GetType().ToString());
						
            m_Impl.SetModelInfoObject(pInfoObject.Interface);
			GC.KeepAlive(m_Impl);
		}

        /// <summary>
        /// Tells the store to used the specified cuid
        /// </summary>
        /// <param name="cUID">A string <c>CUID</c></param>
		public void UseModelCuid (String cUID)
		{
			if( m_Impl == null)
				throw new ObjectDisposedException(GetType().ToString());
						
            m_Impl.UseModelCuid(cUID);
			GC.KeepAlive(m_Impl);
		}

        /// <summary>
        /// Tells the store to used the specified infoobject
        /// </summary>
        /// <param name="pInfoObject">An <c>InfoObject</c> for the store to use</param>
        public void UseModelInfoObject (InfoObject pInfoObject)				
		{
			if( m_Impl == null)
				throw new ObjectDisposedException(GetType().ToString());
			
            m_Impl.UseModelInfoObject(pInfoObject.Interface);
			GC.KeepAlive(m_Impl);
		}

        /// <summary>
        /// Tells the store to used the specified infoobjects
        /// </summary>
        /// <param name="pInfoObjects">A pointer to <c>InfoObjects</c></param>
        public void UseModelInfoObjects (InfoObjects pInfoObjects)		
		{
			if( m_Impl == null)
				throw new ObjectDisposedException(GetType().ToString());
			
            m_Impl.UseModelInfoObjects(pInfoObjects.Interface);
			GC.KeepAlive(m_Impl);
		}

        /// <summary>
        /// Returns a delta for the objects purely based on its cuid i.e <c>pInfoObject.ID</c>
        /// </summary>
        /// <param name="cUID">A string <c>CUID</c> conveniently stored in an <c>InfoObject</c> via <c>pInfoObject.ID</c> property</param>
        /// <returns>String delta for the specified object </returns>
		public String GetStoredDelta (String cUID)			
		{
			if( m_Impl == null)
				throw new ObjectDisposedException(GetType().ToString());
						
            String ret = m_Impl.GetStoredDelta(cUID);
			GC.KeepAlive(m_Impl);
			return ret;			
		}

        /// <summary>
        /// Uses <see cref="InfoObjects"/> by its <c>cuid</c> by extracting the object's <c>cuid</c>using <c>pInfoObject.ID</c> property
        /// </summary>
        /// <param name="pInfoObject">An existing <c>InfoObject</c></param>		
		public void UpdateInfoObject (InfoObject pInfoObject)
		{
			if( m_Impl == null)
				throw new ObjectDisposedException(GetType().ToString());
            
            m_Impl.UpdateInfoObject(pInfoObject.Interface);
			GC.KeepAlive(m_Impl);
		}

        /// <summary>
        /// Uses <see cref="InfoObjects"/> by its <c>cuid</c> by extracting the object's <c>cuid</c>using <c>pInfoObject.ID</c> property
        /// </summary>
        /// <param name="pInfoObjects">Pointer to a <c>InfoObjects</c> collection</param>		
		public void UpdateInfoObjects (InfoObjects pInfoObjects)
		{
			if( m_Impl == null)
				throw new ObjectDisposedException(GetType().ToString());			
            m_Impl.UpdateInfoObjects(pInfoObjects.Interface);
			GC.KeepAlive(m_Impl);
		}
      
        /// <summary>
        /// Removed an existing delta for a specific content
        /// </summary>
        /// <param name="cUID">A string cuid for the object (expected to be on the custom branch)</param>
        /// <returns>true if succesful. Otherwise exception</returns>
		public bool Remove (String cUID)
		{
			if( m_Impl == null)
				throw new ObjectDisposedException(GetType().ToString());
						
            // Whatever the native Remove returns is passed through unchanged. An exception from
            // the native layer propagates to the caller and is not caught here.
            bool ret = m_Impl.Remove(cUID);
			GC.KeepAlive(m_Impl);
			return ret;			
		}

        /// <summary>
        /// Removes all existing deltas on the custom branch
        /// </summary>
		public void Clear ()					
		{
			if( m_Impl == null)
				throw new ObjectDisposedException(GetType().ToString());
						
            // Clearing the store happens entirely in the native object. No managed state is cached
            // here, so nothing else needs resetting.
            m_Impl.Clear();
			GC.KeepAlive(m_Impl);
		}

        /// <summary>
        /// For Java compatibility 
        /// This is where lazy inits like exposing model happen
        /// </summary>
		public void SetupProperties ()
		{
			if( m_Impl == null)
				throw new ObjectDisposedException(GetType().ToString());
						
            m_Impl.SetupProperties();
			GC.KeepAlive(m_Impl);
		}

        /// <summary>
        /// Returns a string representation of the store's Model. 
        /// </summary>
        /// <remarks>
        /// Difference note: in Java SDK it is public Map getModel(); This is a weakness in .NET because the interface returns
        /// and object that could be an array of cuids or nulls. The expectation is that the object returned here is a Map of
        /// cuid to deltas. The solution is to use the string version here and write a utility to demarshall it into Hashtable and Map respectively. 
        /// </remarks>
        public string Model
        {
            get
            {
                if (m_Impl == null)
                    throw new ObjectDisposedException(GetType().ToString());

                // The model comes back as a string whose format is left to the caller to parse.
                string ret = m_Impl.Model;
                GC.KeepAlive(m_Impl);
                return ret;
            }
        }


        /// <summary>
        /// Returns an object that actually contain an array of cuids (object) that are on the custom branch 
        /// </summary>
        /// <remarks>This is a direct mapping to the legacy java SDK.</remarks>
        public object CustomCuids
        {
            get
            {
                if (m_Impl == null)
                    throw new ObjectDisposedException(GetType().ToString());

                // The result is an untyped object from the native layer. Callers must inspect its
                // runtime type before treating it as an array.
                object ret = m_Impl.CustomCuids;
                GC.KeepAlive(m_Impl);
                return ret;
            }
        }

        /// <summary>
        /// Returns an object that actually contain an array of cuids (object) that are on the model branch 
        /// </summary>
        /// <remarks>This is a direct mapping to the legacy java SDK.</remarks>
        public object ModelCuids
        {
            get
            {
                if (m_Impl == null)
                    throw new ObjectDisposedException(GetType().ToString());

                object ret = m_Impl.ModelCuids;
                GC.KeepAlive(m_Impl);
                return ret;
            }
        }

        /// <summary>
        /// Returns an object that actually contain an array of cuids (object) from both Custom and Model branch 
        /// </summary>
        /// <remarks>This is a direct mapping to the legacy java SDK.</remarks>
        public object AllCuids
        {
            get
            {
                if (m_Impl == null)
                    throw new ObjectDisposedException(GetType().ToString());

                // Like CustomCuids and ModelCuids, this is returned untyped, so no element type or
                // de-duplication is enforced in this wrapper.
                object ret = m_Impl.AllCuids;
                GC.KeepAlive(m_Impl);
                return ret;
            }
        }

        #endregion
    }			//End of DeltaStore.cs class
}
