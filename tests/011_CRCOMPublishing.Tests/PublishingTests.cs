/*
 * Drives the publishing client against an in-process PublishingServer that serves a temporary
 * folder tree. It covers the logon dialog, remembered user names, upload, browse and download, the
 * browse control, and error messages. Each test gets a fresh tree, server and registry state from
 * the constructor, and Dispose shuts the server down and deletes the tree. Dialog tests run a
 * timer that acts as the user on the UI thread. The listener methods at the end write into the
 * same events list as the timer, so one list shows the order of everything that happened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CR_COM_Publishing;
using CrystalFileDialogLib;
using Microsoft.Win32;
using PublishingService;
using Xunit;

// the windows run one at a time, on one thread after another
public class PublishingTests : IDisposable, ISFileDialogUserPageListener
{
	/// <summary>
	/// A unique temporary root per test instance, so tests do not share files.
	/// </summary>
	readonly string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
	readonly PublishingServer server;
	readonly List<string> events = new List<string>();
	string userName = "ann";

	public PublishingTests()
	{
		// The tree served is Shared/Sales/Q1.rpt and Shared/Summary.rpt.
		Directory.CreateDirectory(Path.Combine(root, "Shared", "Sales"));
		File.WriteAllText(Path.Combine(root, "Shared", "Sales", "Q1.rpt"), "first quarter");
		File.WriteAllText(Path.Combine(root, "Shared", "Summary.rpt"), "summary");
		server = new PublishingServer(root);
		server.AddUser("ann", "secret", "Ann", "Lee", @"\Shared");
		// The registry key tells the client which server to use. Removing the remembered names,
		// without failing if the value is absent, starts each test with none.
		RegistryKey key = Registry.CurrentUser.CreateSubKey(LogonDialog.keyName);
		key.SetValue(CR_COM_Session.serverAddress, server.Url);
		key.DeleteValue(LogonDialog.usedUsernameValueName, false);
	}

	public void Dispose()
	{
		server.Dispose();
		// Deletes the tree recursively, including files the tests write into it.
		Directory.Delete(root, true);
	}

	/// <summary>
	/// Plays the user while the windows are up: types the user name and each password in turn into the logon
	/// dialog and presses OK, and closes the message box of a failed logon.
	/// </summary>
	Timer User(params string[] passwords)
	{
		// Passwords are used in order, one per showing of the logon dialog. Once the queue is
		// empty the dialog is left alone.
		Queue<string> left = new Queue<string>(passwords);
		bool typed = false;
		// A Windows Forms timer ticks on the UI thread through the message loop, so it keeps
		// firing while ShowDialog or Application.Run blocks the test.
		Timer timer = new Timer { Interval = 100 };
		timer.Tick += delegate
		{
			// The forms are copied with ToArray first because closing a form changes
			// Application.OpenForms while it is being enumerated. Each closed box is logged, so a
			// failed logon shows up as one "message box" entry.
			foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Text == "CrystalReports.COM").ToArray())
			{
				events.Add("message box");
				box.Close();
			}
			LogonDialog dialog = Application.OpenForms.OfType<LogonDialog>().FirstOrDefault(f => f.Visible);
			// typed stops the same showing of the dialog from being filled twice. It is cleared
			// when the dialog's visibility changes, so a new showing gets the next password.
			if (dialog != null && !typed && left.Count > 0)
			{
				typed = true;
				dialog.VisibleChanged += delegate { typed = false; };
				// userName is a field so that a test can switch the name between logons.
				dialog.Controls["comboBoxUsername"].Text = userName;
				dialog.Controls["passwordBox"].Text = left.Dequeue();
				((Button)dialog.Controls["loginButton"]).PerformClick();
			}
		};
		timer.Start();
		return timer;
	}

	[Fact]
	public void LogsOnInTheDialogAfterAWrongPasswordAndRemembersTheName()
	{
		string user = null, password = null;
		using (User("wrong", "secret"))
		{
			// The first entry uses the wrong password and its message box is closed. The second
			// entry, with the right password, returns a session. The names typed come back through
			// the ref parameters.
			object session = new CR_COM_LogonDialog().ShowDialog("", "", ref user, ref password);
			Assert.IsType<CR_COM_Session>(session);
			Assert.Equal(@"\Shared", ((ICRSession)session).getLoginInfo().getShareFolderPath());
		}
		Assert.Equal(new[] { "message box" }, events);
		Assert.Equal("ann", user);
		Assert.Equal("secret", password);
		// Each remembered name is followed by a semicolon.
		Assert.Equal("ann;", Registry.CurrentUser.OpenSubKey(LogonDialog.keyName).GetValue(LogonDialog.usedUsernameValueName));
	}

	[Fact]
	public void RemembersEachNameOnceEvenWhenItIsPartOfARememberedOne()
	{
		server.AddUser("maria", "pw", "Maria", "Silva", @"\Shared");
		server.AddUser("kofi", "pw", "Kofi", "Mensah", @"\Shared");
		RegistryKey key = Registry.CurrentUser.CreateSubKey(LogonDialog.keyName);
		// This starts with a remembered name, mariana, that begins with maria. After both logons
		// maria is added once and kofi, already present, is not repeated, so kofi;mariana; becomes
		// kofi;mariana;maria;.
		key.SetValue(LogonDialog.usedUsernameValueName, "kofi;mariana;");
		foreach (string name in new[] { "maria", "kofi" })
		{
			userName = name;
			string user = null, password = null;
			using (User("pw"))
			{
				Assert.IsType<CR_COM_Session>(new CR_COM_LogonDialog().ShowDialog("", "", ref user, ref password));
			}
		}
		Assert.Equal("kofi;mariana;maria;", key.GetValue(LogonDialog.usedUsernameValueName));
	}

	[Fact]
	public void PublishesBrowsesAndDownloadsAReport()
	{
		ICRSession session = new CR_COM_Session();
		session.Login("ann", "secret");
		ILoginInfo info = session.getLoginInfo();
		Assert.Equal("Ann Lee " + @"\Shared", info.getFirstName() + " " + info.getLastName() + " " + info.getShareFolderPath());

		string report = Path.Combine(root, "upload.rpt");
		// 70000 bytes of a pattern that repeats every 251 values, so a dropped, repeated or
		// reordered stretch changes the content compared after the download.
		byte[] bytes = Enumerable.Range(0, 70000).Select(i => (byte)(i % 251)).ToArray();
		File.WriteAllBytes(report, bytes);
		// Upload takes the local file, the name to publish under and the target folder path. The
		// object's parent id is that folder path.
		ICRObject published = session.UploadFile(report, "Forecast", @"\Shared\Sales");
		Assert.Equal(new[] { "Forecast", "CrystalReport", @"\Shared\Sales" }, new[] { published.getName(), published.getKind(), published.getParentID() });

		ICRObject folder = session.BrowseFolder(@"\Shared\Sales", false);
		// Children are listed by name without extension and sorted, so the new Forecast comes
		// before the existing Q1.
		Assert.Equal(new[] { "Forecast", "Q1" }, folder.getChildren().Select(c => c.getName()));

		string copy = Path.Combine(root, "copy.rpt");
		session.DownloadFile(published.getObjectID(), copy);
		Assert.Equal(bytes, File.ReadAllBytes(copy));
		session.Logout();
	}

	[Fact]
	public void ListsTheSharedFolderInTheControl()
	{
		BrowseListingControl control = new BrowseListingControl();
		Assert.Null(control.FileName);
		control.AddListener(this);
		// The initial directory is given as a crcom URL whose path is the Sales folder. The test
		// expects that node to be expanded once the form is shown.
		control.SetInitialDir(@"crcom:///\Shared\Sales");
		Form host = new Form { ClientSize = control.Size };
		host.Controls.Add(control);
		TreeView tree = (TreeView)control.Controls[0];
		// Runs once the form is visible: pending messages are processed, Q1 is selected and a
		// double click is raised, then the form closes and Application.Run returns.
		host.Shown += delegate
		{
			Application.DoEvents();
			TreeNode sales = tree.Nodes[0].Nodes[0];
			Assert.True(sales.IsExpanded);
			tree.SelectedNode = sales.Nodes.Cast<TreeNode>().Single(n => n.Text == "Q1");
			// OnDoubleClick is protected, so it is invoked by reflection to raise the tree's
			// DoubleClick as a user would.
			typeof(Control).GetMethod("OnDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(tree, new object[] { EventArgs.Empty });
			host.Close();
		};
		// The timer answers the control's logon while the form's message loop runs, and UserName
		// is checked afterwards.
		using (User("secret"))
		{
			Assert.Same(control, ((ISFileDialogUserPageInfo)control).ActiveXControl);
			Application.Run(host);
		}
		Assert.Equal("ann", control.UserName);
		// Selection is reported with the full path, and the double click with the file name only.
		Assert.Equal(new[] { @"selected \Shared\Sales\Q1.rpt", "opened Q1.rpt" }, events);
		Assert.Equal(@"\Shared\Sales\Q1.rpt", control.PathName);
		Assert.True(control.CheckIfFileExists(@"\Shared\Sales", "Q1.rpt"));
		Assert.False(control.CheckIfFileExists(@"\Shared\Sales", "Q2.rpt"));

		// A report named like the folder is added beside it. After the refresh the folder and the
		// report appear as two separate Sales entries, ahead of Summary.
		File.WriteAllText(Path.Combine(root, "Shared", "Sales.rpt"), "a report named like the folder");
		control.UpdateObjectTree();
		Assert.Equal(new[] { "Sales", "Sales", "Summary" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
	}

	[Fact]
	public void AWrongPasswordIsRefusedWithTheServiceMessage()
	{
		// The session is built straight from the server URL, without the dialog.
		CRPublisherSession session = new CRPublisherSession(server.Url, null);
		CRPublisherSessionException e = Assert.Throws<CRPublisherSessionException>(() => session.Login("ann", "nope"));
		Assert.Contains("user name or password is not correct", e.Message);
		// A failed logon leaves no logon info behind.
		Assert.False(session.HasLogonInfo);
	}

	[Fact]
	public void AMissingReportIsNotDownloaded()
	{
		CRPublisherSession session = new CRPublisherSession(server.Url, null);
		session.Login("ann", "secret");
		string copy = Path.Combine(root, "copy.rpt");
		CRPublisherSessionException e = Assert.Throws<CRPublisherSessionException>(() => session.DownloadFile(@"\Shared\Sales\Q2.rpt", copy));
		Assert.Contains(@"not found: \Shared\Sales\Q2.rpt", e.Message);
		// No file is created for a missing report, and the error also leaves the session without
		// logon info.
		Assert.False(File.Exists(copy));
		Assert.False(session.HasLogonInfo);
	}

	/// <summary>
	/// Listener callbacks of the browse control. They write into the same events list as the timer,
	/// so the test sees one ordered record.
	/// </summary>
	public void OnSelectionChanged(ISFileDialogUserPageInfo page, bool bSelected)
	{
		events.Add("selected " + page.PathName);
	}

	public void OnDoubleClicked(ISFileDialogUserPageInfo page)
	{
		events.Add("opened " + page.FileName);
	}
}
