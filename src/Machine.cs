/*
 * Resolves the local machine's account to its security identifier through the Win32
 * LookupAccountName call, and builds a domain-qualified machine name from environment data.
 * GetMachineSID passes the machine name to the private wrapper, which fills fixed-size buffers and
 * converts the raw bytes into a SecurityIdentifier. Both public methods turn any failure into
 * null.
 */
namespace CYLEDEX
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Security;
    using System.Security.Principal;

    ///<summary>
    ///Access methods in one safe place.
    ///</summary>
    public static class Machine
    {
        #region Structures and Enums
        /// <summary>
        /// Values start at 1 so the enum lines up with the numeric codes that the native call
        /// writes into peUse.
        /// </summary>
        internal enum SID_NAME_USE
        {
            SidTypeUser = 1,
            SidTypeGroup,
            SidTypeDomain,
            SidTypeAlias,
            SidTypeWellKnownGroup,
            SidTypeDeletedAccount,
            SidTypeInvalid,
            SidTypeUnknown,
            SidTypeComputer
        }
        #endregion

        internal static class InterOp
        {
            [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern bool LookupAccountName(
                string machineName,
                string accountName,
                byte[] sid,
                ref int sidLen,
                StringBuilder domainName,
                ref int domainNameLen,
                out SID_NAME_USE peUse);
        }

        private static SecurityIdentifier LookupAccountName(
          string systemName,
          string accountName,
          out string refDomain,
          out SID_NAME_USE use)
        {
            // Both lengths are passed by reference, and the native call rewrites them. If a buffer
            // is too small, the call returns false, which ends in the Win32Exception below.
            int sidLen = 1024;
            int domainLen = 1024;
            byte[] sid = new byte[sidLen];
            StringBuilder domainName = new StringBuilder(domainLen);

            if (InterOp.LookupAccountName(systemName, accountName, sid, ref sidLen, domainName, ref domainLen, out use))
            {
                refDomain = domainName.ToString();
                // The SID starts at offset 0 of the byte buffer.
                return new SecurityIdentifier(sid, 0);
            }

            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        public static string GetMachineSID()
        {
            try
            {
                string refDomain;
                SID_NAME_USE peUse;
                // A null system name makes the lookup run on the local computer.
                SecurityIdentifier si = Machine.LookupAccountName(null, Environment.MachineName, out refDomain, out peUse);
                return si.Value;
            }
            catch { }

            return null;
        }

        ///<summary>
        ///Retrieves the Windows local machine domain name and host name.
        ///</summary>
        /// <returns>string, null if call failed</returns>
        public static string GetMachineName()
        {
            try
            { return Environment.UserDomainName + "\\" + Environment.MachineName; }
            catch { return null; }
        }
    }
}
