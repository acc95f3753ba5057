/*
 * Declares a dispatch-only COM identifier for a stored user-data item: a Guid ID, its string get
 * and set pair, and a name.
 */
using System;
using System.Runtime.InteropServices;

namespace CYLEDEX
{
	[ComVisible(true), GuidAttribute("6A38E45F-66D5-4222-B776-ED40350931C7"),
	InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IUserStorageDataID:IStorageDataID, IIdentifiable
	{
		Guid ID
		{
		get;
		set;
		}
		string GetStringID();
	    int SetStringID(string szID);
		
		string Name
		{
		get;
		set;
		}	
	}
}
