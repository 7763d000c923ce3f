namespace CrystalDecisions.Enterprise.Admin
{
	// the other half of the partial class: the typed COM interface of the server's admin object
	public partial class SingleSignOnAdmin
	{
		ISSingleSignOnAdmin m_Impl;
	}
}
