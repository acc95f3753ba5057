/*
 * Read-only license report with a numeric action, status, unit count and product ID, plus the
 * license ID and a LicenseStatusText next to the numeric status. No setters exist, so callers can
 * only inspect the values.
 */
namespace CYLEDEX
{
  using System;
  using System.Runtime.InteropServices;

  #region COM Interfaces: ILicenseInfo
  //===================================
  [ComVisible(true)]
  [Guid("C7729919-201A-4fcd-B0B4-02EA75FCC669")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface ILicenseInfo
  {
    int LicenseAction
    {
      get;
    }

    int LicenseStatus
    {
      get;
    }

    int NumberOfUnits
    {
      get;
    }

    int ProductID
    {
      get;
    }

    string LicenseID
    {
      get;
    }

    string LicenseStatusText
    {
      get;
    }
  }
  //===================================
  #endregion COM Interfaces: ILicenseInfo
}
