using System.Runtime.InteropServices;

namespace CYLEDEX
{
    /// <summary>
    /// Lock status of one workstation and when it last changed.
    /// </summary>
    [ComVisible(true), GuidAttribute("A005728F-CF64-49F8-9294-CA994C4A80EF"),
    InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWorkstationLockInfo
    {
        WorkstationLockStatus LockStatus
        {
        get;
        set;
        }
        // The timestamp is exposed as a long through a method, not a property.
        long GetLastChanged();
    }
}
