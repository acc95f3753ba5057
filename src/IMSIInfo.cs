/*
 * Read-only result of the installation calls, giving a server URL and a login name together with
 * the package itself as bytes in msiStream.
 */
namespace CYLEDEX
{
  using System;
  using System.Runtime.InteropServices;

  #region COM Interfaces: IMSIInfo
  //===================================
  [ComVisible(true)]
  [Guid("647ACFC1-E9C9-4bf0-BE0B-26C370E2B4B7")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IMSIInfo
  {
    string serverURL
    {
      get;
    }

    string loginName
    {
      get;
    }

    byte[] msiStream
    {
      get;
    }
  }
  //===================================
  #endregion COM Interfaces: IMSIInfo
}
