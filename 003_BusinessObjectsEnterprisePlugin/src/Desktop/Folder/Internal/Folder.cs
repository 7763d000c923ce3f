/*
 * Gives a folder object its path as an array of names read from the SI_PATH sub-bag, where
 * SI_NUM_FOLDERS holds the count and the names sit under consecutive property IDs.
 */
using System;

using BusinessObjects.Enterprise.Properties;
using BusinessObjects.Enterprise.Properties.Internal;
using BusinessObjects.Enterprise.OcaFramework.Oca.InfoStore;
using static BusinessObjects.Enterprise.Exception.SDKException;

using BusinessObjects.Enterprise.Plugin.Desktop.Common.Internal;
using BusinessObjects.Enterprise.Common.Internal;
using BusinessObjects.Enterprise.Files;
using BusinessObjects.Enterprise.Events.Internal;
using BusinessObjects.Enterprise.Security.Internal;

using BusinessObjects.Enterprise.Lib.Services;

using BusinessObjects.Enterprise.Infostore.Internal;


namespace BusinessObjects.Enterprise.Plugin.Desktop.Folder.Internal
{
    /// <summary>
    /// Folder describes a generic folder object.
    /// </summary>
    /// 
    
    internal class Folder : InfoObject, IFolder
    {
        public String[] Path
        {
            get
            {
                IProperty p = getProperty(PropertyIds.SI_PATH);
                IProperties p2 = (IProperties) p.Value;
                // An absent path bag yields null rather than an empty array; a count of zero or
                // less does the same.
                if (p2 == null)
                    return null;
                int num = (Int32)p2.GetProperty(PropertyIds.SI_NUM_FOLDERS).Value;
                if (num == null || num <= 0)
                    return null;
                String[] components = new String[num];
                // Names start one ID past SI_FOLDER_NAME0: with a count of 3 the loop reads
                // SI_FOLDER_NAME0 + 1, + 2 and + 3 into indexes 0, 1 and 2.
                int baseId = PropertyIds.SI_FOLDER_NAME0 + 1;
                for (int i=0; i<num; i++)
                {
                    components[i] = (String)p2.GetProperty(baseId + i).Value;
				}
                return components;
            }
        }
    }
}
