/*
 * Read-only view of server license state: days before expiration, license count and type,
 * registered count, product ID and a ProductActivationStatus value. With no setters, values can be
 * read but not changed through this interface.
 */
namespace CYLEDEX
{
  using System;
  using System.Runtime.InteropServices;

  #region COM Interfaces: IServerInfo
  //===================================
  [ComVisible(true)]
  [Guid("58E2C83E-D0C8-4299-AF63-C593F6A174F2")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IServerInfo
  {
    int DaysBeforeExpiration
    {
      get;
    }

    int LicenseCount
    {
      get;
    }

    int LicenseType
    {
      get;
    }

    int RegisteredCount
    {
      get;
    }

    int ProductID
    {
      get;
    }

    ProductActivationStatus ProductStatus
    {
      get;
    }
  }
  //===================================
  #endregion COM Interfaces: IServerInfo
}
