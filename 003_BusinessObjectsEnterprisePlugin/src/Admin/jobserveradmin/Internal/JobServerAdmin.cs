/*
 * Administers a job server: its settings and metrics are read through the Administrator base and
 * written through ServiceAdmin, keyed by JobServerAdminConstants. getDestinations parses the
 * ISPROP_DEST_LIST metric as an ObURL of class "JSDL" and caches one JobServerDestination per
 * record in m_dests. Each of these destinations shares this ServiceAdmin and the given info store.
 * A destination stores its enabled flag and its packed schedule options on that service admin
 * under keys built from its name, and it loads its destination plugin object from the info store
 * when first needed. commit first lets every cached destination pack and set its options, then
 * calls ServiceAdmin.commit, so those values are part of the same commit.
 */
using System;

using BusinessObjects.Enterprise.Admin.Internal;

using BusinessObjects.Enterprise.Lib.Uri;
using BusinessObjects.Enterprise.Lib.Properties;

using BusinessObjects.Enterprise.Infostore;

using BusinessObjects.Enterprise.OcaFramework;

using BusinessObjects.Enterprise.Oca;

using BusinessObjects.Enterprise.Destination.Internal.Scheduling;

using BusinessObjects.Enterprise.Exception;

using BusinessObjects.Foundation.Logging;

namespace BusinessObjects.Enterprise.Plugin.Admin.jobserveradmin.Internal {
#region JobServerAdmin
	/// <summary>
	/// This class implements the IJobServerAdmin interface
	/// </summary>
	internal class JobServerAdmin : Administrator, IJobServerAdmin {
		/// <summary>
		/// Class name the destination list ObURL must carry; with any other class name
		/// getDestinations returns null.
		/// </summary>
		private const string s_jobServerDestinationListClassName = "JSDL";

		private static readonly ILogger LOG = LoggerManager.GetLogger(typeof(JobServerAdmin).FullName);


		#region Member Variables
		/// <summary>
		/// Here we cache the destinations.
		/// </summary>
		private IJobServerDestination[] m_dests;
		#endregion
		internal JobServerAdmin() : base() {
		}

		/// <summary>
		/// This method that initializes the JobServerAdmin plug-in. It overrides the Administrator's initialize method.
		/// </summary>
		public override void initialize(string name, object admin, string uri, BusinessObjects.Enterprise.Infostore.IInfoObject serverObj) {
			base.initialize(name,admin,uri,serverObj);
			initServiceAdmin ("JobServerAdmin");
		}

		/// <seealso cref="WeltaRen.IUsageObjects.MaxJobs"/>
		public int MaxJobs {
			get {
				return getIntProp(JobServerAdminConstants.ISPROP_IPROC_MAXJOBS);
			}
			set {
				// Writes go to ServiceAdmin; they are sent on through commit below.
				ServiceAdmin.setProperty(JobServerAdminConstants.ISPROP_IPROC_MAXJOBS, value);
			}
		}

		/// <seealso cref="WeltaRen.IUsageObjects.ObjectTypeName"/>
		public string ObjectTypeName {
			get {
				return getStringMetric(JobServerAdminConstants.ISPROP_IPROC_OBJTYPENAME);
			}
		}

		/// <seealso cref="WeltaRen.IUsageObjects.DLLName"/>
		public string DLLName {
			get {
				return getStringMetric(JobServerAdminConstants.ISPROP_IPROC_DLLNAME);
			}
		}

		/// <seealso cref="WeltaRen.IUsageObjects.CurrentJobs"/>
		public int CurrentJobs {
			get {
				return getIntMetric(JobServerAdminConstants.ISPROP_IPROC_CURJOBS);
			}
		}

		/// <seealso cref="WeltaRen.IUsageObjects.TotalJobs"/>
		public int TotalJobs {
			get {
				return getIntMetric(JobServerAdminConstants.ISPROP_IPROC_TOTALJOBS);
			}
		}

		/// <seealso cref="WeltaRen.IUsageObjects.FailedCreated"/>
		public int FailedCreated {
			get {
				return getIntMetric(JobServerAdminConstants.ISPROP_IPROC_FAILEDCREATED);
			}
		}

		/// <seealso cref="WeltaRen.IUsageObjects.TempDir"/>
		public string TempDir {
			get {
				return getStringProp(JobServerAdminConstants.ISPROP_OPROC_TMPDIR);
			}
			set {
				ServiceAdmin.setProperty(JobServerAdminConstants.ISPROP_OPROC_TMPDIR, value);
			}
		}

		/// <seealso cref="WeltaRen.IUsageObjects.ProcType"/>
		public int ProcType {
			get {
				// ProcType is read as a metric, so it has no setter, unlike MaxJobs and TempDir.
				return getIntMetric(JobServerAdminConstants.ISPROP_PROCTYPE);
			}
		}

		/// <seealso cref="WeltaRen.IUsageObjects.getDestinations"/>
		public virtual IJobServerDestination[] getDestinations(IInfoStore infostore) 
		{	
			// Once built, the cached array is returned and the info store passed on later calls is
			// ignored; nothing in this class clears the cache. A null result is not cached, so the
			// metric is parsed again on the next call.
			if (m_dests != null)
				return m_dests;

			string value = getStringMetric(JobServerAdminConstants.ISPROP_DEST_LIST);

			ObURL list;
			try
			{
				list = new ObURL(value);
			}
			catch (SDKException e)
			{
				// Parse failures are rethrown as UriFormatException with the raw string and the
				// cause.
				throw new SDKException.UriFormatException(value, e);
			}

			PropertyBag bag = list.Properties;

			if (s_jobServerDestinationListClassName.Equals(list.ClassName))
			{
				// Destination records live in the "m_list" bag, one child bag per destination;
				// with two children the array holds two JobServerDestination objects built from
				// bags 0 and 1.
				PropertyBag dests = bag.GetPropertyBag(JobServerAdminConstants.MEMBER_LIST);
				m_dests = new IJobServerDestination[dests.Count];
				for (int i = 0; i < m_dests.Length; i++)
				{
					PropertyBag dest = dests.GetPropertyBag(i);
					// Every destination gets the same ServiceAdmin, so its writes land where this
					// class's commit sends them; the constructor throws if a record is not of
					// class "JSDR".
					m_dests[i] = new JobServerDestination(dest, ServiceAdmin, infostore);
				}

				return m_dests;
			}
			else
				return null;
		}

		/// <seealso cref="WeltaRen.IServiceAdmin.commit"/>
		public virtual void commit() {

			//commit the destinations	
			if (m_dests != null)
			{
				// Only destinations cached by getDestinations are committed; if it was never
				// called, just ServiceAdmin.commit runs. Destinations go first because their
				// commit sets the packed options on ServiceAdmin.
				for (int i = 0; i < m_dests.Length; i++)
				{
					// Every entry is created as a JobServerDestination in getDestinations, which
					// the cast on the next line relies on.
					LOG.AssertTrue(m_dests[i] is JobServerDestination, "Assertion failed");

					JobServerDestination dest = (JobServerDestination)m_dests[i];
					dest.commit();
				}
			}

			ServiceAdmin.commit();
		}
	}
#endregion JobServerAdmin


#region JobServerAdminConstants
	/// <summary>
	/// Key strings for the job server's properties and metrics; the MEMBER_ values are field names
	/// inside the ObURL bags.
	/// </summary>
	internal class JobServerAdminConstants {
		// properties
		internal const string ISPROP_IPROC_OBJTYPENAME = "ISPROP_IPROC_OBJTYPENAME";
		internal const string PROP_DLLNAME = "DllName";
		internal const string ISPROP_IPROC_DLLNAME = "ISPROP_IPROC_DLLNAME";
		internal const string ISPROP_IPROC_MAXJOBS = "ISPROP_IPROC_MAXJOBS";
		internal const string ISPROP_IPROC_STATFILE = "ISPROP_IPROC_STATFILE";
		internal const string ISPROP_IPROC_REQUESTPORTLOWER = "ISPROP_IPROC_REQUESTPORTLOWER";
		internal const string ISPROP_IPROC_REQUESTPORTUPPER = "ISPROP_IPROC_REQUESTPORTUPPER";
		internal const string ISPROP_IPROC_NUMERICIP = "ISPROP_IPROC_NUMERICIP";
		internal const string ISPROP_IPROC_URLFILE = "ISPROP_IPROC_URLFILE";
		internal const string ISPROP_IPROC_LOGLEVEL = "ISPROP_IPROC_LOGLEVEL";
		internal const string ISPROP_IPROC_CURJOBS = "ISPROP_IPROC_CURJOBS";
		internal const string ISPROP_IPROC_TOTALJOBS = "ISPROP_IPROC_TOTALJOBS";
		internal const string ISPROP_IPROC_FAILEDCREATED = "ISPROP_IPROC_FAILEDCREATED";
		internal const string ISPROP_OPROC_CHILDTIMEOUT = "ISPROP_OPROC_CHILDTIMEOUT";
		internal const string ISPROP_OPROC_PIPETIMEOUT = "ISPROP_OPROC_PIPETIMEOUT";
		internal const string ISPROP_OPROC_NAMESERVER = "ISPROP_OPROC_NAMESERVER";
		internal const string ISPROP_OPROC_CMDLINE = "ISPROP_OPROC_CMDLINE";
		internal const string ISPROP_OPROC_TMPDIR = "ISPROP_OPROC_TMPDIR";
		internal const string ISPROP_PROCTYPE = "ProcType";
		internal const string ISPROP_DEST_LIST = "ISPROP_DEST_LIST";
		internal const string ISPROP_GEN_MAXOVERALLLOAD = "ISPROP_GEN_MAXOVERALLLOAD";

		public const string MEMBER_LIST = "m_list";
		public const string MEMBER_NAME = "m_name";
		public const string MEMBER_PARENT = "m_parent";
	}
#endregion JobServerAdminConstants


#region JobServerAdminFactory
	internal sealed class JobServerAdminFactory : IPluginFactory {

		public JobServerAdminFactory () : base () {}
		public object makePlugin(string category) {
			// Only "admin" builds a JobServerAdmin; anything else throws PluginNotFoundException
			// naming "WeltaRen.JobServerAdmin." plus the category.
			if (category == "admin") 
				return new JobServerAdmin();
			else
				throw new SDKException.PluginNotFoundException (
					"WeltaRen.JobServerAdmin." + category);
		}
	}  // of pluginFactory

#endregion JobServerAdminFactory



#region JobServerDestination

	//This class implements the IJobServerDestination interface
	internal sealed class JobServerDestination : IJobServerDestination {
		/// <summary>
		/// Record class name each destination bag must carry; JSDS and JSDPB are the class names of
		/// the keys built by EnabledKey and PropertyBagKey.
		/// </summary>
		private const string s_jobServerDestinationRecord = "JSDR";
		private const string s_jobServerDestinationStatus = "JSDS";
		private const string s_jobServerDestinationPropertyBag = "JSDPB";

		/// <summary>
		/// Used only by GetPluginObj to query the destination plugin object.
		/// </summary>
		private IInfoStore m_infoStore; 
		
		private string m_name;
		private IServiceAdmin m_admin;
		/// <summary>
		/// Stays null until GetPluginObj runs; commit takes null to mean there is nothing to
		/// persist.
		/// </summary>
		private IDestinationPlugin m_PluginObj;

		/// <seealso cref="WeltaRen.IJobServerDestination.Name"/>
		public string Name {
			get {
				return m_name;
			}
		}

		/// <seealso cref="WeltaRen.ICategory.PluginInterface"/>
		public object PluginInterface {
			get {
				// Loads the destination plugin object on first use; throws PluginNotFoundException
				// if the query finds none.
				GetPluginObj();

				string key = PropertyBagKey;
				// The options bag is filled from the raw options the job server keeps for this
				// destination under PropertyBagKey (empty where it keeps none).
				string rawBag = (string)m_admin.getProperty(key);

				//get ref to destplug-in scheduleoptions property
				PropertyBag optionsBag = (PropertyBag) m_PluginObj.Properties.Add(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_DEST_SCHEDULEOPTIONS, null, BusinessObjects.Enterprise.Properties.PropertyFlags.Bag).Value;
				
				//set optionsBag from our rawBag		
				IBagUnpacker unpacker = new WireOb2Unpacker();
				// The unpacker is fed the stored raw string and then fills the schedule options
				// bag on the plugin object, so each read of PluginInterface refills that bag from
				// what the service admin holds.
				unpacker.initialize(rawBag);
				optionsBag.unpack(unpacker);
							
				//return the plugin object initialized with the property bag
				return m_PluginObj.ScheduleOptions;
			}
		}
		/// <seealso cref="WeltaRen.IJobServerDestination.Enabled"/>    
		public bool Enabled {
			get {
				string key = EnabledKey;
				object value = m_admin.getProperty(key);

				// A missing entry reads as false.
				return value != null ? (bool) value : false; 
			}
			set {
				// Throws NoRightException before anything is written if the right is missing; it
				// also loads m_PluginObj, so a later commit no longer returns early.
				CheckRight();

				string key = EnabledKey;
				object val2 = value;

				m_admin.setProperty(key, val2);
			}
		}
		
		internal JobServerDestination(PropertyBag bag, IServiceAdmin admin, IInfoStore store) {
			// The bag must be a "JSDR" record, otherwise UnexpectedException is thrown; only its
			// "m_name" entry is kept.
			string cn = bag.GetString(ObURLPacker.CLASS_NAME);
		  if (s_jobServerDestinationRecord != cn)
				throw new SDKRuntimeException.UnexpectedException();

			m_name = bag.GetString("m_name");
			m_admin = admin;
			m_infoStore = store;
			m_PluginObj = null;
		}

		private bool CheckRight()
		{
			GetPluginObj();
			IInfoObject io = (IInfoObject) m_PluginObj;
			ISecurityInfo si = io.SecurityInfo;
			// CheckRight returns true or throws, so callers can ignore its result.
			bool f = si.CheckRight(62);
			if (!f)
				throw new SDKException.NoRightException(62);

			return f;
		}

		private void GetPluginObj()
		{
			if (m_PluginObj == null)
			{
				string name = Lib.Properties.IDHelper.idToName(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_DEST_SCHEDULEOPTIONS);
				// Single quotes in the name are doubled so it stays inside the quoted literal; for
				// example a'b becomes 'a''b'. A null name is queried as an empty string.
				string wql = string.Format("SELECT SI_NAME,{0} FROM CI_SYSTEMOBJECTS WHERE SI_PARENTID={1} AND SI_NAME='{2}'", name, 29, (m_name ?? "").Replace("'", "''"));
				IInfoObjects infoColl = m_infoStore.Query(wql);
				// No match throws PluginNotFoundException with the name; with several matches the
				// first is used.
				if (infoColl.Count <= 0)
					throw new SDKException.PluginNotFoundException(m_name);

				m_PluginObj = (IDestinationPlugin) infoColl[0];
			}
		}

		private string EnabledKey {
			get {
				// Keys are ObURL strings holding only the destination name; EnabledKey and
				// PropertyBagKey differ just in class name, so one destination has separate
				// entries for its flag and its options.
				ObURL result = new ObURL();
				result.ClassName = s_jobServerDestinationStatus;
				result.Properties.SetProperty("m_name", this.m_name);
				return result.ToString();
			}
		}

		private string PropertyBagKey {
			get {
				ObURL result = new ObURL();
				result.ClassName = s_jobServerDestinationPropertyBag;
				result.Properties.SetProperty("m_name", this.m_name);
				return result.ToString();
			}
		}

		public void commit()
		{
			if (m_PluginObj == null) //js options not changed
				return;

			// Rights are checked again before persisting, even when the options were only read
			// through PluginInterface.
			CheckRight();

			//persist the new property bag
			PropertyBag bag = (PropertyBag)m_PluginObj.Properties;
			PropertyBag optionsBag = bag.GetPropertyBag(BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_DEST_SCHEDULEOPTIONS);
			// A plugin object without a schedule options bag is treated as unexpected.
			if (optionsBag == null)
				throw new SDKRuntimeException.UnexpectedException();

			IBagPacker packer = new WireOb2Packer();
			// Packs the current options bag with the default masks and sets the raw string on the
			// service admin under PropertyBagKey, where PluginInterface reads it.
			string rawBag = (string) packer.pack(optionsBag, IBagPacker_Fields.DEFAULT_MASK, IBagPacker_Fields.DEFAULT_MASK, false);

			string key = PropertyBagKey; 
			m_admin.setProperty(key, rawBag);
		}
	}
#endregion JobServerDestination

}
