// Stand-in for the platform SDK's COM interfaces and enumerations that the typed wrappers name as types only.
namespace CrystalDecisions.Enterprise
{
    public partial interface ISProperties { }

    public partial interface ISActions { }

    public partial interface ISFiles { }

    public partial interface ISSchedulingInfo { }

    public partial interface ISProcessingInfo { }

    public partial interface ISSecurityInfo { }

    public partial interface ISSecurityInfo2 { }

    public partial interface ISDestination { }

    public partial interface ISIDCollection { }

    public partial interface ISLockInfo { }

    public enum CeLocale
    {
        ceLocaleUserDefault = 0,
    }

    public enum CePictureState
    {
        cePictureNormal = 0,
    }

    public enum CeLockStatus
    {
        ceLockStatusUnlocked = 0,
    }
}
