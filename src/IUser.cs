/*
 * Describes an account by login, display and domain names, a workstation name, a SID and a
 * description, plus a WSID link to a workstation and a long from GetLastUpdated. Like IGroup, it
 * lists IIdentifiable both directly and through IUserID, and it redeclares the identity members
 * with new.
 */
namespace CYLEDEX
{
  using System;
  using System.Runtime.InteropServices;

  #region COM Interfaces: IUser
  //===================================
  [ComVisible(true)]
  [Guid("0E9F0A27-3A71-44ab-A092-5BD7630DC338")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IUser : IUserID, IIdentifiable
  {
    new Guid ID
    {
      get;
      set;
    }

    new string GetStringID();

    new int SetStringID(string szID);

    #region Public properties

    string LoginName
    {
      get;
      set;
    }

    string DisplayName
    {
      get;
      set;
    }

    string DomainName
    {
      get;
      set;
    }

    string WorkstationName
    {
      get;
      set;
    }

    string SID
    {
      get;
      set;
    }

    string Description
    {
      get;
      set;
    }

    long GetLastUpdated();

    WorkstationID WSID
    {
      get;
      set;
    }

    #endregion Public properties
  }
  //===================================
  #endregion COM Interfaces: IUser
}
