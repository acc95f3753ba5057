/*
 * Collects integer result codes in the HRESULT layout: zero and small positive values mean
 * success, while failures set the high bit and read as negative ints. Codes starting 0x8007 carry
 * a Win32 error number in their low 16 bits, and the others belong to other facilities.
 */
namespace CYLEDEX
{
    #region error code constants
    public static class ErrorCodes
    {
        /// <summary>
        /// Success codes are zero or positive, so a sign check alone tells them apart from every E_
        /// code below.
        /// </summary>
        public const int S_SUCCESS = 0;
        public const int S_FALSE = 1;
        public const int S_RESERVED = 2;

        /// <summary>
        /// Each hex literal exceeds int.MaxValue and so is typed uint; unchecked reinterprets its
        /// bits as a negative int, so 0x80004005 becomes -2147467259 instead of a compile-time
        /// overflow error.
        /// </summary>
        public const int E_NOTIMPL = unchecked((int)0x80004001);
        public const int E_NOINTERFACE = unchecked((int)0x80004002);
        public const int E_ABORT = unchecked((int)0x80004004);
        public const int E_FAIL = unchecked((int)0x80004005);
        public const int E_FILENOTFOUND = unchecked((int)0x80070002);
        public const int E_ACCESSDENIED = unchecked((int)0x80070005);
        public const int E_HANDLE = unchecked((int)0x80070006);
        public const int E_WRITEPROTECTED = unchecked((int)0x80070013);
        public const int E_ALREADYEXISTS = unchecked((int)0x800700B7);
        public const int E_OUTOFMEMORY = unchecked((int)0x8007000E);
        public const int E_FILEEXISTS = unchecked((int)0x80070050);
        public const int E_ALREADYASSIGNED = unchecked((int)0x80070055);
        public const int E_INVALIDARG = unchecked((int)0x80070057);
        public const int E_INVALIDADDRESS = unchecked((int)0x800701E7);
        public const int E_LICENSEQUOTAEXCEEDED = unchecked((int)0x80070573);
        public const int E_TIMEOUT = unchecked((int)0x800705B4);
        public const int E_TIMESKEW = unchecked((int)0x80070576);
        public const int E_SESSIONCOLLISION = unchecked((int)0x80070556);
        public const int E_SQLERROR = unchecked((int)0x8007064F);
        public const int E_CONTEXTEXPIRED = unchecked((int)0x8007078B);
        public const int E_BADCONFIG = unchecked((int)0x8007064A);
        public const int E_DBERROR = unchecked((int)0x800710D9);

        public const int E_REMOTE_COMMUNICATION_FAILURE = unchecked((int)0x8000401D);
        public const int E_NO_SUCH_USER = unchecked((int)0x80070525);
        public const int E_ILL_FORMED_PASSWORD = unchecked((int)0x8007052C);
        public const int E_USER_EXISTS = unchecked((int)0x80070524);
        public const int E_INTERNAL_ERROR = unchecked((int)0x8007054F);
        public const int E_ACCOUNT_LOCKED_OUT = unchecked((int)0x80070775);
        public const int E_INVALID_WORKSTATION = unchecked((int)0x80070531);
        public const int E_NOT_LOCKED = unchecked((int)0x8007009E);
                
        public const int E_UNEXPECTED = unchecked((int)0x8000FFFF);
        /// <summary>
        /// Its upper word, 0x8013, gives facility 0x13, which is neither the Win32 facility nor the
        /// zero facility used above.
        /// </summary>
        public const int E_WCFACCESSDENIED = unchecked((int)0x80131501);


        // Application defined.

        public const int R_UNKNOWN = -1;

    }
    #endregion error code constants
}
