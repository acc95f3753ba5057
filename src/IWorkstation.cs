using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace CYLEDEX
{
	/// <summary>
	/// Full workstation contract; identity members repeat those of IWorkstationID for COM dispatch.
	/// </summary>
	[ComVisible(true), GuidAttribute("F965EC26-EED7-414f-AA4C-50B0D61E7074"),
	InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IWorkstation:IWorkstationID, IIdentifiable
	{
		Guid ID
		{
		get;
		set;
		}
        string GetStringID(); // Returns string representation of the ID
        int SetStringID(string szID);//Sets object id by string
		
		string Name
		{
		get;
		set;
		}

		string Description
		{
		get; set;
		}

		string DomainName
		{
        get; set;
		}
		
		string SID
		{
		get; set;
		}
		
		// Group assigned
		GroupID AssignedGroupID
		{
		get;
		set;
		}

		// Internal parameters client can see 
		WorkstationReportedStatus ReportedStatus
		{
		get;
		}
		WorkstationStatuses Statuses
		{
		get;
		}
	}
}
