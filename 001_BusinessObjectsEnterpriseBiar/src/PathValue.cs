using System;
using BusinessObjects.Enterprise.Lib.Properties;
namespace BusinessObjects.Enterprise.Biar
{

	/// <summary>
	/// This class is used to hold the SI_PATH element of the object (which is a SETVALUE type)
	/// when we are reconstructing the object, i.e. when doing a Compose.
	/// </summary>
	internal class PathValue
	{
        /// <summary>
        /// Values are held untyped and are not checked. All three stay null until set, which
        /// happens while the SI_PATH element is rebuilt.
        /// </summary>
        internal virtual object FolderType
        {
            get
            {
                return m_folderType;
            }

            set
            {
                m_folderType = value;
            }

        }
        internal virtual object FolderName
        {
            get
            {
                return m_folderName;
            }

            set
            {
                m_folderName = value;
            }

        }
        internal virtual object FolderID
        {
            get
            {
                return m_folderID;
            }

            set
            {
                m_folderID = value;
            }

        }
        private System.Object m_folderType = null;
		private System.Object m_folderName = null;
		private System.Object m_folderID = null;

		internal PathValue()
		{
		}
	}
}
