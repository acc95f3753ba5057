/*
 * Holds a byte payload that callers can set or read directly as Data, or as text through the
 * string and Base64 method pairs. The two setters return an int.
 */
namespace CYLEDEX
{
  using System;
  using System.Runtime.InteropServices;

  #region COM Interfaces: IDataContainer
  //===================================
  [ComVisible(true)]
  [Guid("5FF770C2-5BB3-47c6-BCFF-B8923DF94302")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IDataContainer
  {
    byte[] Data { get; set; }

    int SetDataString(string szData);

    string GetDataString();

    int SetDataBase64(string szData);

    string GetDataBase64();
  }
  //===================================
  #endregion COM Interfaces: IDataContainer
}
