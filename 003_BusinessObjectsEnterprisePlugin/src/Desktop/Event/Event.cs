/*
 * Gives an event a name, description, int type and an object for its specific kind.
 * CeEvents_Fields holds the codes USER 0, FILE 1 and SCHEDULE 2, and of the per-kind interfaces
 * only IUserEvent exposes trigger.
 */
namespace BusinessObjects.Enterprise.Plugin.Desktop.Event {

	public struct CeEvents_Fields
	{
		public const int USER = 0;
		public const int FILE = 0x1;
		public const int SCHEDULE = 0x2;
	}

	public interface IEvent
	{
		string EventName { get; set; }
		string Description { get; set; }
		int EventType { get; set; }
		object EventInterface { get; }			
	}

	public interface IUserEvent
	{
		void trigger();
	}

	public interface IFileEvent
	{
		string FileName{ get; set; }
		string ServerFriendlyName{ get; set; }
	}

	public interface IScheduleEvent
	{
		int DependencyType{ get; set; }
	}
}
