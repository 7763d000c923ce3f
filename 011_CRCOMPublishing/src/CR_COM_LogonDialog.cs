/*
 * This COM entry point shows the logon dialog and repeats it until a login succeeds or the user
 * cancels. It returns the logged-in CR_COM_Session, or null on cancel, and writes the accepted
 * credentials to the ref parameters. After a successful login, the user name is added to the
 * remembered list under the current user's registry key, so LogonDialog offers it next time.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace CR_COM_Publishing
{
	/// <summary>
	/// Summary description for CR_COM_LogonDialog.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("CR_COM_Publishing.CR_COM_LogonDialog")]
	[Guid("064E56D8-74E9-4b98-AEC6-1DC775F4313E")]
	public class CR_COM_LogonDialog : CR_COM_Publishing.ICRLogonDialog
	{
		public object ShowDialog(string userName, string passWord, ref string outUserName, ref string outPassWord)
		{
            LogonDialog dlg = new LogonDialog();
            dlg.setUsername(userName);
            dlg.setPassword(passWord);
			// A failed login throws CRPublisherSessionException, which is shown in a message box
			// before the loop shows the dialog again.
			while (true)
			{
				try
				{
					try
					{
						if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
						{
							System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

							CR_COM_Session session = new CR_COM_Session();
							session.Login(dlg.getUsername(), dlg.getPassword());

                            outUserName = dlg.getUsername();
                            outPassWord = dlg.getPassword();
                            try
							{
								RegistryKey regKey = Registry.CurrentUser.CreateSubKey(LogonDialog.keyName);
								string usedUsername = dlg.usedUsernames;
								// Both sides are wrapped in semicolons so whole names match,
								// including the first one. With a list of "ab;cd;", typing "cd"
								// finds ";cd;" and appends nothing, while typing "c" finds no
								// match and gives "ab;cd;c;".
								if ((";" + dlg.usedUsernames).IndexOf(";" + dlg.getUsername() + ";") < 0)
								{
									usedUsername += dlg.getUsername() + ";";
								}
								if (usedUsername.Length > 0)
								{
									regKey.SetValue(LogonDialog.usedUsernameValueName, usedUsername);
								}
							}
							catch (Exception) {}
							
							return session;
						}
						else
						{
							return null;
						}
					}
					catch (CRPublisherSessionException exception)
					{
						System.Windows.Forms.MessageBox.Show(exception.Message, "CrystalReports.COM", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
					}
				}
				finally
				{
					// This runs on every pass, including the return paths, so the wait cursor set
					// after OK never outlasts the attempt.
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				}
			}
		}
	}
}
