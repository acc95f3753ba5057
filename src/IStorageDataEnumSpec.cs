/*
 * Filter for storage enumerations, with separate owner properties for user, workstation and group
 * plus a read-only TotalCount. It does not derive from IEnumSpec, so it has no Records range or
 * sort flag.
 */
namespace CYLEDEX
{
  using System;
  using System.Runtime.InteropServices;

  #region COM Interfaces: IStorageDataEnumSpec
  //===================================
  [ComVisible(true)]
  [Guid("FFF2EEDC-09D0-4515-BCC0-D181BD940DBB")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IStorageDataEnumSpec
  {
    int TotalCount
    {
      get;
    }

    UserID OwnerUserID
    {
      get;
      set;
    }

    WorkstationID OwnerWSID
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
  #endregion COM Interfaces: IStorageDataEnumSpec
}
