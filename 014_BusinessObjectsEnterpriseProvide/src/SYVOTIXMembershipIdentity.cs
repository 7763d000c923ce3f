using System;
using System.Runtime.Serialization;
using System.Web;
using System.Web.Hosting;
using System.Web.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.Security.Principal;
using System.Timers;
using System.Web.SessionState;

using CrystalDecisions.Enterprise;

namespace BusinessObjects.Enterprise.Providers
{
    /// <summary>
    /// Represents a SYVOTIX identity used for role management.
    /// </summary>
    [Serializable]
    internal sealed class SYVOTIXMembershipIdentity : ISerializable, IDisposable
    {
        #region Fields


        /// <summary>
        /// Serialization key, shared by GetObjectData and the deserialization constructor.
        /// </summary>
        [NonSerialized]
        private const string SER_ENTERPRISE_SESSION = "a";

        /// <summary>
        /// Not serialized. After deserialization it is rebuilt on demand from the session.
        /// </summary>
        [NonSerialized]
        private InfoStore m_infoStore = null;

        private EnterpriseSession m_enterpriseSession = null;
        private bool m_isDisposed = false;

        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SYVOTIXMembershipIdentity class.
        /// </summary>
        /// <param name="enterpriseSession"></param>
        public SYVOTIXMembershipIdentity(EnterpriseSession enterpriseSession)
        {
            m_enterpriseSession = enterpriseSession;
        }

        #endregion

        #region Properties

        /// <summary>
        /// This identity owns the session it holds. Setting a new one first disposes the current
        /// InfoStore and session, so assigning the same session object again disposes it.
        /// </summary>
        public EnterpriseSession EnterpriseSession
        {
            get
            {
                this.CheckIsDisposed();
                return m_enterpriseSession;
            }
            set
            {
                this.CheckIsDisposed();

                this.Reset();
                m_enterpriseSession = value;
            }
        }

        public InfoStore InfoStore
        {
            get
            {
                this.CheckIsDisposed();

                // Fetched once from the session and cached until Reset. Stays null while no
                // session is held.
                if (m_infoStore == null && m_enterpriseSession != null)
                {
                    m_infoStore = (InfoStore)m_enterpriseSession.GetService("InfoStore");
                }
                return m_infoStore;
            }
        }

        #endregion

        #region Management Methods

        /// <summary>
        /// The InfoStore was obtained from the session, so it is disposed before the session.
        /// Afterwards InfoStore returns null until a new session is set.
        /// </summary>
        public void Reset()
        {
            this.CheckIsDisposed();

            if (m_infoStore != null)
            {
                m_infoStore.Dispose();
                m_infoStore = null;
            }

            if (m_enterpriseSession != null)
            {
                m_enterpriseSession.Dispose();
                m_enterpriseSession = null;
            }
        }

        /// <summary>
        /// Throws NullReferenceException when no session is held, for example after Reset or a
        /// deserialization that found no session.
        /// </summary>
        public string SessionID
        {
            get
            {
                this.CheckIsDisposed();
                return m_enterpriseSession.SerializedSession;
            }
        }
        #endregion

        internal static SYVOTIXMembershipIdentity GetStoredIdentity(HttpSessionState session, string identityID)
        {
            // Returns null when the key is absent or holds an object of another type.
            return session[identityID] as SYVOTIXMembershipIdentity;
        }

        internal static void SetStoredIdentity(HttpSessionState session, string identityID, SYVOTIXMembershipIdentity identity)
        {
            // With out-of-process session state, the stored identity goes through GetObjectData
            // and the deserialization constructor.
            session[identityID] = identity;
        }

        // Checks whether the instance has been disposed of, and throws an
        // ObjectDisposedException if it has.
        private void CheckIsDisposed()
        {
            if (m_isDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        #region Serialization
        // -- SERIALIZATION/DESERIALIZATION --

        // This constructor is required for successful deserialization of an
        // instance of this class; without it, an exception will be thrown.
        private SYVOTIXMembershipIdentity(
            SerializationInfo info,
            StreamingContext context)
        {
            // GetObjectData leaves out the key when there is no session. Reading it then throws
            // SerializationException, which is swallowed, so the identity comes back with a null
            // session.
            try
            {
                m_enterpriseSession =
                    (EnterpriseSession)info.GetValue(
                    SER_ENTERPRISE_SESSION, typeof(EnterpriseSession));
            }
            catch (SerializationException)
            {
            }
        }

        [SecurityPermissionAttribute(SecurityAction.LinkDemand, SerializationFormatter = true)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            GetObjectData(info, context);
        }

        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        private void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Serializing a disposed identity throws ObjectDisposedException.
            this.CheckIsDisposed();

            if (info == null)
                throw new ArgumentNullException("info");

            if (m_enterpriseSession != null)
            {
                info.AddValue(SER_ENTERPRISE_SESSION, m_enterpriseSession, typeof(EnterpriseSession));
            }
        }

        #endregion

        #region IDisposable Implementation

        /// <summary>
        /// Releases resources used by this instance of the SYVOTIXMembershipIdentity class.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Take this object off the finalization queue and prevent
            // finalization code for this object from executing a second
            // time.
            GC.SuppressFinalize(this);
        }

        // Private Dispose() implementation method that identifies whether
        // the call originated from the public Dispose method (disposing is 
        // true) or from the object destructor (disposing is false)

        private void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (m_isDisposed == false)
            {
                // If this is a call to Dispose,
                // dispose all managed resources.
                if (disposing)
                {
                    // Only the explicit Dispose path releases the session. The finalizer path does
                    // not touch it, because it may already have been finalized.
                    Reset();
                }
            }
            // Set on both paths, so any later use of the identity throws ObjectDisposedException.
            m_isDisposed = true;
        }

        #endregion // IDisposable Implementation

        #region Destructor
        // Use C# destructor syntax for finalization code.
        // If you override Finalize, make sure you call the method on the base
        // object as the last operation of your finalizer.
        // Only implement a finalizer if your type directly owns unmanaged
        // resources. Otherwise, the garbage collector will automatically call
        // Dispose and finalize unmanaged resource appropriately.

        // This destructor will run only if the Dispose method
        // does not get called. It gives the class the opportunity to finalize.
        // Simply implementing the destructor syntax automatically generates
        // a Finalize method and makes a call to the base class's Finalize
        // method. 
        ~SYVOTIXMembershipIdentity()
        {
            // Only marks the instance disposed. See Dispose(bool).
            Dispose(false);
        }

        #endregion
    }
}
