/*
 * Adds SMTP delivery settings to schedule options: server, domain, port, authentication mode,
 * credentials, sender, subject, message, recipient lists and attachments. Each of the four
 * obsolete members with the Smtp prefix names its replacement in its attribute.
 */
using System;
using System.Collections;
using BusinessObjects.Enterprise.Infostore;

namespace BusinessObjects.Enterprise.Plugin.Destination.Smtp
{
	/// <summary>
	/// Marked serializable, with None 0, Plain 1 and Login 2 as separate modes rather than flags
	/// that can be combined.
	/// </summary>
	[Serializable]
	public enum SmtpAuthentication
	{
		None = 0x00,
		Plain = 0x01,
		Login = 0x02
	}
	public interface ISmtpOptions : IScheduleOptions
	{
		string DomainName{get; set;}
		string ServerName{get; set;}
		int Port{get; set;}
		SmtpAuthentication SmtpAuthentication{ get;set;}
		string UserName{get; set;}
		string Password {get; set;}
		bool PasswordSet{get;}
		bool PasswordEmpty{get;}
		string SenderAddress{get; set;}
		string Subject{get; set;}
		string Message{get; set;}
		IList ToAddresses{get;}
		IList CCAddresses{get;}
		IAttachments Attachments{get;}
		bool AttachmentsEnabled{get; set;}
		[Obsolete("This property has been deprecated; use \"UserName\" instead.")]
		string SmtpUserName{get; set;}
		[Obsolete("This property has been deprecated; use \"Password\" instead.")]
		string SmtpPassword {get; set;}
		[Obsolete("This property has been deprecated; use \"PasswordSet\" instead.")]
		bool SmtpPasswordSet{get;}
		[Obsolete("This property has been deprecated; use \"PasswordEmpty\" instead.")]
		bool SmtpPasswordEmpty{get;}
	}
}
