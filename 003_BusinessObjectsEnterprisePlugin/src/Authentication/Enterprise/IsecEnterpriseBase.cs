namespace BusinessObjects.Enterprise.Plugin.Authentication.Enterprise
{
	/// <summary>
	/// The base interface for secEnterprise plugin implementation.
	/// </summary>
	public interface IsecEnterpriseBase
	{
	    /// <summary>
		/// Integer value representing the maximum password age.
		/// </summary>
		/// <seealso cref="PasswordAgeEnforced"/>
		/// <seealso cref="MaxPasswordAgeEnforced"/>
		int MaxPasswordAge{get; set;}
		/// <summary>
		/// Checks to see if the max password enforced is switched.
		/// </summary>
		/// <seealso cref="MaxPasswordAge"/>
		/// <seealso cref="MaxPasswordAgeEnforced"/>
		bool PasswordAgeEnforced{get;}
		/// <summary>
		/// Determines if the maximum password age is enforced.
		/// </summary>
		/// <seealso cref="PasswordAgeEnforced"/>
		/// <seealso cref="MaxPasswordAge"/>
		bool MaxPasswordAgeEnforced{set;}
		/// <summary>
		/// Integer value of minimum password length required.
		/// </summary>
		/// <seealso cref="MinPasswordLength"/>
		int MinPasswordLength{get; set;}
		/// <summary>
		/// Checks to see if the minimum password length enforced is switched.
		/// </summary>
		/// <seealso cref="MinPasswordLength"/>
		bool MinPasswordLengthEnforced{get; set;}
		/// <summary>
		/// Integer value of passwords which cannot repeat.
		/// </summary>
		/// <seealso cref="UnableToRepeatNPasswords"/>
		int UnableToRepeatNPasswords{get;set;}
		/// <summary>
		/// Checks to see if the passwords that cannot repeat enforced is switched.
		/// </summary>
		/// <seealso cref="UnableToRepeatNPasswords"/>
		bool UnableToRepeatNPasswordsEnforced{get;set;}
		/// <summary>
		/// Integer value of the account reenable time.
		/// </summary>
		/// <seealso cref="ReenableAccountTime"/>
		int ReenableAccountTime{get; set;}
		/// <summary>
		/// Checks to see if the account reenable time is enforced.
		/// </summary>
		/// <seealso cref="ReenableAccountTime"/>
		bool ReenableAccountTimeEnforced{get; set;}
		/// <summary>
		/// Integer value of minimum time between password changes.
		/// </summary>
		/// <seealso cref="MinTimeBetweenPasswordChanges"/>
		int MinTimeBetweenPasswordChanges{get; set;}
		/// <summary>
		/// Checks to see if account disabled after successive failed logins.
		/// </summary>
		/// <seealso cref="MaxNumberOfAttempts"/>
		/// <seealso cref="ResetLogonAttemptCount"/>
		bool AccountDisabledAfterNFailedLogins{get; set;}
		/// <summary>
		/// Integer value representing the maximum number of logon attempts.
		/// </summary>
		/// <seealso cref="AccountDisabledAfterNFailedLogins"/>
		/// <seealso cref="ResetLogonAttemptCount"/>
		int MaxNumberOfAttempts{get; set;}
		/// <summary>
		/// Integer value to set the reset logon count.
		/// </summary>
		/// <seealso cref="AccountDisabledAfterNFailedLogins"/>
		/// <seealso cref="MaxNumberOfAttempts"/>
		int ResetLogonAttemptCount{get; set;}
		/// <summary>
		/// Checks to see if mixed case passwords enforced is switched.
		/// </summary>
		bool MixedCaseEnforced{get; set;}
		/// <summary>
		/// Determines if the secEnterprise supports Trusted Principal Login or not.
		/// </summary>
		bool TrustedAuthenticationEnabled{get;set;}
		/// <summary>
		/// Write-Only property to set the shared secret for trusted logins.
		/// </summary>
		string SharedSecret{set;}
		/// <summary>
		/// Checks to see if the shared secet is set.
		/// </summary>
		bool SharedSecretNotEmpty{get;}
		/// <summary>
		/// An integer value to control how long the Trusted Principal Token will be valid for.
		/// </summary>
		int TrustedPrincipalValidTime{get;set;}
	}
}
