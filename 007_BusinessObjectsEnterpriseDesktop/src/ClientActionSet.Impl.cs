namespace BusinessObjects.Enterprise.Desktop
{
    // the other half of the partial class: the typed COM interface of the plug-in object
    public partial class ClientActionSet
    {
        ISClientActionSet m_Impl;
    }
}
