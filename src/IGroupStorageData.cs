/*
 * Group-owned storage entry that combines the storage record, its ID, a hash and a byte container.
 * It redeclares those members with new and adds OwnerGID to tie the entry to a group. GetStringID
 * and SetStringID are not redeclared here, so they come only from the inherited interfaces.
 */
namespace CYLEDEX
{
  using System;
  using System.Runtime.InteropServices;

  #region COM Interfaces: IGroupStorageData
  //===================================
  [ComVisible(true)]
  [Guid("3D32CE3F-5215-403f-8759-4C7EC49A4E21")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IGroupStorageData : IStorageData, IStorageDataID, IIdentifiable, IHashed, IDataContainer
  {
    new Guid ID
    {
      get;
      set;
    }

    new string Name
    {
      get;
      set;
    }

    new string Hash
    {
      get;
      set;
    }

    new byte[] Data
    {
      get;
      set;
    }

    new int SetDataString(string szData);

    new string GetDataString();

    new int SetDataBase64(string szData);

    new string GetDataBase64();

    new string Description
    {
      get;
      set;
    }

    new long GetLastUpdated();

    new int Flag
    {
      get;
      set;
    }

    new int DataSize
    {
      get;
      set;
    }

    GroupID OwnerGID
    {
      get;
      set;
    }
  }
  //===================================
  #endregion COM Interfaces: IGroupStorageData
}
