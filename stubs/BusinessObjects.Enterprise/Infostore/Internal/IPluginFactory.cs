// Stand-in for the SDK's plug-in factory contract: the platform makes each plug-in object through it.
namespace BusinessObjects.Enterprise
{
    public partial interface IPluginFactory
    {
        /// <summary>a new object of the category ("desktop", "admin", "auth")</summary>
        object makePlugin( string category );
    }
}

namespace BusinessObjects.Enterprise.Infostore.Internal
{
    public partial interface IPluginFactory : BusinessObjects.Enterprise.IPluginFactory
    {
    }
}
