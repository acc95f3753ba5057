namespace CYLEDEX
{
    using System;
    using Microsoft.Win32;
    using System.Reflection;

    public static class RegistrySettings
    {
        #region Default Keys and values
        /// <summary>
        /// All paths are relative to HKEY_LOCAL_MACHINE, and the others are built by appending to
        /// this one.
        /// </summary>
        public const string HKLM_DP = @"SOFTWARE\NorteNor";

        public const string HKLM_DPHOST = HKLM_DP + @"\DPHOST";
        public const string HKLM_DPHOST_VAL_HOSTID = @"HostId";

        public const string HKLM_CYLEDEX = HKLM_DP + @"\CYLEDEX";

        public const string HKLM_CYLEDEX_SERVER = HKLM_CYLEDEX + @"\Server";

        public const string HKLM_CYLEDEX_CLIENT = HKLM_CYLEDEX + @"\Client";
        public const string HKLM_CYLEDEX_EXPORT = HKLM_CYLEDEX + @"\Export";
        public const string HKLM_CYLEDEX_CLIENT_CRYPT = HKLM_CYLEDEX + @"\Client\Crypt";
        
        public const string HKLM_CYLEDEX_CLIENTVAL_SERVERDNSIDENTITY = @"Identity";
        public const string HKLM_CYLEDEX_CLIENTVAL_URL = @"Url";
        public const string HKLM_CYLEDEX_CLIENTVAL_PORT = @"Port";
        public const string HKLM_CYLEDEX_CLIENTVAL_SERVICE = @"Service";
        public const string HKLM_CYLEDEX_CLIENTVAL_PROTOCOL = @"Protocol";
        public const string HKLM_CYLEDEX_CLIENTVAL_MACHINE = @"Machine";
        #endregion

        /// <summary>
        /// On success the caller owns NewRegKey and must dispose it. On failure NewRegKey stays
        /// null and the HRESULT is returned.
        /// </summary>
        public static int OpenRegistryKey(string szKeyPath, ref RegistryKey NewRegKey)
        {
            NewRegKey = null;

            // On 64bit systems there is an additional registry interface created accessible via Wow6432Node
            // to provide backwards compatibility with 32bit applications. This compatibility interface :
            // (a) Is listed as a sub key of the requested registry key path
            // (b) Any attempt to create the requested subkey path will create an erroneous subkey pair in Wow6432Node
            // as well as the real registry key path.
            // Desired Behavior: We do not want to access the compatibility registry keys and thus we use try-catch
            // on a least priv basis (OpenSubKey). If the code fails, then we do as wished, namely, create the key.

            try
            {
                // An exception on open, such as denied write access, is treated like a missing key
                // and falls through to create.
                NewRegKey = Registry.LocalMachine.OpenSubKey(szKeyPath, true);
            }
            catch { NewRegKey = null; }

            if (null != NewRegKey)
                return ErrorCodes.S_SUCCESS;

            try
            {
                // CreateSubKey also opens an existing key for writing, so a key that exists but
                // could not be opened gets a second attempt here.
                NewRegKey = Registry.LocalMachine.CreateSubKey(szKeyPath);
            }
            catch (Exception Exc)
            {
                return Errors.ParseException(Exc, MethodBase.GetCurrentMethod());
            }
            
            if (null != NewRegKey)
                return ErrorCodes.S_SUCCESS;

            // Reached only if CreateSubKey returns null without throwing.
            return ErrorCodes.E_UNEXPECTED;
        }

        /// <summary>
        /// Opens without write access first. A missing key is still created, and that handle then
        /// comes from CreateSubKey.
        /// </summary>
        public static int OpenRegistryKeyReadOnly(string szKeyPath, ref RegistryKey NewRegKey)
        {
            NewRegKey = null;

            // On 64bit systems there is a secondary redirected registry space mounted at Wow6432Node
            // When opening keys read-only, we always hit the primary exact match keys first, so this redirection
            // ofter attempting to open the primary keys will never be reached. Only if we attempt to create to
            // the primary keys will we get the closely named secondary keys.

            try
            {
                NewRegKey = Registry.LocalMachine.OpenSubKey(szKeyPath, false);
            }
            catch { NewRegKey = null; }
            
            if (null != NewRegKey)
                return ErrorCodes.S_SUCCESS;

            try
            {
                NewRegKey = Registry.LocalMachine.CreateSubKey(szKeyPath);
            }
            catch (Exception Exc)
            {
                return Errors.ParseException(Exc, MethodBase.GetCurrentMethod());
            }

            if (null != NewRegKey)
                return ErrorCodes.S_SUCCESS;

            return ErrorCodes.E_UNEXPECTED;
        }

        /// <summary>
        /// Opens szKeyPath under RegKey without write access. A missing key and a thrown error both
        /// give E_UNEXPECTED.
        /// </summary>
        public static int CheckRegistryKey(string szKeyPath, RegistryKey RegKey)
        {
            RegistryKey SubRegKey = null;

            try
            {
                SubRegKey = RegKey.OpenSubKey(szKeyPath);
            }
            catch { SubRegKey = null; }

            if (null != SubRegKey)
            {
                SubRegKey.Close();
                return ErrorCodes.S_SUCCESS;
            }

            return ErrorCodes.E_UNEXPECTED;
        }

        /// <summary>
        /// DeleteSubKey throws when the subkey is missing or has subkeys of its own. That exception
        /// is mapped through ParseException.
        /// </summary>
        public static int DeleteRegistrySubKey(string szSubKeyName, RegistryKey RegKey)
        {
            try
            {
                RegKey.DeleteSubKey(szSubKeyName);
            }
            catch (Exception Exc)
            {
                return Errors.ParseException(Exc, MethodBase.GetCurrentMethod());
            }

            return ErrorCodes.S_SUCCESS;
        }
    }
}
