/*
 * Models a user account info object. Initialize marks it as a system object with parent ID 19,
 * seeds a blank password and an empty e-mail address, and sets the three password-policy flags to
 * true, so those properties exist before any getter unboxes them. Most members read or write one
 * property. Profile strings live in a nested SI_DATA bag, and the Groups and Aliases views are
 * created on first access under a lock on the instance and reused afterwards.
 */
namespace BusinessObjects.Enterprise.Plugin.Desktop.User.Internal
{
    using System;

    using static BusinessObjects.Enterprise.Exception.SDKException;
    using BusinessObjects.Enterprise.OcaFramework.Oca.InfoStore;
    using BusinessObjects.Enterprise.Properties.Internal;
    using BusinessObjects.Enterprise.Security.Internal;
    using BusinessObjects.Enterprise.Infostore.Internal;
    using BusinessObjects.Enterprise.Admin;
    using BusinessObjects.Enterprise.Infostore;
    using BusinessObjects.Enterprise.Plugin.Desktop.Internal;
    using BusinessObjects.Enterprise.Properties;
    using BusinessObjects.Enterprise.Lib.Collections;
    using BusinessObjects.Enterprise.Lib.Properties;

    using BusinessObjects.Foundation.Logging;

    internal sealed class User : InfoObject, IUser
    {
        private Set m_groups = null;
        private IUserAliases m_userAliases = null;
        private static readonly ILogger LOG = LoggerManager.GetLogger(typeof(User).FullName);

        internal User()
		{
		}

        public override void Initialize(ISecuritySession session, IInfoObjects collection, ObjectID_Ex id, short type)
        {
            base.Initialize(session, collection, id, type);

            // Only insert the properties that must not be NULL at this time.
            //
            // The rest will be inserted with the values given before the user
            // object is committed.
            //
            // Required fixed properties are:
            // * PASSWCANTCHANGE
            // * PASSWEXPIRES
            // * PASSWREQCHANGE
            // * SI_EMAIL_ADDRESS

            setProp(PropertyIds.SI_SYSTEM_OBJECT, true);
            setProp(PropertyIds.SI_PARENTID, 19);

            // The NewPassword setter also clears ADM_OLD_PASSWORD, so this one assignment seeds
            // both password properties.
            NewPassword = "";
            PasswordExpiryAllowed = true;
            PasswordToChangeAtNextLogon = true;
            PasswordChangeAllowed = true;
            EmailAddress = "";
        }


        /// <summary>
        /// SI_USERFULLNAME
        /// </summary>
        public string FullName
        {
            get
            {
                // A missing property throws PropertyNotFoundException instead of returning null;
                // Initialize does not seed the full name.
                IProperty property = getProperty(PropertyIds.SI_USERFULLNAME);
                if (property != null)
                    return ((string)property.Value);
                else
                    throw new PropertyNotFoundException(PropertyIds.SI_USERFULLNAME);
            }
            set { setProp(PropertyIds.SI_USERFULLNAME, value); }
        }

        /// <summary>
        /// PASSWEXPIRE - Mandatory in model...already there by init
        /// </summary>
        public bool PasswordExpiryAllowed
        {
            get
            {
                // These three flag getters unbox the value with no null check and rely on
                // Initialize having written each flag.
                bool val = (bool)(getProperty(PropertyIds.SI_PASSWORDEXPIRE).Value);
                return (val);
            }
            set
            {
                setProp(PropertyIds.SI_PASSWORDEXPIRE, value);
            }
        }

        /// <summary>
        /// PASSWREQCHANGE - Mandatory in model...already there by init
        /// </summary>
        public bool PasswordToChangeAtNextLogon
        {
            get { return (bool)(getProperty(PropertyIds.SI_FORCE_PASSWORD_CHANGE).Value); }
            set { setProp(PropertyIds.SI_FORCE_PASSWORD_CHANGE, value); }
        }

        /// <summary>
        /// PASSWORDCANTCHANGE - Mandatory in model...already there by init
        /// </summary>
        public bool PasswordChangeAllowed
        {
            get { return (bool)(getProperty(PropertyIds.SI_CHANGEPASSWORD).Value); }
            set { setProp(PropertyIds.SI_CHANGEPASSWORD, value); }
        }

        public Connection Connection
        {
            get
            {
                // A null value or false reads as Concurrent and only a stored true means Named;
                // the setter stores that same comparison.
                object val = getProperty(PropertyIds.SI_NAMEDUSER).Value;
                return (((val != null) && (bool)val) ? Connection.Named : Connection.Concurrent);
            }
            set { setProp(PropertyIds.SI_NAMEDUSER, value == Connection.Named); }
        }

        public string NewPassword
        {
            get
            {
                throw new NotSupportedException("Passwords are write-only.");
            }
            set
            {
                // This setter clears ADM_OLD_PASSWORD, whereas ChangePassword writes the supplied
                // old password alongside the new one.
                setProp(PropertyIds.ADM_OLD_PASSWORD, null);
                setProp(PropertyIds.ADM_NEW_PASSWORD, value);
            }
        }

        //new email address property
        public string EmailAddress
        {
            get
            {
                // Throws PropertyNotFoundException when the property is absent; Initialize seeds
                // it with an empty string.
                IProperty property = getProperty(PropertyIds.SI_EMAIL_ADDRESS);
                if (property != null)
                    return ((string)property.Value);
                else
                    throw new PropertyNotFoundException(PropertyIds.SI_EMAIL_ADDRESS);
            }
            set { setProp(PropertyIds.SI_EMAIL_ADDRESS, value); }
        }

        public void ChangePassword(string oldPassword, string newPassword)
        {
            setProp(PropertyIds.ADM_OLD_PASSWORD, oldPassword);
            setProp(PropertyIds.ADM_NEW_PASSWORD, newPassword);
        }

        public Set Groups
        {
            get
            {
                object monitor;

                monitor = this;
                // The view is built once, under a lock on the instance, and reads the parent-group
                // entries from this object's properties.
                lock (monitor)
                {
                    if (m_groups == null)
                    {
                        m_groups =
                            new GroupAssociates(GroupAssociates.PARENT_GROUP, this.Properties);
                    }
                }
                return m_groups;
            }
        }

        public string GetProfileString(string name)
        {
            // Profile strings are entries in the SI_DATA bag. A missing bag and a missing entry
            // both throw PropertyNotFoundException; in the second case the exception names the
            // entry.
            IProperty prop = getProperty(PropertyIds.SI_DATA);
            if (prop == null)
                throw new PropertyNotFoundException(PropertyIds.SI_DATA);

            prop = ((IProperties)prop.Value).GetProperty(name);
            if (prop != null)
                return ((string)prop.Value);
            else
                throw new PropertyNotFoundException(name);
        }

        public void SetProfileString(string name, string value)
        {
            IProperty prop = getProperty(PropertyIds.SI_DATA);
            // The SI_DATA bag is created on the first write, so this works for a user that has no
            // profile data yet; the entry is then added with no flags.
            if (prop == null)
                prop = this.Properties.Add(PropertyIds.SI_DATA, null, PropertyFlags.BAG);
            ((IProperties)prop.Value).Add(name, value, PropertyFlags.NO_FLAG);
        }

        public IUserAliases Aliases
        {
            get
            {
                object monitor;

                monitor = this;
                lock (monitor)
                {
                    if (m_userAliases == null)
                    {
                        PropertyBag aliases =
                        ((PropertyBag)this.Properties).GetPropertyBag(PropertyIds.SI_ALIASES);

                        // A newly created user has no alias bag yet, so add it here;
                        // otherwise it is created when the user is inserted into the Info Store.
                        if (null == aliases)
                        {
                            // addItem returns a Property, not the Bag, that
                            // addItem added.
                            Property prop =
                                ((PropertyBag)this.Properties).addItem(
                                   PropertyIds.SI_ALIASES,
                                   null,
                                   (int)PropertyFlags.BAG);

                            // Now get the newly added Bag.
                            aliases = prop.PropertyBag;
                        }

                        // The alias view is bound to the bag and to the current session, and it is
                        // reused on later reads.
                        m_userAliases = new UserAliases(aliases, getSession());
                    }
                }
                return m_userAliases;
            }
        }
    }
}
