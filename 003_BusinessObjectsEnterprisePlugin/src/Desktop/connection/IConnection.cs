/*
 * Reports one connection's user, server names, access and logon times, failed logons and
 * authentication method.
 */
using System;

namespace BusinessObjects.Enterprise.Plugin.Desktop.connection
{
	public interface IConnection 
	{ 
		String UserAlias{get;}
		String UserID{get;}
		String CMSName{get;}
		String ApsName{get;}
		DateTime LastAccess{get;}
		DateTime LastLogon{get;}
		int FailedLogonCount{get;}
		String AuthenticationMethod{get;}
	}
}
