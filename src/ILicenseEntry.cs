/*
 * Describes one license record as a product ID, license ID, password and Enabled flag, all
 * writable. The first three match the parameters that the activation calls take separately.
 */
namespace CYLEDEX
{
  using System;
  using System.Runtime.InteropServices;

  #region COM Interfaces: ILicenseEntry
  //===================================
  [ComVisible(true)]
  [Guid("67128954-FDB5-48c6-AD91-7DC7E418703F")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface ILicenseEntry
  {
    int ProductID
    {
      get;
      set;
    }

    string LicenseID
    {
      get;
      set;
    }

    string Password
    {
      get;
      set;
    }

    bool Enabled
    {
      get;
      set;
    }
  }
  //===================================
  #endregion COM Interfaces: ILicenseEntry
}
