namespace BusinessObjects.Enterprise.Providers
{
    /// <summary>
    /// Hierarchy enumeration for SYVOTIX navigation. 
    /// </summary>
    public enum HierarchyMode
    {
        /// <summary>
        /// Folder Hierarchy
        /// </summary>
        Folder,

        /// <summary>
        /// Category Hierarchy
        /// </summary>
        Category
    }
}
