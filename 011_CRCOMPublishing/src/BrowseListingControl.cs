/*
 * A COM-visible WinForms user control that serves as an extra page in a file dialog, listing a
 * remote session's folders and reports in a tree. The host reads ActiveXControl, which shows a
 * logon dialog if no session is set, then browses the share folder and adds it as the single root
 * node. On Load the control walks to m_InitialDir or expands the root. Folder nodes are filled
 * lazily: each gets an empty placeholder child so it can be expanded, and BeforeExpand swaps that
 * for the browsed children. Selection and double-clicks are forwarded to the registered listeners,
 * and PathName and FileName expose the selected path.
 */
namespace CR_COM_Publishing
{
	using System;
	using System.Drawing;
	using System.Text;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Fixed class ID and ProgId for COM registration, with a late-bound dispatch interface
	/// generated for the class.
	/// </summary>
	[Guid("4A429DD4-CD3E-48a7-8F56-799CE5662879"),
	ClassInterface(ClassInterfaceType.AutoDispatch),
	ProgId("CR_COM_Publishing.BrowseListingControl")]
	public class BrowseListingControl: System.Windows.Forms.UserControl,CrystalFileDialogLib.ISFileDialogUserPageInfoEx,CrystalFileDialogLib.ISFileDialogUserPageInfo,CrystalFileDialogLib.ISCRCOMLoginDialogInfo,CrystalFileDialogLib.ISCRCOMLoginSession
	{
		/// <summary>
		/// Compared against getKind() after ToLower(), so these values must stay lowercase.
		/// </summary>
		private const string	KIND_FOLDER="folder";
		private const string	KIND_CRYSTALREPORT="crystalreport";
		private const string	KIND_EXCEL="excel";
		private const string	KIND_PDF="pdf";
		private const string	KIND_POWERPOINT="powerpoint";
		private const string	KIND_RTF="rtf";
		private const string	KIND_FLASH="flash";
		private const string	KIND_TEXT="txt";
		private const string	KIND_WORD="word";

		/// <summary>
		/// Positions in the imgTreeImages resource stream, so they must match the order of the
		/// images stored there.
		/// </summary>
		private const int	IMG_INDEX_FOLDER=0;
		private const int	IMG_INDEX_REPORT=1;
		private const int	IMG_INDEX_EXCEL=2;
		private const int	IMG_INDEX_PDF=3;
		private const int	IMG_INDEX_POWERPOINT=4;
		private const int	IMG_INDEX_RTF=5;
		private const int	IMG_INDEX_FLASH=6;
		private const int	IMG_INDEX_TEXT=7;
		private const int	IMG_INDEX_WORD=8;

		/// <summary>
		/// getExt appends one of these to a report node's tree path to build pathName.
		/// </summary>
		private const string EXT_CRYSTALREPORT = ".rpt";
		private const string EXT_EXCEL = ".xls";
		private const string EXT_PDF = ".pdf";
		private const string EXT_POWERPOINT = ".ppt";
		private const string EXT_RTF = ".rtf";
		private const string EXT_FLASH = ".swf";
		private const string EXT_TEXT = ".txt";
		private const string EXT_WORD = ".doc";

		private System.Windows.Forms.TreeView treeView;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList imgTreeImages;
		
		/// <summary>
		/// Null until the logon dialog or the session setter supplies one, and set back to null
		/// after session errors.
		/// </summary>
		private ICRSession	m_session ;
		private string		m_userName;
		private string		m_password;
		/// <summary>
		/// The last selected tree path, with an extension for reports; read through PathName and
		/// FileName.
		/// </summary>
		public	string		pathName;
		/// <summary>
		/// Consumed by the Load handler; UpdateObjectTree clears it.
		/// </summary>
		private string		m_InitialDir=null;
		
		
		#region Register/Unregister (server) functions, these are called when registering the .ocx
		/// <summary>
		/// Runs during COM registration and adds an empty "Control" subkey under the class key,
		/// which marks the class as an ActiveX control.
		/// </summary>
		[ComRegisterFunction]
		public static void RegisterClass(string key)
		{
			// Strip off HKEY_CLASSES_ROOT\ from the passed key as I don't need it
			StringBuilder sb = new StringBuilder(key);
			// The key arrives rooted at HKEY_CLASSES_ROOT, but OpenSubKey on ClassesRoot takes a
			// relative path, so the prefix is removed.
			sb.Replace(@"HKEY_CLASSES_ROOT\", "");

			// Open the CLSID\{guid} key for write access
			Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);

			// Add the Control key
			Microsoft.Win32.RegistryKey ctrl = k.CreateSubKey("Control");
			ctrl.Close();

			// Close the key
			k.Close();
		}

		/// <summary>
		/// Undoes RegisterClass by deleting the "Control" subkey.
		/// </summary>
		[ComUnregisterFunction]
		public static void UnregisterClass(string key)
		{
			// Strip off HKEY_CLASSES_ROOT\ from the passed key as I don't need it
			StringBuilder sb = new StringBuilder(key);
			sb.Replace(@"HKEY_CLASSES_ROOT\", "");

			// Open the CLSID\{guid} key for write access
			Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);

			// Delete the 'Control' key, but don't throw an exception if it does not exist
			k.DeleteSubKey("Control", false);

			// Close the key
			k.Close();
		}
		#endregion
		
		/// <summary>
		/// Filled by AddListener, and told about every selection change and about double-clicks on
		/// non-folder nodes.
		/// </summary>
		private ArrayList fileDialogListeners = new System.Collections.ArrayList();
		
		public BrowseListingControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		#region Private Helper functions
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BrowseListingControl));
			this.treeView = new System.Windows.Forms.TreeView();
			this.imgTreeImages = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// treeView
			// 
			this.treeView.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.treeView.HideSelection = false;
			this.treeView.ImageList = this.imgTreeImages;
			this.treeView.ItemHeight = 18;
			this.treeView.Location = new System.Drawing.Point(8, 8);
			this.treeView.Name = "treeView";
			this.treeView.Size = new System.Drawing.Size(480, 216);
			this.treeView.TabIndex = 0;
			this.treeView.DoubleClick += new System.EventHandler(this.treeView_DoubleClick);
			this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
			this.treeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeExpand);
			// 
			// imgTreeImages
			// 
			this.imgTreeImages.ImageSize = new System.Drawing.Size(16, 16);
			this.imgTreeImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgTreeImages.ImageStream")));
			this.imgTreeImages.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// BrowseListingControl
			// 
			this.Controls.Add(this.treeView);
			this.Name = "BrowseListingControl";
			this.Size = new System.Drawing.Size(496, 232);
			this.Load += new System.EventHandler(this.BrowseListingDialog_Load);
			this.ResumeLayout(false);

		}
		
		/// <summary>
		/// Lower-cases the kind before matching; any other kind, folders included, falls back to
		/// ".rpt".
		/// </summary>
		private static string getExt(ICRObject cro)
		{
			switch (cro.getKind().ToLower())
			{
				case KIND_CRYSTALREPORT:	{ return EXT_CRYSTALREPORT;}
				case KIND_EXCEL:			{ return EXT_EXCEL;}
				case KIND_PDF:				{ return EXT_PDF;}
				case KIND_POWERPOINT:		{ return EXT_POWERPOINT;}
				case KIND_RTF:				{ return EXT_RTF;}
				case KIND_FLASH:			{ return EXT_FLASH;}
				case KIND_TEXT:				{ return EXT_TEXT;}
				case KIND_WORD:				{ return EXT_WORD;}
			}
			return EXT_CRYSTALREPORT;
		}

		/// <summary>
		/// True only for a non-null object whose kind is "folder", ignoring case.
		/// </summary>
		private static bool isFolder(ICRObject cro)
		{
			return (((cro!=null) && (KIND_FOLDER.Equals(cro.getKind().ToLower()))));
		}
	
		private void addRootNode(TreeNodeCollection collection,string name,ICRObject rootObj)
		{
			TreeNode newNode =new TreeNode(name) ;
				
			// The empty placeholder child gives the root an expand button; treeView_BeforeExpand
			// replaces it with the real children.
			newNode.Nodes.Add("");
			newNode.Tag=rootObj;				
			newNode.ImageIndex=IMG_INDEX_FOLDER;
			newNode.SelectedImageIndex=IMG_INDEX_FOLDER;
				
			collection.Add(newNode);
		}

		/// <summary>
		/// Rebuilds the collection from the children but keeps only folders and Crystal reports;
		/// every other kind is skipped by the continue.
		/// </summary>
		private void addNodes(TreeNodeCollection collection, ICRObject[] children)
		{
			
			
			TreeNode node;

			
			// Clearing first removes the placeholder child and any nodes from an earlier
			// expansion, so each expansion shows current server contents.
			collection.Clear();
			
			// With null children the node is left empty and loses its expand button.
			if (children==null)
			{
				return ;
			}

			foreach (ICRObject cro in children)
			{
				node =new TreeNode(cro.getName());
				if (isFolder(cro))
				{
					// Each folder gets its own placeholder, so subfolders load only when they are
					// opened.
					node.Nodes.Add("");
					node.ImageIndex=node.SelectedImageIndex=IMG_INDEX_FOLDER;
				}
				else if (KIND_CRYSTALREPORT==cro.getKind().ToLower())
				{
					node.ImageIndex=node.SelectedImageIndex=IMG_INDEX_REPORT;
				}
				else continue;
				// The tag carries the object so the selection, double-click and FileName code can
				// check its kind.
				node.Tag =cro;
				collection.Add(node);
			}
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Exceptions are swallowed; for example, if login was cancelled, no root node exists and
		/// Nodes[0] fails without reaching the user.
		/// </summary>
		private void BrowseListingDialog_Load(object sender, System.EventArgs e)
		{
			try
			{
				if (m_InitialDir!=null && m_InitialDir.Length>0)
				{
					GotoPath(m_InitialDir);
				}
				else
				{
					treeView.Nodes[0].Expand();
				}
			} 
			catch (Exception){}
		}

		// called when a node is expanded
		private void treeView_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			// The finally block restores the cursor even when browsing throws.
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			try
			{
				// FullPath joins the node texts from the root with the tree's path separator, and
				// the root text is the share folder path, so the result is a server folder path
				// such as "\Reports\Sales".
				if (e!=null && e.Node !=null)
				{
					string nodePath="";
				
					// get the full path of the selected node
					nodePath=e.Node.FullPath;
				
					// brows it ..
					ICRObject cro=m_session.BrowseFolder(nodePath, false);
					if (cro != null)
					{
						// Children are browsed again on every expansion rather than cached.
						addNodes(e.Node.Nodes, cro.getChildren()) ;
					}
				}
			}
			catch (CRPublisherSessionException crE)
			{
				// Session errors are shown to the user, and the node keeps whatever children it
				// already had.
				MessageBox.Show(crE.Message, "CrystalReports.COM", MessageBoxButtons.OK ,MessageBoxIcon.Error);
			}
			finally
			{
				this.Cursor =System.Windows.Forms.Cursors.Default;
			}
		
		}

		// called when node select is changed (user select a node)
		private void treeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// Nodes without a tag, such as a placeholder, reset pathName to an empty string;
			// listeners are notified in every case, always with true.
			if (e.Node !=null && e.Node.Tag !=null)
			{
                            ICRObject cro = (ICRObject)e.Node.Tag;
				if (!isFolder((ICRObject)e.Node.Tag))
				{
					// For example, a report node at "\Reports\Sales\Q1" gives
					// "\Reports\Sales\Q1.rpt".
					pathName =e.Node.FullPath +getExt(cro);
				}
				else
				{
					pathName =e.Node.FullPath;
				}
			}
			else
			{
				pathName="";
			}
			foreach (CrystalFileDialogLib.ISFileDialogUserPageListener OiUserPageEvents in this.fileDialogListeners)
			{
				OiUserPageEvents.OnSelectionChanged(this, true);
			}
		}

		// called when a leaf node (a file) is dbl clicked
		private void treeView_DoubleClick(object sender, System.EventArgs e)
		{
		
			// Only tagged non-folder nodes raise OnDoubleClicked; double-clicking a folder
			// notifies no one.
			TreeNode node =	treeView.SelectedNode ;
			if (node!=null)
			{			
				if (node.Tag!=null  &&  !isFolder((ICRObject)node.Tag))
				{
					foreach (CrystalFileDialogLib.ISFileDialogUserPageListener OiUserPageEvents in this.fileDialogListeners)
					{
						OiUserPageEvents.OnDoubleClicked(this);
					}
					
				}
			}
		
		}


		#endregion
		
		public void AddListener(CrystalFileDialogLib.ISFileDialogUserPageListener pListener)
		{
			// No duplicate check, so the same listener added twice is notified twice.
			fileDialogListeners.Add(pListener);
		}

		public void OnViewChanged(int nViews)
		{
		}

		void CrystalFileDialogLib.ISFileDialogUserPageInfo.Dispose()
		{
			
		}

		public void RemoveListener(CrystalFileDialogLib.ISFileDialogUserPageListener pListener)
		{
			// Removes only the first matching entry.
			int idx=fileDialogListeners.IndexOf(pListener);

			if (idx>=0)
				fileDialogListeners.RemoveAt(idx);
		}

		/// <summary>
		/// Ignores any value set and always returns an empty string.
		/// </summary>
		public string ClientType
		{
			get{return"";}
			set{;}
		}

		public string PathName
		{
			get 
			{
				return pathName; 
			}
		}

		public string FileName
		{
			get 
			{ 
				string fileName = null;
				// Returns null unless a non-folder node is selected and pathName is non-empty;
				// otherwise it returns the text after the last backslash, so "\Reports\Q1.rpt"
				// gives "Q1.rpt".
				if ((pathName != null) && (pathName.Length>0) && (treeView.SelectedNode != null)&& !isFolder((ICRObject)treeView.SelectedNode.Tag))
				{
					fileName = pathName.Substring(pathName.LastIndexOf(@"\")+1);
				}
				return fileName;
			}
		}
		
		public void OnControlHosted(ref CrystalFileDialogLib._RemotableHandle hwndParent, CrystalFileDialogLib.CeFileDialogMode eMode){ return;}

		public object SelectedObject
		{
			// Returns the selected node's ICRObject tag.
			get{return treeView.SelectedNode.Tag;}
		}

		//"crcom:///\\Report\\t"
		private void GotoPath(string path)
		{
			
			if (path==null || !path.StartsWith("crcom:///") ) 
				return ;
										
			string[] nodeNames=path.Split(@"\".ToCharArray());


			if (nodeNames.Length<2)
			{
				return;
			}

			TreeNode root =treeView.Nodes[0];

			nodeNames[1]=@"\"+nodeNames[1];

			int length=nodeNames.Length; 
			// A trailing backslash leaves an empty last element, which is dropped.
			if (nodeNames[length-1].Length==0)
				length--;

			// In the example, the root is expanded and its child "t" is found; then "t" itself is
			// expanded and the loop returns, so the last segment is opened but not selected.
			for (int i=1 ; i<length; i++)				
			{
				// The placeholder gives the node a child to expand, and the expansion runs
				// BeforeExpand, which loads the real children.
				root.Nodes.Add("");
				root.Expand();
				
				if (i==length-1)
				{
					return;
				}
				bool found=false;				
			
				for (int j=0; j<root.Nodes.Count; j++)
				{
					if (root.Nodes[j].Text==nodeNames[i+1])
					{
						root=root.Nodes[j];
						found=true;
						break;
					}
				}
				// Stops at the first segment with no matching child, leaving the tree expanded up
				// to that point.
				if (!found) 
				{
					return ;
				}

			}

		}
		
	    /// <summary>
	    /// Clears the tree every time it is read, then logs in if needed and adds the share folder
	    /// root. It returns null if login is cancelled or an unexpected error occurs, and otherwise
	    /// returns the control itself, even with an empty tree after a session error.
	    /// </summary>
	    public object ActiveXControl
		{
			get
			{
				string sharedFolder=null;
				
				treeView.Nodes.Clear();
				
				

				// this flow show login dialog, do the login (to CR .com) 
				// and show root folder content in the treeview
				//
				try
				{

					
					if (m_session ==null)
					{
						CrystalFileDialogLib.CRCOMLogonDialog loginCtrl=new CrystalFileDialogLib.CRCOMLogonDialogClass();
						string newUser=null,newPass=null;
						
						// show login dialog
						m_session=(ICRSession)((CrystalFileDialogLib.ISCRComLogonDialog)loginCtrl).ShowDialog(m_userName,m_password,ref newUser,ref newPass);
					
						if (m_session ==null ) // user cancel
						{
							return null;
						}

						m_userName=newUser;
						m_password=newPass;
					
					}
					Cursor.Current=System.Windows.Forms.Cursors.WaitCursor;


					ICRObject cro=null;

					sharedFolder=m_session.getLoginInfo().getShareFolderPath();
					// An empty share folder path adds no root node.
					if (sharedFolder.Length!=0)
					{
						cro=m_session.BrowseFolder(sharedFolder,false);
					}
					
						// and load all root reports
						
						if (cro!=null)
						{
							this.addRootNode(this.treeView.Nodes,sharedFolder,cro);
						}
					
				}
				catch (CRPublisherSessionException crE)
				{
					MessageBox.Show(crE.Message, "CrystalReports.COM", MessageBoxButtons.OK ,MessageBoxIcon.Error);
					// After a session error the session is logged out and discarded, so the next
					// read shows the logon dialog again.
					if (m_session!=null)
					{
						m_session.Logout();
					}
					m_session=null;

				}
				catch (Exception)
				{
					// Any other failure drops the session without logging out.
					m_session =null;
					return null;
				}
				finally
				{
					Cursor.Current=Cursors.Default;
				}

				return this;
			}
				
	    }
	    public void GetWindowHandle(System.IntPtr pWnd)
	    { ;}
	    public void CreateFolder()
	    { ;}
	    /// <summary>
	    /// These members return fixed values; PageName gives the page its caption.
	    /// </summary>
	    public stdole.IPicture Icon
	    {
		    get {return null;}

	    }
	    public int Options
	    {
		    get{ return 0;}
	    }
	    public string PageName
	    {
		    get {return "CR.com";}
	    }


	    /// <summary>
	    /// check whether a report with the given name exists in the given folder of the object tree
	    /// </summary>
	    /// <param name="bsPathName"></param>
	    /// <param name="bsFileName"></param>
	    public  bool  CheckIfFileExists(string bsPathName, string bsFileName)
	    {
		    // Searches only nodes already loaded in the tree and never browses the server;
		    // elements 0 and 1 are taken as the scheme and the root, and empty elements are
		    // skipped.
		    string[] nodeNames=bsPathName.Split(@"\".ToCharArray());
		    string shortName=bsFileName;
		    // The extension is stripped because node texts are object names; "a.b.rpt" becomes
		    // "a.b".
		    if (bsFileName.LastIndexOf('.')!=-1)
			    shortName=bsFileName.Substring(0,bsFileName.LastIndexOf('.'));

		    TreeNode root =treeView.Nodes[0];

		    int length=nodeNames.Length;
		    nodeNames[1]=@"\"+nodeNames[1];
		    for (int i=2 ; i<length; i++)				
		    {
			    if (nodeNames[i].Length!=0)
			    {
				    bool found=false;				
			    
				    for (int j=0; j<root.Nodes.Count; j++)
				    {
					    if (root.Nodes[j].Text==nodeNames[i])
					    {
						    root=root.Nodes[j];
						    found=true;
						    break;
					    }
				    }
				    if (!found) 
				    {
					    return false;
				    }
			    }
		    }
		    for (int j=0; j<root.Nodes.Count; j++)
		    {
			    if (root.Nodes[j].Text==shortName)
			    {
                                ICRObject cro=(ICRObject)root.Nodes[j].Tag;
				    if (cro.getKind().ToLower()==KIND_CRYSTALREPORT)
				    {
					    return true;
				    }
			    }
		    }
		    return false;

	    }
	    /// <summary>
	    /// browse into user's shared folder and update the object tree
	    /// </summary>
	    public void  UpdateObjectTree()
	    {
		    // Rebuilds the tree from the share folder using the current session, and also clears
		    // m_InitialDir so that a later Load only expands the root.
		    try
		    {
			    m_InitialDir=null;
			    treeView.Nodes.Clear();
				
			    ICRObject cro=null;

			    string sharedFolder=m_session.getLoginInfo().getShareFolderPath();
			    if (sharedFolder.Length!=0)
			    {
				    cro=m_session.BrowseFolder(sharedFolder,false);
			    }
					
				    // and load all root reports
				    if (cro!=null)
				    {
					    this.addRootNode(this.treeView.Nodes,sharedFolder,cro);
					    // Expanding the root runs BeforeExpand, which loads the first level of the
					    // tree.
					    this.treeView.Nodes[0].Expand();
					    this.treeView.Refresh();
				    }
					
		    }
		    catch (CRPublisherSessionException)
		    {
			    // A session error discards the session; other errors are ignored, leaving the tree
			    // empty or partly built.
			    m_session =null;
			  
		    }
		    catch (Exception)
		    {
		    }
	    }

        /// <summary>
        /// These credentials prefill the logon dialog in ActiveXControl.
        /// </summary>
        public string Password
        {
            get { return m_password; }
            set { m_password = value; }
        }
        public string UserName
        {
            get { return m_userName; }
            set { m_userName = value; }
        }

        public void SetInitialDir(string szDir) { m_InitialDir = szDir; }

        public object session
        {
            get { return m_session; }
            // Any value other than null or an ICRSession throws InvalidCastException.
            set {m_session = (ICRSession)value;  }
        }

        #region ConvertImage helper class
        /// <summary>
        /// Derives from AxHost only to reach its protected static GetIPictureDispFromPicture; the
        /// private constructor prevents instances.
        /// </summary>
        public sealed class ConvertImage : AxHost
		{
			private ConvertImage() : base(null){}

	
			public static stdole.IPicture Convert(Image image)
			{
				return (stdole.IPicture) 
					GetIPictureDispFromPicture(image);
			}//Convert

		}//ConvertImage

    	#endregion
	}
}
