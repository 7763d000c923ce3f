/*
 * Wraps a COM single sign-on admin object obtained from a ServerAdmin, forwarding the cache expiry
 * property and Commit straight to it. After Dispose clears the held reference, the property and
 * Commit throw ObjectDisposedException. Dispose releases the COM object and is also run by the
 * finalizer.
 */
namespace CrystalDecisions.Enterprise.Admin
{
	using System.Runtime.InteropServices;
	using System;
	using CrystalDecisions.Enterprise;
	
	   public partial class SingleSignOnAdmin : MarshalByRefObject, IDisposable
{
    	
				
#region constructor
		/// <summary>
        /// the class constructor
        /// </summary>
		
			public SingleSignOnAdmin(CrystalDecisions.Enterprise.Desktop.ServerAdmin existingObject)
        		
		{
		 // Going through IUnknown and casting the result queries the ServerAdmin's COM object for
		 // this interface; the cast throws InvalidCastException if it isn't supported.
		 IntPtr pUnk = Marshal.GetIUnknownForObject(existingObject.Interface);
         m_Impl = (ISSingleSignOnAdmin)Marshal.GetObjectForIUnknown(pUnk);
         // Balances the reference added by GetIUnknownForObject.
         Marshal.Release(pUnk);

		 
		}
		
		
		/// <summary>
        /// Explicit cast from Type CrystalDecisions.Enterprise.Desktop.ServerAdmin to Type CrystalDecisions.Enterprise.Admin.SingleSignOnAdmin.
        /// </summary>
		public static explicit operator SingleSignOnAdmin(CrystalDecisions.Enterprise.Desktop.ServerAdmin existingObject)
       {
            return new SingleSignOnAdmin(existingObject);
       }

        /// <summary>
        /// Keeps an already-typed reference as is, with no query.
        /// </summary>
        internal SingleSignOnAdmin(ISSingleSignOnAdmin impl)
       {
          m_Impl = impl;
       }
       
#endregion

		internal ISSingleSignOnAdmin Interface
		{
			get 
			{
                // Unlike the members below, this has no disposed check, so a cleared m_Impl
                // reaches GetIUnknownForObject as null.
                IntPtr pUnk = Marshal.GetIUnknownForObject(m_Impl);
                object ao = Marshal.GetObjectForIUnknown(pUnk);
                Marshal.Release(pUnk);
                return (ISSingleSignOnAdmin)ao; 
            }
		}
		

#region destructor
		/// <summary>
        /// class destructor
        /// </summary>
		~SingleSignOnAdmin()
		{
			Dispose();
		}
	
		/// <summary>
        /// release all managed and unmanaged resources this object may hold
        /// </summary>
		public virtual void Dispose()
        {   
            // The null check lets Dispose run more than once; a later call only suppresses
            // finalization.
            if(m_Impl != null)
            {
                // Only a runtime-callable wrapper has a COM reference count to decrement.
                if (Marshal.IsComObject(m_Impl)) Marshal.ReleaseComObject(m_Impl);
                m_Impl = null;
            }       
			GC.SuppressFinalize(this);
        }
#endregion

		
#region "Property ProviderContextCacheExpiry"
		public Int32 ProviderContextCacheExpiry
		{get
		{ if (m_Impl == null) throw new ObjectDisposedException(GetType().ToString());
			
			
			
			// invoke the interface method
			int _result = m_Impl.ProviderContextCacheExpiry;
			// Keeps m_Impl reachable until the COM call has returned.
			GC.KeepAlive(m_Impl);
			return _result;
			}
		set
        {  if (m_Impl == null) throw new ObjectDisposedException(GetType().ToString());

			m_Impl.ProviderContextCacheExpiry = value;
			GC.KeepAlive(m_Impl);
        }
		}
#endregion
#region "Method Commit"
		public void Commit()
		{
            if (m_Impl == null) throw new ObjectDisposedException(GetType().ToString());
			
            m_Impl.Commit();
			GC.KeepAlive(m_Impl);

		}
#endregion

		}
}
