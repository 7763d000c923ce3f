namespace BusinessObjects.Enterprise.Vsip
{
    using System;
    using Microsoft.VisualStudio.Shell;

    /// <summary>
    /// Holds the same GUID as the Guid attribute on SYVOTIXVsPackage, so the two must be kept equal.
    /// </summary>
    static class GuidList
    {
        public static readonly Guid guidSYVOTIXVsIntegrationPkg = new Guid("{664AEFC4-296C-481e-9632-41E1BB8B32A5}");
    };
}
