/*
 * Factory that makes a generic folder for the "desktop" category and throws
 * PluginNotFoundException, naming the requested category, for any other.
 */
using System;

using BusinessObjects.Enterprise.Plugin.Desktop.Folder.Internal;

using BusinessObjects.Enterprise.OcaFramework.Oca.InfoStore;
using static BusinessObjects.Enterprise.Exception.SDKException;

namespace BusinessObjects.Enterprise.Plugin.Desktop.Folder.Internal
{
	internal sealed class FolderFactory : IPluginFactory
	{
		#region Methods
		public FolderFactory()
		{
		}


		public object makePlugin(System.String category)
		{
			// The comparison is exact and case-sensitive.
			if (category == "desktop")
				return new Folder();
			else
				throw new PluginNotFoundException("CrystalEnterprise.Folder." + category);
		}
		#endregion
	}
}
