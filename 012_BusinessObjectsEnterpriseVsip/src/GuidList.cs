namespace BusinessObjects.Enterprise.Vsip
{
  using System;

  static class GuidList {
    /// <summary>
    /// Same value as the Guid attribute on SYVOTIXVsPackage; the two must stay equal.
    /// </summary>
    public static readonly Guid guidSYVOTIXVsIntegrationPkg = new Guid("{664AEFC4-296C-481e-9632-41E1BB8B32A5}");
  }
}
