/*
 * Shapes an enumeration request: Records picks the range as an EnumRange and SortAscending sets
 * the order. TotalCount has only a getter here, so callers can read it but not set it.
 */
namespace CYLEDEX
{
  using System;
  using System.Runtime.InteropServices;

  #region COM Interfaces: IEnumSpec
  //===================================
  [ComVisible(true)]
  [Guid("6C9B90E6-F285-42cf-8B0D-58BF55FF4FD9")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IEnumSpec
  {
    EnumRange Records
    {
      get;
      set;
    }

    bool SortAscending
    {
      get;
      set;
    }

    int TotalCount
    {
      get;
    }
  }
  //===================================
  #endregion COM Interfaces: IEnumSpec
}
