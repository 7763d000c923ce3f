/*
 * Three export outcomes, numbered 0, 1 and 2. This is not a flags enum, so a value holds one
 * outcome.
 */
namespace BusinessObjects.Enterprise.Biar
{
	public enum CeExportSuccessCode
	{
		ceExportSucceeded,
		ceExportProblem,
		ceExportFailed
	}
}
