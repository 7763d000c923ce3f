namespace CrystalDecisions.Enterprise.Desktop
{
    // the other halves of the partial classes: each class's typed COM interface
    public partial class RoleRight
    {
        CrystalDecisions.Enterprise.Desktop.ISRoleRight m_Impl;
    }

    public partial class RoleRights
    {
        CrystalDecisions.Enterprise.Desktop.ISRoleRights m_Impl;
    }

    public partial class CustomRole
    {
        CrystalDecisions.Enterprise.Desktop.ISCustomRole m_Impl;
    }
}
