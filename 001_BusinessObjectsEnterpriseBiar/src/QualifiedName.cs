namespace BusinessObjects.Enterprise.Biar
{
    /// <summary>
    /// This class implements a name that has both a localname and
    /// a prefix, useful when creating XML elements with qualified
    /// names (prefixed names).
    /// </summary>
    public class QualifiedName {
        private string m_prefix;
        private string m_localName;
	
        /// <summary>
        /// Returns the fully qualified name of this element or attribute name. This is the string "prefix":"localName" if prefix.length()>0, localName otherwise.
        /// </summary>
        /// <param name="prefix"></param>
        /// <param name="localName"></param>
        /// <returns></returns>
        public static string ToString(string prefix, string localName) {
            // A null or empty prefix yields just the local name, so ("", "a") gives "a" and ("p",
            // "a") gives "p:a".
            if (prefix == null || prefix.Length==0) return localName;
            else return prefix + ':' + localName;
        }
		
        /// <summary>
        /// Initializes this object with the specified prefixed name string. Parsing for the prefix and the localname part.
        /// </summary>
        /// <param name="qName">The qualified name. May not be null, may also not be an empty string or a string 
        /// starting or ending with ":".</param>
        public QualifiedName(string qName) {
            // Only the first colon splits the name, so "a:b:c" gives prefix "a" and local name
            // "b:c".
            int colon = qName.IndexOf(':');
            if (colon<0) {
                // An unprefixed name gets an empty prefix, never null, so Equals can call
                // m_prefix.Equals safely for parsed names.
                this.m_prefix = "";
                this.m_localName = qName;
            }
            else
            {
                // A leading or trailing colon would leave an empty prefix or an empty local name,
                // so it is rejected.
                if (colon==0 || colon == qName.Length-1) throw new System.ArgumentException();
                this.m_prefix = qName.Substring(0,colon);
                this.m_localName = qName.Substring(colon+1);
            }
        }
		
        /// <summary>
        /// Initializes a qualified name with the specified prefix value and the specified
        /// localname value.
        /// </summary>
        /// <param name="prefix"></param>
        /// <param name="localName"></param>
        public QualifiedName(string prefix, string localName) {
            // Stored as given with no checks; a null prefix here makes Equals throw, even though
            // ToString treats it like an empty prefix.
            this.m_prefix = prefix;
            this.m_localName = localName;
        }
		
        /// <summary>
        /// The prefix of this name. Always non null, can be empty string.
        /// </summary>
        public string Prefix {
            get { return m_prefix; }
        }

        /// <summary>
        /// The local name part of this name. Never null and never an empty string.
        /// </summary>
        public string LocalName {
            get { return m_localName; }
        }

        /// <summary>
        /// Returns true if the specified object is a QualifiedName instance with the exact same
        /// two components (prefix and local name).
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public override bool Equals(object o) {
            // The exact type is compared, so a subclass instance never equals a QualifiedName.
            if (o==null || o.GetType() != typeof(QualifiedName)) return false; 
            else {
                QualifiedName n = (QualifiedName)o;
                return this.m_prefix.Equals(n.m_prefix) && this.m_localName.Equals(n.m_localName);
            }
        }

        public override int GetHashCode()
        {
            // The hash comes from the joined string, so prefix null and prefix "" hash alike,
            // consistent with ToString.
            return this.ToString().GetHashCode();
        }

        /// <summary>
        /// Returns this qualified name as a String in the form prefix":"localName if the length of prefix is greater than 0, else returns localName.
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            return ToString(m_prefix, m_localName);
        }
    }
}
