using System.Runtime.InteropServices;

namespace CYLEDEX
{
    /// <summary>
    /// Workstation enumeration window: the paging of IEnumSpec plus the sort column and an
    /// optional group filter.
    /// </summary>
    [ComVisible(true), GuidAttribute("1E96AF50-8F9B-4C47-95E5-6EB23AB65F53"),
    InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWorkstationEnumSpec: IEnumSpec
    {
        // Holds a begin end query window
        EnumRange Records
        {
        get;
        set;
        }
        // Workstation sorts ascending?
        bool SortAscending
        {
        get;
        set;
        }
        // Filled in by the server
        int TotalCount
        {
        get;
        }
        WorkstationEnumSpec.SortColumnEnum SortBy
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
