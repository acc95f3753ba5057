using System;
using System.Runtime.InteropServices;

namespace CYLEDEX
{
	/// <summary>
	/// Status reported by a workstation, keyed by the same workstation identity.
	/// </summary>
	[ComVisible(true), GuidAttribute("5B81C703-117B-4bc2-B882-B0C1EF457D69"),
	InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IWorkstationReportedStatus:IStatusContainer, IWorkstationID, IIdentifiable
	{
        Guid ID
        {
        get; 
        set;
        }
        string GetStringID(); // Returns string representation of the ID
        int SetStringID(string szID);//Sets object id by string
		// Workstation error code
		int HResult
		{
		get;
		set;
		}
		/// <summary>
		/// Timestamps are returned as long values rather than DateTime.
		/// </summary>
		long GetLastUpdated();
		//Get Comments
		string Comment
		{
        get;
		}
	}
}
