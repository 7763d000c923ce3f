/*
 * Implements the program InfoObject. It reads the stored program type and returns a binary, Java
 * or script view built over this same object. It also returns the first file's contents as the run
 * result. It reads and writes global program options and credentials in the object's properties.
 * Option reads and writes, and the password setter, first require the object's ParentID to equal
 * PROGRAMS_PARENT_ID, and throw otherwise. The result MIME type is always plain text.
 */
namespace BusinessObjects.Enterprise.Plugin.Desktop.Program.Internal
{
	
	using Enterprise.Properties;
	using RE = Enterprise.Exception.SDKException;
	using RTE = Enterprise.SDKRuntimeException;
	using AbstractProperty = Enterprise.Lib.Properties.Property;
	using AbstractPropertyBag = Enterprise.Lib.Properties.PropertyBag;
	using Enterprise.Properties.Internal;
	using Enterprise.Infostore;
	using Enterprise.Infostore.Internal;
	using ISecuritySession = Enterprise.Security.Internal.ISecuritySession;  
	using ObjectID_Ex = Enterprise.OcaFramework.Oca.InfoStore.ObjectID_Ex;
	using BusinessObjects.Foundation.Logging;

	/// <summary> This class represents a custom InfoObject for programs.
	/// 
	/// </summary>
	/// <seealso cref="IProgram">
	/// </seealso>
	/// <seealso cref="AbstractSchedulableObject">
	/// </seealso>
	
	
	internal sealed class Program:AbstractSchedulableObject, IProgram, IProgramGlobal
	{
		private static readonly ILogger LOG = LoggerManager.GetLogger(typeof(Program).FullName);
		
		private const int RESULT_FILE_INDEX = 0;
		
		private const int TYPE_HANDLE_STATUS = 0;
		private const int TYPE_BINARY = 1;
		private const int TYPE_JAVA = 2;
		private const int TYPE_SCRIPT = 3;
		
		private const int PROGRAMS_PARENT_ID = 27;
		
		// IProgram Implementation:
		public object ProgramInterface
		{
			// Each read creates and initializes a new view, so it can add missing default
			// properties to the processing info. Type 0 throws UnexpectedException, and any value
			// outside 0..3 throws UnexpectedValueException naming SI_TYPE.
			get
			{
				int type = ProgramType;
				object result = null;
				
				switch (type)
				{
					
					case TYPE_BINARY: 
						BinaryProgram binaryProgram = new BinaryProgram();
						binaryProgram.initialize(this);
						result = binaryProgram;
						break;
					
					case TYPE_JAVA: 
						JavaProgram javaProgram = new JavaProgram();
						javaProgram.initialize(this);
						result = javaProgram;
						break;
					
					case TYPE_SCRIPT: 
						ScriptProgram scriptProgram = new ScriptProgram();
						scriptProgram.initialize(this);
						result = scriptProgram;
						break;
					
					case TYPE_HANDLE_STATUS: 
						throw new RE.UnexpectedException();
					
					default: 
						throw new RE.UnexpectedValueException(PropertyIds.SI_TYPE, type);
					
				}
				return result;
			}
			
		}
		public int ProgramType
		{
			get
			{
				AbstractPropertyBag pbag = (AbstractPropertyBag) ProcessingInfo;
				return pbag.GetInt(PropertyIds.SI_TYPE);
			}
			
			set
			{
				// Only 1 through 3 are accepted. TYPE_HANDLE_STATUS (0) and values such as 4 or -1
				// throw ArgumentException before anything is written.
				if (value < TYPE_BINARY || value > TYPE_SCRIPT)
					throw new System.ArgumentException();
				
				AbstractPropertyBag pbag = (AbstractPropertyBag) ProcessingInfo;
				pbag.SetProperty(PropertyIds.SI_TYPE, value);
			}
		}
		public byte[] ResultByteStream
		{
			get
			{
				// The result is taken from the file at index 0, which is asserted to be a remote
				// file with a size above zero.
				IFiles files = Files;
				IFile file = files[RESULT_FILE_INDEX];
				
				LOG.AssertTrue(file is IRemoteFile, "getResultByteStream(): must be a remote file");
				
				IRemoteFile remoteFile = (IRemoteFile) file;
				
				LOG.AssertTrue(((IFile) remoteFile).Size > 0, "getResultByteStream(): File's size must be greated than 0");
				
				// The buffer length is the file's Size cast to int. Download fills it, and Commit
				// is called on the file before the bytes are returned.
				byte[] bytes = new byte[(int) ((IFile) remoteFile).Size];
				remoteFile.Download(bytes);
				
				((IFile) remoteFile).Commit();
				
				return bytes;
			}
		}
		public string ResultMIMEType
		{
			get
			{
				return "text/plain";
			}
		}
		
		// ActiveX getters and setters
		public bool RunBinaryAndScriptAllowed
		{
			get
			{
				// getGlobalOption throws if the object is not the system object or the property is
				// missing. The cast then unboxes the stored value, so it must actually hold a
				// bool.
				return (bool) getGlobalOption(PropertyIds.SI_BINARY_SCRIPT_ALLOWED);
			}
			
			set
			{
				setGlobalOption(PropertyIds.SI_BINARY_SCRIPT_ALLOWED, value);
			}
			
		}
		public bool RunJavaAllowed
		{
			get
			{
				return (bool) getGlobalOption(PropertyIds.SI_JAVA_ALLOWED);
			}
			
			set
			{
				setGlobalOption(PropertyIds.SI_JAVA_ALLOWED, value);
			}
			
		}
		public bool JavaImpersonationUsed
		{
			get
			{
				return (bool) getGlobalOption(PropertyIds.SI_JAVA_IMPERSONATE);
			}
			
			set
			{
				setGlobalOption(PropertyIds.SI_JAVA_IMPERSONATE, value);
			}
			
		}
		public bool GlobalCredentialsEnabled
		{
			get
			{
				return (bool) getGlobalOption(PropertyIds.SI_ENABLED);
			}
			
			set
			{
				setGlobalOption(PropertyIds.SI_ENABLED, value);
			}
			
		}
		public string UserName
		{
			get
			{
				return (string) getGlobalOption(PropertyIds.SI_USER);
			}
			
			set
			{
				setGlobalOption(PropertyIds.SI_USER, value);
			}
			
		}
		public string Password
		{
			get
			{
				// ActiveX Error the password is a write-only property
				throw new System.NotSupportedException("Password is write-only.");
			}
			
			set
			{
				// even though involved methods check system-ness, check it here 
				// so the exception is thrown even when we don't write anything 
				ensureIsSystemObject();
				// The credential is added to Properties with PROPAGATE_CUD and CUD_UPDATE, not
				// through setGlobalOption, so these flags travel with the value.
				Properties.Add(PropertyIds.SI_CRED_KEY, value, PropertyFlags.PROPAGATE_CUD | PropertyFlags.CUD_UPDATE);
			}
		}
		public bool PasswordNotEmpty
		{
			get
			{
				// The stored value is decrypted with the property bag's own encrypter. The result
				// is true only when the property exists and decrypts to a non-empty string.
				IProperty prop = Properties.GetProperty(PropertyIds.SI_CRED_KEY);
				Enterprise.Lib.Encryption.Encryption encripter = ((AbstractPropertyBag) Properties).Encrypter;
				//owing to the current design, owning passwordSet knowledge is not clean
				return ((prop != null) && (! "".Equals(encripter.decrypt((System.String) prop.Value))));
			}
			
		}
		public bool PasswordSet
		{
			get
			{
				return !(Properties.GetProperty(PropertyIds.SI_CRED_KEY) == null);
			}
		}
		
		
        //PRIVATE:
		
		internal Program()
		{
		}

		public override void  Initialize(ISecuritySession session, IInfoObjects collection, ObjectID_Ex id, short type)
		{
			// The base initialization runs first, so the property write below acts on a fully
			// set-up object.
			base.Initialize(session, collection, id, type);
			
            setProp(PropertyIds.SI_PROGID_MACHINE, "WeltaRen.Program");
		}
		
		private void  ensureIsSystemObject()
		{
			// Every option accessor, and the password setter, call this before touching
			// properties. Any other ParentID throws an UnexpectedValueException carrying
			// SI_PARENTID and the actual value.
			if (ParentID != PROGRAMS_PARENT_ID)
                throw new RTE.UnexpectedValueException(PropertyIds.SI_PARENTID, ParentID);
		}
		
		// Gets the value of option with propid
		private object getGlobalOption(int propid)
		{
			ensureIsSystemObject();
			
			// A missing property throws PropertyNotFoundException with the id instead of returning
			// null.
			IProperty prop = Properties.GetProperty(propid);
			
			if (prop == null)
				throw new RE.PropertyNotFoundException(propid);

			return prop.Value;
		}
		
		// Sets the value of option with propid
		private void  setGlobalOption(int propid, object value_Renamed)
		{
			ensureIsSystemObject();
			
			// Values are written without flags, unlike the password, which is added with update
			// flags.
			Properties.SetProperty(propid, value_Renamed);
			return ;
		}
	
	}
}
