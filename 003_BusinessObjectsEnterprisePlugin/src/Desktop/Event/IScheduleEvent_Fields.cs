/*
 * Defines schedule event outcome codes, set once in the static constructor: FAILURE 0, SUCCESS 1,
 * BOTH 2.
 */
namespace BusinessObjects.Enterprise.Plugin.Desktop.Event
{
    public struct IScheduleEvent_Fields
	{
		public static readonly int FAILURE;
		public static readonly int SUCCESS;
		public static readonly int BOTH;

		static IScheduleEvent_Fields()
		{
			FAILURE = 0;
			SUCCESS = FAILURE + 1;
			BOTH = SUCCESS + 1;
		}

    }
}
