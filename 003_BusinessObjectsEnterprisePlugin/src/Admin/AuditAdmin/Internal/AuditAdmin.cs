/*
 * Administers auditing for one server object: initialize records the server's kind from its
 * SI_SERVER_KIND property and sets up the wrapped "AuditAdmin" service admin. On first use,
 * ServerAuditAdmin turns that kind into a kind-specific audit admin through getFactory. getFactory
 * reads the services XML file named in the application settings and finds the service element
 * whose name matches the kind, ignoring ASCII letter case. It then loads the named type from the
 * BusinessObjects.Plugins assembly and reads that type's static Factory property. Factories are
 * cached in a static table shared by all instances, while each instance keeps its own audit admin.
 */
namespace BusinessObjects.Enterprise.Plugin.Admin.AuditAdmin.Internal
{
   using System;
   using System.Collections;
   using System.Configuration;
   using System.IO;
   using System.Reflection;
   using System.Security;
   using System.Xml;
   using BusinessObjects.Foundation.Logging;
   using Admin = BusinessObjects.Enterprise.Admin;
   using ExceptionSDK = BusinessObjects.Enterprise.Exception.SDKException;
   using PropertyIDs = BusinessObjects.Enterprise.Properties.Internal.PropertyIds;
   using RE = BusinessObjects.Enterprise.Infostore;

   internal sealed class AuditAdmin
      : Admin.Internal.Administrator
      , IAuditAdmin
      , BusinessObjects.Enterprise.Plugin.Desktop.Server.IServerAdmin
      , Admin.Internal.IInternalAdminService
   {
# region Private constants

      private const string AUDIT_STATUS       = "Audit_Status";
      private const string METRICSLOG_STATUS  = "MetricsLog_Status";
      private const string METRICSLOG_INTERVAL= "MetricsLog_Interval";
      /// <summary>
      /// Server property name that LogDir reads through the base class getStringProp.
      /// </summary>
      private const string AUDITLOG_DIR       = "AuditLog_Dir";
      private const string METRICSLOG_DIR     = "MetricsLog_Dir";

# endregion

# region Private static fields

      // constructed first so null is OK
      private static readonly ILogger LOG =
         LoggerManager.GetLogger(typeof(AuditAdmin).FullName);

      /// <summary>
      /// Cache of audit admin factories shared by every AuditAdmin, keyed by the server kind string
      /// exactly as passed in; getFactory reads and fills it only while holding its SyncRoot lock.
      /// </summary>
      private static IDictionary s_factories = new Hashtable();

# endregion

# region Private instance fields

      /// <summary>
      /// Set by initialize from the server object's SI_SERVER_KIND property, or to "" when the
      /// property is absent.
      /// </summary>
      private string m_serverKind;
      /// <summary>
      /// Built on the first read of ServerAuditAdmin; later reads on this instance return it
      /// unchanged, so the factory lookup and initialization happen once per AuditAdmin.
      /// </summary>
      private IServerAuditAdmin m_serverAuditAdmin;

# endregion

# region Constructor

      internal AuditAdmin()
      {
      }

# endregion

# region IAuditAdmin implementation

      public string LogDir
      {
         get { return getStringProp(AUDITLOG_DIR); }
         set { throw new System.SystemException(); }
      }

      public IServerAuditAdmin ServerAuditAdmin
      {
         get
         {
            if (m_serverAuditAdmin != null) return m_serverAuditAdmin;

            string serverKind = ServerKind;
            if (serverKind == "") {
               throw new ExceptionSDK.UnexpectedValueException(
                  PropertyIDs.SI_SERVER_KIND, "");
            }

            // GetFactory throws an Exception if it can't find the factory
            IAuditAdminFactory factory = getFactory(serverKind);
            if (factory == null) throw new ExceptionSDK.UnexpectedException();

            // GetAuditAdmin returns a new admin, which is initialized with this object's
            // ServiceAdmin before it is cached and returned.
            m_serverAuditAdmin = factory.GetAuditAdmin();

            ((Admin.Internal.IInternalServiceAdmin)m_serverAuditAdmin).initialize(ServiceAdmin);

            return m_serverAuditAdmin;
         }
      }

      public string ServerKind
      {
         get { return m_serverKind; }
      }

      public bool Enabled
      {
         get
         {
            throw new System.SystemException();
         }
         set { throw new System.SystemException(); }
      }

      public override void initialize(
         string name,
         object admin,
         string uri,
         RE.IInfoObject serverObj)
      {
         // Base initialization comes first, then the wrapped "AuditAdmin" service admin is set up,
         // which Commit and the kind-specific admin built later both use.
         base.initialize(name, admin, uri, serverObj);
         initServiceAdmin("AuditAdmin");
         
         BusinessObjects.Enterprise.Properties.IProperties properties = serverObj.Properties;
         BusinessObjects.Enterprise.Properties.IProperty pServerKind = properties.GetProperty(
               PropertyIDs.SI_SERVER_KIND);

         // Without the property the kind becomes "", which makes ServerAuditAdmin throw
         // UnexpectedValueException instead of searching the services file.
         if (pServerKind != null)
         {
            m_serverKind = (string) pServerKind.Value;
         }
         else
         {
            m_serverKind = "";
         }
      }
      /// <summary>
      /// Forwards to the same ServiceAdmin object that ServerAuditAdmin hands to the kind-specific
      /// admin.
      /// </summary>
      public void Commit()
      {
         ServiceAdmin.commit();
      }
      #endregion
      
      /// <summary>
      /// A cache hit returns at once; on a miss the factory is loaded from configuration and stored
      /// before returning, all inside the lock.
      /// </summary>
      private IAuditAdminFactory getFactory(string serverKind)
      {
         IAuditAdminFactory factory = null;

         // The whole check, load and store sequence runs under one lock, so concurrent callers for
         // the same kind load the factory once; callers for different kinds also wait on each
         // other.
         lock (((ICollection)s_factories).SyncRoot)
         {
            factory = s_factories[serverKind] as IAuditAdminFactory;

            if (factory == null)
            {
               try
               {
                  string serviceConfig = ConfigurationSettings.AppSettings.Get(
                     "CrystalEnterprise.Services");

                  // services config appsettings should have been set when you started the IS process
                  LOG.AssertTrue( (serviceConfig.Length > 0)
                                , "can't find CrystalEnterprise.Services in appsettings");

                  // fetch the factory
                  
                  // load the config
                  XmlDocument document = new XmlDocument();
                  document.Load(serviceConfig);

                  // search for our server kind and obtain the factory interface
                  string xpath = String.Format(
                     @"/services/service[translate(@name,'abcdefghijklmnopqrstuvwxyz','ABCDEFGHIJKLMNOPQRSTUVWXYZ')=translate('{0}','abcdefghijklmnopqrstuvwxyz','ABCDEFGHIJKLMNOPQRSTUVWXYZ')]",
                     serverKind);
                     
                  // Both sides of the comparison pass through translate, which maps a–z to A–Z, so
                  // a kind of "cms" matches name="CMS"; only ASCII letters are folded. The cache
                  // key stays the exact input, so "cms" and "CMS" are each loaded and stored
                  // separately.
                  XmlNode serviceNode = document.SelectSingleNode(xpath);
                  // The first child element named factory holds the type name; if the service or
                  // factory element is missing, the exception raised here is wrapped by the catch
                  // clauses below.
                  XmlElement factoryElement = serviceNode["factory"];
         
                  // do a dynamic load of the class and get its Factory property
                  // - this is the type that we want to make an instance of
                  string factoryClass = factoryElement.InnerText;
                  LOG.AssertNotNull(factoryClass, "factoryClass");

                  // Use this version of LoadWithPartialName to load the DLL, then use
                  // Assembly.LoadWithPartialName, which uses the appconfig. Assembly.Load probably
                  // won't work, because the appconfig points to the .exe's config file.
                  Assembly as1 = Assembly.LoadWithPartialName("BusinessObjects.Plugins");
                  LOG.AssertNotNull(as1, "Assembly must be present.");

                  Type t  = as1.GetType(factoryClass);
                  LOG.AssertNotNull(t, "did the class name or namespace change?");

                  // Get the property "Factory" from this type and store it
                  // in a dictionary for next time
                  factory = (IAuditAdminFactory) t.InvokeMember(
                     "Factory",
                     BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.Static,
                     null,
                     null,
                     (object[]) null);
                  LOG.AssertNotNull(factory, "factory");

                  // Stored only after every step succeeds, so a failed load leaves no entry and
                  // the next call tries again.
                  s_factories[serverKind] = factory;
               }
               catch (IOException e)
               {
                  // Every exception from the load, whichever clause catches it, leaves as
                  // UnexpectedException wrapping the original.
                  throw new ExceptionSDK.UnexpectedException(e);
               }
               catch (MethodAccessException e)
               {
                  throw new ExceptionSDK.UnexpectedException(e);
               }
               catch (SecurityException e)
               {
                  throw new ExceptionSDK.UnexpectedException(e);
               }
               catch (UnauthorizedAccessException e)
               {
                  throw new ExceptionSDK.UnexpectedException(e);
               }
               catch (ArgumentException e)
               {
                  throw new ExceptionSDK.UnexpectedException(e);
               }
               catch (TargetInvocationException e)
               {
                  throw new ExceptionSDK.UnexpectedException(e);
               }
               catch (Exception e)
               {
                  throw new ExceptionSDK.UnexpectedException(e);
               }
            }
         }
         return(factory);
      }
   }
}
