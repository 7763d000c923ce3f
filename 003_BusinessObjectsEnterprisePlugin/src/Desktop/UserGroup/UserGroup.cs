/*
 * Describes a user group by its subgroups, users, parent groups and aliases, each fetched through
 * a getter method. An alias is added either by name alone or by name plus an existing ID, and the
 * obsolete add has the same signature as addNew.
 */
using System;
using BusinessObjects.Enterprise.Lib.Collections;
using BusinessObjects.Enterprise.Properties;
namespace BusinessObjects.Enterprise.Plugin.Desktop.UserGroup
{
	public interface IUserGroupAlias 
	{ 
		String ID{get;}
		String Name{get;}
		String Authentication{get;}
		int Type{get;}
		bool Disabled{get;set;}
	} 

	public interface IUserGroupAliases : ISDKSet 
	{ 
		[Obsolete("This method has been deprecated; use \"addNew\" instead.")]
		IUserGroupAlias add(String aliasName, bool disabled);
		IUserGroupAlias addNew(String aliasName, bool disabled);
		IUserGroupAlias addExisting(String aliasName, String aliasId, bool disabled);
	} 

	public interface IUserGroup 
	{
		Set getSubGroups();	
		Set getUsers();	
		Set getParentGroups();	
		IUserGroupAliases getAliases();	
	} 
}
