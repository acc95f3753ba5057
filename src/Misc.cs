/*
 * Defines two COM-visible enums marked for data-contract serialization: a workstation lock state
 * and a product activation status.
 */
using System; 
using System.Runtime.InteropServices;
using System.Security.Cryptography; 
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace CYLEDEX
{
    [ComVisible(true), DataContract]
    public enum WorkstationLockStatus
    {
      [EnumMember] Unlocked,
      [EnumMember] LockPending,
      [EnumMember] Locked,
      [EnumMember] UnlockPending
    } // workstation lock status
    /// <summary>
    /// Values are powers of two so states combine; for example Expired | ClockBack is 6, and None
    /// (0) means no bit is set.
    /// </summary>
    [Flags]
    [ComVisible(true), DataContract]
    public enum ProductActivationStatus
    {
      [EnumMember] None = 0,
      [EnumMember] OK = 1,
      [EnumMember] Expired = 2,
      [EnumMember] ClockBack = 4,
      [EnumMember] Void = 8,
      [EnumMember] ConfigFailure = 16
    } // workstation activation status
}
