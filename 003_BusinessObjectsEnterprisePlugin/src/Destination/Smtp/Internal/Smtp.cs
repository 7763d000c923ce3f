/*
 * Implements the SMTP destination plugin. SmtpFactory creates Smtp, the info object, for the
 * "desktop" category, and SmtpOptions gives typed access to the nested options bag stored under
 * SI_DEST_SCHEDULEOPTIONS. Initialize stamps the object's fixed properties and adds that bag with
 * defaults when it is missing. ScheduleOptions also creates the bag when it is missing, then wraps
 * it in a new SmtpOptions on every call. Recipient and attachment lists are views over bags nested
 * inside the options bag.
 */
using System;
using System.Net.Sockets;
using System.Collections;

using static BusinessObjects.Enterprise.Exception.SDKException;
using BusinessObjects.Enterprise.Security.Internal;
using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.Infostore.Internal;
using BusinessObjects.Enterprise.Lib.Properties;
using BusinessObjects.Enterprise.OcaFramework.Oca.InfoStore;
using BusinessObjects.Enterprise.Properties;
using BusinessObjects.Enterprise.Properties.Internal;
using BusinessObjects.Foundation.Logging;
using DestLib = BusinessObjects.Enterprise.Plugin.Destination.Internal;

namespace BusinessObjects.Enterprise.Plugin.Destination.Smtp.Internal
{
   using Lib = BusinessObjects.Enterprise.Lib.Properties;

   #region Declarations

   #region Smtp

   /// <summary>
   /// Its constructor does nothing; setup happens in Initialize or Unpack.
   /// </summary>
   internal class Smtp :
      InfoObject,
      IDestinationPlugin
   {
   #region Declarations

      static private readonly ILogger LOG = LoggerManager.GetLogger(typeof(Smtp).FullName);
      /// <summary>
      /// Shared by every instance and assigned as the property bag's Encrypter in both Initialize
      /// and Unpack.
      /// </summary>
      static private BusinessObjects.Enterprise.Lib.Encryption.Encryption s_encrypter =
         BusinessObjects.Enterprise.Lib.Encryption.EncryptionFactory.DefaultEncryption;
      /// <summary>
      /// Stored under SI_PASSWORD when a non-empty password is set, so that item shows a password
      /// exists while the real value goes to SI_CRED_KEY.
      /// </summary>
      internal const string DUMMY_PASSWORD = "********";

   #endregion

   #region Public Properties

      public object ScheduleOptions
      {
         get
         {
            // Unpack does not create the options bag, so an object without one gets defaults here.
            // Each call returns a new SmtpOptions over the same bag, so edits made through any of
            // them share state.
            Properties.IProperty scheduleProp =
               this.getProperty(PropertyIds.SI_DEST_SCHEDULEOPTIONS);
            if (scheduleProp == null)
            {
               scheduleProp =
                  this.FillSmtpPropBagDefaults(PropertyIds.SI_DEST_SCHEDULEOPTIONS);
            }
            LOG.AssertNotNull(scheduleProp, "scheduleProp");

            SmtpOptions options = new SmtpOptions();
            options.initialize((Lib.PropertyBag)scheduleProp.Value);
            return options;
         } //get
      } //ScheduleOptions

   #endregion

   #region Constructors

      internal Smtp()
      {
      } //constructor

   #endregion

   #region IInfoObject Members

      public override void Initialize(
         ISecuritySession session, IInfoObjects collection,
         ObjectID_Ex id, short type)
      {
         base.Initialize(session, collection, id, type);

         ((Lib.PropertyBag)this.Properties).Encrypter = s_encrypter;
         // Marks the object as a system object with parent id 29 and the Smtp prog id. The options
         // bag is then added only when absent, so settings that already exist are not overwritten.
         this.setProp(PropertyIds.SI_SYSTEM_OBJECT, true);
         this.setProp(PropertyIds.SI_PARENTID, 29);
         this.setProp(PropertyIds.SI_PROGID, CeProgID.Smtp);

         Properties.IProperty pSchedule =
            this.getProperty(PropertyIds.SI_DEST_SCHEDULEOPTIONS);

         if (pSchedule == null)
         {
            this.FillSmtpPropBagDefaults(PropertyIds.SI_DEST_SCHEDULEOPTIONS);
         }
      } //Initialize

      public override void Unpack(ISecuritySession session,
                                  IInfoObjects collection,
                                  info_wire_ob3 obj)
      {
         // Unpack is an entry point separate from Initialize, so the encrypter is assigned again
         // here after the base call.
         base.Unpack(session, collection, obj);
         ((Lib.PropertyBag)this.Properties).Encrypter = s_encrypter;
      } //Unpack

   #endregion

      /// <summary>
      /// Adds the options property, whose value is used as a nested bag, and fills it. Text
      /// settings get empty strings, the port gets 25, and the empty credential carries time and
      /// assertion flags. The To, CC and output-file lists are added with a null value and the
      /// InfoView-list flag. It returns the property so ScheduleOptions can wrap it.
      /// </summary>
      private Properties.IProperty FillSmtpPropBagDefaults(int propId)
      {
         Properties.IProperties props = this.Properties;
         Properties.IProperty pSchedule = props.Add(propId, null, PropertyFlags.INCLUDE_IN_INFOVIEW_LIST);
         Properties.IProperties sp = (Properties.IProperties)pSchedule.Value;
         sp.Add(PropertyIds.SI_USERNAME, String.Empty, PropertyFlags.NONE);
         sp.Add(PropertyIds.SI_CRED_KEY, String.Empty, PropertyFlags.ATTRIB_NEW_TIME |
            PropertyFlags.ATTRIB_MODIFIED_TIME | PropertyFlags.ASSERTION_BIT);
         sp.Add(PropertyIds.SI_PASSWORD, String.Empty, PropertyFlags.NONE);
         sp.Add(PropertyIds.SI_DOMAIN_NAME, String.Empty, PropertyFlags.NONE);
         sp.Add(PropertyIds.SI_SERVER, String.Empty, PropertyFlags.NONE);
         sp.Add(PropertyIds.SI_PORT, 25, PropertyFlags.NONE);
         sp.Add(PropertyIds.SI_SENDER_NAME, String.Empty, PropertyFlags.NONE);
         sp.Add(PropertyIds.SI_AUTH_TYPE, String.Empty, PropertyFlags.NONE);
         sp.Add(PropertyIds.SI_MAIL_SUBJECT, String.Empty, PropertyFlags.NONE);
         sp.Add(PropertyIds.SI_MAIL_MESSAGE, String.Empty, PropertyFlags.NONE);
         sp.Add(PropertyIds.SI_MAIL_ADDRESSES, null, PropertyFlags.INCLUDE_IN_INFOVIEW_LIST);
         sp.Add(PropertyIds.SI_MAIL_CC, null, PropertyFlags.INCLUDE_IN_INFOVIEW_LIST);
         sp.Add(PropertyIds.SI_OUTPUT_FILES, null, PropertyFlags.INCLUDE_IN_INFOVIEW_LIST);

         return pSchedule;
      } //FillSmtpPropBagDefaults
   } //class Smtp

   #endregion

   #region SmtpFactory

   /// <summary>
   /// Each makePlugin call that succeeds returns a new Smtp, not yet initialized.
   /// </summary>
   internal sealed class SmtpFactory : IPluginFactory
   {
      public SmtpFactory() {
      }
      /// <summary>
      /// Only "desktop" is served; other categories throw with "WeltaRen.Smtp." plus the category.
      /// </summary>
      public object makePlugin(string category)
      {
         if (category == "desktop")
            return new Smtp();
         else throw new PluginNotFoundException(CeProgID.Smtp + "." + category);
      }
   } //SmtpFactory

   #endregion

   #region SmtpAddresses

   /// <summary>
   /// List view over a To or CC address bag. Add stores the raw value and returns -1, and items
   /// come back as the stored values.
   /// </summary>
   internal sealed class SmtpAddresses : AbstractSDKList
   {
      private SmtpAddresses() {} //SmtpAddresses

      internal SmtpAddresses(Lib.PropertyBag bag)
         : base(bag, PropertyIds.SI_TOTAL, -1, false, false)
      {
      } //constructor

      public int Add(object value)
      {
         m_bag.Add(value);

         AddNewObjectToCollection();

         return -1;
      } //Add

      protected override object createCollectionObject(int index)
      {
         return m_bag.get(index);
      } //createCollectionObject
   } //SmtpAddresses

   #endregion

   #region SmtpOptions

   /// <summary>
   /// Typed wrapper over one options bag. initialize must run before any member is used, because
   /// every member dereferences m_props.
   /// </summary>
   internal sealed class SmtpOptions : ISmtpOptions, IScheduleOptions
   {
      internal SmtpOptions() {} //SmtpOptions

   #region Internal Public Methods

      internal void initialize(
         Lib.PropertyBag props)
      {
         m_props = props;
      } //initialize

   #endregion

   #region Implementation
      /// <summary>
      /// A missing item throws PropertyNotFoundException. Callers cast the value directly, so Port
      /// assumes an int was stored.
      /// </summary>
      private object getProp(int id)
      {
         Lib.Property prop = m_props.getItem(id);
         if (prop == null)
         {
            throw new PropertyNotFoundException(
                Lib.IDHelper.idToName(id));
         }
         return prop.Value;
      }

   #endregion

   #region SmtpOptions Members
      private const string AUTH_NONE = "NONE";
      private const string AUTH_PLAIN = "PLAIN";
      private const string AUTH_LOGIN = "LOGIN";

      public string DomainName
      {
         get
         {
            return (string)this.getProp(PropertyIds.SI_DOMAIN_NAME);
         }
         set
         {
            m_props.SetProperty(PropertyIds.SI_DOMAIN_NAME, value);
         }
      }

      public string ServerName
      {
         get
         {
            return (string)this.getProp(PropertyIds.SI_SERVER);
         }
         set
         {
            m_props.SetProperty(PropertyIds.SI_SERVER, value);
         }
      }

      public int Port
      {
         get
         {
            return (int)this.getProp(PropertyIds.SI_PORT);
         }
         set
         {
            m_props.SetProperty(PropertyIds.SI_PORT, value);
         }
      }

      public SmtpAuthentication SmtpAuthentication
      {
         get
         {
            // The match ignores case because of ToUpper, so "plain" gives Plain. The default empty
            // string, or any unknown text, falls through to None, while a missing item still
            // throws from getProp.
            string authTyp = ((string)this.getProp(PropertyIds.SI_AUTH_TYPE)).ToUpper();
            switch (authTyp)
            {
               case AUTH_PLAIN:
                  return SmtpAuthentication.Plain;
               case AUTH_LOGIN:
                  return SmtpAuthentication.Login;
               case AUTH_NONE:
                  return SmtpAuthentication.None;
            }

            return SmtpAuthentication.None;
         }
         set
         {
            // Any value other than Plain or Login, including an undefined enum value, is stored as
            // "NONE".
            string authTyp = null;
            switch (value)
            {
               case SmtpAuthentication.Plain:
                  authTyp = AUTH_PLAIN;
                  break;
               case SmtpAuthentication.Login:
                  authTyp = AUTH_LOGIN;
                  break;
               case SmtpAuthentication.None:
               default:
                  authTyp = AUTH_NONE;
                  break;
            }
            m_props.SetProperty(PropertyIds.SI_AUTH_TYPE, authTyp);
         }
      }

      public string UserName
      {
         get
         {
            return (string)this.getProp(PropertyIds.SI_USERNAME);
         }
         set
         {
            m_props.SetProperty(PropertyIds.SI_USERNAME, value);
         }
      }

      public string Password
      {
         set
         {
            // The given value goes to SI_CRED_KEY with time and assertion flags, and the display
            // item SI_PASSWORD gets "" only for an empty string. A null value is not equal to
            // String.Empty, so it gets the placeholder.
            this.m_props.addItem(
                PropertyIds.SI_CRED_KEY,
                value,
                (int)(PropertyFlags.ATTRIB_MODIFIED_TIME | PropertyFlags.ATTRIB_NEW_TIME |
                     PropertyFlags.ASSERTION_BIT));
            this.m_props.addItem(
                PropertyIds.SI_PASSWORD,
                (value == String.Empty)
                    ? String.Empty
                    : Smtp.DUMMY_PASSWORD,
                (int)PropertyFlags.NONE);
         }
         // Reading always throws NotSupportedException; use PasswordSet or PasswordEmpty instead.
         get
         {
            throw new NotSupportedException("Passwords are write-only.");
         }
      }

      /// <summary>
      /// True whenever SI_CRED_KEY exists, even when it holds an empty string, so the defaults from
      /// FillSmtpPropBagDefaults already make it true.
      /// </summary>
      public bool PasswordSet
      {
         get
         {
            Lib.Property prop = this.m_props.getItem(PropertyIds.SI_CRED_KEY);

            // If the password is null, then there is no password
            // currently set in the database.
            if (prop == null)
            {
               return false;
            }

            return true;
         }
      }

      /// <summary>
      /// Decrypts the stored credential through the bag's Encrypter and treats zero length as
      /// empty. Unlike PasswordSet, it can be true while the item exists.
      /// </summary>
      public bool PasswordEmpty
      {
         get
         {
            Lib.Property prop = this.m_props.getItem(PropertyIds.SI_CRED_KEY);

            // If the password is null or an empty string, then
            // there is no password currently set in the database.
            if (prop == null ||
                this.m_props.Encrypter.decrypt((string)prop.Value).Length <= 0)
            {
               return true;
            }
            return false;
         }
      }

      public string SenderAddress
      {
         get
         {
            return (string)this.getProp(PropertyIds.SI_SENDER_NAME);
         }
         set
         {
            m_props.SetProperty(PropertyIds.SI_SENDER_NAME, value);
         }
      }

      /// <summary>
      /// Adds the nested SI_MAIL_ADDRESSES bag when it is missing, so the returned list always
      /// writes into this options bag. Each get builds a new SmtpAddresses over that bag.
      /// </summary>
      public IList ToAddresses
      {
         get
         {
            Lib.PropertyBag bag = m_props.GetPropertyBag(PropertyIds.SI_MAIL_ADDRESSES);
            if (bag == null)
            {
               Lib.Property pSchedule = m_props.addItem(
                   PropertyIds.SI_MAIL_ADDRESSES, null, (int)PropertyFlags.INCLUDE_IN_INFOVIEW_LIST);
               bag = pSchedule.PropertyBag;
            }

            return new SmtpAddresses(bag);
         }
      }

      /// <summary>
      /// Same pattern as ToAddresses, backed by SI_MAIL_CC.
      /// </summary>
      public IList CCAddresses
      {
         get
         {
            Lib.PropertyBag bag = m_props.GetPropertyBag(PropertyIds.SI_MAIL_CC);
            if (bag == null)
            {
               Lib.Property pSchedule = m_props.addItem(
                   PropertyIds.SI_MAIL_CC, null, (int)PropertyFlags.INCLUDE_IN_INFOVIEW_LIST);
               bag = pSchedule.PropertyBag;
            }

            return new SmtpAddresses(bag);
         }
      }

      public string Subject
      {
         get
         {
            return (string)this.getProp(PropertyIds.SI_MAIL_SUBJECT);
         }
         set
         {
            m_props.SetProperty(PropertyIds.SI_MAIL_SUBJECT, value);
         }
      }

      public string Message
      {
         get
         {
            return (string)this.getProp(PropertyIds.SI_MAIL_MESSAGE);
         }
         set
         {
            m_props.SetProperty(PropertyIds.SI_MAIL_MESSAGE, value);
         }
      }

      /// <summary>
      /// Uses the SI_OUTPUT_FILES bag, created when missing as for the address lists, with one
      /// nested bag per attachment.
      /// </summary>
      public IAttachments Attachments
      {
         get
         {
            Lib.PropertyBag bag = m_props.GetPropertyBag(PropertyIds.SI_OUTPUT_FILES);
            if (bag == null)
            {
               Lib.Property pSchedule = m_props.addItem(
                   PropertyIds.SI_OUTPUT_FILES, null, (int)PropertyFlags.INCLUDE_IN_INFOVIEW_LIST);
               bag = pSchedule.PropertyBag;
            }

            return new Attachments(bag);
         }
      }

      /// <summary>
      /// The defaults include no SI_SMTP_ENABLEATTACHMENTS item, so reading this before it has been
      /// set throws from getProp.
      /// </summary>
      public bool AttachmentsEnabled
      {
         get
         {
            return (bool)this.getProp(PropertyIds.SI_SMTP_ENABLEATTACHMENTS);
         }
         set
         {
            m_props.SetProperty(PropertyIds.SI_SMTP_ENABLEATTACHMENTS, value);
         }
      }

      /// <summary>
      /// These Smtp-prefixed members only forward to the current ones, so SmtpPassword's getter
      /// throws just as Password does.
      /// </summary>
      [Obsolete("This property has been deprecated; use \"UserName\" instead.", false)]
      public string SmtpUserName
      {
         get { return this.UserName; }
         set { this.UserName = value; }
      }

      [Obsolete("This property has been deprecated; use \"Password\" instead.", false)]
      public string SmtpPassword
      {
         get { return this.Password; }
         set { this.Password = value; }
      }

      [Obsolete("This property has been deprecated; use \"PasswordSet\" instead.", false)]
      public bool SmtpPasswordSet
      {
         get { return this.PasswordSet; }
      }

      [Obsolete("This property has been deprecated; use \"PasswordEmpty\" instead.", false)]
      public bool SmtpPasswordEmpty
      {
         get { return this.PasswordEmpty; }
      }

   #endregion

   #region SmtpOptions Members

      #region Declarations

      private Lib.PropertyBag m_props;

      #endregion //Declarations
   #endregion // SmtpOptions Members
   } //class SmtpOptions
   #endregion

   #endregion
} //namespace
