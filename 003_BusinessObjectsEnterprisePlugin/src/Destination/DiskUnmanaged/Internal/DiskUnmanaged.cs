/*
 * Represents the unmanaged disk destination as an InfoObject whose SI_DEST_SCHEDULEOPTIONS sub-bag
 * holds the user name, credential key, password and output file list. Initialize and Unpack both
 * attach the shared default Encryption to the property bag. Initialize also writes the fixed
 * system properties and creates default schedule options when they are absent. ScheduleOptions
 * wraps that sub-bag in a new DiskUnmanagedOptions on each read, first creating the defaults for
 * an object that lacks them, such as one unpacked without them.
 */
using System;
using BusinessObjects.Enterprise.OcaFramework.Oca.InfoStore;
using BusinessObjects.Enterprise.Security.Internal;
using BusinessObjects.Enterprise.Infostore.Internal;
using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.Properties;
using BusinessObjects.Enterprise.Properties.Internal;
using BusinessObjects.Enterprise.Lib.Properties;
using BusinessObjects.Enterprise.Lib.Encryption;
using BusinessObjects.Foundation.Logging;

namespace BusinessObjects.Enterprise.Plugin.Destination.DiskUnmanaged.Internal {
	
	/// <summary>
	/// Provides management of the parameters specific to the delivery of instances to
	/// a disk destination.
	/// </summary>
	internal sealed class DiskUnmanaged: InfoObject, IDestinationPlugin{

		private static readonly ILogger LOG = LoggerManager.GetLogger(typeof(DiskUnmanaged).FullName);
		/// <summary>
		/// One Encryption instance shared by all DiskUnmanaged objects, attached to each object's
		/// bag in both Initialize and Unpack.
		/// </summary>
		private static readonly Encryption s_encrypter = EncryptionFactory.DefaultEncryption;

		/// <summary>
		/// DiskUnmanagedOptions writes this to SI_PASSWORD in place of any non-empty password.
		/// </summary>
		internal const System.String DUMMY_PASSWORD = "********";

		public object ScheduleOptions 
		{
			get 
			{
				IProperty pProp = getProperty(PropertyIds.SI_DEST_SCHEDULEOPTIONS);
				if (pProp == null)
					pProp = fillDiskUnPropBagDefaults(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_DEST_SCHEDULEOPTIONS);

				LOG.AssertNotNull(pProp, "pSchedule");

				// Each read returns a new DiskUnmanagedOptions bound to the same sub-bag, so
				// changes made through any of them land in this object's properties.
				DiskUnmanagedOptions options = new DiskUnmanagedOptions();
				options.initialize((PropertyBag)pProp.Value);
				return options;
			}
		}	
			
		internal DiskUnmanaged() {}

		public override void Initialize(ISecuritySession session, IInfoObjects collection, ObjectID_Ex id, short type) 
		{
			base.Initialize(session, collection, id, type);

			// encrypted passwords
			PropertyBag props = ((PropertyBag)this.Properties);
			props.Encrypter = s_encrypter;

			// set mandatory InfoObject props
			setProp(PropertyIds.SI_SYSTEM_OBJECT, true);		//bool
			// The parent id 29 and the ProgID are fixed for every object set up through
			// Initialize.
			setProp(PropertyIds.SI_PARENTID, 29);			//int
			setProp(PropertyIds.SI_PROGID, "CrystalEnterprise.DiskUnmanaged"); //string

			//SI_DEST_SCHEDULEOPTIONS
			IProperty pSchedule = getProperty(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_DEST_SCHEDULEOPTIONS);
			if (pSchedule == null)
				fillDiskUnPropBagDefaults(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_DEST_SCHEDULEOPTIONS);
		
		}

		public override void Unpack(ISecuritySession session, IInfoObjects collection, info_wire_ob3 obj) 
		{
			base.Unpack(session, collection, obj);
			
			// encrypted passwords
			PropertyBag props = (PropertyBag)this.Properties;
			// Unpacked objects do not go through Initialize, so the Encrypter is set here as well.
			// Schedule option defaults are not created here; ScheduleOptions creates them when
			// first read.
			props.Encrypter = s_encrypter;
		}
		
		//--------- helper function to fill default unmanaged disk specific properties ---------

		// propID is SI_DEST_SCHEDULEOPTIONS
		private IProperty fillDiskUnPropBagDefaults(int propID) 
		{
			IProperties rootProps = this.Properties;
			// Adds the root entry with SUB_OBJECTS_NEEDED and fills its nested bag with an empty
			// user name, credential key and password, plus an empty output files entry. Only the
			// credential key carries MODIFY and PASSWORD_FIELD. Both callers invoke this only
			// after finding the property missing.
			IProperty rootProp = rootProps.Add( propID, null, PropertyFlags.SUB_OBJECTS_NEEDED);

			// dig down to the scheduling options
			IProperties schedProps = (IProperties)(rootProp.Value);
			schedProps.Add( BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_USERNAME, "", PropertyFlags.NONE );
			schedProps.Add( BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_CRED_KEY, "", PropertyFlags.MODIFY | PropertyFlags.PASSWORD_FIELD );
			schedProps.Add( BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_PASSWORD, "", PropertyFlags.NONE );
			schedProps.Add( BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_OUTPUT_FILES, null, PropertyFlags.SUB_OBJECTS_NEEDED);

			return rootProp;
		}

	}
}
