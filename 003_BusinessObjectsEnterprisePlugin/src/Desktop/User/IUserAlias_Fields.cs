/*
 * Two integer constants that tell enterprise aliases (0) from third-party aliases (1).
 */
namespace BusinessObjects.Enterprise.Plugin.Desktop.User
{
    public struct IUserAlias_Fields
    {
        public static readonly int ENTERPRISE = 0;
        public static readonly int THIRD_PARTY = 1;
    }
}
