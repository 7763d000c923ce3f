/*
 * COM dual interface for a logon dialog that returns a session and, through ref parameters, the
 * credentials entered.
 */
namespace CR_COM_Publishing
{
using System;
using System.Runtime.InteropServices;

	[Guid("E460DBF3-45CA-41e1-9B1C-5E460AF568D8"),
	 InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ICRLogonDialog
	{
        object ShowDialog(string userName,string passWord,ref string outUserName,ref string outPassWord);
	}
}
