using System;
using System.Runtime.InteropServices;

namespace CYLEDEX
{
	/// <summary>
	/// Exposed to COM via IDispatch; the GUID identifies this interface to script and native
	/// callers.
	/// </summary>
	[ComVisible(true), GuidAttribute("B738871E-815E-47cd-9C32-D0100A6283D7"),
	InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IUserID:IIdentifiable
	{
		Guid ID
		{
		get;
		set;
		}
        string GetStringID(); // Returns string representation of the ID
        int SetStringID(string szID);//Sets object id by string
 	}
}
