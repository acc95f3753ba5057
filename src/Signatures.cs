using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;

namespace CYLEDEX
{
    public static class Signatures
    {
        #region P/Invoke CAPI constants and enums.

        /// <summary>
        /// Specifies which UI to be displayed.
        /// </summary>
        private enum UiChoice : int
        {
            WTD_UI_ALL = 1,
            WTD_UI_NONE,
            WTD_UI_NOBAD,
            WTD_UI_NOGOOD
        }

        /// <summary>
        /// Specifies how revocation is to be checked.
        /// </summary>
        private enum RevocationCheckFlags : int
        {
            WTD_REVOKE_NONE,
            WTD_REVOKE_WHOLECHAIN
        }

        /// <summary>
        /// Specifies the object to verify.
        /// </summary>
        private enum UnionChoice : int
        {
            WTD_CHOICE_FILE = 1,
            WTD_CHOICE_CATALOG,
            WTD_CHOICE_BLOB,
            WTD_CHOICE_SIGNER,
            WTD_CHOICE_CERT
        }

        /// <summary>
        /// Specifies what action to take with the cached handle.
        /// </summary>
        private enum StateAction : int
        {
            WTD_STATEACTION_IGNORE,
            WTD_STATEACTION_VERIFY,
            WTD_STATEACTION_CLOSE,
            WTD_STATEACTION_AUTO_CACHE,
            WTD_STATEACTION_AUTO_CACHE_FLUSH
        }

        /// <summary>
        ///  Specifies if TrustProvider should evaluate Enhanced Key Usage.
        /// </summary>
        private enum TrustProviderFlags : int
        {
            WTD_PROV_FLAGS_MASK = 0x0000ffff,
            WTD_USE_IE4_TRUST_FLAG = 0x00000001,
            WTD_NO_IE4_CHAIN_FLAG = 0x00000002,
            WTD_NO_POLICY_USAGE_FLAG = 0x00000004,
            WTD_REVOCATION_CHECK_NONE = 0x00000010,
            WTD_REVOCATION_CHECK_END_CERT = 0x00000020,
            WTD_REVOCATION_CHECK_CHAIN = 0x00000040,
            WTD_REVOCATION_CHECK_CHAIN_EXCLUDE_ROOT = 0x00000080,
            WTD_SAFER_FLAG = 0x00000100,
            WTD_HASH_ONLY_FLAG = 0x00000200,
            WTD_USE_DEFAULT_OSVER_CHECK = 0x00000400,
            WTD_LIFETIME_SIGNING_FLAG = 0x00000800,
            WTD_CACHE_ONLY_URL_RETRIEVAL = 0x00001000 // affects CRL retrieval and AIA retrieval
        }

        /// <summary>
        ///  Determines the user interface context.
        /// </summary>
        private enum UIContext : int
        {
            WTD_UICONTEXT_EXECUTE = 0,
            WTD_UICONTEXT_INSTALL = 1
        }

        #endregion P/Invoke CAPI enums.

        #region P/Invoke CAPI structures.

        /// <summary>
        /// Specifies the information that the function uses to 
        /// verify a trust subject that is a file.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct WINTRUST_FILE_INFO : IDisposable
        {

            public WINTRUST_FILE_INFO(string fileName, Guid subject)
            {
                cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_FILE_INFO));

                pcwszFilePath = fileName;

                if (subject != Guid.Empty)
                {
                    pgKnownSubject = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid)));
                    Marshal.StructureToPtr(subject, pgKnownSubject, false);
                }
                else
                {
                    pgKnownSubject = IntPtr.Zero;
                }

                hFile = IntPtr.Zero;
            }


            #region IDisposable members.

            public void Dispose()
            {
                Dispose(true);
            }

            private void Dispose(bool disposing)
            {
                if (pgKnownSubject != IntPtr.Zero)
                {
                    Marshal.DestroyStructure(pgKnownSubject, typeof(Guid));
                    Marshal.FreeHGlobal(pgKnownSubject);
                }
            }

            #endregion IDisposable members.


            public uint cbStruct; // = sizeof(WINTRUST_FILE_INFO)

            [MarshalAs(UnmanagedType.LPTStr)]
            public string pcwszFilePath; // required, file name to be verified
            public IntPtr hFile;         // optional, open handle to FilePath
            public IntPtr pgKnownSubject; // optional: subject type if it is known
        }

        /// <summary>
        /// Specifies the information that the function uses to verify a trust subject. 
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WINTRUST_DATA : IDisposable
        {
            #region IDisposable members.

            public WINTRUST_DATA(WINTRUST_FILE_INFO fileInfo)
            {
                cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_DATA));

                // create a pointer to the WINTRUST_FILE_INFO structure
                pInfoStruct = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)));

                // put WINTRUST_FILE_INFO structure into pPolicyData
                Marshal.StructureToPtr(fileInfo, pInfoStruct, false);

                dwUnionChoice = UnionChoice.WTD_CHOICE_FILE;

                pPolicyCallbackData = IntPtr.Zero;  // use default callback to verify the signature
                pSIPCallbackData = IntPtr.Zero;     // use default verification
                dwUIChoice = UiChoice.WTD_UI_NONE;  // no UI for this passive verification
                fdwRevocationChecks = RevocationCheckFlags.WTD_REVOKE_NONE; // no revocation checking
                dwStateAction = StateAction.WTD_STATEACTION_IGNORE; // no state action
                hWVTStateData = IntPtr.Zero;       // NULL since there is no cached context
                pwszURLReference = IntPtr.Zero;    // unused parameter
                dwProvFlags = TrustProviderFlags.WTD_CACHE_ONLY_URL_RETRIEVAL | TrustProviderFlags.WTD_REVOCATION_CHECK_NONE;
                dwUIContext = UIContext.WTD_UICONTEXT_EXECUTE;
            }

            public void Dispose()
            {
                Dispose(true);
            }

            private void Dispose(bool disposing)
            {
                Marshal.DestroyStructure(pInfoStruct, typeof(WINTRUST_FILE_INFO));
                Marshal.FreeHGlobal(pInfoStruct);
            }

            #endregion IDisposable members.


            public uint cbStruct;

            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPCallbackData;

            public UiChoice dwUIChoice;

            public RevocationCheckFlags fdwRevocationChecks;
            public UnionChoice dwUnionChoice; // determines which structure is to be used

            public IntPtr pInfoStruct;

            public StateAction dwStateAction;
            public IntPtr hWVTStateData;

            private IntPtr pwszURLReference;
            public TrustProviderFlags dwProvFlags;

            public UIContext dwUIContext;
        }

        #endregion P/Invoke CAPI structures.


        /// <summary>
        /// Returns indication if core ratio is enabled in local registry.
        /// </summary>
        /// <returns>true when enabled</returns>
        public static bool IsEnabledInRegistry()
        {
            bool bRc = false;

            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\NorteNor\Policies\Default", false);

            if (key != null)
            {
                bRc = 0 != (int)key.GetValue("CoreRatio", 0);
                key.Close();
            }

            return bRc;
        }

        #region P/Invoke declarations.

        #region WinVerifyTrust

        /// <summary>
        /// Performs the specified trust action on the specified object.
        /// </summary>
        /// <param name="hWnd">Pointer to HWND structure.</param>
        /// <param name="pgActionID">Pointer to policy GUID structure.</param>
        /// <param name="pWinTrustData">Pointer to the WinTrust structure.</param>
        /// <returns></returns>
        [DllImport("Wintrust.dll", PreserveSig = true, SetLastError = false)]
        internal static extern uint WinVerifyTrust(IntPtr hWnd, IntPtr pgActionID, IntPtr pWinTrustData);
        #endregion WinVerifyTrust

        #endregion P/Invoke declarations.


        #region Publisher public key

        private static byte[] btDPPubKey = new byte[]
            {                         
                0x00, 0x00, 0x00, 0x00
            };
        #endregion Publisher public key


        #region public static method(s)

        /// <summary>
        /// Returns true when input module is Digital Signature signed 
        /// and verified.
        /// </summary>
        /// <param name="szFileName">File to verify.</param>
        /// <returns></returns>
        public static bool IsSigned(string szFileName)
        {
            bool bRc = false;

            try
            {
                // Get digital certificate.
                X509Certificate cert = X509Certificate.CreateFromSignedFile(szFileName);

                // Retrieve public key.
                Byte[] btPubKey = cert.GetPublicKey();

                // Compare signature to that of the expected publisher.
                if (btPubKey.SequenceEqual(btDPPubKey))
                {
                    // Verify signature.
                    uint hresult = WinVerifyTrust(szFileName);

                    bRc = 0 == hresult;
                }

            }
            catch (Exception)
            {
            }

            return bRc;
        }
        #endregion public static method(s)


        #region private static method(s)

        /// <summary>
        /// Performs Microsoft Win32 Authenticode verification to ensure specified file has not been
        /// tampered with.
        /// </summary>
        /// <param name="fileName">Path to an executable file.</param>
        /// <returns>0 for success or non-zero error code on error.</returns>
        private static uint WinVerifyTrust(string fileName)
        {
            Guid guidAction = new Guid("{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}");
            WINTRUST_FILE_INFO fileInfo = new WINTRUST_FILE_INFO(fileName, Guid.Empty);
            WINTRUST_DATA wtData = new WINTRUST_DATA(fileInfo);

            uint uiResult = 0;

            // Allocate unmanaged pointers.
            using (UnmanagedPointer ptrAction = new UnmanagedPointer(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid)))))
            using (UnmanagedPointer ptrData = new UnmanagedPointer(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_DATA)))))
            {
                IntPtr pAction = ptrAction;
                IntPtr pData = ptrData;

                // Marshal data structures.
                Marshal.StructureToPtr(guidAction, pAction, false);
                Marshal.StructureToPtr(wtData, pData, false);

                // Call Microsoft's 'WinVerifyTrust' function to validate the signature 
                // per the supplied policy.

                uiResult = WinVerifyTrust((IntPtr)(-1), pAction, pData);

                // Release the marshaled action structure.
                Marshal.DestroyStructure(pAction, typeof(Guid));
            }

            return uiResult;
        }
        #endregion private static method(s)

        #region Helper classes/structures

        /// <summary>
        /// Helper class to manage unmanaged memory pointers.
        /// </summary>
        private sealed class UnmanagedPointer : IDisposable
        {
            #region Constructors/Destructors

            public UnmanagedPointer(IntPtr ptr)
            {
                m_ptr = ptr;
            }

            ~UnmanagedPointer()
            {
                Dispose(false);
            }

            #endregion

            private void Dispose(bool disposing)
            {
                if (m_ptr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(m_ptr);
                    m_ptr = IntPtr.Zero;
                }

                if (disposing)
                    GC.SuppressFinalize(this);
            }

            #region IDisposable Members

            public void Dispose()
            {
                Dispose(true);
            }

            #endregion

            #region Cast operator overload

            public static implicit operator IntPtr(UnmanagedPointer ptr)
            {
                return ptr.m_ptr;
            }

            #endregion

            private IntPtr m_ptr;
        }
        #endregion
    }
}
