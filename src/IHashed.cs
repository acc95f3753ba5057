/*
 * Adds a single readable and writable Hash string. The storage data interfaces inherit it and
 * redeclare Hash with new.
 */
namespace CYLEDEX
{
  using System;
  using System.Runtime.InteropServices;

  #region COM Interfaces: IHashed
  //===================================
  [ComVisible(true)]
  [Guid("0196D1C7-B3C2-4f49-BD61-6486E9F2B6D4")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IHashed
  { 
    string Hash
    {
      get;
      set;
    }
  }
  //===================================
  #endregion COM Interfaces: IHashed
}
