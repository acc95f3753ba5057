/*
 * Identity of a group storage entry. It redeclares the storage ID members with new: the Guid ID,
 * the string ID methods and Name. It adds nothing, so it carries both a GUID key and a name.
 */
using System;
using System.Runtime.InteropServices;

namespace CYLEDEX
{
  #region COM Interfaces: IGroupStorageDataID
  //=================================
  [Guid("CDA4DCC5-D5AD-4b0b-A6BB-6580D7B798EC")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  [ComVisible(true)]
  public interface IGroupStorageDataID : IStorageDataID, IIdentifiable
  {
    new Guid ID
    {
      get;
      set;
    }

    new string GetStringID();

    new int SetStringID(string szID);

    #region Public properties

    new string Name
    {
      get;
      set;
    }

    #endregion Public properties
  }
  //=================================
  #endregion COM Interfaces: IGroupStorageDataID
}
