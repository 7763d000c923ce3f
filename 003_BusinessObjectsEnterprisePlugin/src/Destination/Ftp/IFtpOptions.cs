/*
 * Adds an FTP server, port, account, credentials and destination files to schedule options, with
 * flags that report the password's state.
 */
using System.Collections;
using BusinessObjects.Enterprise.Infostore;

namespace BusinessObjects.Enterprise.Plugin.Destination.Ftp
{
	public interface IFtpOptions : IScheduleOptions
	{
		string ServerName{get; set;}
		int Port{get; set;}
		string UserName{get; set;}
		string Password {get; set;}
		bool PasswordSet{get;}
		bool PasswordEmpty{get;}
		string Account{get; set;}
		IList DestinationFiles{get;}
	}
}
