namespace BusinessObjects.Enterprise.Desktop
{
	// the other half of the partial class: the typed COM interface of the plug-in object
	public partial class DeltaStore
	{
		ISDeltaStore m_Impl;
	}
}
