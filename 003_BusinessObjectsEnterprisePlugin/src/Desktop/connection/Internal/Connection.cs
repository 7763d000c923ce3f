/*
 * Presents a logged-on session as a read-only info object, with each accessor reading one property
 * of the object, plus the factory that creates it. ApsName returns the same value as CMSName.
 * Initialize runs the base setup, then flags the object as system info and sets a fixed parent id.
 */
using System;
using PropertyIds = BusinessObjects.Enterprise.Properties.Internal.PropertyIds;
using Property = BusinessObjects.Enterprise.Lib.Properties.Property;

using BusinessObjects.Enterprise.Plugins.Common.Internal;

namespace BusinessObjects.Enterprise.Plugin.Desktop.connection.Internal
{
	internal sealed class Connection : BusinessObjects.Enterprise.Infostore.Internal.InfoObject, IConnection
	{
		public string UserAlias
		{
			get
			{
				Property p = (Property) getProperty(PropertyIds.LOGON_ALIAS);
				return p.String;
			}
		}

		public string UserID
		{
			get
			{
				Property p = (Property) getProperty(PropertyIds.USERID);
				return p.String;
			}
		}

		public string CMSName
		{
			get
			{
				Property p = (Property) getProperty(PropertyIds.SI_APSNAME);
				return p.String;
			}
		}

        /// <summary>
        /// Alias of CMSName, so both read SI_APSNAME.
        /// </summary>
        public string ApsName
        {
            get
            {
                return CMSName;
            }
        }

		public DateTime LastAccess
		{
			get
			{
				Property p = (Property) getProperty(PropertyIds.LAST_ACCESS);
				return p.Date;
			}
		}

		public DateTime LastLogon
		{
			get
			{
				Property p = (Property) getProperty(PropertyIds.LASTLOGONTIME);
				return p.Date;
			}
		}

		public int FailedLogonCount
		{
			get
			{
				Property p = (Property) getProperty(PropertyIds.FAILEDLOGONCOUNT);
				return p.Int;
			}
		}

		public string AuthenticationMethod
		{
			get
			{
				Property p = (Property) getProperty(PropertyIds.SI_AUTHEN_METHOD);
				return p.String;
			}
		}

		internal Connection() : base()
		{
		}

		public override void Initialize(BusinessObjects.Enterprise.Security.Internal.ISecuritySession session, BusinessObjects.Enterprise.Infostore.IInfoObjects collection, BusinessObjects.Enterprise.OcaFramework.Oca.InfoStore.ObjectID_Ex id, short type)
		{
			// The base setup comes first, so the two values set after it override anything it
			// stored for those ids.
			base.Initialize(session, collection, id, type);
		   
			setProp(PropertyIds.SI_SYSTEM_INFO, (object)true);
			setProp(PropertyIds.SI_PARENTID, (object)41);
		}
	}

	internal sealed class ConnectionFactory : IPluginFactory
	{
		public ConnectionFactory()
		{
		}

		public object makePlugin(string category)
		{
			// Any category other than "desktop" throws PluginNotFoundException with a name built
			// from the category.
			if (category == "desktop")
				return new Connection();
			else
				throw new BusinessObjects.Enterprise.Exception.SDKException.PluginNotFoundException("CrystalEnterprise.Connection." + category);
		}
	}
}
