// Stand-in for the SDK's element contract and its free-standing bag.
using BusinessObjects.Enterprise.Lib.Properties;

namespace BusinessObjects.Enterprise.Properties.Internal
{
    /// <summary>an element of an SDK set or list, kept in a nested bag of its owner</summary>
    public partial interface ISDKElement
    {
        /// <summary>copies the element's values into the bag given, then works on that bag</summary>
        void assumeProperties( IProperties props );
        void copy( IProperties props );
    }

    /// <summary>a bag of its own, for an element not yet in a collection</summary>
    public partial class SDKPropertyBag : PropertyBag
    {
    }
}
