using System;

namespace BusinessObjects.Enterprise.Biar
{
    /// <summary>
    /// Used as filter to find the plugins available for serialzing, or deserializing a BIAR file.
    /// 
    /// A namespace URI for a plugin has the following format:
    /// http://enterprise.businessobjects.com/VERSION_MAJOR.VERSION_MINOR/PLUGIN_KIND
    /// 
    /// For backwards compatibility it can also appear as
    /// http://enterprise.businessobjects.com/PLUGIN_KIND
    /// which means it is an Jupiter(or Shark)-XSD-version namespace.
    /// </summary>
    public class PluginNameSpaceURI
    {
        public const string ROOT_NAMESPACE = "http://enterprise.businessobjects.com/";

        private string m_kind;
        private XSDVersion m_version;
        private string m_uri;

        /// <summary>
        /// Construct from uri. Will throw an exception if the
        /// uri is not a valid plug-in namespace uri.
        /// </summary>
        /// <param name="uri"></param>
        public PluginNameSpaceURI(string uri)
        {
            if (!IsPluginNamespaceURI(uri))
                throw new XSDException.NameSpaceURIFormatException(uri, "Not a plug-in namespace.");
            // The remainder after the root is split on '/', so the number of path segments picks
            // the format: one for the unversioned form, two for MAJOR.MINOR/KIND, four for the
            // dated form.
            string remainder = uri.Substring(ROOT_NAMESPACE.Length);
            string[] parms = remainder.Split(new char[] {'/'});
            // A URI equal to the root alone still lands here, leaving an empty kind.
            if (parms.Length==1)
            {
                // Case: http://enterprise.businessobjects.com/PLUGIN_KIND
                m_kind = parms[0];
                // An unversioned URI is read as the Jupiter XSD version, for backwards
                // compatibility.
                m_version = XSDVersion.JUPITER_XSD_VERSION;
            }
            else if (parms.Length==2)
            {
                // Case: http://enterprise.businessobjects.com/VERSION_MAJOR.VERSION_MINOR/PLUGIN_KIND
                int dot = parms[0].IndexOf('.');
                if (dot<0) throw new XSDException.NameSpaceURIFormatException(uri, "Expecting a dot separated version number as the first path component.");
                // The outer catch also traps FormatException from either Int32.Parse, so every
                // parse failure surfaces as NameSpaceURIFormatException.
                try
                {
                    int major = Int32.Parse(parms[0].Substring(0, dot));
                    // The minor part is everything after the first dot, so "3.1.2" fails to parse
                    // here rather than being truncated.
                    int minor = Int32.Parse(parms[0].Substring(dot+1));
                    try
                    {
                        // The XSDVersion constructor throws ArgumentException for out-of-range
                        // components; that is rewrapped with the URI for context.
                        m_version = new XSDVersion(major, minor);
                    }
                    catch (System.ArgumentException e)
                    {
                        throw new XSDException.NameSpaceURIFormatException(uri, "At least one version component is too large.", e);
                    }
                }
                catch (System.FormatException e)
                {
                    throw new XSDException.NameSpaceURIFormatException(uri, "Number format exception while parsing version from uri.", e);
                }
                m_kind = parms[1];
            }
            else if (parms.Length == 4)
            {
                // Case : http://enterprise.businessobjects.com/2006/3/1/PLUGIN_KIND
                try
                {
                    int year = Int32.Parse(parms[0]);
                    int month = Int32.Parse(parms[1]);
                    int day = Int32.Parse(parms[2]);
                    // Only the single date 2006/3/1 is accepted. Int32.Parse also takes "03" and
                    // "01", so the string that CreateURI emits parses back to the Callisto
                    // version.
                    if (year == 2006 && month == 3 && day == 1)
                    {
                        m_version = XSDVersion.CALLISTO_XSD_VERSION;
                    }
                    else
                    {
                        throw new XSDException.NameSpaceURIFormatException(uri, "Cannot process namespace uri, unexpected format.");
                    }
                    m_kind = parms[3];
                }
                catch (System.FormatException e)
                {
                    throw new XSDException.NameSpaceURIFormatException(uri, "Number format exception while parsing version from uri.", e);
                }
            }
            else
            {
                throw new XSDException.NameSpaceURIFormatException(uri, "Cannot process namespace uri, unexpected format.");
            }
            // The original string is kept as given, so ToString returns the input text rather than
            // a rebuilt URI.
            m_uri = uri;
        }

        /// <summary>
        /// Construct based on given version and kind.
        /// </summary>
        /// <param name="kind"></param>
        /// <param name="ver"></param>
        public PluginNameSpaceURI(string kind, XSDVersion ver)
        {
            // CreateURI throws ArgumentException for a version that has no URI form; in that case
            // the fields stay unset because construction fails.
            this.m_uri = CreateURI(kind, ver);
            this.m_kind = kind;
            this.m_version = ver;
        }

        /// <summary>
        /// The plugin kind that this uri filters, e.g.: "Query", "InfoObject".
        /// </summary>
        public string PluginKind
        {
            get { return m_kind; }
        }

        /// <summary>
        /// The XSD version for which a plugin has been registered.
        /// </summary>
        public XSDVersion PluginVersion
        {
            get { return m_version; }
        }

        /// <summary>
        /// Returns true if the uri is a plug-in filter uri.
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static bool IsPluginNamespaceURI(string uri)
        {
            return uri.StartsWith(ROOT_NAMESPACE);
        }

        /// <summary>
        /// Returns the URI string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return m_uri;
        }

        /// <summary>
        /// Returns wether the object is equal to this one. 
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public override bool Equals(object o)
        {
            PluginNameSpaceURI other = o as PluginNameSpaceURI;
            // The kind is compared case-insensitively, and GetHashCode hashes the kind the same
            // way, so Equal URIs share a hash code.
            return other != null && other.m_version == m_version && 0 == String.Compare(other.m_kind, m_kind, true);
        }

        public override int GetHashCode()
        {
            return m_kind == null ? 0 : StringComparer.CurrentCultureIgnoreCase.GetHashCode(m_kind);
        }

        /// <summary>
        /// Creates the uri for a plug-in kind and an XML version.
        /// </summary>
        /// <param name="kind"></param>
        /// <param name="ver"></param>
        /// <returns></returns>
        public static string CreateURI(string kind, XSDVersion ver)
        {
            if (ver.Equals(XSDVersion.JUPITER_XSD_VERSION))
            {
                return ROOT_NAMESPACE + kind;
            }
            else if (ver.Equals(XSDVersion.CALLISTO_XSD_VERSION))
            {
                // The dated form uses zero-padded "03/01", whereas the parser accepts either
                // padded or unpadded numbers.
                return "http://enterprise.businessobjects.com/2006/03/01/" + kind;
            }
            else if (ver.Major>= XSDVersion.TITAN_MAJOR_VERSION)
            {
                // For example, version 3.1 with kind "Query" gives ROOT_NAMESPACE + "3.1/Query".
                return ROOT_NAMESPACE + ver.Major + "." + ver.Minor + "/" + kind;
            }
            else
            {
                // Versions below major 3, other than the two named ones, have no URI
                // representation.
                throw new System.ArgumentException("Invalid XSD version: " + ver + '.');	
            }
        }
    }
}
