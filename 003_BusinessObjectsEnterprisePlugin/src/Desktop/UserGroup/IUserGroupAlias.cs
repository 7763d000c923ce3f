namespace BusinessObjects.Enterprise.Plugin.Desktop.UserGroup {

	/// <summary>
	/// Encapsulates the information of a UserGroupAlias
	/// </summary>
	[Schema(DestinationObject=SchemaDestination.MULTIPLE)]
	public interface IUserGroupAlias {
				
		/// <summary>
		/// Gets the type of group alias.
		/// </summary>
		[Schema(Hidden=true)]
		int Type { get; }

		/// <summary>
		/// Gets the authentication name of group alias
		/// </summary>
		[Schema(Hidden=true)]
		string Authentication { get; }

		/// <summary>
		/// Gets / Sets the value that determines whether the referenced group alias is visible in Crystal Enterprise.
		/// </summary>
		bool Disabled { get; set; }

		/// <summary>
		/// Gets the User Group Alias ID.
		/// </summary>
		string ID { get; }

		/// <summary>
		/// Gets the user group alias name.
		/// </summary>
		string Name { get; }
	}
}
