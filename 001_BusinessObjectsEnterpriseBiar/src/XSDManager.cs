/*
 * Loads plug-in XSD schemas from the repository, keeps them per cluster and parses each kind and
 * version the first time it is asked for. The constructor gets the cluster's RepositoryXSD from a
 * static XSDCache. That object runs one query for plug-in version metadata and builds a
 * case-insensitive map from kind to PluginXSD. Each PluginXSD holds its versions in sorted order
 * and, for each version, the name of the property that holds the schema text. On the first request
 * it fetches that text with a second query, parses it and memoizes the result. The cache holds
 * repositories weakly and pins only the two most recently promoted ones strongly.
 */
using Bits = BusinessObjects.Enterprise.Lib.Collections.BitArray;
using CASE = BusinessObjects.Enterprise.Lib.Collections.CaseInsensMap;
using PathStruct = BusinessObjects.Enterprise.Lib.Path.Path;
using IPath = BusinessObjects.Enterprise.Lib.Path.IPath;
using Properties = BusinessObjects.Enterprise.Lib.Properties;
using Strings = BusinessObjects.Enterprise.Lib.Strings;
using Interfaces = BusinessObjects.Enterprise.Lib.Interfaces;

using System;
using System.Collections;
using System.IO;
using System.Text;

using CrystalDecisions.Enterprise;
using BusinessObjects.Foundation.Logging;

namespace BusinessObjects.Enterprise.Biar
{
	public class XSDManager
	{
		// Constants

		public const string  INFOOBJECT_KIND        = "InfoObject";
		/// <summary>
		/// Reads the kind and the container of XSD version entries for each plug-in object whose
		/// parent is one of five fixed IDs.
		/// </summary>
		private const string PLUGIN_XSD_QUERY       = "SELECT SI_KIND, SI_PLUGIN_XSD_VERSIONS FROM CI_SYSTEMOBJECTS " +
													  "WHERE SI_PARENTID IN (26, 27, 28, 29, 30) AND SI_PLUGIN_OBJECT = 1";
		private const string SI_PLUGIN_XSD_VERSIONS = "SI_PLUGIN_XSD_VERSIONS";
		private const string SI_VERSION_MAJOR       = "SI_VERSION_MAJOR";
		private const string SI_VERSION_MINOR       = "SI_VERSION_MINOR";
		private const string SI_XSD_VALUE_PROP      = "SI_XSD_VALUE_PROP";
		private const string SI_TOTAL               = "SI_TOTAL";

		/// <summary>
		/// Number of repositories kept strongly reachable. Every other cached repository is only
		/// weakly reachable and may be collected.
		/// </summary>
		private const int    DEFAULT_MAX_STRONG_REFS= 2;

		// Static fields

		private static readonly ILogger LOG = LoggerManager.GetLogger(typeof(XSDManager));
		/// <summary>
		/// Shared by every XSDManager in the process, so managers for the same cluster reuse one
		/// RepositoryXSD.
		/// </summary>
		private static readonly XSDCache s_cache = new XSDCache(DEFAULT_MAX_STRONG_REFS);

		//------------------------------------------------------------------------------------------------

		private InfoStore    m_infoStore;
		private RepositoryXSD m_repoXSD;

		//------------------------------------------------------------------------------------------------

		// Constructors

		public XSDManager(EnterpriseSession entSession, InfoStore infoStore)
		{
			m_infoStore = infoStore;
			// m_infoStore belongs to this manager and is used later to fetch schema text, while
			// the repository may be shared with other managers. COM failures during the load
			// surface as CESDKException.
			try
			{
				this.m_repoXSD = s_cache.GetXSD(entSession, infoStore);
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				throw new XSDException.CESDKException(e);
			}
		}

		//------------------------------------------------------------------------------------------------

		// Exposed Methods

		internal XSDFile GetPluginXSD(String kind, XSDVersion ver)
		{
			// The first call for a kind and version queries and parses the schema. Later calls
			// return the memoized XSDFile.
			PluginXSD xsd = m_repoXSD.GetXSD(kind);
			if (xsd == null) throw new XSDException.UnknownKindException(kind);
			return xsd.GetXSD(this, ver);
		}

		public XSDVersion[] GetAvailableXSDVersions(String kind)
		{
			PluginXSD xsd = m_repoXSD.GetXSD(kind);
			if (xsd == null) throw new XSDException.UnknownKindException(kind);
			return xsd.AvailableXSDVersions;
		}

		/// <summary>
		/// Relies on the versions being sorted in ascending order. The loop stops at the first
		/// higher major and keeps the last match, which is the highest minor. With 1.0, 2.0, 2.3,
		/// 3.1 and majorVersion 2 it returns 2.3. With no match it returns null.
		/// </summary>
		public XSDVersion GetBestOfRelease(String kind, byte majorVersion)
		{
			XSDVersion ver = null;
			XSDVersion[] xsds = GetAvailableXSDVersions(kind);
			for (int i=0; i < xsds.Length; i++)
			{
				if (xsds[i].Major > majorVersion) break;
				if (xsds[i].Major == majorVersion) ver = xsds[i];
			}
			return ver;
		}

		public bool IsPluginKnown(String kind)
		{
			return (this.m_repoXSD.GetXSD(kind) == null) ? false : true;
		}

		/// <summary>
		/// Drops both the strong pins and the map, so the next XSDManager for any cluster queries
		/// the repository again. Existing managers keep their RepositoryXSD.
		/// </summary>
		public static void ClearCache()
		{
			s_cache.Clear();
		}

		//------------------------------------------------------------------------------------------------

		// Inner classes

		private class PluginXSD
		{
			private int          m_id;
			private String       m_kind;
			private XSDVersion[] m_versions;
			/// <summary>
			/// Parsed XSDFile for each XSDVersion, filled lazily while holding a lock on this
			/// table.
			/// </summary>
			private IDictionary  m_xsdFiles;
			/// <summary>
			/// Maps each XSDVersion to the name of the property on the plug-in object that holds
			/// that version's schema text.
			/// </summary>
			private IDictionary  m_valueProperties;

			public PluginXSD(int id, String kind, XSDVersion[] versions, String[] valueProperties)
			{
				// The two arrays are parallel: valueProperties[i] names the property for
				// versions[i].
				if (versions.Length != valueProperties.Length) throw new System.ArgumentException();
				m_id = id;
				m_kind = kind;
				m_versions = versions;

				m_xsdFiles = new Hashtable();
				m_valueProperties = new Hashtable(m_versions.Length);
				for (int i=0; i < m_versions.Length; i++)
				{
					m_valueProperties[m_versions[i]] = valueProperties[i];
				}
				// Sorting happens after the map is filled because it reorders versions in place
				// and would break the pairing by index. Map lookups still work after sorting
				// because XSDVersion compares by major and minor.
				Array.Sort(m_versions);
			}

			public String Kind
			{
				get {return m_kind;}
			}

			public XSDVersion[] AvailableXSDVersions
			{
				get {return m_versions;}
			}

			public XSDFile GetXSD(XSDManager mgr, XSDVersion ver)
			{
				XSDFile file;
				// The lock covers both the lookup and the parse, so each version of a plug-in is
				// parsed at most once even when callers race. Parses of different versions of the
				// same plug-in wait on each other.
				lock (m_xsdFiles)
				{
					file = (XSDFile)m_xsdFiles[ver];
					if (file == null)
					{
						file = new XSDDOMParser(m_kind, this.GetXSDReader(ver, mgr.m_infoStore), mgr).ParseXSD();
						m_xsdFiles[ver] = file;
					}
					return file;
				}
			}

			private StreamReader GetXSDReader(XSDVersion ver, InfoStore infoStore)
			{
				String xsdValueProperty = (String)m_valueProperties[ver];
				// The property name is concatenated into the query text, so it must be present and
				// made only of letters, digits, '_' and '.'. Otherwise the version is reported as
				// not found.
				if (xsdValueProperty == null || !IsPropertyName(xsdValueProperty))
				{
					throw new XSDException.XSDNotFoundException(this.m_kind, ver.ToString());
				}
				try
				{
					InfoObjects infoObjs = infoStore.Query("SELECT " + xsdValueProperty +
														   " FROM CI_SYSTEMOBJECTS WHERE SI_ID = " + this.m_id);
					// InfoObjects is indexed from 1, so this takes the first row returned for this
					// SI_ID.
					InfoObject infoObj  = infoObjs[1];
					String xsdString    = (String)infoObj.Properties[xsdValueProperty].Value;
					if (xsdString == null || xsdString.Length == 0)
					{
						throw new XSDException.XSDNotFoundException(this.m_kind, ver.ToString());
					}

					// The schema string is encoded as UTF-8 into a memory stream and rewound to
					// the start, and the reader decodes it with the same encoding.
					UTF8Encoding utf8   = new UTF8Encoding();
					byte[] buffer       = utf8.GetBytes(xsdString);
					MemoryStream mStr   = new MemoryStream();
					mStr.Write(buffer, 0, buffer.Length);
					mStr.Seek(0, SeekOrigin.Begin);
					return new StreamReader(mStr, utf8);
				}
				catch (System.Runtime.InteropServices.COMException e)
				{
					throw new XSDException.CESDKException(e);
				}
			}

			/// <summary>
			/// For example, 'SI_XSD.1' passes and 'SI XSD' fails on the space.
			/// </summary>
			private static bool IsPropertyName(String name)
			{
				foreach (char ch in name)
				{
					if (!Char.IsLetterOrDigit(ch) && ch != '_' && ch != '.') return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Version metadata for every plug-in in one repository, loaded once in the constructor and
		/// only read afterwards.
		/// </summary>
		private class RepositoryXSD
		{
			private IDictionary m_pluginXSDs;

			public RepositoryXSD(InfoStore infoStore)
			{
				m_pluginXSDs = RetrieveXSDVersions(infoStore);
			}

			public PluginXSD GetXSD(String kind)
			{
				// Lookup ignores case. It returns null for an unknown kind, and callers turn that
				// into UnknownKindException.
				return (PluginXSD)m_pluginXSDs[kind];
			}

			private static IDictionary RetrieveXSDVersions(InfoStore infoStore)
			{
				InfoObjects infoObjs = infoStore.Query(PLUGIN_XSD_QUERY);
				IDictionary pluginXSDs = new Hashtable(infoObjs.Count, new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer());
				IEnumerator enumerator = infoObjs.GetEnumerator();
				while (enumerator.MoveNext())
				{
					InfoObject infoObj = (InfoObject)enumerator.Current;
					// A COM failure on one plug-in is logged and that plug-in is left out, so the
					// rest still load. If two plug-ins report the same kind, the later one
					// replaces the earlier.
					try
					{
						PluginXSD iv = GetPluginVersionInfo(infoObj);
						pluginXSDs[iv.Kind] = iv;
					}
					catch (System.Runtime.InteropServices.COMException e)
					{
						XSDManager.LOG.Warn("Could not load XSD version information for plug-in with id = " + infoObj.ID +
											".  Plug-in will be ommited from the XSD Manager.", e);
					}
				}
				return pluginXSDs;
			}

			/// <summary>
			/// Expects SI_PLUGIN_XSD_VERSIONS to be a container holding SI_TOTAL and entries named
			/// "1" to "N". Each entry holds a major, a minor and the name of the schema property. A
			/// malformed piece is warned about and skipped. A plug-in with no usable entries still
			/// gets an empty PluginXSD, so its kind is known but it has no versions.
			/// </summary>
			private static PluginXSD GetPluginVersionInfo(InfoObject plugin)
			{
				String kind   = plugin.Kind;

				Property prop = null;
				try
				{
					prop = plugin.Properties[SI_PLUGIN_XSD_VERSIONS];
				}
				catch (System.Runtime.InteropServices.COMException)
				{
				}
				if (prop != null)
				{
					if (!prop.Container)
					{
						Warn(kind, new object[]{SI_PLUGIN_XSD_VERSIONS}, null);
					}
					else
					{
						CrystalDecisions.Enterprise.Properties xsdVersions = prop.Properties;
						int total              = 0;
						try
						{
							Property totalProp = xsdVersions[SI_TOTAL];
							if (totalProp.Value == null || totalProp.Value == null || !(totalProp.Value is System.Int32))
							{
								Warn(kind, new object[]{SI_PLUGIN_XSD_VERSIONS, SI_TOTAL}, null);
							}
							else total = (int)totalProp.Value;
						}
						catch (System.Runtime.InteropServices.COMException e)
						{
							Warn(kind, new object[]{SI_PLUGIN_XSD_VERSIONS, SI_TOTAL}, e.Message);
						}
			
						// A missing, non-integer or non-positive total also ends in the empty
						// PluginXSD.
						if (total > 0)
						{
							ArrayList versions = new ArrayList(total);
							ArrayList props    = new ArrayList(total);
							// Every failing check skips its entry with continue before anything is
							// added, so versions and props grow together and stay parallel.
							for (int i=1; i <= total; i++)
							{
								try
								{
									Property iProp = xsdVersions[i.ToString()];
									if (!iProp.Container)
									{
										Warn(kind, new object[]{SI_PLUGIN_XSD_VERSIONS, i}, null);
										continue;
									}
									CrystalDecisions.Enterprise.Properties iProps = iProp.Properties;
									Property majorVersionProp = iProps[SI_VERSION_MAJOR];
									if (majorVersionProp.Value == null || !(majorVersionProp.Value is System.Int32))
									{
										Warn(kind, new object[]{SI_PLUGIN_XSD_VERSIONS, i, SI_VERSION_MAJOR}, null);
										continue;
									}
									Property minorVersionProp = iProps[SI_VERSION_MINOR];
									if (minorVersionProp.Value == null || !(minorVersionProp.Value is System.Int32))
									{
										Warn(kind, new object[]{SI_PLUGIN_XSD_VERSIONS, i, SI_VERSION_MINOR}, null);
										continue;
									}
									Property propNameProp = iProps[SI_XSD_VALUE_PROP];
									if (propNameProp.Value == null || !(propNameProp.Value is String))
									{
										Warn(kind, new object[]{SI_PLUGIN_XSD_VERSIONS, i, SI_XSD_VALUE_PROP}, null);
										continue;
									}
									try
									{
										// XSDVersion throws ArgumentException for a part above
										// 255. That entry is then skipped rather than truncated.
										XSDVersion ver = new XSDVersion((int)majorVersionProp.Value, (int)minorVersionProp.Value);
										String prp = (String)propNameProp.Value;
										versions.Add(ver);
										props.Add(prp);
									}
									catch (System.ArgumentException e)
									{
										Warn(kind, new object[]{SI_PLUGIN_XSD_VERSIONS, i}, e.Message);
									}
								}
								catch (System.Runtime.InteropServices.COMException e)
								{
									Warn(kind, new object[]{SI_PLUGIN_XSD_VERSIONS, i}, e.Message);
								}
							}
							return new PluginXSD(plugin.ID, kind, (XSDVersion[])versions.ToArray(typeof(XSDVersion)), (String[])props.ToArray(typeof(String)));
						}
					}
				}
				return new PluginXSD(plugin.ID, kind, new XSDVersion[]{}, new String[]{});
			}

			/// <summary>
			/// Builds a dotted hint from propPath. int segments go through IDHelper.idToName and
			/// other segments through ToString, so {SI_PLUGIN_XSD_VERSIONS, SI_TOTAL} gives
			/// "SI_PLUGIN_XSD_VERSIONS.SI_TOTAL".
			/// </summary>
			private static void Warn(String kind, object[] propPath, String msg)
			{
				const String TEMPLATE = "XSD version information for plug-in {0} is missing or incorrect{1}; it will be skipped.{2}";
				String path;
				if (propPath != null && propPath.Length > 0)
				{
					StringBuilder pathSb = new StringBuilder("  Property hint: ");
					// The loop adds a separator only between segments and breaks after the last
					// one.
					for (int i=0;;)
					{
						object pp = propPath[i];
						if (pp is int)
							pathSb.Append(Properties.IDHelper.idToName((int)pp));
						else
							pathSb.Append(pp.ToString());
						++i;
						if (i == propPath.Length) break;
						pathSb.Append('.');
					}
					path = pathSb.ToString();
				}
				else path = String.Empty;

				XSDManager.LOG.Warn(string.Format(TEMPLATE, kind, msg == null ? String.Empty : ": '" + msg + "'", path));
			}
		}

		/// <summary>
		/// Cache of RepositoryXSD objects keyed by cluster name. Every entry is held weakly, and a
		/// fixed ring of slots keeps the most recently promoted entries strong, replacing the
		/// oldest pin in turn.
		/// </summary>
		private class XSDCache
		{
			private RepositoryXSDRef[] m_strongRefs;
			/// <summary>
			/// Slot to overwrite next. It cycles through 0 to m_strongRefs.Length - 1.
			/// </summary>
			private int  nextIndex;
			private IDictionary m_cache = new Hashtable();

			public XSDCache(int maxStrongRefs)
			{
				this.m_strongRefs = new RepositoryXSDRef[maxStrongRefs];
			}

			public int MaxStrongRefs
			{
				get {return m_strongRefs.Length;}
			}

			public RepositoryXSD GetXSD(EnterpriseSession entSession, InfoStore infoStore)
			{
				String clusterName = entSession.ClusterName;
				lock (m_cache)
				{
					RepositoryXSD repoXSD = null;

					RepositoryXSDRef repoXSDRef = (RepositoryXSDRef)m_cache[clusterName];
					if (repoXSDRef != null) repoXSD = (RepositoryXSD)repoXSDRef.Target;
					// A missing entry and an entry whose target was collected both lead to a new
					// query. The new wrapper replaces the old one in the map.
					if (repoXSD == null)
					{
						repoXSD    = new RepositoryXSD(infoStore);
						repoXSDRef = new RepositoryXSDRef(repoXSD);
						m_cache[clusterName] = repoXSDRef;
					}

					// Only a weak entry takes a slot. With two slots, requesting A, B, then C
					// demotes A and puts C in slot 0. Requesting B again changes nothing because B
					// is still strong.
					if (!repoXSDRef.IsStrong)
					{
						repoXSDRef.PromoteToStrong();
						if (m_strongRefs[nextIndex] != null) m_strongRefs[nextIndex].DemoteToWeak();
						m_strongRefs[nextIndex] = repoXSDRef;
						// Increments first and then wraps, so with two slots the index goes 0→1→0.
						nextIndex = ++nextIndex % m_strongRefs.Length;
					}
					return repoXSD;
				}
			}

			public void Clear()
			{
				lock (m_cache)
				{
					// Slots are cleared without demoting, but the wrappers also leave the map, so
					// nothing reaches them afterwards.
					for (int i=0; i < m_strongRefs.Length; i++) m_strongRefs[i] = null;
					m_cache.Clear();
				}
			}

			/// <summary>
			/// Pairs a WeakReference with an optional strong field. While m_strongRef is set, the
			/// target can't be collected.
			/// </summary>
			private class RepositoryXSDRef
			{
				private WeakReference m_weakRef;
				private RepositoryXSD m_strongRef;
				private bool m_isStrong;

				public RepositoryXSDRef(RepositoryXSD repoXSD)
				{
					// A short weak reference, cleared as soon as the target becomes unreachable.
					m_weakRef = new WeakReference(repoXSD, false);
				}

				public void PromoteToStrong()
				{
					// The target is read from the weak reference. GetXSD calls this while its
					// local variable still holds the repository, so the target is not null here.
					this.m_strongRef = (RepositoryXSD)m_weakRef.Target;
					this.m_isStrong = true;
				}

				public void DemoteToWeak()
				{
					this.m_strongRef = null;
					this.m_isStrong = false;
				}

				public bool IsStrong
				{
					get {return m_isStrong;}
				}

				public RepositoryXSD Target
				{
					get 
					{
						return (RepositoryXSD)m_weakRef.Target;
					}
					set
					{
						m_weakRef.Target = value;
						if (IsStrong) m_strongRef = value;
					}
				}
			}
		}
	}
}
