namespace BusinessObjects.Enterprise.Vsip
{
    using System;
    using System.Drawing.Design;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Diagnostics;

    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    
    using BusinessObjects.Enterprise.Providers;
    using System.Web.UI.Design;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    ///<summary>
    /// This is the class that implements the package exposed by this assembly.
    ///
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF) to do it:
    /// it derives from the Package class that provides the implementation of the IVsPackage
    /// interface and uses the registration attributes defined in the framework to register itself
    /// and its components with the shell.
    /// </summary>
    // This attribute registers VS.NET IDE being used as the development
    // tool to host and design the components inside this package.
    [DefaultRegistryRoot("Software\\Microsoft\\VisualStudio\\8.0")]
    // This attribute instructs the IDE to call back the Package and get the tools registered
    // with it at package loading time.
    [ProvideToolboxItems(1)]
    // This attribute registers this class with the VS.NET IDE. Without this, the package will not
    // ever get loaded by the shell or show up in its UI. The values for the various fields are
    // found in the VSPackage.resx file.
    [InstalledProductRegistration(true,"#100","#102","XI",IconResourceID=400)]
    // This attribute suppresses the registration of the resources in the resources file.
    // This is necessary since we only need the resources in memory and have no need to
    // to register this resources.
    [PackageRegistration(UseManagedResourcesOnly=true)]
    // This attribute registers the licensing resources with the IDE.
    [ProvideLoadKey("Standard", "12.0.2000.0", "BusinessObjects XI .NET Providers", "Business Objects", 103)]
    // This GUID is the package GUID.
    [Guid("664AEFC4-296C-481e-9632-41E1BB8B32A5")]
    public sealed class SYVOTIXVsPackage : Package
    {
        #region Toolbox setup
        // Explicitly list all the components in this package. We could do this implicitly by simply iterating
        // through all loaded assemblies in memory. But that would be considered bad practice as it would
        // pull in components that might not necessarily be found in this package. By stating the exact
        // components, we are reducing potential for confusion and side-effects.
        private string TOOLBOX_CATEGORY_WEBFORMS;

        /// <summary>
        /// Both data source types are removed and re-added on every toolbox set-up or upgrade.
        /// Adding a type here is enough to have it managed by ResetDefaults.
        /// </summary>
        private static Type[] COMPONENT_TYPES = new Type[]
            { typeof(SYVOTIXDataSource), 
              typeof(SYVOTIXHierarchicalDataSource) 
            };
        #endregion
        
        #region constructors
        /// <summary/>
        /// Default constructor of the package.
        /// </summary>
        public SYVOTIXVsPackage()
        {
            // Uses the current culture, so the trace text follows the user's locale.
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
        }
        #endregion

        #region Overriden Package implementation

        /// <summary>
        /// The shell resource manager has to be reachable, so call this only once the package is
        /// sited. A null service throws InvalidOperationException, and a failing HRESULT throws
        /// through ErrorHandler.
        /// </summary>
        internal static String GetResourceString(string resourceName)
        {
            String resourceValue;
            IVsResourceManager resourceManager = (IVsResourceManager)GetGlobalService(typeof(SVsResourceManager));
            if (resourceManager == null)
            {
                throw new InvalidOperationException("Could not get SVsResourceManager service. Make sure the package is Sited before calling this method.");
            }
            Guid packageGuid = typeof(SYVOTIXVsPackage).GUID;
            // The lookup is keyed by the package GUID, so resources resolve against this package's
            // own resource table.
            int hr = resourceManager.LoadResourceString(ref packageGuid, -1, resourceName, out resourceValue);
            Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(hr);
            return resourceValue;
        }

        // Add overload to allow passing resources as ints 
        internal static String GetResourceString(int resourceID)
        {
            // The "@" prefix turns a numeric ID into the resource name form the string overload
            // expects. For example, 103 becomes "@103".
            return GetResourceString(string.Format("@{0}", resourceID));
        }


        /// <summary>
        /// Initialization of the package; this method is called right after the package is sited, so this is the place
        /// where you can put all the initialization code that rely on services provided by VisualStudio.
        /// </summary>
        protected override void Initialize()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
            // The base class must be initialized before the toolbox events can be subscribed.
            base.Initialize();
            TOOLBOX_CATEGORY_WEBFORMS = SYVOTIXVsPackage.GetResourceString("IDS_TOOLBOX_CATEGORY_WEBFORMS");
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Subscribing to ToolboxInitialized and ToolboxUpgraded in Initialize() of : {0}", this.ToString()));
            // Register any designer components 
            // We want the toolbox initialized event to fire so that we can add any design-time components
            // to the Visual Studio Toolbox
            // When the toolbox is initialized, this gets called
            base.ToolboxInitialized +=new EventHandler(OnToolboxInitialized);
            // When the toolbox is upgraded, this gets called
            base.ToolboxUpgraded +=new EventHandler(OnToolboxUpgraded);
        }
        #endregion

        #region Toolbox
        /// <summary>
        /// Called when the Toolbox has been initialized as part of starting VisualStudio
        /// Graabs a reference to the Toolbox and registers all runtime components
        /// deemed to be providing designer support.
        /// </summary>
        private void OnToolboxInitialized(object sender, EventArgs e)
        {
            // Initialization and upgrade both rebuild the entries the same way, so the two
            // handlers stay identical.
            ResetDefaults();
        }

        /// <summary>
        /// Called when the Toolbox has been upgraded for a new final release.
        /// Grabs a reference to the Toolbox and registers all runtime components
        /// deemed to be providing designer support.
        /// </summary>
        private void OnToolboxUpgraded(object sender, EventArgs e)
        {
            ResetDefaults();
        }

        /// <summary>
        /// Proceeds name resetting of components to add to VS Toolbox.
        /// </summary>
        private void ResetDefaults()
        {
            // The service may return null if the toolbox service is unavailable, and the loops
            // below would then fail on the first call.
            IToolboxService toolbox = (IToolboxService)GetService(typeof(IToolboxService));
            // First remove the item from the Toolbox
            // This is to avoid multiple instances of Toolbox Icons when dealing with
            // scenarios involving baseline VS and SP1 versions
            foreach (Type type in COMPONENT_TYPES)
            {
                // All removals finish before any add, so each type ends up with exactly one entry
                // in the category even if an earlier registration left one behind.
                RemoveToolboxItem(toolbox, type, TOOLBOX_CATEGORY_WEBFORMS);
            }
            // Now, add in the Toolbox items
            foreach (Type type in COMPONENT_TYPES)
            {
                AddToolboxItem(toolbox, type, TOOLBOX_CATEGORY_WEBFORMS);
            }
        }

        /// <summary>
        /// Removal goes through a newly built ToolboxItem, so a match relies on the toolbox
        /// comparing items by type rather than by instance.
        /// </summary>
        private void RemoveToolboxItem(IToolboxService toolbox, Type type, string categoryName)
        {
            // Remove the component in the "WebForms" category
            toolbox.RemoveToolboxItem(this.CreateToolboxItem(type), categoryName);
        }

        private void AddToolboxItem(IToolboxService toolbox, Type type, string categoryName)
        {
            // Add all components to the "WebForms" category
            toolbox.AddToolboxItem(this.CreateToolboxItem(type), categoryName);
        }

        /// <summary>
        /// Only WebControl subclasses get a WebControlToolboxItem. Other types, including the data
        /// sources listed in COMPONENT_TYPES if they do not derive from WebControl, get a plain
        /// ToolboxItem.
        /// </summary>
        private ToolboxItem CreateToolboxItem(Type type)
        {
            if (type.IsSubclassOf(typeof(WebControl)))
            {
                return new WebControlToolboxItem(type);
            }
            return new ToolboxItem(type);
        }
        #endregion
    }
}
