using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CR_COM_Publishing;
using CrystalFileDialogLib;
using Microsoft.Win32;
using PublishingService;

namespace CRCOMPublishing
{
	/// <summary>
	/// Does the part of the programs that show the publishing dialogs: points them at the (stand-in) publishing
	/// service, logs on in the dialog, publishes, browses and fetches a report through the session, and hosts
	/// the listing control in a window as the file dialog does. A timer plays the user. Run under Xvfb.
	/// </summary>
	class Program : ISFileDialogUserPageListener
	{
		static string[] passwords;
		static bool clicked;
		static string dialogShot = Path.Combine(Path.GetTempPath(), "011-logon-dialog.png");
		static string controlShot = Path.Combine(Path.GetTempPath(), "011-listing-control.png");

		[STAThread]
		static int Main(string[] args)
		{
			string root = Path.Combine(Path.GetTempPath(), "011-publisher");
			if (Directory.Exists(root))
			{
				Directory.Delete(root, true);
			}
			File.Delete(dialogShot);
			Directory.CreateDirectory(Path.Combine(root, "Shared", "Sales"));
			File.WriteAllText(Path.Combine(root, "Shared", "Sales", "Q1.rpt"), "first quarter");
			File.WriteAllText(Path.Combine(root, "Shared", "Summary.rpt"), "summary");
			File.WriteAllText(Path.Combine(root, "Shared", "notes.txt"), "not a report");

			using (PublishingServer server = new PublishingServer(root))
			{
				server.AddUser("ann", "secret", "Ann", "Lee", @"\Shared");
				RegistryKey key = Registry.CurrentUser.CreateSubKey(LogonDialog.keyName);
				key.SetValue(CR_COM_Session.serverAddress, server.Url);
				key.DeleteValue(LogonDialog.usedUsernameValueName, false);
				Console.WriteLine("service: " + server.Url + " serving " + root);

				Timer user = new Timer();
				user.Interval = 200;
				user.Tick += PlayUser;
				user.Start();

				// 1. log on in the dialog: once with a wrong password, then with the right one
				passwords = new string[] { "wrong", "secret" };
				string outUser = null, outPassword = null;
				object result = new CR_COM_LogonDialog().ShowDialog("ann", "", ref outUser, ref outPassword);
				Console.WriteLine("logon dialog returned " + (result == null ? "null" : result.GetType().Name) + " for " + outUser
					+ "; remembered user names: " + key.GetValue(LogonDialog.usedUsernameValueName));

				// 2. the session: who is logged on, publish a report, browse its folder, fetch it back
				ICRSession session = (ICRSession)result;
				ILoginInfo info = session.getLoginInfo();
				Console.WriteLine("logged on: " + info.getFirstName() + " " + info.getLastName() + ", share folder " + info.getShareFolderPath());
				string report = Path.Combine(Path.GetTempPath(), "011-forecast.rpt");
				File.WriteAllBytes(report, Enumerable.Range(0, 100000).Select(i => (byte)(i * 7)).ToArray());
				ICRObject published = session.UploadFile(report, "Forecast", @"\Shared\Sales");
				Console.WriteLine("uploaded: " + published.getName() + " (" + published.getKind() + "), id " + published.getObjectID() + " in " + published.getParentID());
				ICRObject folder = session.BrowseFolder(@"\Shared\Sales", false);
				Console.WriteLine("browse " + folder.getObjectID() + ": " + string.Join(", ", folder.getChildren().Select(c => c.getName() + " (" + c.getKind() + ")")));
				string copy = Path.Combine(Path.GetTempPath(), "011-forecast-copy.rpt");
				session.DownloadFile(published.getObjectID(), copy);
				Console.WriteLine("downloaded " + new FileInfo(copy).Length + " bytes, same as uploaded: " + File.ReadAllBytes(copy).SequenceEqual(File.ReadAllBytes(report)));
				session.Logout();
				Console.WriteLine("logged out");

				// 3. the listing control in a window, as the file dialog hosts it: it logs on itself, opens at a folder
				passwords = new string[] { "secret" };
				BrowseListingControl control = new BrowseListingControl();
				ISFileDialogUserPageInfo page = control;
				control.AddListener(new Program());
				control.SetInitialDir(@"crcom:///\Shared\Sales");
				Console.WriteLine("page " + page.PageName + ", ActiveXControl is the control: " + (page.ActiveXControl == control) + ", user " + control.UserName);
				Form host = new Form();
				host.Text = "Open";
				host.ClientSize = control.Size;
				host.Controls.Add(control);
				host.Shown += delegate { Browse(host, control); };
				Application.Run(host);
				user.Stop();
			}
			Console.WriteLine("screenshots: " + dialogShot + ", " + controlShot);
			return 0;
		}

		static void Browse(Form host, BrowseListingControl control)
		{
			TreeView tree = (TreeView)control.Controls[0];
			Application.DoEvents();
			Console.WriteLine("tree opened at: " + Describe(tree.Nodes));
			Shoot(control.RectangleToScreen(control.ClientRectangle), controlShot);

			TreeNode sales = tree.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == "Sales");
			tree.SelectedNode = sales;
			Console.WriteLine("  PathName " + control.PathName + ", FileName " + (control.FileName ?? "null"));
			tree.SelectedNode = sales.Nodes.Cast<TreeNode>().First(n => n.Text == "Forecast");
			Console.WriteLine("  PathName " + control.PathName + ", FileName " + control.FileName);
			typeof(Control).GetMethod("OnDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(tree, new object[] { EventArgs.Empty });
			Console.WriteLine("CheckIfFileExists(\\Shared\\Sales, Forecast.rpt) = " + control.CheckIfFileExists(@"\Shared\Sales", "Forecast.rpt")
				+ ", (\\Shared\\Sales, Q2.rpt) = " + control.CheckIfFileExists(@"\Shared\Sales", "Q2.rpt"));
			control.UpdateObjectTree();
			Console.WriteLine("after reload: " + Describe(tree.Nodes));
			host.Close();
		}

		public void OnSelectionChanged(ISFileDialogUserPageInfo page, bool bSelected)
		{
			Console.WriteLine("  listener: selection changed to " + page.PathName);
		}

		public void OnDoubleClicked(ISFileDialogUserPageInfo page)
		{
			Console.WriteLine("  listener: double-clicked " + page.FileName);
		}

		static string Describe(TreeNodeCollection nodes)
		{
			return string.Join(" ", nodes.Cast<TreeNode>().Select(n => n.Text + (n.Nodes.Count > 0 && n.IsExpanded ? " [" + Describe(n.Nodes) + "]" : "")));
		}

		/// <summary>
		/// The user: picks a name if none is shown, types the next password into the logon dialog and presses OK,
		/// and closes the message box that tells of a failed logon.
		/// </summary>
		static void PlayUser(object sender, EventArgs e)
		{
			foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Text == "CrystalReports.COM").ToArray())
			{
				Console.WriteLine("  message box: logon failed, closed");
				box.Close();
			}
			LogonDialog dialog = Application.OpenForms.OfType<LogonDialog>().FirstOrDefault(f => f.Visible);
			if (dialog != null && !clicked && passwords.Length > 0)
			{
				clicked = true;
				dialog.VisibleChanged += delegate { clicked = false; };
				if (!File.Exists(dialogShot))
				{
					// Mono paints the labels, boxes and buttons some time after the dialog shows: let it paint first
					for (DateTime until = DateTime.Now.AddSeconds(2); DateTime.Now < until; System.Threading.Thread.Sleep(50))
					{
						Application.DoEvents();
					}
					Shoot(dialog.RectangleToScreen(dialog.ClientRectangle), dialogShot);
				}
				ComboBox names = (ComboBox)dialog.Controls["comboBoxUsername"];
				Console.WriteLine("  dialog at " + dialog.Location + ", user name shown: '" + names.Text + "', names listed: " + string.Join(" ", names.Items.Cast<string>())
					+ "; typing password " + passwords[0]);
				if (names.Text.Length == 0)
				{
					names.SelectedIndex = 0;
				}
				dialog.Controls["passwordBox"].Text = passwords[0];
				passwords = passwords.Skip(1).ToArray();
				((Button)dialog.Controls["loginButton"]).PerformClick();
			}
		}

		static void Shoot(Rectangle area, string file)
		{
			using (Bitmap shot = new Bitmap(area.Width, area.Height))
			{
				using (Graphics g = Graphics.FromImage(shot))
				{
					g.CopyFromScreen(area.Location, Point.Empty, area.Size);
				}
				shot.Save(file, ImageFormat.Png);
			}
		}
	}
}
