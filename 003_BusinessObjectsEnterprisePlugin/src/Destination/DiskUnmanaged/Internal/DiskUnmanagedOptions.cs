/*
 * Reads and writes the unmanaged disk delivery options directly in a schedule options property bag
 * supplied through initialize. initialize must be called before any member is used, because every
 * member goes through that bag. The password is write-only: the setter stores the secret under
 * SI_CRED_KEY and a masked value under SI_PASSWORD, and PasswordSet and PasswordEmpty inspect the
 * credential key.
 */
using System;
using System.Collections;
using BusinessObjects.Enterprise.Lib.Properties;
using BusinessObjects.Enterprise.Properties.Internal;
using BusinessObjects.Enterprise.Properties;
using BusinessObjects.Enterprise.Lib.ErrorHandling;
using BusinessObjects.Enterprise.Plugin.Destination.Internal;

namespace BusinessObjects.Enterprise.Plugin.Destination.DiskUnmanaged.Internal {

	/// <summary>
	/// Provides the options for delivery to an unmanaged disk destination.
	/// </summary>
	internal sealed class DiskUnmanagedOptions: IDiskUnmanagedOptions, BusinessObjects.Enterprise.Infostore.IScheduleOptions {
		
		private PropertyBag m_props;

		//--------ConfigureDestination Optionals

		public string UserName {
			get {
				return m_props.GetString(PropertyIds.SI_USERNAME);
			}
			set {
				m_props.SetProperty(PropertyIds.SI_USERNAME, value);
			}
		}
		
		public string Password {
			get {
				throw new System.NotSupportedException("The password is write-only.");
			}
			set {
				// cred key is encrypted
				m_props.addItem(PropertyIds.SI_CRED_KEY, value, (int)PropertyFlags.MODIFY | (int)PropertyFlags.PASSWORD_FIELD);
				// For value abc, SI_CRED_KEY gets abc and SI_PASSWORD gets DUMMY_PASSWORD. An
				// empty value stores empty strings in both.
				m_props.addItem(PropertyIds.SI_PASSWORD, (value == "") ? "" : DiskUnmanaged.DUMMY_PASSWORD, (int)PropertyFlags.NONE);
			}
		}
		
		public bool PasswordSet {
			get {
				// True whenever the SI_CRED_KEY item exists, even if its content is empty.
				// PasswordEmpty tells these two cases apart.
				return (m_props.getItem(PropertyIds.SI_CRED_KEY) != null);
			}
		}
			
		public bool PasswordEmpty {
			get {
				Property credKeyProp = m_props.getItem(PropertyIds.SI_CRED_KEY);
				// Decrypts the stored key with the bag's Encrypter. A missing item or a
				// zero-length result counts as empty.
				return (credKeyProp == null || m_props.Encrypter.decrypt((string)credKeyProp.Value).Length <= 0);
			}
		}
		
		public System.Collections.IList DestinationFiles { 
			get {
				// Creates the SI_OUTPUT_FILES sub-bag on first use. Each read returns a new
				// DestinationFiles over that same bag.
				PropertyBag outputFilesBag = m_props.GetPropertyBag(PropertyIds.SI_OUTPUT_FILES);
				if (outputFilesBag == null) {
					Property outputFilesProp = m_props.addItem(PropertyIds.SI_OUTPUT_FILES, null, (int)PropertyFlags.SUB_OBJECTS_NEEDED);
					outputFilesBag = outputFilesProp.PropertyBag;
				}

				//Since this is a readwrite list it must contain a reference to the underlying behavior.
				return new DestinationFiles(outputFilesBag);
			}
		}

		internal DiskUnmanagedOptions() {}

		internal void initialize(PropertyBag props) {
			m_props = props;
		}
	}
}
