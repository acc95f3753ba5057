/*
 * Describes a span of records by Start, Length and End, all three readable and writable. How a
 * value set on one affects the others is left to the implementing class.
 */
namespace CYLEDEX
{
  using System;
  using System.Runtime.InteropServices;

  #region COM Interfaces: IEnumRange
  //===================================
  [ComVisible(true)]
  [Guid("88E0D4CE-A1D1-4252-8F11-0E95E9C42D17")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IEnumRange
  {
    int Start
    {
      get;
      set;
    }

    int Length
    {
      get;
      set;
    }

    int End
    {
      get;
      set;
    }
  }
  //===================================
  #endregion COM Interfaces: IEnumRange
}
