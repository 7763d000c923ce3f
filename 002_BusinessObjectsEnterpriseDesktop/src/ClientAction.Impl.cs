namespace BusinessObjects.Enterprise.Desktop
{
	// the other half of the partial class: the typed COM interface of the plug-in object
	public partial class ClientAction
	{
		BusinessObjects.Enterprise.Desktop.ISClientAction m_Impl;
	}
}
