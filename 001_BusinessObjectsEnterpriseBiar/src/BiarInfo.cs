/*
 * Holds a biar's version, parsed from the biarVersion line of version.info, or zero when the
 * archive has no such entry.
 */
using System;
using System.Collections;

namespace BusinessObjects.Enterprise.Biar
{
	public class BiarInfo
	{
		private long m_version;
		
		public BiarInfo()
		{
			m_version = 0;
		}

		public BiarInfo(Hashtable props) {
			m_version = long.Parse(props[BiarEngine.BIARVERSION_PROP].ToString());
		}
		

		public long Version {
			get {
				return m_version;
			}
		}
	}
}
