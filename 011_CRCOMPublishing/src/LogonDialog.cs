/*
 * Modal logon form that fills its user name combo box from a semicolon-separated list in the
 * current user's registry and centers itself over its owner window on load. On OK it captures the
 * typed credentials and the names shown in the list. CR_COM_LogonDialog presets and reads the
 * credentials through the get and set methods, then saves the list after a successful login.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace CR_COM_Publishing
{
	/// <summary>
	/// Dialog asking for the CrystalReports.com user name and password.
	/// </summary>
	public class LogonDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// This registry key is shared with CR_COM_Session, which reads the server address from it,
		/// and with CR_COM_LogonDialog, which saves the name list there.
		/// </summary>
		public static string keyName = "Software\\Business Objects\\Suite 14.0\\Components\\CRCOMLogonControl";
		/// <summary>
		/// The value holds names as "name;name;", with a separator after each one.
		/// </summary>
		public static string usedUsernameValueName = "UsedUsername";

		/// <summary>
		/// GetWindow command that asks for the window's owner.
		/// </summary>
		private const uint GW_OWNER = 4;

		private System.Windows.Forms.TextBox passwordBox;
		private System.Windows.Forms.Label usernameLabel;
		private System.Windows.Forms.Label passwordLabel;
		private System.Windows.Forms.Button loginButton;
		private System.Windows.Forms.Button cancelButton;
		private string username;
		private string password;
		private System.Windows.Forms.ComboBox comboBoxUsername;
		/// <summary>
		/// Rebuilt on each OK click from the combo box items only; CR_COM_LogonDialog adds the
		/// typed name.
		/// </summary>
		public string usedUsernames;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Explicit offsets give the four 32-bit ints the layout that GetWindowRect writes into.
		/// </summary>
		[StructLayout(LayoutKind.Explicit)]
		public struct Rect
		{
			[FieldOffset(0)]
			public int left;
			[FieldOffset(4)]
			public int top;
			[FieldOffset(8)]
			public int right;
			[FieldOffset(12)]
			public int bottom;
		}

		[DllImport("user32.dll", EntryPoint = "GetWindow")]
		public static extern IntPtr GetWindow(IntPtr handle, uint cmd);

		[DllImport("user32.dll", EntryPoint = "GetWindowRect")]
		public static extern bool GetWindowRect(IntPtr handle, ref Rect rc);

		public LogonDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.usernameLabel = new System.Windows.Forms.Label();
			this.passwordLabel = new System.Windows.Forms.Label();
			this.passwordBox = new System.Windows.Forms.TextBox();
			this.loginButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.comboBoxUsername = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// usernameLabel
			// 
			this.usernameLabel.Location = new System.Drawing.Point(24, 16);
			this.usernameLabel.Name = "usernameLabel";
			this.usernameLabel.Size = new System.Drawing.Size(72, 24);
			this.usernameLabel.TabIndex = 0;
			this.usernameLabel.Text = "User name: ";
			// 
			// passwordLabel
			// 
			this.passwordLabel.Location = new System.Drawing.Point(24, 48);
			this.passwordLabel.Name = "passwordLabel";
			this.passwordLabel.Size = new System.Drawing.Size(64, 24);
			this.passwordLabel.TabIndex = 0;
			this.passwordLabel.Text = "Password:";
			// 
			// passwordBox
			// 
			this.passwordBox.Location = new System.Drawing.Point(96, 48);
			this.passwordBox.Name = "passwordBox";
			this.passwordBox.PasswordChar = '*';
			this.passwordBox.Size = new System.Drawing.Size(192, 20);
			this.passwordBox.TabIndex = 2;
			this.passwordBox.Text = "";
			// 
			// loginButton
			// 
			this.loginButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.loginButton.Location = new System.Drawing.Point(56, 80);
			this.loginButton.Name = "loginButton";
			this.loginButton.Size = new System.Drawing.Size(80, 24);
			this.loginButton.TabIndex = 3;
			this.loginButton.Text = "OK";
			this.loginButton.Click += new System.EventHandler(this.loginButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(160, 80);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(80, 24);
			this.cancelButton.TabIndex = 4;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// comboBoxUsername
			// 
			this.comboBoxUsername.ItemHeight = 13;
			this.comboBoxUsername.Location = new System.Drawing.Point(96, 16);
			this.comboBoxUsername.Name = "comboBoxUsername";
			this.comboBoxUsername.Size = new System.Drawing.Size(192, 21);
			this.comboBoxUsername.TabIndex = 1;
			// 
			// LogonDialog
			// 
			this.AcceptButton = this.loginButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(312, 118);
			this.Controls.Add(this.comboBoxUsername);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.loginButton);
			this.Controls.Add(this.passwordBox);
			this.Controls.Add(this.usernameLabel);
			this.Controls.Add(this.passwordLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LogonDialog";
			this.Text = "Log On to CrystalReports.com";
			this.Load += new System.EventHandler(this.LogonDialog_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The OK button's DialogResult closes the form after this handler runs, so these fields
		/// are set before ShowDialog returns.
		/// </summary>
		private void loginButton_Click(object sender, System.EventArgs e)
		{
			username = comboBoxUsername.Text;
			password = passwordBox.Text;

			// Collect the user names shown in the list
			usedUsernames = "";
			for (int i = 0; i < comboBoxUsername.Items.Count; i++)
			{
				string item = (string)comboBoxUsername.Items[i];
				if (item.Length > 0)
				{
					usedUsernames += item + ";";
				}
			}
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			// Cleared so that getUsername and getPassword return null after a cancel.
			username = null;
			password = null;
		}

		public string getUsername()
		{
			return username;
		}

		public string getPassword()
		{
			return password;
		}

		public void setUsername(string username)
		{
			this.username = username;
		}

		public void setPassword(string password)
		{
			this.password = password;
		}

		private void LogonDialog_Load(object sender, System.EventArgs e)
		{
			// Center the dialog over its owner window
			IntPtr owner = GetWindow(this.Handle, GW_OWNER);
			Rect rc = new Rect();
			GetWindowRect(owner, ref rc);
			// For example, an owner spanning x 100 to 900 and a 320-wide dialog give 100 + 400 -
			// 160 = 340.
			int x = rc.left + (rc.right - rc.left) / 2 - this.Size.Width / 2;
			int y = rc.top + (rc.bottom - rc.top) / 2 - this.Size.Height / 2;
			this.SetDesktopLocation(x, y);

			// Values preset through setUsername and setPassword are shown in the fields; null
			// leaves a field as designed.
			if (username != null)
			{
				comboBoxUsername.Text = username;
			}
			if (password != null)
			{
				passwordBox.Text = password;
			}

			// Fill the list with the user names used before
			try
			{
				RegistryKey regKey = Registry.CurrentUser.OpenSubKey(keyName);
				if (regKey != null)
				{
					string usedUsername = (string)regKey.GetValue(usedUsernameValueName, "");
					if (usedUsername.Length > 0)
					{
						// A stored "ab;cd;" splits into "ab", "cd" and an empty last entry, which
						// the length check below skips.
						string[] names = usedUsername.Split(new char[] { ';' });
						for (int i = 0; i < names.Length; i++)
						{
							if (names[i].Length > 0)
							{
								comboBoxUsername.Items.Add(names[i]);
							}
						}
					}
				}
			}
			catch (Exception) {}
		}
	}
}
