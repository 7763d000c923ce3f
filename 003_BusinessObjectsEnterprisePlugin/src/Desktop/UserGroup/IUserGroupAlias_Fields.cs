namespace BusinessObjects.Enterprise.Plugin.Desktop.UserGroup {

	/// <summary>
	/// Values of the type of a user group alias.
	/// </summary>
	public struct IUserGroupAlias_Fields {
		/// <summary>
		/// Values returned by the Type getter of a group alias.
		/// </summary>
		public static readonly int ENTERPRISE = 0;
		public static readonly int THIRD_PARTY = 1;
	}
}
