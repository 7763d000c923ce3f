/*
 * Describes a custom role as a set of role rights plus a Set of intended plugins. IRoleRights is
 * an ISDKSet: a right is added by id, type and granted flag, but removed by id and type alone,
 * with a bool result.
 */
using System;
using BusinessObjects.Enterprise.Lib.Contracts.Type;
using BusinessObjects.Enterprise.Lib.Collections;
using BusinessObjects.Enterprise.Properties;
using BusinessObjects.Enterprise.Framework;
using BusinessObjects.Enterprise.Framework.Internal;
using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.Lib.Utils;
using BusinessObjects.Enterprise.Plugin.Desktop.Server;
using BusinessObjects.Enterprise.Platform.Exceptions;

namespace BusinessObjects.Enterprise.Plugin.Desktop.CustomRole
{
	public interface ICustomRole
	{
		IRoleRights RoleRights {get;}
		Set IntendedPlugins {get;}
	}


	public interface IRoleRight 
	{  
		bool Granted {get;}
		long Type {get;}
		long Id {get;}
	}

	public interface IRoleRights : ISDKSet 
	{ 
		IRoleRight AddRoleRight(long id, long type, bool granted);
		bool RemoveRoleRight(long id, long type);
	}  
}
