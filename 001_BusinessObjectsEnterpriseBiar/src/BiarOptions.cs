/*
 * Flags enum whose values are single bits, so options are combined with bitwise OR. The engine
 * options sit in the high bits, from 0x00010000 to 0x04000000, leaving the low 16 bits free.
 */
using System;

namespace BusinessObjects.Enterprise.Biar
{
	[Flags]
	public enum BiarOptions : int
	{
		/// <summary>
		/// Because each value is a separate power of two, INCLUDE_SECURITY | INCLUDE_FRS_FILES
		/// gives 0x00300000, and each bit can still be tested on its own.
		/// </summary>
		EXPORT_AS_CUSTOM			= 0x04000000,
		IMPORT_CALL_PLUGINS			= 0x02000000,
		XSD_DELTA_GENERATION		= 0x01000000,
		IMPORT_RELATIONS_NOT_DELTA	= 0x00800000,
		INCLUDE_HASH            	= 0x00400000,
		INCLUDE_SECURITY			= 0x00200000,
		INCLUDE_FRS_FILES			= 0x00100000,
		EXPORT_STRICT				= 0x00080000,
		DEBUG						= 0x00040000,
		EXPORT_DEPENDENCIES         = 0x00020000,
		OUTPUT_IDS                  = 0x00010000,

		// the import wizard's choices, in the free low bits; no engine test reads them
		Universe					= 0x00000001,
		Reports						= 0x00000002,
		Categories					= 0x00000004,
		Schedules					= 0x00000008,
		IncludeReportSchedules		= 0x00000010,
		ReplaceInstances			= 0x00000020,
		DeployWiz					= 0x00000040,
		UnicodeSupport				= 0x00000080,
	}
}
