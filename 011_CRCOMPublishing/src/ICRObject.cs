/*
 * COM dual interface for one item in the remote object tree, such as a folder or report: its
 * identity, kind, owner, times and children.
 */
using System;
using System.Runtime.InteropServices;

namespace CR_COM_Publishing
{
	[Guid("2B30021A-CD8D-48cf-8F96-2C29F369C865"),
	 InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ICRObject
	{
		string getName();
		string getKind();
		string getObjectID() ;
		string getParentID() ; 
		string getOwner() ;
		string getDescription() ; 
		ICRObject[] getChildren();
		DateTime getCreateTime() ; 
		DateTime getLastUpdateTime();
	}
}
