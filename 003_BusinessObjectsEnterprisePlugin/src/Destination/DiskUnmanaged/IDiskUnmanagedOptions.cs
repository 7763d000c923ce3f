/*
 * Adds credentials and a destination file list to schedule options; PasswordSet and PasswordEmpty
 * report the password's state.
 */
using System.Collections;
using BusinessObjects.Enterprise.Infostore;

namespace BusinessObjects.Enterprise.Plugin.Destination.DiskUnmanaged {

	public interface IDiskUnmanagedOptions : IScheduleOptions
	{
		string UserName{get; set;}
		string Password {get; set;}
		bool PasswordSet{get;}
		bool PasswordEmpty{get;}
		IList DestinationFiles{get;}
	}
}
