// Stand-in for the platform SDK's desktop plug-in of users (CrystalDecisions.Enterprise.Desktop.User) and for the
// password expiry that the logged-on user's UserInfo reports.
using System;
using System.Runtime.InteropServices;
using Cms;

namespace CrystalDecisions.Enterprise.Desktop
{
    /// <summary>an object of kind User, as InfoStore.Query hands it out</summary>
    [InfoObjectKind( "User" )]
    public partial class User : InfoObject
    {
        internal User( CmsBag record, InfoObjects owner ) : base( record, owner ) { }

        public string EmailAddress { get { return (string)CmsServer.Instance.Get( ID )["SI_EMAIL_ADDRESS"]; } }

        /// <summary>changes the user's password; the old one must be the stored one</summary>
        public void ChangePassword( string oldPassword, string newPassword )
        {
            if ( !CmsServer.Instance.ChangePassword( ID, oldPassword, newPassword ) )
                throw new COMException( "The old password is not valid.", unchecked( (int)0x80042a03 ) );
        }
    }
}

namespace CrystalDecisions.Enterprise
{
    public partial class UserInfo
    {
        /// <summary>days until the password expires (SI_PASSWORD_EXPIRY of the user, a date): 0 once past, -1 for never</summary>
        public int PasswordExpiry
        {
            get
            {
                object expiry = CmsServer.Instance.Get( UserId )["SI_PASSWORD_EXPIRY"];
                if ( !( expiry is DateTime ) )
                    return -1;
                return Math.Max( 0, (int)Math.Ceiling( ( (DateTime)expiry - DateTime.UtcNow ).TotalDays ) );
            }
        }
    }
}
