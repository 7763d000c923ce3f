/*
 * Wraps server role objects reached through COM so .NET callers can read a custom role and its
 * rights. RoleRight forwards six read-only properties of one ISRoleRight. RoleRights wraps an
 * ISRoleRights collection and hands out a fresh RoleRight for each indexer read and each
 * enumerator Current. CustomRole extends InfoObject, gets its ISCustomRole pointer either directly
 * or by querying a PluginInterface, and exposes the role's RoleRights. Each wrapper keeps its COM
 * reference in m_Impl, treats a null m_Impl as disposed, and releases the reference in Dispose,
 * which its finalizer also calls; the interface declarations bind members to the server through
 * their DispIds.
 */
namespace CrystalDecisions.Enterprise.Desktop
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Summary description for RoleRight.
    /// </summary>
    /// <remarks>
    /// <para>Kind : RoleRight</para>
    /// </remarks>
    public partial class RoleRight : MarshalByRefObject, IDisposable
    {
        /// <summary>
        /// 	<para>Gets the .NET Framework interface associated with this object</para>
        /// </summary>
        /// <value>
        /// 	<para>An object representing the .NET Framework interface</para>
        /// </value>
        /// <remarks>
        /// 	<para>Call ReleaseComObject on the returned object when you are finished using it.</para>
        /// </remarks>
		public CrystalDecisions.Enterprise.Desktop.ISRoleRight Interface
        {
            // The object goes through IUnknown and back, so the caller gets a runtime callable
            // wrapper cast to ISRoleRight instead of the m_Impl field itself. The reference that
            // GetIUnknownForObject added is released before returning, so the only extra count is
            // the one the caller is told to release.
            get
            {
                IntPtr unknown = Marshal.GetIUnknownForObject(m_Impl);
                object o = Marshal.GetObjectForIUnknown(unknown);
                Marshal.Release(unknown); // Decrement the ref count that was incremented just above.
                return (CrystalDecisions.Enterprise.Desktop.ISRoleRight) o;
            }
        }

		/// <summary>
		/// The pointer is stored unchecked; a null impl makes every property below throw
		/// ObjectDisposedException, exactly as after Dispose.
		/// </summary>
		public RoleRight(CrystalDecisions.Enterprise.Desktop.ISRoleRight impl) 
		{
			m_Impl = impl;
		}


		/// <summary>
        /// Destructor ensures that the Disposable contract is honored even if Dispose is not called
        /// </summary>
		~RoleRight()
		{
			// Runs on the finalizer thread when Dispose was never called, so the COM reference is
			// still released once the wrapper becomes unreachable.
			Dispose();
		}

        /// <summary>
        /// Dispose of this COM object
        /// </summary>
		public virtual void Dispose()
		{
            // Nulling m_Impl makes a second Dispose, or the finalizer after a manual Dispose, skip
            // the release. The IsComObject test keeps ReleaseComObject away from a plain managed
            // implementation of ISRoleRight, for which it would throw ArgumentException.
            if (m_Impl != null)
            {
                if (Marshal.IsComObject(m_Impl)) Marshal.ReleaseComObject(m_Impl);
                m_Impl = null;
            }
			// After an explicit Dispose there is nothing left for the finalizer to do, so it is
			// removed from the finalization queue.
			System.GC.SuppressFinalize(this);
		}
		
		public int ID
		{
			get
            {
                // A null m_Impl is the disposed marker; checking it first turns a
                // NullReferenceException into ObjectDisposedException naming the runtime type.
                if (m_Impl == null)
                    throw new System.ObjectDisposedException(this.GetType().ToString());
				int returnValue = m_Impl.ID;
                // The result is copied to a local before KeepAlive, so the object behind m_Impl
                // stays reachable until the COM call has returned.
                GC.KeepAlive(m_Impl);
				return returnValue;
			}
		}
		
		public string Kind
		{
			get
            {
                if (m_Impl == null)
                    throw new System.ObjectDisposedException(this.GetType().ToString());
				// The BStr returned by the server arrives as a managed string through
				// ISRoleRight's return marshalling.
				string returnValue = m_Impl.Kind;
                GC.KeepAlive(m_Impl);
				return returnValue;
			}
		}
		
		public bool OwnerRight
		{
			get
            {
                if (m_Impl == null)
                    throw new System.ObjectDisposedException(this.GetType().ToString());
				// With no MarshalAs on ISRoleRight.OwnerRight, the bool is marshalled with the COM
				// default, VARIANT_BOOL.
				bool returnValue = m_Impl.OwnerRight;
                GC.KeepAlive(m_Impl);
				return returnValue;
			}
		}
		
		public string ApplicableKind
		{
			get
            {
                if (m_Impl == null)
                    throw new System.ObjectDisposedException(this.GetType().ToString());
				// Same disposed check and KeepAlive ordering as ID; the value comes from DispId 4
				// of ISRoleRight.
				string returnValue = m_Impl.ApplicableKind;
                GC.KeepAlive(m_Impl);
				return returnValue;
			}
		}
		
		public string Scope
		{
			get
            {
                if (m_Impl == null)
                    throw new System.ObjectDisposedException(this.GetType().ToString());
				// Read through DispId 5; the string is passed back as the server supplies it, with
				// no checking here.
				string returnValue = m_Impl.Scope;
                GC.KeepAlive(m_Impl);
				return returnValue;
			}
		}
		
		public bool Granted
		{
			get
            {
                if (m_Impl == null)
                    throw new System.ObjectDisposedException(this.GetType().ToString());
				// Read through DispId 6, with the same VARIANT_BOOL marshalling as OwnerRight.
				bool returnValue = m_Impl.Granted;
                GC.KeepAlive(m_Impl);
				return returnValue;
			}
		}
	}
}

namespace CrystalDecisions.Enterprise.Desktop 
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    /// <summary> 
    /// Summary description for RoleRights.
    /// </summary>
    /// <remarks>
    /// <para>Kind : RoleRightCollection</para>
    /// </remarks>
    public partial class RoleRights : MarshalByRefObject, IDisposable, IEnumerable
    {
        /// <summary>
        /// 	<para>Gets the .NET Framework interface associated with this object</para>
        /// </summary>
        /// <value>
        /// 	<para>An object representing the .NET Framework interface</para>
        /// </value>
        /// <remarks>
        /// 	<para>Call ReleaseComObject on the returned object when you are finished using it.</para>
        /// </remarks>
		public CrystalDecisions.Enterprise.Desktop.ISRoleRights Interface
        {
            // Same IUnknown round trip as RoleRight.Interface, cast to ISRoleRights; the caller
            // owns the returned reference.
            get
            {
                IntPtr unknown = Marshal.GetIUnknownForObject(m_Impl);
                object o = Marshal.GetObjectForIUnknown(unknown);
                Marshal.Release(unknown); // Decrement the ref count that was incremented just above.
                return (CrystalDecisions.Enterprise.Desktop.ISRoleRights) o;
            }
        }

		public RoleRights(CrystalDecisions.Enterprise.Desktop.ISRoleRights impl) 
		{
			// As with RoleRight, a null collection pointer makes Count and the indexer throw
			// ObjectDisposedException.
			m_Impl = impl;
		}

		/// <summary>
        /// Destructor ensures that the Disposable contract is honored even if Dispose is not called
        /// </summary>
        ~RoleRights()
		{
			// Releases the collection's COM reference when Dispose was skipped; wrappers already
			// handed out for single rights hold their own references and are not affected.
			Dispose();
		}

        public IEnumerator GetEnumerator()
        {
            // There is no disposed check here, unlike Count and the indexer. The COM enumerator is
            // wrapped so foreach yields RoleRight objects, not raw ISRoleRight pointers.
            IEnumerator returnValue = (IEnumerator)(new RoleRightsEnum(m_Impl.GetEnumerator()));
            System.GC.KeepAlive(m_Impl);
            return returnValue;
        }

        /// <summary>
        /// Adapts the collection's enumerator: MoveNext and Reset are forwarded and Current is
        /// converted. Every read of Current builds a new wrapper, so over three rights a loop that
        /// reads Current twice per step creates six RoleRight objects.
        /// </summary>
        private class RoleRightsEnum : IEnumerator
        {
            private IEnumerator m_Impl;
            internal RoleRightsEnum(IEnumerator e) 
            {
                m_Impl = e;
            }
            public bool MoveNext()
            {
                // Forwards the step to the inner enumerator; false there ends the foreach.
                bool b = m_Impl.MoveNext();
                System.GC.KeepAlive(m_Impl);
                return b;
            }
            public void Reset()
            {
                // Forwarded unchanged, so whether rewinding works depends on the inner enumerator.
                m_Impl.Reset();
                System.GC.KeepAlive(m_Impl);
            }

            public object Current
            {
                get
                {
                    // The element is cast to ISRoleRight, so an element that is not one throws
                    // InvalidCastException. A null element yields a RoleRight around null whose
                    // properties throw ObjectDisposedException.
                    object returnValue = (object)(new CrystalDecisions.Enterprise.Desktop.RoleRight((CrystalDecisions.Enterprise.Desktop.ISRoleRight)(m_Impl.Current)));
                    System.GC.KeepAlive(m_Impl);
                    return returnValue;
                }
            }
        }


        /// <summary>
        /// Dispose of this COM object
        /// </summary>
		public virtual void Dispose()
		{
            // Same idempotent release as RoleRight.Dispose; the RoleRight objects this collection
            // produced stay valid because each keeps its own pointer.
            if (m_Impl != null)
            {
                if (Marshal.IsComObject(m_Impl)) Marshal.ReleaseComObject(m_Impl);
                m_Impl = null;
            }
			System.GC.SuppressFinalize(this);
		}
           
		/// <summary>
		/// The index object goes to the COM indexer unchanged, so what it accepts is decided by the
		/// server. A null from the server comes back as null instead of a wrapper, and each call
		/// wraps anew, so rights[0] read twice gives two separate RoleRight objects.
		/// </summary>
		public RoleRight this[object index]
        {
            get
            {
                if (m_Impl == null)
                    throw new System.ObjectDisposedException(this.GetType().ToString());
				 CrystalDecisions.Enterprise.Desktop.ISRoleRight iSRoleRight = m_Impl[index];
                GC.KeepAlive(m_Impl);
				if (iSRoleRight == null) return null; else
				return new RoleRight(iSRoleRight);
			}
		}
		
		/// <summary>
        /// The number of RoleRight objects in the collection
        /// </summary>
		public int Count
		{
			get
			{
                if (m_Impl == null)
                    throw new System.ObjectDisposedException(this.GetType().ToString());
				// Read through the collection's Count and copied before KeepAlive, following the
				// same order as the single-right properties.
				int returnValue = m_Impl.Count;
                GC.KeepAlive(m_Impl);
				return returnValue;
			}
		}
        
	}

	
}

namespace CrystalDecisions.Enterprise.Desktop 
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// CustomRole is derived from InfoObject and describes a Crystal Management Server object
    /// that represents a custom role defined by an administrator.
    /// </summary>
    public partial class CustomRole : InfoObject, IDisposable
    {
		/// <summary>
		/// Internal counterpart of the public Interface properties above, returning a fresh
		/// callable wrapper cast to ISCustomRole.
		/// </summary>
		internal CrystalDecisions.Enterprise.Desktop.ISCustomRole Interface
        {
            get
            {
                IntPtr unknown = Marshal.GetIUnknownForObject(m_Impl);
                object o = Marshal.GetObjectForIUnknown(unknown);
                Marshal.Release(unknown); // Decrement the ref count that was incremented just above.
                return (CrystalDecisions.Enterprise.Desktop.ISCustomRole) o;
            }
        }

        /// <summary>
        /// The base InfoObject is built from existingObject first, then this class gets its own
        /// ISCustomRole view of existingObject.Interface. The cast after the IUnknown round trip
        /// queries for ISCustomRole's interface, so an object that is not a custom role throws
        /// InvalidCastException here.
        /// </summary>
        public CustomRole(CrystalDecisions.Enterprise.PluginInterface existingObject ) : base(existingObject) 
        {
            IntPtr unknown = Marshal.GetIUnknownForObject(existingObject.Interface);
            object o = Marshal.GetObjectForIUnknown(unknown);
            Marshal.Release(unknown); // Decrement the ref count that was incremented just above.
            m_Impl = (CrystalDecisions.Enterprise.Desktop.ISCustomRole)o;
        }

        /// <summary>
        /// Lets callers write (CustomRole)plugin; each cast constructs a new wrapper with its own
        /// reference.
        /// </summary>
        public static explicit operator CustomRole (CrystalDecisions.Enterprise.PluginInterface existingObject)
        {
            return new CustomRole(existingObject);
        }

        /// <summary>
        /// The same pointer is handed to InfoObject as ISInfoObject, which is a query on the COM
        /// object, and kept here as ISCustomRole, so base and derived each hold a reference.
        /// </summary>
        internal CustomRole (CrystalDecisions.Enterprise.Desktop.ISCustomRole impl) : base((CrystalDecisions.Enterprise.ISInfoObject)impl) 
        {
            m_Impl = impl;
        }

        /// <summary>
        /// Destructor ensures that the Disposable contract is honored even if Dispose is not called
        /// </summary>
        ~CustomRole()
        {    
            // Calls the override, so an unreleased object frees both this class's pointer and the
            // base's state.
            Dispose();
        }

        /// <summary>
        /// Dispose of this object and free any resources it holds. Call this when you have finished using the object.
        /// </summary>
        public override void Dispose()
        {
            // This class's own ISCustomRole reference is released before base.Dispose runs, so the
            // custom-role view is dropped independently of whatever InfoObject holds.
            if (m_Impl != null)
            {
                if (Marshal.IsComObject(m_Impl)) Marshal.ReleaseComObject(m_Impl);
                m_Impl = null;
            }
            base.Dispose();
            // Called after the base has finished, so the finalizer is suppressed only once both
            // levels have been disposed.
            System.GC.SuppressFinalize(this);
        }
        


        /// <summary>
        /// The collection of rights associated with the role.
        /// </summary>
        public CrystalDecisions.Enterprise.Desktop.RoleRights RoleRights
        {
            get
            {
                if (m_Impl == null)
                    throw new System.ObjectDisposedException(this.GetType().ToString());
				 // Read through DispId 101 of ISCustomRole. A null from the server returns null;
				 // otherwise a new RoleRights wraps it on every access, and the caller should
				 // dispose it.
				 CrystalDecisions.Enterprise.Desktop.ISRoleRights isRoleRights = m_Impl.RoleRights;
                GC.KeepAlive(m_Impl);
				if (isRoleRights == null) return null; else
				return new RoleRights(isRoleRights);
			}
        }
        

 
        
    }
}

namespace CrystalDecisions.Enterprise.Desktop
{
    using System;
	using System.Collections;
	using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

	/// <summary>
	/// Dual interface for a custom role, usable through the vtable and through IDispatch. For a
	/// ComImport interface the order of declarations fixes the vtable slots, so members must not be
	/// reordered or removed. DispIds 0 to 45 mirror the general info object members and RoleRights
	/// follows at 101.
	/// </summary>
	[ComImport()]
	[Guid("770DDAE3-974B-4383-AF18-8C755269F4F4")]
    [TypeLibType((short)(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual))]
	internal interface ISCustomRole
	{
		/// <summary>
		/// Returns the object's property bag as an interface pointer.
		/// </summary>
		[DispId(0)]
        ISProperties Properties
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
		}
		/// <summary>
		/// Placeholder that only occupies a vtable slot so the members after it line up with the
		/// server's layout.
		/// </summary>
		[DispId(1)]
        [TypeLibFunc((short)(65))]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void __Z__________Reserved0_1_();

		/// <summary>
		/// Second placeholder slot; like the first, it is not meant to be called.
		/// </summary>
		[DispId(1)]
        [TypeLibFunc((short)(65))]
        [MethodImpl(MethodImplOptions.InternalCall)]
		void __Z__________Reserved0_2_();

		/// <summary>
		/// Read-only identifier; ParentID below also has a setter.
		/// </summary>
		[DispId(2)]
        int ID
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2)]
			get;
            
		}
		/// <summary>
		/// Get and set share DispId 3, as COM property get/put pairs do.
		/// </summary>
		[DispId(3)]
        int ParentID
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3)]
			[param: In]
			set;
            
		}
		/// <summary>
		/// The title crosses as a BStr in both directions.
		/// </summary>
		[DispId(4)]
        string Title
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(4)]
            [return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(4)]
			[param: In]
		    [param: MarshalAs(UnmanagedType.BStr)]
			set;
            
		}
		/// <summary>
		/// Read and written as a BStr, like Title.
		/// </summary>
		[DispId(5)]
		string Description
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(5)]
			[param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
            
		}
		/// <summary>
		/// Read-only bool with default VARIANT_BOOL marshalling.
		/// </summary>
		[DispId(6)]
		bool Instance
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(6)]
			get;
            
		}
		/// <summary>
		/// Returned as the CeLocale value.
		/// </summary>
		[DispId(7)]
		CeLocale Locale
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(7)]
			get;            
		}
		/// <summary>
		/// Returns the object's actions collection as an interface pointer.
		/// </summary>
		[DispId(8)]
        ISActions Actions
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(8)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
            
		}
		/// <summary>
		/// Returns the collection this object was read from.
		/// </summary>
		[DispId(9)]
		ISInfoObjects ParentInfoObjects
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(9)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
            
		}
        /// <summary>
        /// IndexerName makes the indexer appear as Picture; the optional argument defaults to the
        /// CePictureState default value, and the result is marshalled as a VARIANT.
        /// </summary>
        [IndexerName("Picture")]
		[DispId(10)]
        object this [[In] CePictureState RequestedPicture = default(CePictureState)]
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(10)]
		    [return: MarshalAs(UnmanagedType.Struct)]
			get;
            
		}
		/// <summary>
		/// Window handle and action id pass as ints and the argument as a VARIANT.
		/// </summary>
		[DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall)]
		void DoAction(
			
			[In] int WindowHandle,
			[In] int ActionId,
			[In]
			[MarshalAs(UnmanagedType.Struct)] object Argument);

		/// <summary>
		/// Returns the files attached to the object.
		/// </summary>
		[DispId(12)]
        ISFiles Files
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(12)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;            
		}
		/// <summary>
		/// The properties argument is passed as a VARIANT.
		/// </summary>
		[DispId(13)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void QueryProperties (
		 [In] [MarshalAs(UnmanagedType.Struct)] object Properties);

		/// <summary>
		/// Interface for the object's scheduling settings.
		/// </summary>
		[DispId(14)]
		ISSchedulingInfo SchedulingInfo
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(14)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;            
		}
		/// <summary>
		/// Interface for the object's processing settings.
		/// </summary>
		[DispId(15)]
		ISProcessingInfo ProcessingInfo
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(15)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;            
		}
		/// <summary>
		/// First security interface; SecurityInfo2 follows at DispId 38.
		/// </summary>
		[DispId(16)]
		ISSecurityInfo SecurityInfo
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(16)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;            
		}
		/// <summary>
		/// Declared as a method, not a property, so the optional interface name can be left out;
		/// the result comes back as IDispatch.
		/// </summary>
		[DispId(17)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object get_PluginInterface([In, MarshalAs(UnmanagedType.BStr), Optional]  string InterfaceName);

		/// <summary>
		/// Another reserved slot that keeps the later vtable positions in place.
		/// </summary>
		[DispId(18)]
        [TypeLibFunc((short)(65))]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void __Z__________Reserved1000();

		/// <summary>
		/// An interface member, separate from object.Equals, that compares with another
		/// ISInfoObject pointer.
		/// </summary>
		[DispId(19)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool Equals ([In]
		      [MarshalAs(UnmanagedType.Interface)] ISInfoObject pTargetObj);

		/// <summary>
		/// Read-only identifier string; GUID, RUID and ParentCUID below follow the same BStr form.
		/// </summary>
		[DispId(20)]
        string CUID
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(20)]
            [return: MarshalAs(UnmanagedType.BStr)]
			get;            
		}
		/// <summary>
		/// Read-only BStr, like CUID.
		/// </summary>
		[DispId(21)]
        string GUID
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(21)]
            [return: MarshalAs(UnmanagedType.BStr)]
			get;            
		}
		/// <summary>
		/// Read-only BStr, like CUID.
		/// </summary>
		[DispId(22)]
        string RUID
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(22)]
            [return: MarshalAs(UnmanagedType.BStr)]
			get;            
		}
		/// <summary>
		/// Read-only BStr, like CUID.
		/// </summary>
		[DispId(23)]
		string ParentCUID
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(23)]
            [return: MarshalAs(UnmanagedType.BStr)]
			get;            
		}
		/// <summary>
		/// Read-only BStr.
		/// </summary>
		[DispId(24)]
        string ProgID
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(24)]
            [return: MarshalAs(UnmanagedType.BStr)]
			get;            
		}
		/// <summary>
		/// Read-only int.
		/// </summary>
		[DispId(25)]
		int ObjectType
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(25)]
			get;            
		}
		/// <summary>
		/// Read and written as a BStr, like Title.
		/// </summary>
		[DispId(26)]
        string Keyword
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(26)]
            [return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(26)]
			[param: In]
		    [param: MarshalAs(UnmanagedType.BStr)]
			set;
            
		}
		/// <summary>
		/// Returns the parent as an ISInfoObject.
		/// </summary>
		[DispId(27)]
		ISInfoObject Parent
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(27)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;            
		}
		/// <summary>
		/// Takes no arguments and returns nothing to the caller.
		/// </summary>
		[DispId(28)]
        [MethodImpl(MethodImplOptions.InternalCall)]
		void Save();

		/// <summary>
		/// Takes no arguments and returns nothing to the caller.
		/// </summary>
		[DispId(29)]
        [MethodImpl(MethodImplOptions.InternalCall)]
		void DeleteNow();

		/// <summary>
		/// Returns an ISDestination interface.
		/// </summary>
		[DispId(30)]
        ISDestination SendToDestination
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(30)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;            
		}
		/// <summary>
		/// Read-only BStr; the same name on ISRoleRight is a separate member.
		/// </summary>
		[DispId(31)]
        string Kind
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(31)]
            [return: MarshalAs(UnmanagedType.BStr)]
			get;            
		}
		/// <summary>
		/// Read-only VARIANT_BOOL.
		/// </summary>
		[DispId(32)]
		bool IsDirty
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(32)]
			get;            
		}
		/// <summary>
		/// Both get and set are declared, sharing DispId 33.
		/// </summary>
		[DispId(33)]
		bool MarkedAsRead
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(33)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(33)]
			[param: In]
			set;            
		}
		/// <summary>
		/// Read-only bool; LockStatus and LockInfo below give more detail.
		/// </summary>
		[DispId(34)]
		bool Locked
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(34)]
			get;            
		}
		/// <summary>
		/// Takes no arguments and returns nothing.
		/// </summary>
		[DispId(35)]
        [MethodImpl(MethodImplOptions.InternalCall)]
		void ReleaseLock();

		/// <summary>
		/// Returned as a CeLockStatus value.
		/// </summary>
		[DispId(36)]
		CeLockStatus LockStatus
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(36)]
			get;            
		}
		/// <summary>
		/// Returns an ISIDCollection interface.
		/// </summary>
		[DispId(37)]
        ISIDCollection DeliverToInboxPrincipals
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(37)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;            
		}
		/// <summary>
		/// Second security interface next to SecurityInfo.
		/// </summary>
		[DispId(38)]
		ISSecurityInfo2 SecurityInfo2
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(38)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;            
		}
		/// <summary>
		/// Read-only string that ApplyDelta takes back as storedDelta.
		/// </summary>
		[DispId(39)]
		string Delta
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(39)]
            [return: MarshalAs(UnmanagedType.BStr)]
			get;
            
		}
		/// <summary>
		/// Accepts a string in the form that Delta returns.
		/// </summary>
		[DispId(40)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ApplyDelta([MarshalAs(UnmanagedType.BStr),  In] string storedDelta);

		/// <summary>
		/// Returns an ISLockInfo interface.
		/// </summary>
		[DispId(41)]
        ISLockInfo LockInfo
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(41)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;            
		}
		/// <summary>
		/// Takes no arguments and returns nothing.
		/// </summary>
		[DispId(42)]
        [MethodImpl(MethodImplOptions.InternalCall)]
		void UnlockNow();
        
		/// <summary>
		/// Returns a BStr that Deserialize accepts back.
		/// </summary>
		[DispId(43)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string Serialize();

		/// <summary>
		/// Takes the string produced by Serialize.
		/// </summary>
		[DispId(44)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Deserialize([In] [MarshalAs(UnmanagedType.BStr)] string SerialString);

		/// <summary>
		/// A DateTime return is marshalled from an OLE Automation DATE.
		/// </summary>
		[DispId(45)]
        [MethodImpl(MethodImplOptions.InternalCall)]
	    System.DateTime GetUpdateTimeStamp();
        
		/// <summary>
		/// The one custom-role member; CustomRole.RoleRights reads it and wraps the result.
		/// </summary>
		[DispId(101)]
		CrystalDecisions.Enterprise.Desktop.ISRoleRights RoleRights
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(101)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
        
	}
    
}
namespace CrystalDecisions.Enterprise.Desktop
{
    using System;
	using System.Collections;
	using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

	/// <summary>
	/// Separate dual interface with its own GUID that declares only RoleRights, at the same DispId
	/// 101 used in ISCustomRole.
	/// </summary>
	[ComImport()]
	[Guid("8596A6FB-5BCB-49DC-819C-46D344332CAE")]
    [TypeLibType((short)(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual))]
	internal interface ISCustomRoleBase
	{
		/// <summary>
		/// Same signature and DispId as ISCustomRole.RoleRights.
		/// </summary>
		[DispId(101)]
		CrystalDecisions.Enterprise.Desktop.ISRoleRights RoleRights
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(101)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
        
	}    
}

namespace CrystalDecisions.Enterprise.Desktop
{
    using System;
	using System.Collections;
	using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

	/// <summary>
	/// Public so RoleRight's constructor and Interface property can expose it. DispIds 1 to 6 match
	/// the six properties RoleRight forwards.
	/// </summary>
	[ComImport()]
	[Guid("DE789964-7CF1-4142-B08D-C39FBE00421B")]
    [TypeLibType((short)(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual))]
	public interface ISRoleRight
	{
		/// <summary>
		/// Read-only int returned by RoleRight.ID.
		/// </summary>
		[DispId(1)]
		int ID
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
			get;
            
		}
		/// <summary>
		/// Read-only BStr, surfaced as RoleRight.Kind.
		/// </summary>
		[DispId(2)]
		string Kind
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.BStr)]
			get;
            
		}
		/// <summary>
		/// Default VARIANT_BOOL marshalling, surfaced as RoleRight.OwnerRight.
		/// </summary>
		[DispId(3)]
		bool OwnerRight
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3)]
			get;
            
		}
		/// <summary>
		/// Read-only BStr, surfaced as RoleRight.ApplicableKind.
		/// </summary>
		[DispId(4)]
		string ApplicableKind
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(4)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
            
		}
		/// <summary>
		/// Read-only BStr, surfaced as RoleRight.Scope.
		/// </summary>
		[DispId(5)]
		string Scope
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.BStr)]
			get;
            
		}
		/// <summary>
		/// Read-only bool behind RoleRight.Granted.
		/// </summary>
		[DispId(6)]
		bool Granted
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(6)]
			get;
            
		}
        
	}
    
}
