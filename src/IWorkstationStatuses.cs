/*
 * Declares a dispatch-only COM view of a workstation's status times, each returned as a long from
 * a method, with only the ID writable.
 */
using System;
using System.Runtime.InteropServices;

namespace CYLEDEX
{
	[ComVisible(true), GuidAttribute("30D36A37-139E-48c6-8050-48AC8D346A3A"),
	InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IWorkstationStatuses:IWorkstationID, IIdentifiable
	{
        Guid ID
        {
        get; 
        set;
        }
		long GetLastAssigned();
		long GetLastConnected();
		long GetLastRefreshed();
	}
}
