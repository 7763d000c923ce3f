/*
 * Handles enterprise log-on and the enterprise password and account policy object.
 * EnterpriseAuthentication.startLogin joins user name, password and server name with newlines and
 * encrypts the result with the default encryption. It writes the encrypted text as ASCII bytes
 * followed by a zero byte to the given stream and reports GRANTED. EnterpriseAuthenticationFactory
 * returns that plugin for "auth" and an EnterpriseDesktop for "desktop". EnterpriseDesktop exposes
 * each policy value as a typed property: most getters use getPropInt or getPropBool, which throw
 * when the property is absent or of the wrong type, while the trusted authentication members fall
 * back to false or 0. The shared secret is stored encrypted and can only be tested for emptiness,
 * not read back.
 */
using System;
using System.IO;
using System.Text;

using BusinessObjects.Enterprise.Security.Internal;

using BusinessObjects.Enterprise.Lib.Encryption;
using BusinessObjects.Enterprise.Infostore.Internal;
using BusinessObjects.Enterprise.OcaFramework.Oca;
using BusinessObjects.Enterprise.OcaFramework.Oca.InfoStore;
using BusinessObjects.Enterprise.Infostore;

using BusinessObjects.Enterprise.Exception;
using BusinessObjects.Enterprise.SDKRuntimeException;

namespace BusinessObjects.Enterprise.Plugin.Authentication.Enterprise.Internal
{
    #region EnterpriseAuthentication

    internal class EnterpriseAuthentication : AbstractSecurityPlugIn, ISecurityPlugIn
    {
        /// <summary>
        /// One encryption instance shared by all logins through this class.
        /// </summary>
        static Encryption s_encryption = EncryptionFactory.DefaultEncryption;

        public EnterpriseAuthentication() : base() { }

        public override int startLogin(string userName, string password, string serverName, Stream out_Renamed)
        {
            StringBuilder messageBuilder = new StringBuilder();
            // With user "u", password "p" and server "s" the plain text is "u\np\ns"; a null
            // argument is formatted as an empty field.
            messageBuilder.AppendFormat("{0}\n{1}\n{2}", new Object[] { userName, password, serverName });
            string encryptedString = s_encryption.encrypt(messageBuilder.ToString());

            try
            {
                // Encoding.ASCII turns any non-ASCII character into '?', so the bytes match the
                // encrypted text only while that text is ASCII.
                byte[] barray = Encoding.ASCII.GetBytes(encryptedString);
                out_Renamed.Write(barray, 0, barray.Length);

                // A zero byte ends the message after the encrypted text.
                out_Renamed.WriteByte(0);
            }
            catch (IOException e)
            {
                // Only IOException is wrapped; errors from encryption, which runs before the try,
                // or other exception types pass through unchanged.
                throw new SDKException.UnexpectedException(e);
            }

            // GRANTED comes back whenever the write succeeds; this method does not check the
            // credentials itself.
            return SecurityStatus.GRANTED;
        }
    }

    #endregion EnterpriseAuthentication


    #region EnterpriseAuthenticationFactory
    internal sealed class EnterpriseAuthenticationFactory : IPluginFactory
    {

        public EnterpriseAuthenticationFactory() : base() { }

        public object makePlugin(string category)
        {
            // Category names are matched exactly: "auth" gives the login plugin, "desktop" gives
            // the policy object, and anything else throws PluginNotFoundException naming
            // "secEnterprise." plus the category.
            if (category == "auth")
                return new EnterpriseAuthentication();
            else if (category == "desktop")
                return new EnterpriseDesktop();
            else
                throw new SDKException.PluginNotFoundException(
                    "secEnterprise." + category);
        }
    }  // of pluginFactory
    #endregion EnterpriseAuthenticationFactory

    #region EnterpriseDesktop
    internal class EnterpriseDesktop : AbstractInfoObject, IsecEnterpriseBase
    {
        static readonly int AUTHPLUGINS = 26;

        /// <summary>
        /// Separate shared instance used to encrypt and decrypt the shared secret.
        /// </summary>
        static readonly Encryption s_encrypter = EncryptionFactory.DefaultEncryption;

        public int MaxPasswordAge
        {
            get
            {
                // getPropInt throws PropertyNotFound if the property is absent and
                // UnexpectedException if it is not an int.
                return getPropInt(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_MAX_PASSWORD_AGE);
            }

            set
            {
                setProperty(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_MAX_PASSWORD_AGE, value);
            }
        }

        /// <summary>
        /// Read side of SI_ENFORCE_MAX_PASSWORD_AGE; MaxPasswordAgeEnforced below is the write-only
        /// side of the same property.
        /// </summary>
        public bool PasswordAgeEnforced
        {
            get
            {
                return getPropBool(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_ENFORCE_MAX_PASSWORD_AGE);
            }
        }

        public bool MaxPasswordAgeEnforced
        {
            set
            {
                setProperty(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_ENFORCE_MAX_PASSWORD_AGE, value);
            }
        }

        public int MinPasswordLength
        {
            get
            {
                return getPropInt(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_MIN_PASSWORD_LENGTH);
            }

            set
            {
                setProperty(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_MIN_PASSWORD_LENGTH, value);
            }
        }

        public bool MinPasswordLengthEnforced
        {
            get
            {
                return getPropBool(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_ENFORCE_MIN_PASSWORD_LENGTH);
            }

            set
            {
                setProperty(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_ENFORCE_MIN_PASSWORD_LENGTH, value);
            }
        }

        public int UnableToRepeatNPasswords
        {
            get
            {
                return getPropInt(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_UNABLE_TO_REPEAT_LAST_N_PASSWORDS);
            }

            set
            {
                setProperty(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_UNABLE_TO_REPEAT_LAST_N_PASSWORDS, value);
            }
        }

        public bool UnableToRepeatNPasswordsEnforced
        {
            get
            {
                return getPropBool(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_ENFORCE_UNABLE_TO_REPEAT_LAST_N_PASSWORDS);
            }

            set
            {
                setProperty(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_ENFORCE_UNABLE_TO_REPEAT_LAST_N_PASSWORDS, value);
            }
        }

        public int ReenableAccountTime
        {
            get
            {
                return getPropInt(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_REENABLE_ACCOUNT_TIME);
            }

            set
            {
                setProperty(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_REENABLE_ACCOUNT_TIME, value);
            }
        }

        public bool ReenableAccountTimeEnforced
        {
            get
            {
                return getPropBool(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_ENFORCE_REENABLE_ACCOUNT_TIME);
            }

            set
            {
                setProperty(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_ENFORCE_REENABLE_ACCOUNT_TIME, value);
            }
        }

        public int MinTimeBetweenPasswordChanges
        {
            // These compact members follow the same pattern: a typed read through getPropInt or
            // getPropBool and a write through setProperty.
            get { return getPropInt(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_MIN_TIME_BETWEEN_PASSWORD_CHANGES); }
            set { setProperty(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_MIN_TIME_BETWEEN_PASSWORD_CHANGES, value); }
        }

        public bool AccountDisabledAfterNFailedLogins
        {
            get { return getPropBool(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_DISABLE_ACCOUNT_AFTER_N_FAILED_LOGINS); }
            set { setProperty(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_DISABLE_ACCOUNT_AFTER_N_FAILED_LOGINS, value); }
        }

        public int MaxNumberOfAttempts
        {
            get { return getPropInt(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_MAX_NUMBER_OF_ATTEMPTS); }
            set { setProperty(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_MAX_NUMBER_OF_ATTEMPTS, value); }
        }

        public int ResetLogonAttemptCount
        {
            get { return getPropInt(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_FAILED_LOGIN_COUNTER_RESET_TIME); }
            set { setProperty(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_FAILED_LOGIN_COUNTER_RESET_TIME, value); }
        }

        public bool MixedCaseEnforced
        {
            get { return getPropBool(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_FORCE_MIXED_CASE); }
            set { setProperty(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_FORCE_MIXED_CASE, value); }
        }

        public bool TrustedAuthenticationEnabled
        {
            get
            {
                // Unlike getPropBool, a missing property reads as false here; only a value that is
                // present but not a bool throws.
                BusinessObjects.Enterprise.Properties.IProperty ret = getProperty(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_TRUSTED_AUTH_ENABLED);
                if (ret != null)
                {
                    object value = ret.Value;
                    if (value is bool)
                        return (bool)value;
                    else
                        throw new SDKException.UnexpectedException();
                }

                return false;
            }

            set
            {
                setProperty(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_TRUSTED_AUTH_ENABLED, value);
            }
        }

        public string SharedSecret
        {
            set
            {
                // Rejects null, empty and whitespace-only values. A valid value is stored encrypted.
                if (value == null || value.Trim().Length == 0) throw new SDKException.InvalidArgumentException("value");
                // SharedSecret has no getter; SharedSecretNotEmpty is the only way to inspect it.
                setProperty(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_SHARED_SECRET, s_encrypter.encrypt(value));
            }
        }

        public bool SharedSecretNotEmpty
        {
            get
            {
                BusinessObjects.Enterprise.Properties.IProperty ret = getProperty(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_SHARED_SECRET);
                // False when the property is absent; otherwise the stored text is decrypted and
                // compared with the empty string.
                return (ret != null && !"".Equals(s_encrypter.decrypt((string)ret.Value)));
            }
        }

        public int TrustedPrincipalValidTime
        {
            get
            {
                // A missing value reads as 0; a present value that is not an int throws.
                BusinessObjects.Enterprise.Properties.IProperty ret = getProperty(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_TRUSTEDUSER_VALIDMS);
                if (ret != null)
                {
                    object value = ret.Value;
                    if (value is int)
                        return (int)value;
                    else
                        throw new SDKRuntimeException.UnexpectedException();
                }

                return 0;
            }

            set
            {
                setProperty(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_TRUSTEDUSER_VALIDMS, value);
            }
        }

        internal EnterpriseDesktop() : base() { }

        public override void Initialize(ISecuritySession session, BusinessObjects.Enterprise.Infostore.IInfoObjects collection, ObjectID_Ex id, short type)
        {
            // After base setup, each instance is marked as a system object and placed under parent
            // 26, so these two values are set on every Initialize.
            base.Initialize(session, collection, id, type);
            setProperty(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_SYSTEM_OBJECT, true); //this is an MSO
            setProperty(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_PARENTID, AUTHPLUGINS); //AuthenticationPlugins
        }

        /// <summary>
        /// Shared reader for the int policies: for an absent id, the PropertyNotFound message
        /// carries the name from IDHelper.idToName, and a present value of another type, such as a
        /// bool, throws UnexpectedException.
        /// </summary>
        private int getPropInt(int id)
        {
            BusinessObjects.Enterprise.Properties.IProperty prop = getProperty(id);

            if (prop == null)
                throw new SDKRuntimeException.PropertyNotFound(Lib.Properties.IDHelper.idToName(id));

            object value = prop.Value;
            if (!(value is int))
            {
                throw new SDKRuntimeException.UnexpectedException();
            }

            return (int)value;
        }

        /// <summary>
        /// Bool counterpart of getPropInt with the same two failure cases; used by the getters
        /// whose property must exist.
        /// </summary>
        private bool getPropBool(int id)
        {
            BusinessObjects.Enterprise.Properties.IProperty prop = getProperty(id);

            if (prop == null)
                throw new SDKRuntimeException.PropertyNotFound(Lib.Properties.IDHelper.idToName(id));

            object value = prop.Value;
            if (!(value is bool))
            {
                throw new SDKRuntimeException.UnexpectedException();
            }

            return (bool)value;

        }
    }
    #endregion // EnterpriseDesktop
}
