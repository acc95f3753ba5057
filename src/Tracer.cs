#define TRACE

using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace CYLEDEX
{
    /// <summary>
    /// Generic class for diagnostic tracing.
    /// </summary>
    public static class Tracer
    {
        /// <summary>
        /// Serializes Initialize and Terminate only. The trace methods read m_szPath without taking
        /// this lock.
        /// </summary>
        static private System.Object thisLock = new System.Object();
        /// <summary>
        /// A non-null value is the on switch every trace method checks; null means tracing is off.
        /// </summary>
        static private string m_szPath = null;

        /// <summary>
        /// Gets a string identifying the current user.
        /// </summary>
        /// <returns>Name of the user.</returns>
        static private string GetCurrentId()
        {
            return Environment.UserName;
        }

        /// <summary>
        /// Provides initialization code for diagnostic tracing.
        /// </summary>
        /// <param name="Name">Module name to be used in the trace folder name.</param>
        static public void Initialize(string Name)
        {
            lock (thisLock)
            {
                try
                {
                    // Only the first successful call sets anything up. Later calls do nothing
                    // until Terminate resets m_szPath.
                    if (m_szPath == null)
                    {
                        // we're not initialized yet - look up the registry key and set up the listener
                        RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\NorteNor\Tracing", false);
                        // A missing Tracing key gives a null key and an exception, which leaves
                        // tracing off. DoTrace must be a DWORD, since any other type fails the
                        // cast the same way.
                        int DoTrace = (int)key.GetValue("DoTrace", 0);

                        if (DoTrace != 0)
                        {
                            // virtual path without the assembly name
                            m_szPath = (string)key.GetValue("TracePath", null);

                            // the assembly name is always appended to the path
                            DateTime value = DateTime.Now;
                            int ProcessId = System.Diagnostics.Process.GetCurrentProcess().Id;
                            // The file is TracePath\Name.yyyy-MM-dd.HH_mm_ss.id-<pid>.trc3. The
                            // seconds and process id give each process start its own name, so the
                            // file is normally new and gets a header.
                            string TraceFileName = m_szPath +
                                String.Format("\\{0}.{1:d4}-{2:d2}-{3:d2}.{4:d2}_{5:d2}_{6:d2}.id-{7}.trc3",
                                    Name, value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second, ProcessId);

                            // create and register the text trace listener with DP file stream
                            DPTraceListener listener = new DPTraceListener(TraceFileName);
                            // Trace.Listeners is process-wide, so every Trace.WriteLine in the
                            // process lands in this file, not only Tracer's.
                            System.Diagnostics.Trace.Listeners.Add(listener);
                            // Trace then flushes after each write, on top of the listener's own
                            // Flush per line.
                            System.Diagnostics.Trace.AutoFlush = true;
                        }
                        key.Close();
                    }
                }
                catch
                {
                    // invalidate all traces if something went wrong
                    m_szPath = null;
                }
            }
        }

        /// <summary>
        /// Provides close operations for diagnostic tracing.
        /// </summary>
        static public void Terminate()
        {
            lock (thisLock)
            {
                try
                {
                    // Clear empties the whole shared collection, including listeners added by
                    // other code.
                    if (m_szPath != null)
                    {
                        // we were initialized properly, so shut it down
                        m_szPath = null;

                        // remove all listeners
                        Trace.Listeners.Clear();
                    }
                }
                catch
                {
                    // ignore errors on close
                }
            }
        }

        /// <summary>
        /// Writes an entry into log provided on method entrance.
        /// </summary>
        /// <param name="Method">Returned by MethodBase.GetCurrentMethod().</param>
        static public void Enter(MethodBase Method)
        {
            try
            {
                if (m_szPath == null)	// do not trace if the tracing subsystem is not initialized
                    return;

                // The "<>>" marker becomes a '>' entry record. A null Method throws inside the
                // try, and nothing is logged.
                Trace.WriteLine(string.Format("<>>{0} by {1}",
                    Method.ReflectedType.Name + "::" + Method.Name, GetCurrentId()));
            }
            catch
            {
                // ignore trace errors
            }
        }

        /// <summary>
        /// Writes an entry into log when provided with custom message.
        /// </summary>
        /// <param name="szMessage">Custom diagnostics message.</param>
        static public void Message(string szMessage)
        {
            try
            {
                if (m_szPath == null)	// do not trace if the tracing subsystem is not initialized
                    return;

                // The text passes through unchanged, so a message starting with "<>>", "<<>" or
                // "<!>" is recorded as that type.
                Trace.WriteLine(szMessage);
            }
            catch
            {
                // ignore trace errors
            }
        }

        /// <summary>
        /// Writes an entry into log when provided with custom message and HRESULT.
        /// Automatically denotes all error HRESULTs.
        /// </summary>
        /// <param name="szMessage">Custom diagnostics message.</param>
        /// <param name="iHResult">HRESULT returned by a function call.</param>
        static public void Message(string szMessage, int iHResult)
        {
            try
            {
                if (m_szPath == null)	// do not trace if the tracing subsystem is not initialized
                    return;

                // A result of 1 gives "msg = (0x00000001)". A result of -2147467259 gives
                // "<!>-2147467259 msg", with the error code in decimal.
                string format = (iHResult < 0) ? "<!>{1} {0}" : "{0} = (0x{1:x8})";
                Trace.WriteLine(string.Format(format, szMessage, iHResult));
            }
            catch
            {
                // ignore trace errors
            }
        }

        /// <summary>
        /// Writes an entry into log when a method reports an exception.
        /// Automatically denotes all error HRESULTs.
        /// </summary>
        /// <remarks>
        /// In addition to the message the method writes some information
        /// about the inner exception (if any) and the stack trace.
        /// </remarks>
        /// <param name="Method">Returned by MethodBase.GetCurrentMethod().</param>
        /// <param name="Error">An exception returned by Exception object.</param>
        static public void Message(MethodBase Method, Exception Error)
        {
            try
            {
                if (m_szPath == null)	// do not trace if the tracing subsystem is not initialized
                    return;

                // Method is null when this is called recursively for an inner exception.
                if (Method != null)
                {
                    // write a message header
                    Trace.WriteLine(string.Format("<!>{1} {0} (at {2})",
                        Error.Message, Marshal.GetHRForException(Error),
                        Method.ReflectedType.Name + "::" + Method.Name));
                }
                else
                {
                    // write a message header
                    Trace.WriteLine(string.Format("<!>{1} {0}",
                        Error.Message, Marshal.GetHRForException(Error)));
                }

                // write a stack trace
                if (Error.StackTrace != null)
                {
                    // Each stack frame becomes its own user record, each subject to the 400-byte
                    // payload cap.
                    string[] traces = Error.StackTrace.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string trace in traces)
                    {
                        Trace.WriteLine(trace);
                    }
                }

                if (Error.InnerException != null)
                {
                    // The inner exception is bracketed like a method frame. The recursion follows
                    // the whole InnerException chain.
                    Trace.WriteLine("<>>InnerException");
                    Message(null, Error.InnerException);
                    Trace.WriteLine("<<>");
                }
            }
            catch
            {
                // ignore trace errors
            }
        }

        /// <summary>
        /// Writes an entry into log provided on method exit.
        /// </summary>
        /// <param name="Method">Returned by MethodBase.GetCurrentMethod().</param>
        static public void Exit(MethodBase Method)
        {
            try
            {
                if (m_szPath == null)	// do not trace if the tracing subsystem is not initialized
                    return;

                Trace.WriteLine(
                    string.Format("{0} - leaving", Method.ReflectedType.Name + "::" + Method.Name));
                // "<<>" closes the frame opened by Enter, while the "leaving" line is recorded as
                // a user record.
                Trace.WriteLine("<<>");
            }
            catch
            {
                // ignore trace errors
            }
        }

        /// <summary>
        /// Writes an entry into log provided on method exit along with return
        /// value (negative values will be denoted as errors).
        /// </summary>
        /// <param name="Method">Returned by MethodBase.GetCurrentMethod().</param>
        /// <param name="iHResult">HRESULT returned by a function call.</param>
        /// <returns>Same HRESULT as the second parameter.</returns>
        static public int Exit(MethodBase Method, int iHResult)
        {
            try
            {
                if (m_szPath == null)	// do not trace if the tracing subsystem is not initialized
                    return iHResult;

                // This uses the same two formats as Message(string, int), with the method name in
                // place of the message.
                string format =
                    (iHResult < 0) ? "<!>{1} {0}" : "{0} = (0x{1:x8})";
                Trace.WriteLine(string.Format(format,
                    Method.ReflectedType.Name + "::" + Method.Name, iHResult));
                Trace.WriteLine("<<>");
            }
            catch
            {
                // ignore trace errors
            }

            // The value is returned even when tracing fails, so callers can write "return
            // Tracer.Exit(m, hr);".
            return iHResult;
        }

        /// <summary>
        /// Writes an entry into log provided on method exit along with return
        /// value (negative values will be denoted as errors) and additional
        /// text message.
        /// </summary>
        /// <param name="Method">Returned by MethodBase.GetCurrentMethod().</param>
        /// <param name="iHResult">HRESULT returned by a function call.</param>
        /// <param name="szMessage">Custom diagnostics message.</param>
        /// <returns>Same HRESULT as the second parameter.</returns>
        static public int Exit(MethodBase Method, int iHResult, string szMessage)
        {
            try
            {
                if (m_szPath == null)	// do not trace if the tracing subsystem is not initialized
                    return iHResult;

                // The error form puts the result first, then the message, then the method in
                // parentheses.
                string format = (iHResult < 0) ? "<!>{1} {2} (at {0})" : "{0} = (0x{1:x8}) - {2}";
                Trace.WriteLine(string.Format(format,
                    Method.ReflectedType.Name + "::" + Method.Name, iHResult, szMessage));
                Trace.WriteLine("<<>");
            }
            catch
            {
                // ignore trace errors
            }

            return iHResult;
        }

        /// <summary>
        /// Writes an entry into log provided on method exit along with thrown
        /// exception message. Automatically denotes all error HRESULTs.
        /// </summary>
        /// <remarks>
        /// After writing the exception message the method rethrows the
        /// exception. Rethrowing exceptions is important in order to avoid
        /// writing logs into traces from methods outside the function block
        /// hit by exception.
        /// </remarks>
        /// <param name="Method">Returned by MethodBase.GetCurrentMethod().</param>
        /// <param name="Error">An exception returned by Exception object.</param>
        static public void Throw(MethodBase Method, Exception Error)
        {
            try
            {
                if (m_szPath != null)	// do not trace if the tracing subsystem is not initialized
                {
                    Trace.WriteLine(string.Format("<!>{1} Throwing: {0} (at {2})",
                        Error.Message, Marshal.GetHRForException(Error),
                        Method.ReflectedType.Name + "::" + Method.Name));
                    // This closes the frame opened by Enter, as the Exit overloads do.
                    Trace.WriteLine("<<>");
                }
            }
            catch
            {
                // do not rethrow an exception here if trace error occured
            }

            // Exceptions must be rethrown; otherwise they get attributed by external
            // code which ruins the entire purpose of the error function.
            ExceptionDispatchInfo.Capture(Error).Throw(); // rethrow the error, keeping its stack trace
        }

        /// <summary>
        /// Class that wraps an HRESULT variable, automatically dumps traces
        /// when the object goes out of scope.
        /// </summary>
        public class HRESULT : IDisposable
        {
            protected MethodBase Method;
            public int Value;

            /// <summary>
            /// Constructs a new HRESULT wrapper object.
            /// </summary>
            /// <param name="init">The default value for the wrapped result.</param>
            /// <param name="method">Method in which an HRESULT variable is being wrapped.</param>
            public HRESULT(int init, MethodBase method)
            {
                Value = init;
                Method = method;

                // notify the tracer about entering the method
                Enter(Method);
            }

            /// <summary>
            /// Silently converts wrapped object back into HRESULTs.
            /// </summary>
            /// <returns>Class hidden HRESULT value.</returns>
            static public implicit operator int(HRESULT hr)
            {
                return hr.Value;
            }

            /// <summary>
            /// IDisposable.Dispose() -- writes the method exit entry
            /// along with the wrapped value.
            /// </summary>
            public void Dispose()
            {
                // Value is read at disposal, so the last assignment is what gets logged. Each
                // Dispose call writes another exit record.
                Exit(Method, Value);
            }
        }

        /// <summary>
        /// Creates wrapper for error variables.
        /// </summary>
        /// <param name="Method">Returned by MethodBase.GetCurrentMethod().</param>
        /// <returns>HRESULT wrapper object.</returns>
        static public HRESULT HResult(MethodBase Method)
        {
            // The wrapper starts at 0, which logs as success unless a negative value is assigned
            // before disposal.
            return new HRESULT(0, Method);
        }

        /// <summary>
        /// Creates wrapper for error variables with a default value.
        /// </summary>
        /// <param name="Method">Returned by MethodBase.GetCurrentMethod().</param>
        /// <param name="init">The default value for the wrapped result.</param>
        /// <returns>HRESULT wrapper object.</returns>
        static public HRESULT HResult(int init, MethodBase Method)
        {
            return new HRESULT(init, Method);
        }
    }
}
