namespace BusinessObjects.Enterprise.Providers{
    /// <summary>
    /// Enum that describes whether API called with Enterprise, WindowsNT or WinAD Account
    /// </summary>
    public enum AuthenticationType
    {
        /// <summary>
        /// Authenticates against SYVOTIX Security
        /// </summary>
        SecEnterprise,

        /// <summary>
        /// Authenticates against windows NT Security
        /// </summary>
        SecWindowsNT,

        /// <summary>
        /// Authenticates against windows Active Directory
        /// </summary>
        SecWinAD,

        /// <summary>
        /// Authenticates LDAP (Third Party)
        /// </summary>
        SecLdap
    }
}
