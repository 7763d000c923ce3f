using System;
using BusinessObjects.Enterprise.Lib.Collections;
using BusinessObjects.Enterprise.Properties;

namespace BusinessObjects.Enterprise.Plugin.Desktop.User
{
	/// <summary>
	/// This is a enumerator which allows you to select connection type for a user.
	/// </summary>
	/// <seealso cref="BusinessObjects.Enterprise.Plugin.Desktop.Server.IServer.FriendlyName"/>
	/// <seealso cref="BusinessObjects.Enterprise.Plugin.Desktop.Server.IServer.ManageOperation"/>
	/// <seealso cref="BusinessObjects.Enterprise.Plugin.Admin.AuditAdmin.IAuditAdmin.AuditOption"/>
	/// <seealso cref="BusinessObjects.Enterprise.Plugin.Desktop.UserGroup.IUserGroup.getUsers"/>
	/// <seealso cref="IUser.Connection"/>
	public enum Connection 
	{
		/// <summary>
		/// specify login as named user connection
		/// </summary>
		Named = 0,
		/// <summary>
		/// specify login as concurrent user connection
		/// </summary>
		Concurrent = 1,
	}

	/// <summary>
	/// The alias ID and Name are read-only; of the alias properties, only Disabled can be changed.
	/// </summary>
	public interface IUserAlias 
	{ 
		String ID{get;}
		String Name{get;}
		String Authentication{get;}
		int Type{get;}
		bool Disabled{get;set;}
	} 

	public interface IUserAliases : ISDKSet
	{
		/// <summary>
		/// Deprecated in favour of addExisting, which takes the same arguments.
		/// </summary>
		[Obsolete("This method has been deprecated; use \"addExisting\" instead.")]
		IUserAlias add(String aliasName, String aliasId, bool disabled);
		/// <summary>
		/// addNew takes no alias ID, whereas addExisting binds to the aliasId given.
		/// </summary>
		IUserAlias addNew(String aliasName, bool disabled);	
		IUserAlias addExisting(String aliasName, String aliasId, bool disabled);
	} 

	public interface IUser 
	{
		String FullName{get; set;}
		bool PasswordExpiryAllowed {get; set;}
		bool PasswordToChangeAtNextLogon {get; set;}
		bool PasswordChangeAllowed {get; set;}
		/// <summary>
		/// Connection takes the Named (0) or Concurrent (1) value of the enum above; 0 is the
		/// default.
		/// </summary>
		Connection Connection {get; set;}
		String NewPassword {get; set;}
		String EmailAddress {get; set;}
		IUserAliases Aliases{ get;}
		Set Groups{get;}
		void ChangePassword(String oldPassword, String newPassword);
		void SetProfileString(String name, String value);
		String GetProfileString(String name);
	}
}
