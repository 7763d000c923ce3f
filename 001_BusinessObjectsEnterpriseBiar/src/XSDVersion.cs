/*
 * Immutable major.minor schema version, each part held in one byte. Equality compares both parts.
 * Hashing and ordering use the explicit int conversion major * 256 + minor, so 2.3 becomes 515 and
 * sorts after 2.0 (512) and before 3.0 (768). This ordering is what lets PluginXSD sort its
 * versions with Array.Sort.
 */
using System;

namespace BusinessObjects.Enterprise.Biar
{
	public class XSDVersion : IComparable
	{
		public const byte JUPITER_MAJOR_VERSION  = 1;
		public const byte CALLISTO_MAJOR_VERSION = 2;
		public const byte TITAN_MAJOR_VERSION    = 3;
		public const byte CURRENT_MAJOR_VERSION  = TITAN_MAJOR_VERSION;

		public static readonly XSDVersion JUPITER_XSD_VERSION  = new XSDVersion(1,0);
		public static readonly XSDVersion CALLISTO_XSD_VERSION = new XSDVersion(2,0);

		//------------------------------------------------------------------------------------------------

		private byte m_major;
		private byte m_minor;

		//------------------------------------------------------------------------------------------------

		public XSDVersion(int major, int minor) : this((byte)major, (byte)minor)
		{
			// The chained byte constructor runs first on truncated values. This check then rejects
			// anything above 255, so 256.0 throws instead of becoming 0.0.
			if (major > 255 || minor > 255)
			{
				throw new ArgumentException("Version number " + major + '.' + minor + " is too large.");
			}
		}

		public XSDVersion(byte major, byte minor)
		{
			if (major < 0 || minor < 0) throw new ArgumentException("Version numbers must be non-negative.");
			this.m_major = major;
			this.m_minor = minor;
		}

		public byte Major
		{
			get {return this.m_major;}
		}

		public byte Minor
		{
			get {return this.m_minor;}
		}

		//------------------------------------------------------------------------------------------------

		public override bool Equals(object obj)
		{
			if (!(obj is XSDVersion)) return false;
			XSDVersion ver = (XSDVersion)obj;
			return (ver.m_major == this.m_major && ver.m_minor == this.m_minor);
		}

		public override int GetHashCode()
		{
			return (int)this;
		}

		public override string ToString()
		{
			return String.Format("{0}.{1}", this.m_major, this.m_minor);
		}

		public int CompareTo(Object obj)
		{
			// Both values are at most 65535, so the subtraction cannot overflow. Comparing with an
			// object of another type throws InvalidCastException.
			return (int)this - (int)(XSDVersion)obj;
		}

		//------------------------------------------------------------------------------------------------

		public static explicit operator int(XSDVersion ver)
		{
			return (ver.m_major << 8) + ver.m_minor;
		}
	}
}
