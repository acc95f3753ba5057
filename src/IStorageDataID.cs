/*
 * Identity of a stored entry. It redeclares IIdentifiable's Guid and string ID members with new
 * and adds a writable Name, so an entry has a name as well as a GUID key.
 */
namespace CYLEDEX
{
  using System;
  using System.Runtime.InteropServices;

  #region COM Interfaces: IStorageDataID
  //===================================
  [ComVisible(true)]
  [Guid("8609547C-33AC-4056-83C6-B18627434153")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IStorageDataID : IIdentifiable
  {
    new Guid ID
    {
      get;
      set;
    }

    new string GetStringID();

    new int SetStringID(string szID);

    string Name
    {
      get;
      set;
    }
  }
  //===================================
  #endregion COM Interfaces: IStorageDataID
}
