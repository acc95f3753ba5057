namespace CYLEDEX
{
    using System;
    using System.ComponentModel;
    using System.Security.Principal;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Access methods in one safe place.
    /// </summary>
    public static class Account
    {
        ///<summary>
        ///A collection of functions to parse Windows NT account names.
        ///</summary>
        public class Parsers
        {
            /// <summary>
            /// Retrieves the account name of a qualified or unqualified network logon name.
            /// </summary>
            /// <param name="NetworkName">Server-qualified or unqualified NT account name string</param>
            public static string GetUserName(string NetworkName)
            {
                string suffix = NetworkName.SubstringBefore(@"\");
                
                if (suffix.Length > 0)
                    return NetworkName.SubstringAfter(@"\");
                
                // A trailing "@" leaves nothing after it, so "bob@" is returned whole.
                suffix = NetworkName.SubstringAfter(@"@");
                if (suffix.Length > 0)
                    return NetworkName.SubstringBefore(@"@");
                
                return NetworkName;
            }

            /// <summary>
            /// Retrieves the domain name of a qualified or unqualified network logon name.
            /// </summary>
            /// <param name="NetworkName">Server-qualified or unqualified NT account name string</param>
            /// <returns>Returns null if name is unqualified</returns>
            public static string GetDomainName(string NetworkName)
            {
                string strDomain = NetworkName.SubstringBefore(@"\");
                if (strDomain.Length > 0)
                    return strDomain;

                strDomain = NetworkName.SubstringAfter(@"@");
                if (strDomain.Length > 0)
                    return strDomain;

                // Unqualified names give null, never an empty string.
                return null;
            }
        } // class Parsers


        internal class InterOp
        {
            /// <summary>
            /// Returns nonzero on success. SetLastError lets the failure paths read the Win32 error
            /// through GetLastWin32Error.
            /// </summary>
            [DllImport("advapi32.dll", SetLastError=true)]
            public static extern int LogonUser(String lpszUserName,
                                    String lpszDomain,
                                    String lpszPassword,
                                    int dwLogonType,
                                    int dwLogonProvider,
                                    ref IntPtr phToken);

            [DllImport("advapi32.dll", CharSet=CharSet.Auto, SetLastError=true)]
            public static extern int DuplicateToken(IntPtr hToken, 
                                        int impersonationLevel,  
                                        ref IntPtr hNewToken);

            // The virtual account, LocalSystem, is trusted to the operating system security context.
            // It is not possible to impersonate the security context because of a potential escalation 
            // of privileges exposure. The RevertToSelf function always returns TRUE for that process.
            //
            // Windows Server 2003 and Windows XP/2000:  The LocalSystem account can impersonate the 
            // security context if it is found on the thread token.
            [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern bool RevertToSelf();

            [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
            public static extern bool CloseHandle(IntPtr handle);
        } // class InterOp


        /// <summary>
        /// Use this in a using block: the constructor starts impersonation and Dispose undoes it.
        /// If the constructor throws, no new impersonation was started and there is nothing to
        /// dispose.
        /// </summary>
        public class Impersonate : IDisposable
        {
            private const int LOGON32_LOGON_INTERACTIVE = 2;
            private const int LOGON32_PROVIDER_DEFAULT = 0;

            WindowsImpersonationContext impersonationContext;

            public Impersonate(string szUserName, string szDomainName, string szPasswd)
            { ImpersonateUser(szUserName, szDomainName, szPasswd); }

            public void Dispose()
            { Undo(); }

            private void ImpersonateUser(string szUserName, string szDomainName, string szPasswd)
            {
                WindowsIdentity tempWindowsIdentity = null;
                IntPtr token = IntPtr.Zero;
                IntPtr tokenDuplicate = IntPtr.Zero;
                
                try
                {
                    // Any impersonation already on the thread is dropped first, so the logon and
                    // token calls run as the process.
                    if (InterOp.RevertToSelf()) 
                    {
                        if (InterOp.LogonUser(szUserName, szDomainName, szPasswd, 
                            LOGON32_LOGON_INTERACTIVE, 
                            LOGON32_PROVIDER_DEFAULT, ref token) != 0)
                        {
                            // Only the duplicate token becomes the identity. The logon token is
                            // used just to make it.
                            if (InterOp.DuplicateToken(token, 2, ref tokenDuplicate) != 0)
                            {
                                tempWindowsIdentity = new WindowsIdentity(tokenDuplicate);
                                impersonationContext = tempWindowsIdentity.Impersonate();
                            }
                            else { throw new Win32Exception(System.Runtime.InteropServices.Marshal.GetLastWin32Error()); }
                        }
                        else { throw new Win32Exception(System.Runtime.InteropServices.Marshal.GetLastWin32Error()); }
                    }
                    else { throw new Win32Exception(System.Runtime.InteropServices.Marshal.GetLastWin32Error()); }
                }
                finally
                {
                    // Both handles are closed on every path, success or failure.
                    if (token != IntPtr.Zero)
                        InterOp.CloseHandle(token);

                    if (tokenDuplicate != IntPtr.Zero)
                        InterOp.CloseHandle(tokenDuplicate);
                }
            }

            /// <summary>
            /// Does nothing when impersonation never started.
            /// </summary>
            private void Undo()
            { if (impersonationContext != null) impersonationContext.Undo(); }
        }
    }
}
