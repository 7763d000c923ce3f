namespace BusinessObjects.Enterprise.Vsip {
  using System;
  using System.Runtime.InteropServices;
  using Microsoft.Win32;
  using System.ComponentModel;
  using System.ComponentModel.Design;
  using System.Globalization;
  using Microsoft.VisualStudio;
  using Microsoft.VisualStudio.Shell;
  using os = Microsoft.VisualStudio.Shell;
  using ole = Microsoft.VisualStudio.OLE.Interop;
  using vs = Microsoft.VisualStudio.Shell.Interop;
  using shell = Microsoft.VisualStudio.Shell;
  using BusinessObjects.Enterprise.Providers;
  using System.Diagnostics;
  using System.Drawing.Design;
  using System.Web.UI.Design;
  using System.Web.UI.WebControls;

  /// <summary>
  /// This attribute is used to register the information needed to show this package
  /// in the Help/About dialog of Visual Studio.
  /// </summary>

  [DefaultRegistryRootAttribute("Software\\Microsoft\\VisualStudio\\8.0")]
  [InstalledProductRegistration(true,
   "#100", "#102", "XI", IconResourceID = 400)]
  [ProvideLoadKey("Standard", "12.0.2000.0", "BusinessObjects XI .NET Providers", "Business Objects", 103)]
  [ProvideToolboxItemsAttribute(1)]
  [PackageRegistration(UseManagedResourcesOnly = true)]
  [Guid("664AEFC4-296C-481e-9632-41E1BB8B32A5")]
  sealed public class SYVOTIXVsPackage : os.Package {

    /// <summary>
    /// Set in Initialize, once the package is sited and the resource manager service is
    /// available.
    /// </summary>
    string TOOLBOX_CATEGORY_WEBFORMS;
    static Type[] COMPONENT_TYPES = { typeof(SYVOTIXDataSource), 
                                          typeof(SYVOTIXHierarchicalDataSource)};
    /// SYVOTIXVsPackage constructor.
    public SYVOTIXVsPackage() {
      Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
    }

    /// \error resourceName not found
    /// GetResourceString gets the localized resource string.
    /// returns the localized string.
    internal static string GetResourceString(string resourceName) {
      string resourceValue;
      // Uses the global service provider rather than GetService, so this static method works
      // without an instance but still needs the package to be sited.
      os.Interop.IVsResourceManager resourceManager = (vs.IVsResourceManager)Package.GetGlobalService(typeof(vs.SVsResourceManager));
      if (resourceManager == null) {
        throw new InvalidOperationException("Could not get SVsResourceManager service. Make sure the package is Sited before calling this method.");
      }
      // The GUID comes from the Guid attribute on this class, so resources are looked up in this
      // package's own resource table.
      Guid packageGuid = typeof(SYVOTIXVsPackage).GUID;
      // A failing HRESULT from the lookup becomes an exception on the next line rather than a null
      // string.
      int hr = resourceManager.LoadResourceString(ref packageGuid, -1, resourceName, out resourceValue);
      ErrorHandler.ThrowOnFailure(hr);
      return resourceValue;
    }

    /// GetResourceString returns the resource value for the specified ID.
    /// returns the resource value corresponding to the ID.
    internal static string GetResourceString(int resourceID) {
      // The "@" prefix plus the number, for example 100 gives "@100", requests the resource by
      // numeric ID instead of by name.
      return GetResourceString(string.Format("@{0}", resourceID));
    }

    #region Package Members

    /// Initialization of the package.
    protected override void Initialize() {
      Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
      // Base initialization must run first so the toolbox events and services below are available.
      base.Initialize();
      TOOLBOX_CATEGORY_WEBFORMS = GetResourceString("IDS_TOOLBOX_CATEGORY_WEBFORMS");
      Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Subscribing to ToolboxInitialized and ToolboxUpgraded in Initialize() of : {0}", this.ToString()));
      this.ToolboxInitialized += new EventHandler(this.OnToolboxInitialized);
      this.ToolboxUpgraded += new EventHandler(this.OnToolboxUpgraded);
    }
    #endregion

    // This method is used to reset any changes that the user has made in
    // the Toolbox if the toolbox is reset to default items
    private void OnToolboxInitialized(object sender, EventArgs e) {
      ResetDefaults();
    }

    // This method is used to reset any changes that the user has made in
    // the Toolbox if the toolbox is upgraded
    private void OnToolboxUpgraded(object sender, EventArgs e) {
      ResetDefaults();
    }

    /// <summary>
    /// Both toolbox events share this reset, so repeated runs must leave exactly one entry per
    /// type.
    /// </summary>
    private void ResetDefaults() {
      IToolboxService toolbox = (IToolboxService)GetService(typeof(IToolboxService));

      // Remove all the reset default toolbox items first
      // We remove and then add the items all over again 
      // to make sure that all previously reset items are
      // removed
      foreach (Type type in COMPONENT_TYPES) {
        // Removing before adding prevents duplicate entries when the toolbox is initialized or
        // upgraded more than once.
        RemoveToolboxItem(toolbox, type, TOOLBOX_CATEGORY_WEBFORMS);
      }

      // Add all the controls that need to be reset to default back in
      // the common web forms category
      foreach (Type type in COMPONENT_TYPES) {
        AddToolboxItem(toolbox, type, TOOLBOX_CATEGORY_WEBFORMS);
      }
    }

    private void RemoveToolboxItem(IToolboxService toolbox, Type type, string categoryName) {
      toolbox.RemoveToolboxItem(CreateToolboxItem(type), categoryName);
    }
    private void AddToolboxItem(IToolboxService toolbox, Type type, string categoryName) {
      toolbox.AddToolboxItem(CreateToolboxItem(type), categoryName);
    }

    private ToolboxItem CreateToolboxItem(Type type) {
      // WebControl subclasses get the web-specific toolbox item; the data source components
      // otherwise get a plain ToolboxItem.
      if (type.IsSubclassOf(typeof(WebControl))) {
        return new WebControlToolboxItem(type);
      }
      return new ToolboxItem(type);
    }

  }

}
