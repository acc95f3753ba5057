namespace CYLEDEX
{
    using System;
    using System.ComponentModel;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.ServiceModel.Security;
    using System.IdentityModel.Tokens;
    using System.Web.Security;
    using System.Net.Sockets;
    using System.ServiceModel;
    using System.Configuration;

    /// <summary>
    /// Contains methods related to HRESULT and error code manipulation
    /// </summary>
    public static class Errors
    {
        #region Rules
        /// <summary>
        /// Tests whether iErrorCode indicates a failed operation.
        /// </summary>
        /// <param name="iErrorCode">HRESULT to test for failure</param>
        /// <returns>true if iErrorCode indicates a failure, false otherwise.</returns>
        public static bool HasFailed(int iErrorCode)
        {
            // Only 0 and 1 count as success. Every other value, negative or positive, counts as
            // failure, so a code such as 2 fails here.
            switch (iErrorCode)
            {
                case ErrorCodes.S_SUCCESS:
                case ErrorCodes.S_FALSE:
                    return false;

                default:
                    return true;
            }
        }

        /// <summary>
        /// Tests whether iErrorCode indicates a successful operation.
        /// </summary>
        /// <param name="iErrorCode">HRESULT to test for success</param>
        /// <returns>true if iErrorCode indicates a success, false otherwise.</returns>
        public static bool Succeeded(int iErrorCode)
        { return !HasFailed(iErrorCode); }
        #endregion

        /// <summary>
        /// Returns the Windows error code description being an Exception Message
        /// </summary>
        public static string GetErrorMessage(int iHResult)
        {
            // Win32Exception builds its message from the system text for the code. If building it
            // throws, "?" is returned, so callers always get a string.
            try
            {
                return new Win32Exception(iHResult).Message;
            }
            catch { }

            return "?";
        }

        /// <summary>
        /// Class that extends System.Exception to contain an HRESULT value
        /// </summary>
        public class DPException : System.Exception
        {
            public DPException(int ihr)
            { HResult = ihr; }

            public DPException(int ihr, StackFrame stackframe) :
                base(String.Format("{0}(0x{1}) at {2} : {3}\n",
                    (new Win32Exception(ihr)).Message,
                    ihr.ToString("X"),
                    stackframe.GetFileName(),
                    stackframe.GetFileLineNumber().ToString()))
            { HResult = ihr; }

            /// <summary>
            /// Gets the HRESULT of this exception
            /// </summary>
            public int HRESULT { get { return HResult; } }

            /// <summary>
            /// Throws only for codes HasFailed rejects, so 0 and 1 pass silently.
            /// </summary>
            public static void TestError(int ihr)
            { if (Errors.HasFailed(ihr)) throw new DPException(ihr); }

            /// <summary>
            /// Traces a failed HRESULT together with the calling method
            /// </summary>
            public static int TraceError(int ihr)
            {
                // Success codes are neither traced nor altered.
                if (Errors.HasFailed(ihr))
                {
                    StackFrame stackframeCaller = null;
                    // True asks for file and line info, which the traced exception message prints.
                    StackTrace stktrace = new StackTrace(true);

                    if (null != stktrace)
                    {
                        // The frame right after this method's own frame is its caller. The flag
                        // marks that this method's frame has just been passed.
                        bool flag = false;
                        foreach (StackFrame stackframe in stktrace.GetFrames())
                        {
                            if (flag)
                            {
                                stackframeCaller = stackframe;
                                break;
                            }
                            flag = (stackframe.GetMethod().MethodHandle == MethodBase.GetCurrentMethod().MethodHandle);
                        }
                    }

                    // When no caller frame is found, the error is traced against TraceError
                    // itself, without file or line.
                    if (stackframeCaller != null)
                        Tracer.Message(stackframeCaller.GetMethod(), new DPException(ihr, stackframeCaller));
                    else
                        Tracer.Message(MethodBase.GetCurrentMethod(), new DPException(ihr));
                }
                // ihr is returned as given, traced or not, so a call can wrap a return statement.
                return ihr;
            }
        }

        /// <summary>
        /// Analyzes provided exception and returns appropriate COM error code
        /// </summary>
        /// <param name="Exc">Exception, can be NULL</param>
        /// <param name="Caller">Reference to method caller, can be NULL</param>
        /// <returns>COM error code</returns>
        public static int ParseException(Exception Exc, MethodBase Caller)
        {
            // Both type traces run inside try because Exc or its inner exception may be null. The
            // catch then writes a fixed message instead.
            try { Tracer.Message(String.Format("Exception trapped, identified as {0}", Exc.GetType().Name)); }
            catch { Tracer.Message("Cannot identify exception!"); }

            try { Tracer.Message(String.Format("Inner exception trapped, identified as {0}", Exc.InnerException.GetType().Name)); }
            catch { Tracer.Message("Cannot identify inner exception!"); }

            // With no caller, the exception itself is not traced, only its type names.
            if (null != Caller)
                Tracer.Message(Caller, Exc);

            /// Cascade Trap
            if (Exc is UriFormatException)
                return ErrorCodes.E_INVALIDADDRESS;

            if (Exc is ConfigurationErrorsException)
                return ErrorCodes.E_BADCONFIG;

            // Each create status gets its own code. Question, answer and both email statuses share
            // one code, and any status not listed gets the default.
            if (Exc is MembershipCreateUserException)
            {
                MembershipCreateStatus status = ((MembershipCreateUserException)Exc).StatusCode;
                
                switch (status)
                {
                    case MembershipCreateStatus.InvalidUserName: return ErrorCodes.E_NO_SUCH_USER;
                    case MembershipCreateStatus.InvalidPassword: return ErrorCodes.E_ILL_FORMED_PASSWORD;
                    case MembershipCreateStatus.InvalidQuestion: 
                    case MembershipCreateStatus.InvalidAnswer: 
                    case MembershipCreateStatus.InvalidEmail: return ErrorCodes.E_INVALIDARG;
                    case MembershipCreateStatus.DuplicateUserName: return ErrorCodes.E_USER_EXISTS;
                    case MembershipCreateStatus.DuplicateEmail: return ErrorCodes.E_INVALIDARG;
                    default: return ErrorCodes.E_INTERNAL_ERROR;
                }
            }
            
            // This test must stay ahead of the general MessageSecurityException mapping below,
            // which would otherwise also take time-skew failures.
            if (Exc is MessageSecurityException && Exc.StackTrace.Contains("SecurityTimestamp.ValidateFreshness"))
            {
                Tracer.Message("Time skew detected", Marshal.GetHRForException(Exc));
                return ErrorCodes.E_TIMESKEW;
            }
            
            // The WCF types here and in the next tests derive from CommunicationException, so all
            // of them must stay above the CommunicationException mapping further down.
            if (Exc is MessageSecurityException || Exc is SecurityTokenValidationException || Exc is SecurityAccessDeniedException || Exc is SecurityNegotiationException)
                return ErrorCodes.E_ACCESSDENIED;
            
            if (Exc is TimeoutException || Exc is ServerTooBusyException ||
                Exc is CommunicationObjectFaultedException || Exc is CommunicationObjectAbortedException)
                return ErrorCodes.E_TIMEOUT;

            // These two we do not map and instead preserve the HRESULT sent by the server. This is due to the fact
            // that a fault contract will frequently return application specific HRESULTS, and this is important
            // for the operation being attempted.
            if (Exc is ActionNotSupportedException || Exc is FaultException)
                return Marshal.GetHRForException(Exc);

            // Reached only by communication errors not matched above, and by socket errors.
            if (Exc is CommunicationException || Exc is SocketException)
                return ErrorCodes.E_REMOTE_COMMUNICATION_FAILURE;

            // Any other exception keeps the HRESULT it carries.
            return Marshal.GetHRForException(Exc);
        }

        public static int ParseException(Exception Exc)
        { return ParseException(Exc, null); }

        /// <summary>
        /// Maps custom errors raised as number 50000 by severity class and state. For example,
        /// class 11 with state 13 gives the same code as SQL error 229. Any class or state not
        /// listed gets the final fallback.
        /// </summary>
        private static int _ResolveSQLStateClass(int iState, int iClass)
        {
            switch (iClass)
            {
                case 11:
                    switch (iState)
                    {
                        case 6: return ErrorCodes.E_ALREADYEXISTS;
                        case 11:
                        case 22: return ErrorCodes.E_DBERROR;
                        case 12: return ErrorCodes.E_FILENOTFOUND;
                        case 13: return ErrorCodes.E_ACCESSDENIED;
                        case 21: return ErrorCodes.E_FILENOTFOUND;
                        case 23: return ErrorCodes.E_ALREADYASSIGNED;
                        case 31: return ErrorCodes.E_FILENOTFOUND;
                    }
                    break;

                case 14:
                    switch (iState)
                    {
                        case 1: return ErrorCodes.E_ALREADYEXISTS;
                    }
                    break;
            }
            return ErrorCodes.E_DBERROR;
        }

        /// <summary>
        /// Traces the SQL exception and maps its error number to an error code
        /// </summary>
        public static int ResolveSQLException(SqlException Exc, MethodBase Caller)
        {
            // The SQL exception is always traced, whether or not its number is mapped.
            Tracer.Message(Caller, Exc);

            switch (Exc.Number)
            {
                case 229:       // SELECT permission denied - May be due to logon trigger, or logon's fullname expired
                    return ErrorCodes.E_ACCESSDENIED;

                case 4060:      // DB not avail
                    return ErrorCodes.E_FILENOTFOUND;
                    
                case 2:         // Server not found or not accessible
                case 11001:     // SQL Server does not exist
                    return ErrorCodes.E_FILENOTFOUND;

                case 18456:     // Login Failed for User
                    return ErrorCodes.E_ACCESSDENIED;

                case 2627:      // Violation Of Primary Key Constraint (IndexName)
                    return ErrorCodes.E_FILEEXISTS;

                // For 50000 the number alone says nothing, so state and class pick the code.
                case 50000:     // Application Raised Custom Error Message
                    return _ResolveSQLStateClass(Exc.State, Exc.Class);

                // Unlisted numbers, including the 547 and 2601 named here, fall to the default
                // code.
                case 547:
                case 2601:      // CREATE UNIQUE INDEX terminated because a duplicate key was found for index ID %d.
                default:
                    return ErrorCodes.E_SQLERROR;
            }
        }
    }
}
