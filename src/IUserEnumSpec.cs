/*
 * Declares a dispatch-only COM contract for user enumeration settings, extending IEnumSpec with a
 * record window, sort direction, a read-only total count, and workstation and group filters.
 */
using System.Runtime.InteropServices;

namespace CYLEDEX
{
    [ComVisible(true), GuidAttribute("63B96C81-3134-44b4-8C35-BAAED0BAC672"),
    InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IUserEnumSpec: IEnumSpec
    {
        // Holds a begin end query window
        EnumRange Records
        {
        get;
        set;
        }
        // User sorts ascending?
        bool SortAscending
        {
        get;
        set;
        }
	    int TotalCount
	    {
	    get;
	    }
	    WorkstationID EnumByWS
	    {
	    get;
	    set;
	    }
	    GroupID EnumByGroup
	    {
	    get;
	    set;
	    }
    }
}
