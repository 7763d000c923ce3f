/*
 * Declares one parameterless factory method that returns an IServerAuditAdmin.
 */
using BusinessObjects.Enterprise.Platform.Exceptions;

namespace BusinessObjects.Enterprise.Plugin.Admin.AuditAdmin.Internal
{
	public interface IAuditAdminFactory
	{
		IServerAuditAdmin GetAuditAdmin();
	}
}
