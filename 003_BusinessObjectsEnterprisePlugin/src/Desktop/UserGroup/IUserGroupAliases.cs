namespace BusinessObjects.Enterprise.Plugin.Desktop.UserGroup {

	/// <summary>
	/// Provides for management of user group alias objects in a user group.
	/// </summary>
	[Schema(ConcreteImplementation="UserGroupAliases")]
	public interface IUserGroupAliases {

		/// <summary>
		/// Adds a User Group Alias to the end of the collection.
		/// </summary>
		/// <param name="aliasName">The user group alias name to use for this alias.</param>
		/// <param name="disabled">The adminstrative availability.</param>
		/// <returns>Added new alias object, or null if the alias already exists.</returns>
		/// <exception cref="System.ArgumentException">Thrown when the supplied argument has an unexpected parm value.</exception>
        IUserGroupAlias add(string aliasName,  bool disabled);

		/// <summary>
		/// Adds a User Group Alias to the end of the collection.  If the alias already exists null
		/// is returned.
		/// </summary>
		/// <param name="aliasName">The name to use as the alias name in the user group alias.</param>
		/// <param name="disabled">The adminstrative availability.</param>
		/// <returns>Added new alias object.</returns>
		/// <exception cref="System.ArgumentException">Thrown when the supplied argument has an unexpected parm value.</exception>
		IUserGroupAlias addNew(string aliasName, bool disabled);

        /// <summary>
        /// Adds a User Group Alias to the end of the collection.
        /// </summary>
        /// <param name="aliasName">The user group alias name to use for this alias.</param>
        /// <param name="aliasId">The user group alias ID.</param>
        /// <param name="disabled">The administrative availability.</param>
        /// <returns>Added existing alias object, or null if the alias already exists.</returns>
        /// <exception cref="System.ArgumentException">Thrown when the supplied argument has an unexpected parm value.</exception>
        IUserGroupAlias addExisting(string aliasName, string aliasId, bool disabled);
    }
}
