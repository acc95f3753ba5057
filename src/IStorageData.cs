/*
 * Common shape of a stored entry. It merges the storage ID, Guid identity, hash and byte container
 * interfaces and redeclares their members with new so they sit on this interface too. It also adds
 * Description, a long from GetLastUpdated, an int Flag and an int DataSize. The group storage
 * interface builds on it and adds an owner group.
 */
namespace CYLEDEX
{
  using System;
  using System.Runtime.InteropServices;

  #region COM Interfaces: IStorageData
  //===================================
  [ComVisible(true)]
  [Guid("E126D82A-27D5-4017-94DF-3491DCD2390D")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IStorageData : IStorageDataID, IIdentifiable, IHashed, IDataContainer
  {
    new Guid ID
    {
      get;
      set;
    }

    new string GetStringID();

    new int SetStringID(string szID);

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

    string Description
    {
      get;
      set;
    }

    long GetLastUpdated();

    int Flag
    {
      get;
      set;
    }

    int DataSize
    {
      get;
      set;
    }
  }
  //===================================
  #endregion COM Interfaces: IStorageData
}
