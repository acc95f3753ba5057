/*
 * Group identity interface that redeclares IIdentifiable's Guid ID and its string get and set
 * methods with new, adding nothing else.
 */
using System;
using System.Runtime.InteropServices;

namespace CYLEDEX
{
  #region COM Interfaces: IGroupID
  //=================================
  [Guid("88D7ED14-A997-4b7c-B86A-544822D06440")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  [ComVisible(true)]
  public interface IGroupID : IIdentifiable
  {
    new Guid ID
    {
      get;
      set;
    }

    new string GetStringID();

    new int SetStringID(string szID);
  }
  //=================================
  #endregion COM Interfaces: IGroupID
}
