/*
 * Keeps a stack of frames mapping plugin kinds and namespace prefixes to XSD files, so a nested
 * scope can add or rebind prefixes and drop them again with Pop. Lookups start at the top frame
 * and fall through to lower ones; new XSDs come from the XSDManager and are recorded in the top
 * frame. Every inserted XSD must share the major version of the first, and inserting the
 * InfoObject XSD computes three compatibility flags.
 */
using System;
using System.Collections;

namespace BusinessObjects.Enterprise.Biar {

	internal class DefinitionSpace {

        private XSDManager m_manager;
		/// <summary>
		/// Zero until the first XSD is inserted in any frame; kept on the space, not the frame, so
		/// Pop never resets it.
		/// </summary>
		private int m_majorVersion;
		private DefinitionFrame m_topFrame;
		/// <summary>
		/// Set by MakeCompatabilityChecks each time an InfoObject XSD is inserted; like the
		/// version, not restored by Pop.
		/// </summary>
		private bool m_isPrincipal0Exposed;
		private bool m_isCustomDateComplexType;
		private bool m_isRightIDInteger;

		public DefinitionSpace(XSDManager manager) {
			// The first frame has no Next; Pop never removes it, so the stack is never empty.
			m_topFrame = new DefinitionFrame(this, null);
			m_manager = manager;
		}


		public XSDManager Manager {
			get {
				return m_manager;
			}
		}

		public void Push() {
			m_topFrame = new DefinitionFrame(this, m_topFrame);
		}

		/// <summary>
		/// Returns false and changes nothing when only the base frame is left.
		/// </summary>
		public bool Pop() {
			if (m_topFrame.Next == null) {
				return false;
			}
			m_topFrame = m_topFrame.Next;
			return true;
		}

		/// <summary>
		/// Only XSDs given a prefix in the top frame; those visible only from lower frames are not
		/// included.
		/// </summary>
		public ICollection TopXSDs {
			get {
				return m_topFrame.XSDSet;
			}
		}

		public XSDFile AddPluginXSD(PluginNameSpaceURI uri, string prefix) {
			return AddPluginXSD(uri.PluginKind, uri.PluginVersion, prefix);
		}

		/// <summary>
		/// If no frame knows the kind, the manager supplies the XSD and the top frame records it.
		/// Otherwise the version must match the loaded one, and a requested prefix that differs is
		/// bound too in the top frame, which throws if that prefix is already bound there.
		/// </summary>
		public XSDFile AddPluginXSD(string kind, XSDVersion ver, string prefix) {
			XSDFile xsdFile = GetPluginXSD(kind);
			if (xsdFile == null) {
				xsdFile = m_manager.GetPluginXSD(kind, ver);
				m_topFrame.InsertPluginXSD(xsdFile, prefix);
			}
			else {
				CheckVersion(xsdFile, ver);
				if (prefix != null && !prefix.Equals(GetPrefixForXSD(xsdFile))) {
					m_topFrame.AssignPrefix(xsdFile, prefix);
				}
			}
			return xsdFile;
		}
    
		public XSDFile EnsurePluginXSD(string kind, XSDVersion ver) {
			XSDFile xsdFile = GetPluginXSD(kind);
			if (xsdFile == null) {
				xsdFile = m_manager.GetPluginXSD(kind, ver);
				m_topFrame.InsertPluginXSD(xsdFile, null);
			}
			else {
				CheckVersion(xsdFile, ver);
			}
			return xsdFile;
		}
    
		public string EnsurePluginXSD(XSDFile xsdFile) {
			XSDFile pxsd = GetPluginXSD(xsdFile.Kind);
			if (pxsd != null) {
				CheckVersion(pxsd, xsdFile.Version);
				return GetPrefixForXSD(pxsd);
			}
			else {
				return m_topFrame.InsertPluginXSD(xsdFile, null);
			}
		}
    
		public XSDFile GetPluginXSD(string kind) {
			return m_topFrame.GetPluginXSD(kind);
		}

		public XSDFile GetXSDForPrefix(string prefix) {
			return m_topFrame.GetXSDForPrefix(prefix);
		}

		public string GetPrefixForXSD(XSDFile xsdFile) {
			return m_topFrame.GetPrefixForXSD(xsdFile);
		}

		/// <summary>
		/// Splits the name into prefix and local name; null when the prefix maps to no XSD in any
		/// frame, otherwise whatever that XSD's lookup returns for the local name.
		/// </summary>
		public XSDType FindType(string typeName) {
			QualifiedName qname = new QualifiedName(typeName);
			XSDFile xf = GetXSDForPrefix(qname.Prefix);
			if (xf == null) {
				return null;
			}
			return xf.LookupTypeInfo(qname.LocalName);
		}

		public XSDType GetType(string typeName) {
			XSDType xt = FindType(typeName);
			if (xt == null) {
				throw new XSDException.MissingTypeInfoException(typeName);
			}
			return xt;
		}
    
		public string GetEnumItemName(string enumName, int itemValue) {
			XSDType xt = FindType(enumName);
			if (xt == null || !xt.IsEnumeration) {
				throw new XSDException.InvalidEnumItemException(enumName, itemValue.ToString());
			}
			return xt.GetEnumItemName(itemValue);
		}

		public int GetEnumItemValue(string enumName, string itemName) {
			XSDType xt = FindType(enumName);
			if (xt == null || !xt.IsEnumeration) {
				throw new XSDException.InvalidEnumItemException(enumName, itemName);
			}
			return xt.GetEnumItemValue(itemName);
		}

		/// <summary>
		/// A null kind means the InfoObject XSD and its SystemRightEnum type; kind K means
		/// K_RightEnum in K's XSD, both qualified with the prefix that XSD has here.
		/// </summary>
		public string GetRightEnumName(string kind) {
			string name;
			if (kind == null) {
				kind = Constants.Element.INFOOBJECT;
				name = Constants.Type.SYSTEM_RIGHTENUM;
			}
			else {
				name = kind + Constants.Type.RIGHTENUM_SUFFIX;
			}
			return QualifiedName.ToString(GetPrefixForXSD(GetPluginXSD(kind)), name);
		}
    
		/// <summary>
		/// This and the next two properties throw XSDNotFoundException, carrying the major version,
		/// until an InfoObject XSD is visible, because only its insertion sets the flags.
		/// </summary>
		public bool IsPrincipal0Exposed {
			get {
                        if (GetPluginXSD(Constants.Element.INFOOBJECT) == null) {
                            throw new XSDException.XSDNotFoundException(
				      Constants.Element.INFOOBJECT, m_majorVersion.ToString());
                        }
                        return m_isPrincipal0Exposed;
			}
		}

		public bool IsCustomDateComplexType {
			get {
                        if (GetPluginXSD(Constants.Element.INFOOBJECT) == null) {
	                          throw new XSDException.XSDNotFoundException(
				      Constants.Element.INFOOBJECT, m_majorVersion.ToString());
                        }
                        return m_isCustomDateComplexType;
			}
		}

		public bool IsRightIDInteger {
			get {
                        if (GetPluginXSD(Constants.Element.INFOOBJECT) == null) {
	                          throw new XSDException.XSDNotFoundException(
				      Constants.Element.INFOOBJECT, m_majorVersion.ToString());
                        }
                        return m_isRightIDInteger;
			}
		}
    
    

		private void CheckVersion(XSDFile existing, XSDVersion ver) {
			if (!existing.Version.Equals(ver)) {
				throw new XSDException.XSDVersionConflict(existing.Kind,
				  ver.ToString(), "Conflicts with version " +  existing.Version + " which has already been added.");
			}
		}
    
		/// <summary>
		/// Needs ioPrefix already bound, since every lookup goes through it; a missing type throws
		/// MissingTypeInfoException. Principal 0 counts as exposed when SecurityInfo derives from
		/// the complex collection type; Right's ID child, spelled Id below the TITAN major version,
		/// decides whether right ids are integers; a container Date in CustomProperties makes
		/// custom dates complex.
		/// </summary>
		private void MakeCompatabilityChecks(string ioPrefix) {
			m_isPrincipal0Exposed = GetType(QualifiedName.ToString(ioPrefix, Constants.Type.SECURITY_INFO)).
					BaseType.ID == XSDType.COMPLEX_COLLECTION_ID;

			XSDType rightType = GetType(QualifiedName.ToString(
				ioPrefix, Constants.Type.SECURITY_INFO)).
					GetDeclaredElement(Constants.Element.PRINCIPAL).Type.GetDeclaredElement(Constants.Element.RIGHTS).
					Type.GetDeclaredElement(Constants.Element.RIGHT).Type;
			if (rightType.DeclaringXSD.Version.Major < XSDVersion.TITAN_MAJOR_VERSION) {
                   rightType = rightType.GetDeclaredElement(Constants.Element.RIGHT_ID_PRETITAN).Type;
			} else {
				rightType = rightType.GetDeclaredElement(Constants.Element.RIGHT_ID).Type;
			}
			m_isRightIDInteger = rightType.ID == XSDType.INTEGER_PROPERTY_ID;
    
			m_isCustomDateComplexType = GetType(QualifiedName.ToString(
				ioPrefix, Constants.Element.CUSTOM_PROPERTIES)).GetDeclaredElement(
				Constants.Element.DATE).Type.IsContainer;
		}


        private class DefinitionFrame {

            public DefinitionFrame(DefinitionSpace outer, DefinitionFrame next) {
				m_outer = outer;
				m_next = next;
				m_xsdToPrefix = new Hashtable();
				m_prefixToXSD = new Hashtable();
                // Kinds match regardless of case; prefixes and XSD keys use the default
                // comparison.
                m_kindToXSD = new Hashtable(
                        new CaseInsensitiveHashCodeProvider(), 
                        new CaseInsensitiveComparer());
            }

            public DefinitionFrame Next {
                get {
                    return m_next;
                }
            }

            public XSDFile GetPluginXSD(string kind) {
                XSDFile xsdFile = (XSDFile) m_kindToXSD[kind];
                if (m_next != null && xsdFile == null) {
                    xsdFile = m_next.GetPluginXSD(kind);
                }
                return xsdFile;
            }

			/// <summary>
			/// A prefix inherited from a lower frame is returned only if this frame has not bound
			/// that same prefix to another XSD; if it has, the XSD is shadowed and null comes back.
			/// </summary>
			public string GetPrefixForXSD(XSDFile xsdFile) {
				string prefix = (string)m_xsdToPrefix[xsdFile];
				if (m_next != null && prefix == null) {
					prefix = m_next.GetPrefixForXSD(xsdFile);
					if (prefix != null) {
						XSDFile xf = (XSDFile)m_prefixToXSD[prefix];
						if (xf != null && xf != xsdFile) {
							return null;
						}
					}
				}
				return prefix;
			}

            public XSDFile GetXSDForPrefix(string prefix) {
                XSDFile xsdFile = (XSDFile) m_prefixToXSD[prefix];
                if (m_next != null && xsdFile == null) {
                    xsdFile = m_next.GetXSDForPrefix(prefix);
                }
                return xsdFile;
            }
            
			public ICollection XSDSet {
				get {
					return m_xsdToPrefix.Keys;
				}
			}
            
            public string InsertPluginXSD(XSDFile xsdFile, string prefix) {
				string kind = xsdFile.Kind;
				XSDVersion version = xsdFile.Version;
				if (m_outer.m_majorVersion == 0) {
					m_outer.m_majorVersion = version.Major;
				}
				else if (version.Major != m_outer.m_majorVersion) {
					throw new XSDException.XSDVersionConflict(kind,
					  version.ToString(), "Major version does not match that of previously loaded XSDs.");
				}
                m_kindToXSD[kind] = xsdFile;
                // The prefix must be bound before the checks below, as they find SecurityInfo and
                // CustomProperties through it.
                prefix = AssignPrefix(xsdFile, prefix);
                if (string.Compare(Constants.Element.INFOOBJECT, kind, true) == 0) {
                    m_outer.MakeCompatabilityChecks(prefix);
                }
                return prefix;
            }

			public string AssignPrefix(XSDFile xsdFile, string prefix) {
				if (prefix == null) {
					prefix = xsdFile.PreferredPrefix;
					// Tries the preferred prefix, then it with 0, 1, 2 appended until no frame
					// maps it; for example, if p and p0 are taken, p1 is used.
					for (int i = 0; GetXSDForPrefix(prefix) != null; ++i) {
						prefix = xsdFile.PreferredPrefix + i.ToString();
					}
				}
				else if (m_prefixToXSD[prefix] != null) {
					throw new XSDException.DuplicateXSDPrefixException(prefix, xsdFile.NameSpace, GetXSDForPrefix(prefix).NameSpace);
				}
				m_prefixToXSD[prefix] = xsdFile;
				m_xsdToPrefix[xsdFile] = prefix;
				return prefix;
			}
            
            private DefinitionSpace m_outer;
            private IDictionary m_prefixToXSD;
            private IDictionary m_xsdToPrefix;
            private IDictionary m_kindToXSD;
            private DefinitionFrame m_next;

        }
    }
}
