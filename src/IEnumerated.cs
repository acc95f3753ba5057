/*
 * Read-only collection view for COM callers. Count gives the size, and the integer indexer returns
 * items typed as object, which callers cast to the expected type.
 */
namespace CYLEDEX
{
  using System;
  using System.Runtime.InteropServices;

  #region COM Interfaces: IEnumerated
  //===================================
  [ComVisible(true)]
  [Guid("D5F0B0BD-4EE5-4784-B44A-BA5EE5C26A13")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IEnumerated
  {
    int Count
    {
      get;
    }

    object this[int index]
    {
      get;
    }
  }
  //===================================
  #endregion COM Interfaces: IEnumerated
}
