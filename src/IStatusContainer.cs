/*
 * Carries one readable and writable int named HResult and nothing else.
 */
namespace CYLEDEX
{
  using System;
  using System.Runtime.InteropServices;

  #region COM Interfaces: IStatusContainer
  //===================================
  [ComVisible(true)]
  [Guid("0837CBE7-156C-400b-925E-63D9381DCB99")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IStatusContainer
  {
    int HResult
    {
      get;
      set;
    }
  }
  //===================================
  #endregion COM Interfaces: IStatusContainer
}
