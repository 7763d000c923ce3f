/*
 * Flags enum of export modes, each on its own bit from 0x1 to 0x80. For example, ceExportDefault |
 * ceExportEnableAutoRename gives 0x11.
 */
using System;

namespace BusinessObjects.Enterprise.Biar
{
	[Flags]
	public enum CeExportMode
	{
		ceExportDefault           			= 0x00000001,
		ceExportBuildMapOnly      			= 0x00000002,
		ceExportCompelete         			= 0x00000004,
		ceExportEnableCUIDMatching			= 0x00000008,
		ceExportEnableAutoRename  			= 0x00000010,
		ceExportEnableRightsFidelity		= 0x00000020,
		ceExportMapGroupToLDAP        		= 0x00000040,
		ceExportMapGroupToActiveDirectory	= 0x00000080
	}
}
