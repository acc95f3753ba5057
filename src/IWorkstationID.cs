using System;
using System.Runtime.InteropServices;

namespace CYLEDEX
{
    /// <summary>
    /// Base workstation identity; other workstation interfaces derive from it and repeat its
    /// members.
    /// </summary>
    [ComVisible(true), GuidAttribute("25F00007-2C21-42a1-A4A3-A3F69B8C28E4"),
    InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWorkstationID: IIdentifiable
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
