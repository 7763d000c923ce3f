// Stand-in for the report designer's file-dialog type library: the interfaces a user page of the
// Open/Save dialog implements, the listener the dialog hands to it, and the logon dialog coclass.
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace CrystalFileDialogLib
{
	[StructLayout(LayoutKind.Sequential)]
	public struct _RemotableHandle
	{
		public int fContext;
		public int u;
	}

	public enum CeFileDialogMode
	{
		ceFileDialogOpen = 0,
		ceFileDialogSave = 1
	}

	/// <summary>
	/// What the dialog tells a page: the selection changed, or an item was opened.
	/// </summary>
	public interface ISFileDialogUserPageListener
	{
		void OnSelectionChanged(ISFileDialogUserPageInfo page, bool bSelected);
		void OnDoubleClicked(ISFileDialogUserPageInfo page);
	}

	/// <summary>
	/// A page of the file dialog.
	/// </summary>
	public interface ISFileDialogUserPageInfo
	{
		void AddListener(ISFileDialogUserPageListener pListener);
		void RemoveListener(ISFileDialogUserPageListener pListener);
		void OnViewChanged(int nViews);
		void Dispose();
		string ClientType { get; set; }
		string PathName { get; }
		string FileName { get; }
		void OnControlHosted(ref _RemotableHandle hwndParent, CeFileDialogMode eMode);
		object SelectedObject { get; }
		object ActiveXControl { get; }
		void GetWindowHandle(IntPtr pWnd);
		void CreateFolder();
		stdole.IPicture Icon { get; }
		int Options { get; }
		string PageName { get; }
	}

	public interface ISFileDialogUserPageInfoEx
	{
		bool CheckIfFileExists(string bsPathName, string bsFileName);
		void UpdateObjectTree();
		void SetInitialDir(string szDir);
	}

	public interface ISCRCOMLoginDialogInfo
	{
		string UserName { get; set; }
		string Password { get; set; }
	}

	public interface ISCRCOMLoginSession
	{
		object session { get; set; }
	}

	public interface ISCRComLogonDialog
	{
		object ShowDialog(string userName, string passWord, ref string outUserName, ref string outPassWord);
	}

	public interface CRCOMLogonDialog : ISCRComLogonDialog
	{
	}

	/// <summary>
	/// The logon dialog coclass. COM creates the class registered under its ProgId and calls it late
	/// bound; here the class is looked up by its ProgId attribute among the loaded assemblies.
	/// </summary>
	public class CRCOMLogonDialogClass : CRCOMLogonDialog
	{
		public const string ProgId = "CR_COM_Publishing.CR_COM_LogonDialog";

		public object ShowDialog(string userName, string passWord, ref string outUserName, ref string outPassWord)
		{
			object dialog = Activator.CreateInstance(FindClass(ProgId));
			object[] args = new object[] { userName, passWord, outUserName, outPassWord };
			object result = dialog.GetType().InvokeMember("ShowDialog", BindingFlags.InvokeMethod, null, dialog, args);
			outUserName = (string)args[2];
			outPassWord = (string)args[3];
			return result;
		}

		private static Type FindClass(string progId)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly.IsDynamic)
				{
					continue;
				}
				foreach (Type type in assembly.GetExportedTypes())
				{
					ProgIdAttribute attribute = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
					if (attribute != null && attribute.Value == progId)
					{
						return type;
					}
				}
			}
			throw new COMException("Class not registered: " + progId, unchecked((int)0x80040154));
		}
	}
}
