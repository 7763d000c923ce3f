/*
 * Each attachment pairs a MIME type with an embed name, and IAttachments is an IList that adds one
 * from both values.
 */
using System;
using System.Collections;
namespace BusinessObjects.Enterprise.Plugin.Destination.Smtp
{
	public interface IAttachment
	{
		string MimeType{get; set;}
		string EmbedName{get; set;}
	}

	public interface IAttachments : IList
	{
		IAttachment add(String mimeType,String embedName);		
	}
}
