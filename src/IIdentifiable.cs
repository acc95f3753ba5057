/*
 * Root identity contract: a Guid ID plus methods to read and write it as a string, where
 * SetStringID returns an int. Most identity interfaces here redeclare these members.
 */
using System;
using System.Runtime.InteropServices;

namespace CYLEDEX
{
  #region COM Interfaces: IIdentifiable
  //=================================
  [ComVisible(true)]
  [Guid("2628E352-C70E-4e42-9E06-5D3185048B23")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IIdentifiable
  {
    Guid ID
    {
      get;
      set;
    }

    string GetStringID();

    int SetStringID(string szID);
  }
  //=================================
  #endregion COM Interfaces: IIdentifiable
}
