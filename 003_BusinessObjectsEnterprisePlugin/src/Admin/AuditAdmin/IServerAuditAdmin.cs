namespace BusinessObjects.Enterprise.Plugin.Admin.AuditAdmin
{
	/// <summary>
	/// The audit switches of one server kind, as IAuditAdmin.ServerAuditAdmin returns them; cast
	/// it to the interface of the kind (ICmsAuditAdmin, ICacheServerAuditAdmin, ...).
	/// </summary>
	public interface IServerAuditAdmin
	{
	}
}
