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

namespace BusinessObjects.Enterprise.Plugin.Destination.Ftp.Internal
{
   #region Ftp

   /// <summary>
   /// FTP destination plug-in object; its delivery settings live in a nested property bag under
   /// SI_DEST_SCHEDULEOPTIONS, exposed through FtpOptions.
   /// </summary>
   internal sealed class Ftp :
      InfoObject,
      IDestinationPlugin
   {
   #region Declarations

      static private readonly ILogger LOG = LoggerManager.GetLogger(typeof(Ftp).FullName);

      static private readonly Lib.Encryption.Encryption s_encrypter =
         Lib.Encryption.EncryptionFactory.DefaultEncryption;

      private const int DEFAULT_PORT = 21;
      private const string DEFAULT_USER = "Anonymous";
      private const string DEFAULT_PASS = "CrystalDecisions.com";
      internal const string DUMMY_PASSWORD = "********";

   #endregion

   #region Public Properties

      /// <summary>
      /// Creates the nested option bag with defaults on first read, so the returned FtpOptions
      /// always wraps an existing bag.
      /// </summary>
      public object ScheduleOptions
      {
         get
         {
            Properties.IProperty pSchedule = this.getProperty(PropertyIds.SI_DEST_SCHEDULEOPTIONS);
            if (pSchedule == null)
            {
               pSchedule = this.FillFtpPropBagDefaults(PropertyIds.SI_DEST_SCHEDULEOPTIONS);
            }
            LOG.AssertNotNull(pSchedule, "pSchedule");

            FtpOptions options = new FtpOptions();
            // The options object wraps the live bag rather than a copy, so setters on it change
            // this object's properties.
            options.initialize((Lib.Properties.PropertyBag)pSchedule.Value);
            return options;
         } //get
      } //ScheduleOptions

   #endregion

   #region Constructors

      internal Ftp()
      {
      } //constructor

   #endregion

   #region IInfoObject Members

      /// <summary>
      /// The encrypter must be attached after base initialisation, because the property bag it is
      /// set on comes from the base call.
      /// </summary>
      public override void Initialize(
         ISecuritySession session, IInfoObjects collection,
         ObjectID_Ex id, short type)
      {
         base.Initialize(session, collection, id, type);

         ((Lib.Properties.PropertyBag)this.Properties).Encrypter = s_encrypter;
         this.setProp(PropertyIds.SI_SYSTEM_OBJECT, true);
         this.setProp(PropertyIds.SI_PARENTID, 29);
         this.setProp(PropertyIds.SI_PROGID, CeProgID.Ftp);
         // Sets the top-level port as well as the port inside the option bag; both start at 21.
         this.setProp(PropertyIds.SI_PORT, DEFAULT_PORT);

         // Defaults are only filled when the option bag is absent, so existing settings are never
         // overwritten here.
         Properties.IProperty pSchedule = this.getProperty(PropertyIds.SI_DEST_SCHEDULEOPTIONS);
         if (pSchedule == null)
         {
            this.FillFtpPropBagDefaults(PropertyIds.SI_DEST_SCHEDULEOPTIONS);
         }

      } //Initialize

      /// <summary>
      /// Unpacked objects get a fresh property bag, so the encrypter is attached again; without it
      /// the credential key could not be encrypted or decrypted.
      /// </summary>
      public override void Unpack(ISecuritySession session,
                                  IInfoObjects collection,
                                  info_wire_ob3 obj)
      {
         base.Unpack(session, collection, obj);
         ((Lib.Properties.PropertyBag)this.Properties).Encrypter = s_encrypter;
      } //Unpack

   #endregion

      /// <summary>
      /// Builds the option bag with default values and returns the new property; the caller must
      /// have checked that propId is not present yet.
      /// </summary>
      private Properties.IProperty FillFtpPropBagDefaults(int propId)
      {
         Properties.IProperties props = this.Properties;
         BusinessObjects.Enterprise.Properties.IProperty pSchedule = props.Add(propId, null, PropertyFlags.INCLUDE_IN_INFOVIEW_LIST);
         Properties.IProperties sp = (Properties.IProperties)pSchedule.Value;
         sp.Add(PropertyIds.SI_PORT, DEFAULT_PORT, PropertyFlags.NONE);
         sp.Add(PropertyIds.SI_SERVER_NAME, "", PropertyFlags.NONE);
         sp.Add(PropertyIds.SI_USERNAME, DEFAULT_USER, PropertyFlags.NONE);
         // The real credential goes under SI_CRED_KEY with the assertion and time flags;
         // SI_PASSWORD only ever holds a mask.
         sp.Add(PropertyIds.SI_CRED_KEY, DEFAULT_PASS, PropertyFlags.ATTRIB_NEW_TIME |
            PropertyFlags.ATTRIB_MODIFIED_TIME | PropertyFlags.ASSERTION_BIT);
         // Mask shown in place of the password, so a default password reads as set.
         sp.Add(PropertyIds.SI_PASSWORD, DUMMY_PASSWORD, PropertyFlags.NONE);
         sp.Add(PropertyIds.SI_ACCOUNT, "", PropertyFlags.NONE);
         sp.Add(PropertyIds.SI_OUTPUT_FILES, null, PropertyFlags.INCLUDE_IN_INFOVIEW_LIST);

         return pSchedule;
      }
   } //class Ftp

   #endregion

   #region FtpFactory

   internal sealed class FtpFactory : IPluginFactory
   {
      public FtpFactory() {
      }
      /// <summary>
      /// Only the "desktop" category is served; any other throws, naming the prog id and category
      /// joined by a dot, e.g. "WeltaRen.Ftp.web".
      /// </summary>
      public object makePlugin(string category)
      {
         if (category == "desktop")
            return new Ftp();
         else throw new PluginNotFoundException(CeProgID.Ftp + "." + category);
      }
   } //FtpFactory

   #endregion

   #region FtpOptions

   /// <summary>
   /// View over the FTP option bag; initialize must be called before any member, since every member
   /// reads m_props.
   /// </summary>
   internal class FtpOptions : IFtpOptions, IScheduleOptions
   {
   #region Declarations
   #endregion // Declarations

   #region Properties
      public string ServerName
      {
         // Return the value of the '/FTP Settings/Server Name' property.
         // get implementation
         get { return m_props.GetString(PropertyIds.SI_SERVER_NAME); }

         // Set the value of the '/FTP Settings/Server Name' property.
         // set implementation
         set { m_props.SetProperty(PropertyIds.SI_SERVER_NAME, value); }
      }

      public int Port
      {
         // Return the value of the '/FTP Settings/Port' property.
         // get implementation
         get { return m_props.GetInt(PropertyIds.SI_PORT); }

         // Set the value of the '/FTP Settings/Port' property.
         // set implementation
         set { m_props.SetProperty(PropertyIds.SI_PORT, value); }
      }

      public string UserName
      {
         // Return the value of the '/FTP Settings/UserName' property.
         // get implementation
         get { return m_props.GetString(PropertyIds.SI_USERNAME); }

         // Set the value of the '/FTP Settings/UserName' property.
         // set implementation
         set { m_props.SetProperty(PropertyIds.SI_USERNAME, value); }
      }

      public string Password
      {
         // Passwords are write-only
         get
         {
            throw new NotSupportedException("Passwords are write-only.");
         }

         // set implementation
         set
         {
            // The real value is stored in SI_CRED_KEY and SI_PASSWORD gets the mask, or an empty
            // string when value is empty, so readers can tell set from blank without the secret.
            this.m_props.addItem(
                PropertyIds.SI_CRED_KEY,
                value,
                (int)( PropertyFlags.ATTRIB_MODIFIED_TIME | PropertyFlags.ATTRIB_NEW_TIME |
                      PropertyFlags.ASSERTION_BIT ));
            this.m_props.addItem(
                PropertyIds.SI_PASSWORD,
                ( "".Equals( value ) ) ? "" : Ftp.DUMMY_PASSWORD,
                (int)PropertyFlags.NONE);
         }
      }

      public string Account
      {
         // Return the value of the '/Account' property.
         // get implementation
         get
         {
            string account = m_props.GetString(PropertyIds.SI_ACCOUNT);
            return account;
         }

         // Set the value of the '/Account' property.
         // set implementation
         set
         {
            m_props.SetProperty(PropertyIds.SI_ACCOUNT, value);
         }
      }

      /// <summary>
      /// Creates an empty output-file list on first access; each call returns a new wrapper over
      /// the same bag.
      /// </summary>
      public IList DestinationFiles
      {
         // Return the value of the '/Output Files' property.
         // get implementation
         get
         {
            Lib.Properties.PropertyBag bag = m_props.GetPropertyBag(PropertyIds.SI_OUTPUT_FILES);
            if (bag == null)
            {
               Lib.Properties.Property pSchedule = m_props.addItem(
                   PropertyIds.SI_OUTPUT_FILES, null, (int)PropertyFlags.INCLUDE_IN_INFOVIEW_LIST);
               bag = pSchedule.PropertyBag;
            }

            return new DestLib.DestinationFiles(bag);
         }
      }

      /// <summary>
      /// Decrypts the stored key to test its length, so it needs the bag's Encrypter to be set.
      /// </summary>
      public bool PasswordEmpty
      {
         get
         {
            Lib.Properties.Property prop = this.m_props.getItem(PropertyIds.SI_CRED_KEY);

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

      /// <summary>
      /// True whenever a credential key entry exists, even an empty one; PasswordEmpty tells those
      /// apart.
      /// </summary>
      public bool PasswordSet
      {
         get
         {
            Lib.Properties.Property prop = this.m_props.getItem(PropertyIds.SI_CRED_KEY);

            // If the password is null, then there is no password
            // currently set in the database.
            if (prop == null)
            {
               return false;
            }

            return true;
         }
      }
   #endregion // Properties

   #region Constructors
      internal FtpOptions() {} //FtpOptions
   #endregion // Constructors

   #region Methods

      internal virtual void initialize(
         Lib.Properties.PropertyBag props)
      {
         m_props = props;
      } //initialize
   #endregion

      #region Declarations
      private Lib.Properties.PropertyBag m_props;
      #endregion
   } //class FtpOptions
   #endregion
} //namespace
