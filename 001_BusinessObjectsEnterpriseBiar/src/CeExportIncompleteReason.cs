/*
 * Three export-incomplete reasons, numbered 0, 1 and 2 in declaration order because no values are
 * given.
 */
namespace BusinessObjects.Enterprise.Biar
{
	public enum CeExportIncompleteReason
	{
		ceExportIncompleteParent,
		ceExportIncompleteSecurity,
		ceExportIncompleteOwner,
	}
}
