/*
 * Describes a group by name, description, workstation count and a read-only HasSettings flag on
 * top of its identity. The new redeclarations of ID, GetStringID and SetStringID give this
 * interface its own members with those signatures, and a class with one public member of each
 * satisfies every declaration at once.
 */
namespace CYLEDEX
{
  using System;
  using System.Runtime.InteropServices;

  #region COM Interfaces: IGroup
  //===================================
  [ComVisible(true)]
  [Guid("70056739-2C81-4cd8-90FF-011A5F99E4FC")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IGroup : IGroupID, IIdentifiable
  {
    new Guid ID
    {
      get;
      set;
    }

    new string GetStringID();

    new int SetStringID(string szID);

    #region Public properties

    string Name
    {
      get;
      set;
    }

    string Description
    {
      get;
      set;
    }

    int WorkstationCount
    {
      get;
      set;
    }

    bool HasSettings
    {
      get;
    }

    #endregion Public properties

    long GetLastUploaded();
  }
  //===================================
  #endregion COM Interfaces: IGroup
}
