using System;
using System.Runtime.InteropServices;

namespace CYLEDEX
{
	/// <summary>
	/// Identity-only view of a workstation storage record: the GUID plus its name.
	/// </summary>
	[ComVisible(true), GuidAttribute("8072B5ED-6E6D-4C1A-8843-08F16CFEA1AD"),
	InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IWorkstationStorageDataID:IStorageDataID, IIdentifiable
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
