using System;
using System.IdentityModel.Selectors;
using System.Configuration;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using System.ServiceModel.Security.Tokens;

using System.Text;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace CYLEDEX
{
    
    /// <summary>
    /// Client ADL-implementation class
    /// </summary>
    [ComVisible(true)]
	[ProgId("CYLEDEX.Client"), ClassInterface(ClassInterfaceType.None), Guid("64B832BB-DF42-4b6f-8EEF-16F3E0960D79")]
    public class Client : IClient3, IClient2, IClient, IDisposable
    {
        #region private fields

        /// <summary>
        /// Key container name for RSACrypt. Every call to _ResolveDPHostSecureContainerID refreshes
        /// it from the HostId registry value; it is null when that value could not be read or
        /// converted.
        /// </summary>
        private string DPHostSecureContainerName;
        /// <summary>
        /// Holds the binding, endpoint and logon credentials of the open session.
        /// _RestoreChannelOnException builds replacement channels from it, so it must stay open
        /// while the session lives.
        /// </summary>
        private ChannelFactory<IDPWGServer> m_CYLEDEXProxy = null;
        /// <summary>
        /// Every service call in this class goes through this channel via _Try. It is null between
        /// AbortSession and the next successful _CreateAndOpenProxy.
        /// </summary>
        private IDPWGServer m_CYLEDEXServerConnection = null;
        /// <summary>
        /// Read by _IsKnownFault and by the role checks of the upload, remove and download methods.
        /// </summary>
        private ConnectionRole m_ConnectionRole;
        /// <summary>
        /// Set by _EstablishChannel when the server's answer calls for a heartbeat and cleared by
        /// AbortSession. The final result of _EstablishChannel depends on it.
        /// </summary>
        private bool m_bHeartbeat;

        /// <summary>
        /// The time of the last call through _Try that returned without throwing. DateTime.MinValue
        /// means no such call since the channel was last created or reset, and that switches off
        /// the idle rule in _RestoreChannelOnException.
        /// </summary>
        private DateTime m_LastActivity = DateTime.MinValue;

        /// <summary>
        /// Decides which exceptions leave _Try and the wrappers that call this as exceptions
        /// instead of an HRESULT. In the workstation role nothing is rethrown, so a workstation
        /// caller always gets a code. In other roles, licence and privileged-user faults pass
        /// through so the caller can read their detail.
        /// </summary>
        private bool _IsKnownFault (Exception Error)
        {
            if (ConnectionRole.Workstation == m_ConnectionRole)
            {
                return false; // essentially, workstations cannot recover
            }
            if (Error is FaultException<LicenseErrorDetails>)
            {
                return true; // licensing errors
            }
            if (Error is FaultException<PrivilegedUserErrorDetails>)
            {
                return true; // profile access errors
            }
            return false; // all else
        }

        /// <summary>
        /// Tries to repair the channel after a call threw. A new channel is made when the old one
        /// is faulted or aborted, or when the last successful call is at least 3 minutes old, which
        /// matches the send and receive timeouts of the HTTP binding. The result tells _Try what to
        /// do next: E_TIMEOUT means retry, any other value means give up with that code.
        /// </summary>
        private int _RestoreChannelOnException (Exception Error)
        {
            try
            {
                // The idle test needs m_LastActivity to be set, so right after a channel is
                // created only a faulted or aborted channel qualifies. For example, a last success
                // 185 s before the failure is past the 180 s limit, so the channel is rebuilt even
                // though the exception is neither of the two types.
                if (Error is CommunicationObjectFaultedException ||
                    Error is CommunicationObjectAbortedException ||
                    (m_LastActivity != DateTime.MinValue &&
                    (DateTime.UtcNow - m_LastActivity) >= TimeSpan.FromMinutes(3)))
                {
                    // The channel may be broken...
                    Tracer.Message("Channel is broken, attempting to restore");
                    ((IClientChannel)m_CYLEDEXServerConnection).Abort();
                    // The factory is reused, so the new channel carries the same binding, address
                    // and credentials. Only the channel is replaced.
                    m_CYLEDEXServerConnection = m_CYLEDEXProxy.CreateChannel();
                    // Cleared so that a second failure on the fresh channel is not judged idle by
                    // the same old timestamp. Until a call succeeds, only a faulted or aborted
                    // channel can trigger another rebuild.
                    m_LastActivity = DateTime.MinValue;
                    // Not a real timeout. This code is the signal to _Try that the channel was
                    // rebuilt and the call may be repeated.
                    return ErrorCodes.E_TIMEOUT;
                }
            }
            catch (Exception except)
            {
                // If Abort or CreateChannel throws, that exception's code is returned instead of
                // the original error, and _Try then gives up.
                return Errors.ParseException(except);
            }
            // Any other failure is not repaired. Its code goes back to _Try, which stops retrying
            // unless the code is E_TIMEOUT.
            return Errors.ParseException(Error);
        }

        /// <summary>
        /// Runs one service call with up to three attempts. Only exceptions are retried: a code the
        /// server returns, success or failure, is final. Between attempts the channel is repaired
        /// and the thread sleeps 2 s, so a call that throws on all three attempts waits at least 4
        /// s plus the time of the attempts themselves.
        /// </summary>
        private int _Try (Func<int> op)
        {
            int hr = 0;
            int retries = 3;
            // retries takes the values 2, 1 and 0 inside the loop, which gives three passes. The
            // passes on 2 and 1 may repair the channel and retry. The pass on 0 only converts the
            // exception into a code.
            while ((retries -= 1) >= 0)
            {
                try
                {
                    // op may run up to three times, so every op must be safe to repeat. Out values
                    // written by a failed attempt are overwritten by the next attempt.
                    hr = op();
                    // Only a call that returned counts as activity, whatever its HRESULT. This
                    // timestamp feeds the 3-minute idle rule in _RestoreChannelOnException.
                    m_LastActivity = DateTime.UtcNow;
                    Tracer.Message("_Try", hr);
                }
                catch (Exception except)
                {
                    Tracer.Message(op.Method, except);
                    if (_IsKnownFault(except))
                    {
                        // Rethrown with its original stack. Such a fault skips the remaining
                        // attempts and leaves the channel as it is.
                        throw;
                    }
                    // A repair only makes sense while attempts remain. On the last pass the
                    // exception is converted and the loop ends with that code.
                    if (retries > 0)
                    {
                        hr = _RestoreChannelOnException(except);
                        // Any code other than the restore signal means the channel was not
                        // rebuilt, either because it was not judged broken or because rebuilding
                        // threw. That code is returned as it is.
                        if (ErrorCodes.E_TIMEOUT != hr)
                        {
                            Tracer.Message("Channel is irreparable, giving up");
                            break;
                        }
                        // Gives the server or the network time to recover before the next attempt
                        // runs on the new channel.
                        System.Threading.Thread.Sleep(2000);
                    }
                    else
                    {
                        hr = Errors.ParseException(except);
                    }
                    // Goes to the loop test, which ends the loop after the last pass.
                    continue;
                }
                // Reached only after op returned. A returned failure code is never retried.
                break;
            }
            return hr;
        }

        /// <summary>
        /// Reads the binary HostId value and turns it into the key container name in 36-character
        /// GUID text form. Any exception leaves the name null and makes the method return false;
        /// for example, the Guid constructor rejects a value that is not exactly 16 bytes long.
        /// </summary>
        private bool _ResolveDPHostSecureContainerID ()
        {
            try
            {
                RegistryKey key = null;
                RegistrySettings.OpenRegistryKeyReadOnly(RegistrySettings.HKLM_DPHOST, ref key);
                var value = (byte[])key.GetValue(RegistrySettings.HKLM_DPHOST_VAL_HOSTID);
                if (null != value)
                {
                    Guid id = new Guid(value);
                    DPHostSecureContainerName = id.ToString();
                }
            }
            catch
            {
                DPHostSecureContainerName = null;
            }
            return (null != DPHostSecureContainerName);
        }

        /// <summary>
        /// Stores the machine password received at registration. It is encrypted with the key
        /// container named after the host id and saved under the Crypt key as a value named by the
        /// workstation GUID; then the GUID is recorded as the Machine value. Returns S_OK or the
        /// HRESULT of the exception and never throws.
        /// </summary>
        private int _StoreMachinePassword (string szGuid, string szPassword)
        {
            int hr = 0;
            try
            {
                // Without a host id there is no key container to encrypt with, so nothing is
                // written.
                if (false == _ResolveDPHostSecureContainerID())
                {
                    throw new NotSupportedException();
                }
                RSACrypt RSA = new RSACrypt(DPHostSecureContainerName, false);
                // ASCII encoding turns every non-ASCII character into '?', so only ASCII passwords
                // survive the round trip through _GetMachinePassword.
                var passwd = Encoding.ASCII.GetBytes(szPassword);
                var enc = RSA.Encrypt(passwd);
                RegistryKey cryptKey = null;
                RegistrySettings.OpenRegistryKey(RegistrySettings.HKLM_CYLEDEX_CLIENT_CRYPT, ref cryptKey);
                // Written before Machine, so the Machine value only ever names a GUID whose
                // encrypted password is already stored.
                cryptKey.SetValue(szGuid, enc);
                // Wipes the plain bytes once the encrypted copy is stored; the string itself
                // cannot be wiped.
                Array.Clear(passwd, 0, passwd.Length);
                RegistryKey clientKey = null;
                RegistrySettings.OpenRegistryKey(RegistrySettings.HKLM_CYLEDEX_CLIENT, ref clientKey);
                // There is one Machine value per host. Registering again replaces it, and
                // RegisterWorkstation allows that only for the same GUID.
                clientKey.SetValue(RegistrySettings.HKLM_CYLEDEX_CLIENTVAL_MACHINE, szGuid);
            }
            catch (Exception except)
            {
                hr = Marshal.GetHRForException(except);
            }
            return hr;
        }

        /// <summary>
        /// Reads the GUID this host was registered under. A missing Machine value is not an error:
        /// the result is S_OK with Guid.Empty, so callers must check for Guid.Empty. A value that
        /// is not GUID text gives the HRESULT of the parse exception.
        /// </summary>
        private int _GetMachineID (out Guid MachineID)
        {
            MachineID = Guid.Empty;
            int hr = 0;
            try
            {
                RegistryKey key = null;
                RegistrySettings.OpenRegistryKeyReadOnly(RegistrySettings.HKLM_CYLEDEX_CLIENT, ref key);
                var szGuid = (string)key.GetValue(RegistrySettings.HKLM_CYLEDEX_CLIENTVAL_MACHINE);
                if (null != szGuid)
                {
                    MachineID = new Guid(szGuid);
                }
            }
            catch (Exception except)
            {
                hr = Marshal.GetHRForException(except);
            }
            return hr;
        }

        /// <summary>
        /// The inverse of _StoreMachinePassword. Returns S_OK with a null password when no
        /// encrypted value exists for szGuid. Returns a failure code when the host id is missing or
        /// decryption throws.
        /// </summary>
        private int _GetMachinePassword (string szGuid, out string szPassword)
        {
            szPassword = null;
            int hr = 0;
            try
            {
                if (false == _ResolveDPHostSecureContainerID())
                {
                    throw new NotSupportedException();
                }
                RSACrypt RSA = new RSACrypt(DPHostSecureContainerName, false);
                RegistryKey key = null;
                RegistrySettings.OpenRegistryKeyReadOnly(RegistrySettings.HKLM_CYLEDEX_CLIENT_CRYPT, ref key);
                var enc = (byte[])key.GetValue(szGuid);
                if (null != enc)
                {
                    var passwd = RSA.Decrypt(enc);
                    // Decoded as ASCII to match the encoding used when storing.
                    szPassword = Encoding.ASCII.GetString(passwd);
                }
            }
            catch (Exception except)
            {
                hr = Marshal.GetHRForException(except);
            }
            return hr;
        }

        /// <summary>
        /// Removes this host's stored credentials: first the encrypted password named by szGuid,
        /// then the Machine value. RegistryKey.DeleteValue throws when a value is missing, so if
        /// the Crypt value is absent the Machine value is kept and a failure code is returned.
        /// Callers in this class ignore the result.
        /// </summary>
        private int _RemoveMachinePassword (string szGuid)
        {
            int hr = 0;
            try
            {
                RegistryKey cryptKey = null;
                RegistrySettings.OpenRegistryKey(RegistrySettings.HKLM_CYLEDEX_CLIENT_CRYPT, ref cryptKey);
                cryptKey.DeleteValue(szGuid);
                RegistryKey clientKey = null;
                RegistrySettings.OpenRegistryKey(RegistrySettings.HKLM_CYLEDEX_CLIENT, ref clientKey);
                clientKey.DeleteValue(RegistrySettings.HKLM_CYLEDEX_CLIENTVAL_MACHINE);
            }
            catch (Exception except)
            {
                hr = Marshal.GetHRForException(except);
            }
            return hr;
        }

        /// <summary>
        /// Reads the DNS identity the server must present. A missing value gives S_OK with null,
        /// and _EstablishChannel then refuses to connect.
        /// </summary>
        private int _GetServerDNSIdentity (out string szIdentity)
        {
            szIdentity = null;
            int hr = 0;
            try
            {
                RegistryKey key = null;
                RegistrySettings.OpenRegistryKeyReadOnly(RegistrySettings.HKLM_CYLEDEX_CLIENT, ref key);
                szIdentity = (string)key.GetValue(RegistrySettings.HKLM_CYLEDEX_CLIENTVAL_SERVERDNSIDENTITY);
            }
            catch (Exception except)
            {
                hr = Marshal.GetHRForException(except);
            }
            return hr;
        }

        private int _GetServerURL (bool bForceExportProtocol, out string szServerURL)
        {
            Tracer.Enter(MethodInfo.GetCurrentMethod());
            szServerURL = null;
            int hr = 0;
            try
            {
                Tracer.Message(string.Format("Attempting to open {0} for read only access", RegistrySettings.HKLM_CYLEDEX_CLIENT));
                RegistryKey key = null;
                RegistrySettings.OpenRegistryKeyReadOnly(RegistrySettings.HKLM_CYLEDEX_CLIENT, ref key);
                Tracer.Message("Opened successfully.");
                // The second GetValue argument is the default used when the value is missing.
                var Url = (string)key.GetValue(RegistrySettings.HKLM_CYLEDEX_CLIENTVAL_URL, "localhost");
                Tracer.Message(string.Format("Url = {0}", Url));
                var Service = (string)key.GetValue(RegistrySettings.HKLM_CYLEDEX_CLIENTVAL_SERVICE, "CYLEDEXServer.svc");
                Tracer.Message(string.Format("Service = {0}", Service));
                // override the next couple of values in case Protocol = net.tcp
                if (bForceExportProtocol)
                {
                    Tracer.Message(string.Format("Attempting to open {0} for read only access", RegistrySettings.HKLM_CYLEDEX_EXPORT));
                    // key is replaced here, so every read after this point uses the Export key
                    // when the flag is set.
                    RegistrySettings.OpenRegistryKeyReadOnly(RegistrySettings.HKLM_CYLEDEX_EXPORT, ref key);
                    Tracer.Message("Opened successfully.");
                }
                // The cast requires a DWORD value. A Port stored as a string throws
                // InvalidCastException and the method fails.
                Int32 Port = (Int32)key.GetValue(RegistrySettings.HKLM_CYLEDEX_CLIENTVAL_PORT, 8000);
                Tracer.Message(string.Format("Port = {0}", Port));
                // Trimmed and lowercased so that " HTTP " and "http" both give a scheme that
                // _GetServiceBinding recognises.
                var Protocol = ((string)key.GetValue(RegistrySettings.HKLM_CYLEDEX_CLIENTVAL_PROTOCOL, "Http")).Trim().ToLower();
                Tracer.Message(string.Format("Protocol = {0}", Protocol));
                // No slash follows Service, so a suffix added by the caller, such as "/binary",
                // attaches directly.
                szServerURL = Protocol + "://" + Url + ":" + Port + "/" + Service;
            }
            catch (Exception except)
            {
                hr = Marshal.GetHRForException(except);
            }
            Tracer.Message(string.Format("Completed, {0}", szServerURL));
            // Tracer.Exit hands back hr, so the trace and the return value always agree.
            return Tracer.Exit(MethodInfo.GetCurrentMethod(), hr);
        }

        /// <summary>
        /// Decides the session kind from the password. A non-empty password leaves bAdminSession
        /// and the logon name as the caller set them. An empty or null password marks a workstation
        /// logon: the logon name must be a GUID, and the password stored for it by
        /// _StoreMachinePassword is loaded into szwLogonPassword.
        /// </summary>
        private int _InspectSessionCredentials (string szwLogonName, ref string szwLogonPassword, ref bool bAdminSession)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                // The do/while(false) lets the argument check break out to the single return.
                do {
                    try
                    {
                        if (null == szwLogonPassword ||
                            szwLogonPassword.Length == 0)
                        {
                            if (Errors.HasFailed(Parameters.VerifyGuid(ref szwLogonName)))
                            {
                                hr.Value = ErrorCodes.E_INVALIDARG;
                                break;
                            }
                            // The machine GUID serves both as the logon name and as the registry
                            // value name of the stored password.
                            hr.Value = _GetMachinePassword(szwLogonName, out szwLogonPassword);
                            if (Errors.HasFailed(hr) || null == szwLogonPassword)
                            {
                                // A workstation without a readable stored password is treated as
                                // unmanaged. Its leftover credentials are removed before the logon
                                // fails.
                                _RemoveMachinePassword(szwLogonName);
                                // Thrown only to reach the catch below, where it becomes the
                                // HRESULT returned to OpenSessionEx.
                                throw new SecurityNegotiationException("Unmanaged workstation");
                            }
                            bAdminSession = false;
                        }
                    }
                    catch (Exception except)
                    {
                        hr.Value = Errors.ParseException(except);
                    }
                }
                while (false);
                return hr;
            }
        }

        /// <summary>
        /// Maps the URL scheme to a binding kind. Only "net.tcp" and "http" are known. Anything
        /// else, including "https", gives Unknown, which _CreateBinding rejects.
        /// </summary>
        private ConnectionBinding _GetServiceBinding (Uri serviceAddress)
        {
            try
            {
                switch (serviceAddress.Scheme.Trim().ToLower())
                {
                    case "net.tcp":
                        return ConnectionBinding.NetTcp;
                    case "http":
                        return ConnectionBinding.Http;
                }
            }
            catch (Exception except)
            {
                Errors.ParseException(except, MethodInfo.GetCurrentMethod());
            }
            return ConnectionBinding.Unknown;
        }
        
        /// <summary>
        /// Builds the client binding for the scheme. Both variants use message security with user
        /// name credentials. Both raise every size quota to Int32.MaxValue so that large
        /// enumerations and storage data are not cut off by the library defaults.
        /// </summary>
        private System.ServiceModel.Channels.Binding _CreateBinding (ConnectionBinding serviceBindingType)
        {
            switch (serviceBindingType)
            {
                case ConnectionBinding.Http:
                    var wsb = new WSHttpBinding();
                    wsb.MaxBufferPoolSize = Int32.MaxValue;
                    wsb.MaxReceivedMessageSize = Int32.MaxValue;
                    wsb.ReaderQuotas.MaxNameTableCharCount = Int32.MaxValue;
                    wsb.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
                    wsb.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
                    wsb.ReaderQuotas.MaxBytesPerRead = Int32.MaxValue;
                    wsb.ReaderQuotas.MaxDepth = Int32.MaxValue;
                    wsb.Security.Mode = SecurityMode.Message;
                    wsb.Security.Message.ClientCredentialType = MessageCredentialType.UserName;
                    // These 3-minute timeouts match the idle limit in _RestoreChannelOnException.
                    wsb.SendTimeout = TimeSpan.FromMinutes(3);
                    wsb.ReceiveTimeout = TimeSpan.FromMinutes(3);
                    // The value is in minutes: 1440 minutes allows 24 hours of clock difference
                    // between client and server, instead of the library default of 5 minutes.
                    var MaxClockSkew = ClientDefs.MAXCLOCKDIFFERENCE;
                    // WSHttpBinding exposes neither MaxClockSkew nor the encoder, so it is
                    // converted into a CustomBinding whose elements can be changed.
                    var sbc = new CustomBinding(wsb);
                    // The skew must be set twice: on the outer symmetric element, which checks
                    // message timestamps, and on the bootstrap element used to obtain the secure
                    // conversation token. Setting only one of them leaves the other at 5 minutes.
                    SymmetricSecurityBindingElement ssbe = sbc.Elements.Find<SymmetricSecurityBindingElement>();
                    ssbe.LocalClientSettings.MaxClockSkew = TimeSpan.FromMinutes(MaxClockSkew);
                    ssbe.LocalServiceSettings.MaxClockSkew = TimeSpan.FromMinutes(MaxClockSkew);
                    // The cast relies on WSHttpBinding establishing a security context by default.
                    // With that switched off, the protection token parameters have a different
                    // type and this cast throws.
                    var secureConversation = (SecureConversationSecurityTokenParameters)ssbe.ProtectionTokenParameters;
                    SecurityBindingElement sbe = secureConversation.BootstrapSecurityBindingElement;
                    sbe.LocalClientSettings.MaxClockSkew = TimeSpan.FromMinutes(MaxClockSkew);
                    sbe.LocalServiceSettings.MaxClockSkew = TimeSpan.FromMinutes(MaxClockSkew);
                    
                    // The text encoder is swapped for a binary one in the same position, because
                    // element order in a CustomBinding matters. With this binding,
                    // _EstablishChannel always connects to the service URL with "/binary"
                    // appended.
                    var tbe = sbc.Elements.Find<TextMessageEncodingBindingElement>();
                    if (null != tbe)
                    {
                        int index = sbc.Elements.IndexOf(tbe);
                        Tracer.Message(string.Format("Set binary encoder at index {0}", index));
                        var bbe = new BinaryMessageEncodingBindingElement();
                        // The quotas are copied from the text encoder, which already holds the
                        // Int32.MaxValue values set above. A new binary encoder would otherwise
                        // start with the library defaults.
                        bbe.ReaderQuotas.MaxNameTableCharCount = tbe.ReaderQuotas.MaxNameTableCharCount;
                        bbe.ReaderQuotas.MaxStringContentLength = tbe.ReaderQuotas.MaxStringContentLength;
                        bbe.ReaderQuotas.MaxArrayLength = tbe.ReaderQuotas.MaxArrayLength;
                        bbe.ReaderQuotas.MaxBytesPerRead = tbe.ReaderQuotas.MaxBytesPerRead;
                        bbe.ReaderQuotas.MaxDepth = tbe.ReaderQuotas.MaxDepth;
                        sbc.Elements[index] = bbe;
                    }
                    // Returns the custom binding; wsb only serves to build it.
                    return sbc;
                case ConnectionBinding.NetTcp:
                    // NetTcpBinding already encodes in binary, so no encoder swap and no clock
                    // skew change is made here. Its timeouts stay at the library defaults.
                    var tcpb = new NetTcpBinding();
                    tcpb.MaxBufferPoolSize = Int32.MaxValue;
                    tcpb.MaxReceivedMessageSize = Int32.MaxValue;
                    tcpb.ReaderQuotas.MaxNameTableCharCount = Int32.MaxValue;
                    tcpb.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
                    tcpb.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
                    tcpb.ReaderQuotas.MaxBytesPerRead = Int32.MaxValue;
                    tcpb.ReaderQuotas.MaxDepth = Int32.MaxValue;
                    tcpb.Security.Mode = SecurityMode.Message;
                    tcpb.Security.Message.ClientCredentialType = MessageCredentialType.UserName;
                    return tcpb;
            }
            // Reached for Unknown, which _GetServiceBinding returns for any scheme it does not know.
            throw new ConfigurationErrorsException("Unsupported protocol"); 
        }

        /// <summary>
        /// Creates and opens the channel factory and the one channel for the session. Credentials
        /// and behaviours must be set before Open, because a ChannelFactory's credentials become
        /// read-only once it is open.
        /// </summary>
        private void _CreateAndOpenProxy (string szwLogonName, string szwLogonPassword, System.ServiceModel.Channels.Binding serviceBinding, EndpointAddress urlEndpoint)
        {
            m_CYLEDEXProxy = new ChannelFactory<IDPWGServer>(serviceBinding, urlEndpoint);
            // Server certificates are accepted or refused only by DPWGX509CertificateValidator;
            // revocation lists are not consulted.
            m_CYLEDEXProxy.Credentials.ServiceCertificate.Authentication.RevocationMode = X509RevocationMode.NoCheck;
            m_CYLEDEXProxy.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.Custom;
            m_CYLEDEXProxy.Credentials.ServiceCertificate.Authentication.CustomCertificateValidator = new DPWGX509CertificateValidator();
            // For workstation sessions these are the machine GUID and the decrypted machine
            // password. For admin sessions they are the caller's logon.
            m_CYLEDEXProxy.Credentials.UserName.UserName = szwLogonName;
            m_CYLEDEXProxy.Credentials.UserName.Password = szwLogonPassword;
            m_CYLEDEXProxy.Endpoint.Behaviors.Add(new DPEndpointBehavior());
			m_CYLEDEXProxy.Open();
            // Open normally throws on failure; this check also catches a factory that ended in any
            // other state.
            if (CommunicationState.Opened != m_CYLEDEXProxy.State)
            {
                throw new ConfigurationErrorsException("Cannot open proxy");
            }
            m_CYLEDEXServerConnection = m_CYLEDEXProxy.CreateChannel();
        }
        
        /// <summary>
        /// Opens a new session and makes its first call. Admin sessions send Ping; workstation
        /// sessions report AGENT_STARTED for the workstation named by szwLogonName. Server answer 2
        /// becomes S_OK, answer 1 becomes 1, answer S_OK becomes E_FAIL, and any other server code
        /// or failure is returned as it came.
        /// </summary>
        private int _EstablishChannel (string szwLogonName, string szwLogonPassword, bool bAdminSession, string szwURL)
        {
            bool bFailedOpenAndHeartbeat = false;
            do
            {
                try
                {
                    // Tears down any previous session first. This also clears m_bHeartbeat and
                    // m_LastActivity, and the end of this method relies on that.
                    AbortSession();
                    Tracer.Message("Attempting to resolve server identity");
                    string szServerIdentity;
                    // The DNS identity is required even when a URL is passed in. Without it, no
                    // connection is attempted.
                    if ((Errors.HasFailed(_GetServerDNSIdentity(out szServerIdentity)))
                        || null == szServerIdentity )
                    {
                        throw new ConfigurationErrorsException("Failed to resolve server DNS identity");
                    }
                    Tracer.Message(string.Format("Server identity resolved as {0}", szServerIdentity));
                    Tracer.Message("Attempting to resolve server URL");
                    string szServerURL = szwURL;
                    // A URL passed by the caller takes precedence over the registry. It also
                    // disables the Export fallback below.
                    if (Errors.Succeeded(Parameters.VerifyStringValue(szServerURL)))
                    {
                        Tracer.Message(string.Format("Provided as parameter {0}", szwURL));
                    }
                    else if (Errors.HasFailed(_GetServerURL(false, out szServerURL)))
                    {
                        throw new ConfigurationErrorsException("Failed to resolve server URL");
                    }
                    Uri serviceAddress = new Uri(szServerURL, UriKind.Absolute);
                    // WCF compares this identity with the server's certificate during negotiation,
                    // so it must match the name in that certificate.
                    var serviceIdentity = new DnsEndpointIdentity(szServerIdentity);
                    var urlEndpoint = new EndpointAddress(serviceAddress, serviceIdentity, new AddressHeaderCollection());
                    Tracer.Message(string.Format("Endpoint address resolved as {0}", urlEndpoint.Uri.OriginalString));
                    // Decided from the URL without "/binary", so the scheme of the configured
                    // address chooses the binding.
                    var serviceBindingType = _GetServiceBinding(serviceAddress);
                    Tracer.Message(string.Format("serviceBindingType = {0}", serviceBindingType));
                    if (ConnectionBinding.Http == serviceBindingType)
                    {
                        serviceAddress = new Uri(szServerURL + "/binary", UriKind.Absolute);
                        urlEndpoint = new EndpointAddress(serviceAddress, serviceIdentity, new AddressHeaderCollection());
                    }
                    _CreateAndOpenProxy(szwLogonName,
                                        szwLogonPassword,
                                        _CreateBinding(serviceBindingType),
                                        urlEndpoint);
                    // Both branches below overwrite this value.
                    int hr = ErrorCodes.E_FAIL;
                    if (bAdminSession)
                    {
                        // The first call goes through _Try so that a broken channel is retried on
                        // a fresh one, like any other call.
                        hr = _Try(() => m_CYLEDEXServerConnection.Ping());
                        if (ErrorCodes.E_REMOTE_COMMUNICATION_FAILURE == hr
                            && ConnectionBinding.NetTcp == serviceBindingType
                            && Errors.HasFailed(Parameters.VerifyStringValue(szwURL))
                            && Errors.Succeeded(_GetServerURL(true /* try export endpoints */, out szServerURL)))
                        {
                            serviceAddress = new Uri(szServerURL + "/binary", UriKind.Absolute);
                            urlEndpoint = new EndpointAddress(serviceAddress, serviceIdentity, new AddressHeaderCollection());
                            serviceBindingType = _GetServiceBinding(serviceAddress);
                            Tracer.Message(string.Format("serviceBindingType = {0}", serviceBindingType));
                            // The Export address may use another scheme, so the binding is built
                            // again from the new binding type before opening. The first factory
                            // and channel are released before these replace them.
                            AbortSession();
                            _CreateAndOpenProxy(szwLogonName, szwLogonPassword, _CreateBinding(serviceBindingType), urlEndpoint);
                            hr = _Try(() => m_CYLEDEXServerConnection.Ping());
                        }
                    }
                    else
                    {
                        // new Guid throws FormatException when szwLogonName is not GUID text. The
                        // catch below turns that into the return code.
                        var WSStatus = new WorkstationReportedStatus(new WorkstationID(new Guid(szwLogonName)),WorkstationReportedStatus.Value.AGENT_STARTED);
                        hr = _Try(() => m_CYLEDEXServerConnection.ReportWorkstation(WSStatus));
                    }
                    // Here the server returns status values as well as HRESULTs: 1 and 2 are
                    // success states, and three failure codes need handling before the generic
                    // return.
                    switch (hr)
                    {
                        // The two codes traced as a lockout still set the heartbeat flag, but the
                        // code itself is returned so the caller sees the lockout.
                        case ErrorCodes.E_INVALID_WORKSTATION:
                        case ErrorCodes.E_ACCOUNT_LOCKED_OUT:
                            Tracer.Message("The workstation is locked out.");
                            m_bHeartbeat = true;
                            return hr;
                        // Returned without setting the heartbeat flag. When this code comes back
                        // in the workstation role, OpenSessionEx removes the stored machine
                        // credentials.
                        case ErrorCodes.E_CONTEXTEXPIRED:
                            Tracer.Message("The workstation is not managed anymore.");
                            return hr;
                        // S_OK leaves the switch with the heartbeat flag still cleared by
                        // AbortSession, so the method ends with E_FAIL.
                        case ErrorCodes.S_SUCCESS:
                            // this is an unexpected return code
                            Tracer.Message("Unexpected return code (S_OK).");
                            break;
                        // Marks that the opening call needs a follow-up; below, this becomes a
                        // return value of 1.
                        case 1 /* just connected */:
                            bFailedOpenAndHeartbeat = true;
                            m_bHeartbeat = true;
                            break;
                        // Becomes S_OK below.
                        case 2 /* reconnected */:
                            m_bHeartbeat = true;
                            break;

                        // Any other value, including a failure code from _Try, is returned
                        // unchanged.
                        default:
                            return hr;
                    }
                }
                catch (Exception except)
                {
                    // Missing configuration, a malformed URL and open failures all end here as a
                    // code.
                    return Errors.ParseException(except, MethodInfo.GetCurrentMethod());
                }
            }
            while (false);
            // Only the S_OK server answer reaches this point with the flag false.
            if (false == m_bHeartbeat)
            {
                return ErrorCodes.E_FAIL;
            }
            if (false == bFailedOpenAndHeartbeat)
            {
                // The path for server answer 2.
                return 0;   /* regardless of bAdminSession */
            }
            // The path for server answer 1.
            return 1;
        }
		
        #endregion
        #region IDisposable

        /// <summary>
        /// Tracer must be initialised before any method of this instance traces.
        /// </summary>
        public Client ()
        {
            Tracer.Initialize("BradaVel");
        }

        /// <summary>
        /// Ends the session the same way as AbortSession. The error code is traced, not returned.
        /// </summary>
        public void Dispose()
        {
            using (Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                AbortSession();
            }
        }

        #endregion
        #region IClient0 methods.

        /// <summary>
        /// Opens a session.
        /// </summary>
        /// <param name="szwLogonName">Logon name to open the session with, or NIL.</param>
        /// <param name="szwLogonPassword">Logon password to open the session with, or NIL.</param>
        /// <param name="szwURL">Server endpoint URL.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int OpenSessionEx (string szwLogonName, string szwLogonPassword, string szwURL)
        {
            // Opens an admin session when a password is given, and a workstation session when the
            // password is empty or null. In the workstation case, szwLogonName must be the machine
            // GUID. A null or invalid szwURL falls back to the registry address.
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                // Starts as an admin session. _InspectSessionCredentials switches this off for
                // workstation logons without a password.
                bool bAdminSession = true;
                try
                {
                    // May replace szwLogonPassword with the stored machine password.
                    hr.Value = _InspectSessionCredentials(szwLogonName, ref szwLogonPassword, ref bAdminSession);
                    if (Errors.HasFailed(hr))
                    {
                        return hr;
                    }
                    // Set before _EstablishChannel so that _Try, through _IsKnownFault, already
                    // treats the first call according to the role.
                    m_ConnectionRole = bAdminSession ? ConnectionRole.Admin : ConnectionRole.Workstation;
                    hr.Value = _EstablishChannel(szwLogonName, szwLogonPassword, bAdminSession, szwURL);
                    // Only the code traced as "not managed anymore" removes the stored
                    // credentials, and only in workstation sessions. An admin logon never touches
                    // them.
                    if (Errors.HasFailed(hr) &&
                        ErrorCodes.E_CONTEXTEXPIRED == hr &&
                        ConnectionRole.Workstation == m_ConnectionRole)
                    {
                        // automatically disable the subject workstation
                        _RemoveMachinePassword(szwLogonName);
                    }
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }

        /// <summary>
        /// Opens a session using the default server URL. 
        /// </summary>
        /// <param name="szwLogonName">Logon name to open the session with, or NIL.</param>
        /// <param name="szwLogonPassword">Logon password to open the session with, or NIL.</param>
        /// <returns>Error code. In addition to Errors listed in the related documentation,
        /// session open operation may return several codes which indicate a certain state
        /// of affairs. Return values listed below need special hadling, since they are to
        /// convey this information only and do not indicate an error proper (note that the
        /// return value is used instead of HRESULT, so that such values also include a bit
        /// 31 or a so-called CUSTOMER bit):
        /// S_OK - the function call succeeded, however the connection was not established
        ///        due to an unexpected condition.
        /// 1 - the connection was established, but the call causing it to open failed. Further
        ///     question is raised on the value of m_bHeartbeat field: if it happens to be true,
        ///     a heart-beat will have to be raised manually. If it happens to be false, a
        ///     heart-beat should not occur at all.
        /// 2 - the connection was established in response to a heart-beat. Typically, an
        ///     administrative operation failed immediately after the connection was lost and
        ///     was not restored at that time. An error will be returned by this call nonetheless,
        ///     however further question is raised on the value of bRestoreOperation flag, which
        ///     if true means that this flag-bearing condition is restored and the data may be
        ///     re-uploaded, so that the re-upload call will not fail. If this flag happens to be
        ///     false, re-upload failure may be considered expected and ignored, if possible.
        ///     NOTE: condition 2 never occurs if bAdminSession flag has been false.     
        /// </returns>
        public int OpenSession(string szwLogonName, string szwLogonPassword)
        {
            int hr;
            using (Tracer.HRESULT hr1 = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                // Passes a null URL, so the registry address is used, with the Export fallback for
                // net.tcp.
                hr = hr1.Value = OpenSessionEx(szwLogonName, szwLogonPassword, null);
            }
            return hr;
        }

        /// <summary>
        /// Closes a client session.
        /// </summary>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int CloseSession()
        {
            int hr;
            using (Tracer.HRESULT hr1 = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                // Ends the session exactly as AbortSession does, under its own trace entry.
                hr = hr1.Value = AbortSession();
            }
            return hr;
        }

        /// <summary>
        /// Terminates client session in a controlled manner.
        /// </summary>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int AbortSession()
        {
            // Closes the channel, then the factory, and clears both fields even when closing
            // fails, so a later _EstablishChannel starts from nothing. Returns the first close
            // error, or S_OK when nothing was open.
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                try
                {
                    if (null != m_CYLEDEXServerConnection)
                    {
                        var channel = (IClientChannel)m_CYLEDEXServerConnection;
                        // A channel that is already closed or closing is not closed again. The
                        // field is cleared either way.
                        if (CommunicationState.Closed != channel.State &&
                            CommunicationState.Closing != channel.State)
                        {
                            try
                            {
                                try
                                {
                                    // Close performs the orderly shutdown but throws on a faulted
                                    // channel. Abort then releases the channel without contacting
                                    // the server.
                                    channel.Close();
                                }
                                catch
                                {
                                    channel.Abort();
                                }
                            }
                            catch (Exception except)
                            {
                                // Only a failure of Abort itself ends up here. A failed Close
                                // followed by a working Abort is not reported.
                                Tracer.Message(MethodInfo.GetCurrentMethod(), except);
                                hr.Value = Marshal.GetHRForException(except);
                            }
                        }
                        m_CYLEDEXServerConnection = null;
                    }
                    if (null != m_CYLEDEXProxy)
                    {
                        if (CommunicationState.Closed != m_CYLEDEXProxy.State &&
                            CommunicationState.Closing != m_CYLEDEXProxy.State)
                        {
                            try
                            {
                                try
                                {
                                    m_CYLEDEXProxy.Close();
                                }
                                catch
                                {
                                    m_CYLEDEXProxy.Abort();
                                }
                            }
                            catch (Exception except)
                            {
                                Tracer.Message(MethodInfo.GetCurrentMethod(), except);
                                // A channel error, if any, takes precedence over the factory
                                // error.
                                if (0 == hr.Value)
                                {
                                    hr.Value = Marshal.GetHRForException(except);
                                }
                            }
                        }
                        m_CYLEDEXProxy = null;
                    }
                }
                catch (Exception except)
                {
                    return hr.Value = Errors.ParseException(except);
                }
                // Cleared so the next session starts with no heartbeat flag and no old activity
                // time feeding the idle rule.
                m_bHeartbeat = false;
                m_LastActivity = DateTime.MinValue;
                return hr;
            }
        }
        #endregion
        #region IClient1 methods.

        /// <summary>
        /// Enumerates registered workstations.
        /// </summary>
        /// <param name="Enumerated">A pointer to an Enumerated object that receives a collection of workstation objects.</param>
        /// <param name="EnumerationSpec">Structure designating the enumeration specification (optional). If left NIL, the call will result in an error.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int EnumerateWorkstations(out EnumeratedWorkstations Enumerated, WorkstationEnumSpec EnumerationSpec)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                Enumerated = null;
                // The spec carries the paging input and receives TotalCount. Without it the call
                // fails before reaching the server.
                if (null == EnumerationSpec)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                try
                {
                    _ref<Workstation[]> coll =
                        new _ref<Workstation[]>();
                    // Wrapped because a lambda cannot capture a ref parameter. The server may
                    // return a different spec object, whose TotalCount is copied back.
                    _ref<WorkstationEnumSpec> spec =
                        new _ref<WorkstationEnumSpec>(EnumerationSpec);
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.EnumerateWorkstations(out coll.Value, ref spec.Value));
                    if (Errors.Succeeded(hr))
                    {
                        // Only TotalCount is copied back into the caller's object, and only on
                        // success.
                        EnumerationSpec.TotalCount = spec.Value.TotalCount;
                        // On success the result is never null: a null array from the server
                        // becomes an empty collection. On failure Enumerated stays null.
                        Enumerated = new EnumeratedWorkstations();
                        if (null != coll.Value)
                        {
                            Enumerated.List.InsertRange(0, coll.Value);
                        }
                        Tracer.Message(string.Format("Count = {0}", Enumerated.Count));
                    }
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }
		
        /// <summary>
        /// Enumerates registered groups.
        /// </summary>
        /// <param name="Enumerated">A pointer to an Enumerated object that retrieves a collection of group objects.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int EnumerateGroups(out EnumeratedGroups Enumerated)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                Enumerated = null;
                try
                {
                    _ref<Group[]> coll =
                        new _ref<Group[]>();
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.EnumerateGroups(out coll.Value));
                    if (Errors.Succeeded(hr))
                    {
                        Enumerated = new EnumeratedGroups();
                        if (null != coll.Value)
                        {
                            Enumerated.List.InsertRange(0, coll.Value);
                        }
                        Tracer.Message(string.Format("Count = {0}", Enumerated.Count));
                    }
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }
		
        /// <summary>
        /// Enumerates registered users.
        /// </summary>
        /// <param name="Enumerated">A pointer to an Enumerated object that receives a collection of user objects.</param>
        /// <param name="EnumerationSpec">Structure designating the enumeration specification (optional). If left NIL, the call will result in an error.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int EnumerateUsers(out EnumeratedUsers Enumerated, UserEnumSpec EnumerationSpec)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                Enumerated = null;
                if (null == EnumerationSpec)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                try
                {
                    _ref<User[]> coll =
                        new _ref<User[]>();
                    _ref<UserEnumSpec> spec =
                        new _ref<UserEnumSpec>(EnumerationSpec);
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.EnumerateUsers(out coll.Value, ref spec.Value));
                    if (Errors.Succeeded(hr))
                    {
                        EnumerationSpec.TotalCount = spec.Value.TotalCount;
                        Enumerated = new EnumeratedUsers();
                        if (null != coll.Value)
                        {
                            Enumerated.List.InsertRange(0, coll.Value);
                        }
                        Tracer.Message(string.Format("Count = {0}", Enumerated.Count));
                    }
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }
		
        /// <summary>
        /// Enumerates group storage data.
        /// </summary>
        /// <param name="Enumerated">A pointer to an Enumerated object that receives a collection of group storage data objects.</param>
        /// <param name="EnumerationSpec">Structure designating the enumeration specification (optional). If left NIL, the call will result in an error.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int EnumerateGroupStorageData(out EnumeratedGroupStorage Enumerated, StorageDataEnumSpec EnumerationSpec)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                Enumerated = null;
                if (null == EnumerationSpec)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                try
                {
                    _ref<GroupStorageData[]> coll =
                        new _ref<GroupStorageData[]>();
                    _ref<StorageDataEnumSpec> spec =
                        new _ref<StorageDataEnumSpec>(EnumerationSpec);
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.EnumerateGroupStorageData(out coll.Value, ref spec.Value));
                    if (Errors.Succeeded(hr))
                    {
                        EnumerationSpec.TotalCount = spec.Value.TotalCount;
                        Enumerated = new EnumeratedGroupStorage();
                        if (null != coll.Value)
                        {
                            Enumerated.List.InsertRange(0, coll.Value);
                        }
                        Tracer.Message(string.Format("Count = {0}", Enumerated.Count));
                    }
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }
        
        /// <summary>
        /// Enumerates workstation storage data.
        /// </summary>
        /// <param name="Enumerated">A pointer to an Enumerated object that receives a collection of workstation storage data objects.</param>
        /// <param name="EnumerationSpec">Structure designating the enumeration specification (optional). If left NIL, the call will result in an error.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int EnumerateWorkstationStorageData(out EnumeratedWorkstationStorage Enumerated, StorageDataEnumSpec EnumerationSpec)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                Enumerated = null;
                if (null == EnumerationSpec)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                try
                {
                    _ref<WorkstationStorageData[]> coll =
                        new _ref<WorkstationStorageData[]>();
                    _ref<StorageDataEnumSpec> spec =
                        new _ref<StorageDataEnumSpec>(EnumerationSpec);
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.EnumerateWorkstationStorageData(out coll.Value, ref spec.Value));
                    if (Errors.Succeeded(hr))
                    {
                        EnumerationSpec.TotalCount = spec.Value.TotalCount;
                        Enumerated = new EnumeratedWorkstationStorage();
                        if (null != coll.Value)
                        {
                            Enumerated.List.InsertRange(0, coll.Value);
                        }
                        Tracer.Message(string.Format("Count = {0}", Enumerated.Count));
                    }
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }
        
        /// <summary>
        /// Enumerates plain workstation storage data.
        /// </summary>
        /// <param name="Enumerated">A pointer to an Enumerated object that receives a collection of workstation storage data objects.</param>
        /// <param name="EnumerationSpec">Structure designating the enumeration specification (optional). If left NIL, the call will result in an error.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int EnumeratePlainWorkstationStorageData(out EnumeratedWorkstationStorage Enumerated, StorageDataEnumSpec EnumerationSpec)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                Enumerated = null;
                if (null == EnumerationSpec)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                try
                {
                    _ref<WorkstationStorageData[]> coll =
                        new _ref<WorkstationStorageData[]>();
                    _ref<StorageDataEnumSpec> spec =
                        new _ref<StorageDataEnumSpec>(EnumerationSpec);
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.EnumeratePlainWorkstationStorageData(out coll.Value, ref spec.Value));
                    if (Errors.Succeeded(hr))
                    {
                        EnumerationSpec.TotalCount = spec.Value.TotalCount;
                        Enumerated = new EnumeratedWorkstationStorage();
                        if (null != coll.Value)
                        {
                            Enumerated.List.InsertRange(0, coll.Value);
                        }
                        Tracer.Message(string.Format("Count = {0}", Enumerated.Count));
                    }
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }
        
        /// <summary>
        /// Enumerates user storage data.
        /// </summary>
        /// <param name="Enumerated">A pointer to an Enumerated object that receives a collection of user storage data objects.</param>
        /// <param name="EnumerationSpec">Structure designating the enumeration specification (optional). If left NIL, the call will result in an error.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int EnumerateUserStorageData(out EnumeratedUserStorage Enumerated, StorageDataEnumSpec EnumerationSpec)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                Enumerated = null;
                if (null == EnumerationSpec)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                try
                {
                    _ref<UserStorageData[]> coll =
                        new _ref<UserStorageData[]>();
                    _ref<StorageDataEnumSpec> spec =
                        new _ref<StorageDataEnumSpec>(EnumerationSpec);
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.EnumerateUserStorageData(out coll.Value, ref spec.Value));
                    if (Errors.Succeeded(hr))
                    {
                        EnumerationSpec.TotalCount = spec.Value.TotalCount;
                        Enumerated = new EnumeratedUserStorage();
                        if (null != coll.Value)
                        {
                            Enumerated.List.InsertRange(0, coll.Value);
                        }
                        Tracer.Message(string.Format("Count = {0}", Enumerated.Count));
                    }
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }

        /// <summary>
        /// Recovers the authentication data of a registered workstation.
        /// </summary>
        /// <param name="RecoverWSID">Structure specifying the network object to be recovered.</param>
        /// <param name="RecoveryPassword">A pointer to a string that receives the recovery password that verifies the authentication data.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int RecoverWorkstation(WorkstationID RecoverWSID, out string RecoveryPassword)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                RecoveryPassword = null;
                if (null == RecoverWSID)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                try
                {
                    _ref<string> pwd =
                        new _ref<string>();
                    // Out parameters cannot be captured by the lambda, so the value goes through
                    // _ref and is copied out only on success.
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.RecoverWorkstation(RecoverWSID, out pwd.Value));
                    if (Errors.Succeeded(hr))
                    {
                        RecoveryPassword = pwd.Value;
                    }
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }

        /// <summary>
        /// Recovers the authentication data of a registered user.
        /// </summary>
        /// <param name="RecoverUserID">Structure specifying the network object to be recovered.</param>
        /// <param name="EncRecoveryPassword">A pointer to a string that provides an encrypted recovery password that verifies the authentication data to be recovered.</param>
        /// <param name="RecoveryPassword">A pointer to a string that receives the recovered authentication data.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int RecoverUser(UserID RecoverUserID, string EncRecoveryPassword, out string RecoveryPassword)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                RecoveryPassword = null;
                if (null == RecoverUserID)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                try
                {
                    _ref<string> pwd =
                        new _ref<string>();
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.RecoverUser(RecoverUserID, EncRecoveryPassword, out pwd.Value));
                    if (Errors.Succeeded(hr))
                    {
                        RecoveryPassword = pwd.Value;
                    }
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }
        
        /// <summary>
        /// Registers a workstation.
        /// </summary>
        /// <param name="NewWS">Structure specifying the workstation to register.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int RegisterWorkstation(Workstation NewWS)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                // Checked locally, so an empty ID never reaches the server.
                if (null == NewWS ||
                    Guid.Empty == NewWS.ID)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                try
                {
                    Guid CurrentMachineID;
                    // A host may hold credentials for one workstation only. A different stored
                    // GUID blocks the registration, while the same GUID or none lets it go ahead
                    // and replace the stored password. A failure to read the Machine value does
                    // not block registration.
                    if (Errors.Succeeded(_GetMachineID(out CurrentMachineID)) &&
					    Guid.Empty != CurrentMachineID &&
					    CurrentMachineID != NewWS.ID)
                    {
                        return hr.Value = ErrorCodes.E_ALREADYEXISTS;
                    }
                    _ref<string> MachinePassword = new _ref<string>();
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.RegisterWorkstation(NewWS, out MachinePassword.Value));
                    if (Errors.Succeeded(hr))
                    {
                        // A null password means the server issued none. Nothing is stored and any
                        // previous credentials stay.
                        if (null != MachinePassword.Value)
                        {
                            // A storing failure replaces the server's success code. The
                            // registration then exists on the server, but the caller learns it
                            // cannot be used from this host.
                            hr.Value = _StoreMachinePassword(NewWS.ID.ToString(), MachinePassword.Value);
                            // Drops the reference early; the string itself stays in memory until
                            // it is collected.
                            MachinePassword.Value = null;
                            Tracer.Message("Machine password saved");
                        }
                        else
                        {
                            Tracer.Message("Machine password is not saved");
                        }
                    }
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }

        /// <summary>
        /// Unregisters a set of registered workstations.
        /// </summary>
        /// <param name="WSIDCol">An array of structures defining the workstation objects to unregister.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int UnregisterWorkstations(WorkstationID[] WSIDCol)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                if (null == WSIDCol)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                // There is no try here, so a fault rethrown by _Try leaves this method as an
                // exception.
                hr.Value = _Try(() => m_CYLEDEXServerConnection.UnregisterWorkstations(WSIDCol));
                // Local credentials are removed only when the caller is the workstation itself. An
                // admin unregistering workstations leaves this host's registry alone.
                if (Errors.Succeeded(hr) && ConnectionRole.Workstation == m_ConnectionRole)
                {
                    foreach (var WSID in WSIDCol)
                    {
                        // The return value is ignored, so a missing stored value does not change
                        // the result.
                        _RemoveMachinePassword(WSID.ID.ToString());
                    }
                }
                return hr;
            }
        }
		
        /// <summary>
        /// Unregisters the given workstation.
        /// </summary>
        /// <param name="WSID">Structure specifying the workstation to be unregistered.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int UnregisterWorkstation(WorkstationID WSID)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                try
                {
                    // Wraps the single ID in an array; argument checks happen in
                    // UnregisterWorkstations.
                    WorkstationID[] WSIDCol = new WorkstationID[1] { WSID };
                    hr.Value = UnregisterWorkstations(WSIDCol);
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }

        /// <summary>
        /// Unregisters all registered workstations that are attached to the specified group.
        /// </summary>
        /// <param name="WSID">A structure that specifies the workstation object to be removed.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int RemoveWorkstation(WorkstationID WSID)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                if (null == WSID)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                hr.Value = _Try(() => m_CYLEDEXServerConnection.RemoveWorkstation(WSID));
                // The same workstation-only local cleanup as in UnregisterWorkstations.
                if (Errors.Succeeded(hr) && ConnectionRole.Workstation == m_ConnectionRole)
                {
                    _RemoveMachinePassword(WSID.ID.ToString());
                }
                return hr;
            }
        }
		
        /// <summary>
        /// Modifies the attributes of a registered workstation object.
        /// </summary>
        /// <param name="ModifiedWS">Structure specifying the modified workstation object.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int ModifyWorkstation(Workstation ModifiedWS)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                if (null == ModifiedWS ||
                    Guid.Empty == ModifiedWS.ID)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                hr.Value = _Try(() => m_CYLEDEXServerConnection.ModifyWorkstation(ModifiedWS));
                return hr;
            }
        }

        /// <summary>
        /// Assigns a set of registered workstations to the specified network object.
        /// </summary>
        /// <param name="WSIDCol">An array of structures that specify the workstation objects assigned in response to the call.</param>
        /// <param name="WSGroupID">A structure that specifies the target workstation group.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int AssignWorkstations(WorkstationID[] WSIDCol, GroupID WSGroupID)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                if (null == WSIDCol ||
                    null == WSGroupID ||
                    WSGroupID.ID.Equals(Guid.Empty))
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                hr.Value = _Try(() => m_CYLEDEXServerConnection.AssignWorkstations(WSIDCol, WSGroupID));
                return hr;
            }
        }
        
        /// <summary>
        /// Assigns a registered workstation to a group.
        /// </summary>
        /// <param name="WSID">Structure specifying the workstation to assign.</param>
        /// <param name="WSGroupID">Structure specifying the group to assign the workstation to.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int AssignWorkstation(WorkstationID WSID, GroupID WSGroupID)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                try
                {
                    WorkstationID[] WSIDCol = new WorkstationID[1] { WSID };
                    hr.Value = AssignWorkstations(WSIDCol, WSGroupID);
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }

        /// <summary>
        /// Sets the reported workstation status.
        /// </summary>
        /// <param name="WSStatus">Structure specifying the status to report.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int ReportWorkstation(WorkstationReportedStatus WSStatus)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                if (null == WSStatus ||
                    Guid.Empty == WSStatus.ID)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                hr.Value = _Try(() => m_CYLEDEXServerConnection.ReportWorkstation(WSStatus));
                // Unlike the unregister methods, this cleanup runs in any role when the server
                // says the workstation is no longer managed.
                if (ErrorCodes.E_CONTEXTEXPIRED == hr)
                {
                    Tracer.Message("The workstation was removed by administrator. Cleaning up...");
                    _RemoveMachinePassword(WSStatus.ID.ToString());
                }
                return hr;
            }
        }
		
        /// <summary>
        /// Adds workstation storage data.
        /// </summary>
        /// <param name="WSData">Structure specifying the workstation storage data to add.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int UploadWorkstationData(WorkstationStorageData WSData)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                // The role check comes before the argument check, so a workstation caller gets
                // E_ACCESSDENIED even for invalid arguments.
                if (ConnectionRole.Workstation == m_ConnectionRole)
                {
                    Tracer.Message("Not allowed for workstation role");
                    return hr.Value = ErrorCodes.E_ACCESSDENIED;
                }
                if (null == WSData ||
                    Guid.Empty == WSData.ID)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                hr.Value = _Try(() => m_CYLEDEXServerConnection.UploadWorkstationData(WSData));
                return hr;
            }
        }

        /// <summary>
        /// Gets the authentication data of a registered workstation.
        /// </summary>
        /// <param name="WSDataID">Structure specifying the network object for which to get the authentication data.</param>
        /// <param name="WSData">Pointer to a structure that receives workstation storage data for the specified workstation.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int DownloadWorkstationData(WorkstationStorageDataID WSDataID, out WorkstationStorageData WSData)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                WSData = null;
                if (null == WSDataID ||
                    Guid.Empty == WSDataID.ID)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                try
                {
                    // A workstation may only download its own data: the requested ID must equal
                    // the Machine GUID stored at registration. With no stored value the GUID is
                    // Guid.Empty, which never equals the non-empty ID checked above, so that case
                    // also ends in E_ACCESSDENIED.
                    if (ConnectionRole.Workstation == m_ConnectionRole)
                    {
                        Guid CurrentMachineID;
                        hr.Value = _GetMachineID(out CurrentMachineID);
                        // A registry read failure is reported as access denied, not as the
                        // registry error.
                        if (Errors.HasFailed(hr))
                        {
                            Tracer.Message("Not registered");
                            return hr.Value = ErrorCodes.E_ACCESSDENIED;
                        }
                        if (CurrentMachineID != WSDataID.ID)
                        {
                            Tracer.Message("Inconsistent data, aborting!");
                            return hr.Value = ErrorCodes.E_ACCESSDENIED;
                        }
                    }
                    _ref<WorkstationStorageData> data =
                        new _ref<WorkstationStorageData>();
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.DownloadWorkstationData(WSDataID, out data.Value));
                    if (Errors.Succeeded(hr))
                    {
                        WSData = data.Value;
                    }
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }
		
        /// <summary>
        /// Removes all workstation storage data for the specified workstation.
        /// </summary>
        /// <param name="WSID">Structure specifying the network object for which to remove the workstation storage data.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int RemoveAllWorkstationData(WorkstationID WSID)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                if (null == WSID ||
                    Guid.Empty == WSID.ID)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                hr.Value = _Try(() => m_CYLEDEXServerConnection.RemoveAllWorkstationData(WSID));
                return hr;
            }
        }

        /// <summary>
        /// Removes workstation storage data for the specified workstation by item identifier.
        /// </summary>
        /// <param name="WSDataID">Structure specifying the network object, whose data item to remove.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int RemoveWorkstationData(WorkstationStorageDataID WSDataID)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                if (null == WSDataID ||
                    Guid.Empty == WSDataID.ID)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                hr.Value = _Try(() => m_CYLEDEXServerConnection.RemoveWorkstationData(WSDataID));
                return hr;
            }
        }

        /// <summary>
        /// Retrieves a registered workstation object.
        /// </summary>
        /// <param name="WSID">Structure specifying the Workstation object to be retrieved.</param>
        /// <param name="RetrievedWS">Workstation structure.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int GetWorkstation(WorkstationID WSID, out Workstation RetrievedWS)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                RetrievedWS = null;
                if (null == WSID ||
                    Guid.Empty == WSID.ID)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                try
                {
                    _ref<Workstation> ws =
                        new _ref<Workstation>();
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.GetWorkstation(WSID, out ws.Value));
                    if (Errors.Succeeded(hr))
                    {
                        RetrievedWS = ws.Value;
                    }
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }
		
        /// <summary>
        /// Adds workstation storage data.
        /// </summary>
        /// <param name="WSData">Structure specifying the workstation storage data to add.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int UploadPlainWorkstationData(WorkstationStorageData WSData)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                if (null == WSData ||
                    Guid.Empty == WSData.ID)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                hr.Value = _Try(() => m_CYLEDEXServerConnection.UploadPlainWorkstationData(WSData));
                return hr;
            }
        }

        /// <summary>
        /// Gets the authentication data of a registered workstation.
        /// </summary>
        /// <param name="WSDataID">Structure specifying the network object for which to get the authentication data.</param>
        /// <param name="WSData">Pointer to a structure that receives workstation storage data for the specified workstation.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int DownloadPlainWorkstationData(WorkstationStorageDataID WSDataID, out WorkstationStorageData WSData)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                WSData = null;
                if (null == WSDataID ||
                    Guid.Empty == WSDataID.ID)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                try
                {
                    // The same own-data rule as in DownloadWorkstationData.
                    if (ConnectionRole.Workstation == m_ConnectionRole)
                    {
                        Guid CurrentMachineID;
                        hr.Value = _GetMachineID(out CurrentMachineID);
                        if (Errors.HasFailed(hr))
                        {
                            Tracer.Message("Not registered");
                            return hr.Value = ErrorCodes.E_ACCESSDENIED;
                        }
                        if (CurrentMachineID != WSDataID.ID)
                        {
                            Tracer.Message("Inconsistent data, aborting!");
                            return hr.Value = ErrorCodes.E_ACCESSDENIED;
                        }
                    }
                    _ref<WorkstationStorageData> data =
                        new _ref<WorkstationStorageData>();
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.DownloadPlainWorkstationData(WSDataID, out data.Value));
                    if (Errors.Succeeded(hr))
                    {
                        WSData = data.Value;
                    }
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }
		
        /// <summary>
        /// Removes all workstation storage data for the specified workstation.
        /// </summary>
        /// <param name="WSID">Structure specifying the network object for which to remove the workstation storage data.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int RemoveAllPlainWorkstationData(WorkstationID WSID)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                if (null == WSID ||
                    Guid.Empty == WSID.ID)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                hr.Value = _Try(() => m_CYLEDEXServerConnection.RemoveAllPlainWorkstationData(WSID));
                return hr;
            }
        }

        /// <summary>
        /// Removes workstation storage data for the specified workstation by item identifier.
        /// </summary>
        /// <param name="WSDataID">Structure specifying the network object, whose data item to remove.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int RemovePlainWorkstationData(WorkstationStorageDataID WSDataID)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                if (null == WSDataID ||
                    Guid.Empty == WSDataID.ID)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                hr.Value = _Try(() => m_CYLEDEXServerConnection.RemovePlainWorkstationData(WSDataID));
                return hr;
            }
        }

        /// <summary>
        /// Modifies the lock status of a registered workstation.
        /// </summary>
        /// <param name="WSID">Identifies the workstation.</param>
        /// <param name="LockStatus">Indicates required lock status, unlocked or locked to a specified group.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int SetWorkstationLockStatus(WorkstationID WSID, WorkstationLockStatus LockStatus)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                if (null == WSID ||
                    Guid.Empty == WSID.ID)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                hr.Value = _Try(() => m_CYLEDEXServerConnection.SetWorkstationLockStatus(WSID, LockStatus));
                return hr;
            }
        }

        /// <summary>
        /// Retrieves the lock status of a registered workstation.
        /// </summary>
        /// <param name="WSID">Identifies the registered workstation.</param>
        /// <param name="LockInfo">Receives information indicating whether the workstation is locked and if it is, which group it has been locked to.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int GetWorkstationLockInfo(WorkstationID WSID, out WorkstationLockInfo LockInfo)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                LockInfo = null;
                if (null == WSID ||
                    Guid.Empty == WSID.ID)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                try
                {
                    _ref<WorkstationLockInfo> wli =
                        new _ref<WorkstationLockInfo>();
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.GetWorkstationLockInfo(WSID, out wli.Value));
                    if (Errors.Succeeded(hr))
                    {
                        LockInfo = wli.Value;
                    }
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }
		
        /// <summary>
        /// Adds a group.
        /// </summary>
        /// <param name="NewGroup">Structure specifying the group to add.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int AddGroup(Group NewGroup)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                if (null == NewGroup ||
                    Guid.Empty == NewGroup.ID)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                hr.Value = _Try(() => m_CYLEDEXServerConnection.AddGroup(NewGroup));
                return hr;
            }
        }

        /// <summary>
        /// Removes a set of workstation groups.
        /// </summary>
        /// <param name="GroupIDCol">An array of structures that specify the network objects to be removed.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int RemoveGroups(GroupID[] GroupIDCol)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                if (null == GroupIDCol)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                hr.Value = _Try(() => m_CYLEDEXServerConnection.RemoveGroups(GroupIDCol));
                return hr;
            }
        }
		
        /// <summary>
        /// Removes the given workstation group.
        /// </summary>
        /// <param name="GroupID">Structure specifying the group to be removed.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int RemoveGroup(GroupID GroupID)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                try
                {
                    GroupID[] GroupIDCol = new GroupID[1] { GroupID };
                    hr.Value = RemoveGroups(GroupIDCol);
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }

        /// <summary>
        /// Modifies the attributes of a registered group.
        /// </summary>
        /// <param name="ModifiedGroup">Structure specifying the modified group.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int ModifyGroup(Group ModifiedGroup)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                if (null == ModifiedGroup ||
                    Guid.Empty == ModifiedGroup.ID)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                hr.Value = _Try(() => m_CYLEDEXServerConnection.ModifyGroup(ModifiedGroup));
                return hr;
            }
        }

        /// <summary>
        /// Retrieves a registered group object.
        /// </summary>
        /// <param name="GID">Structure specifying the group object to be retrieved.</param>
        /// <param name="RetrievedGroup">Group structure.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int GetGroup(GroupID GID, out Group RetrievedGroup)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                RetrievedGroup = null;
                if (null == GID ||
                    Guid.Empty == GID.ID)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                try
                {
                    _ref<Group> group =
                        new _ref<Group>();
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.GetGroup(GID, out group.Value));
                    if (Errors.Succeeded(hr))
                    {
                        RetrievedGroup = group.Value;
                    }
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }

        /// <summary>
        /// Adds group storage data.
        /// </summary>
        /// <param name="GroupData">Structure specifying the group storage data to add.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int UploadGroupData(GroupStorageData GroupData)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                // Changes to group storage data are refused to workstations before any argument is
                // checked.
                if (ConnectionRole.Workstation == m_ConnectionRole)
                {
                    Tracer.Message("Not allowed for workstation role");
                    return hr.Value = ErrorCodes.E_ACCESSDENIED;
                }
                // Group storage items are addressed by group ID and Name, so a null Name is
                // rejected locally.
                if (null == GroupData ||
                    Guid.Empty == GroupData.ID ||
                    null == GroupData.Name)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                hr.Value = _Try(() => m_CYLEDEXServerConnection.UploadGroupData(GroupData));
                return hr;
            }
        }

        /// <summary>
        /// Gets the authentication data of a registered group.
        /// </summary>
        /// <param name="GroupDataID">Structure specifying the network object for which to get the authentication data.</param>
        /// <param name="GroupData">Pointer to a structure that receives group storage data for the specified group.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int DownloadGroupData(GroupStorageDataID GroupDataID, out GroupStorageData GroupData)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                GroupData = null;
                if (null == GroupDataID ||
                    Guid.Empty == GroupDataID.ID ||
                    null == GroupDataID.Name)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                try
                {
                    _ref<GroupStorageData> data =
                        new _ref<GroupStorageData>();
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.DownloadGroupData(GroupDataID, out data.Value));
                    if (Errors.Succeeded(hr))
                    {
                        GroupData = data.Value;
                    }
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }
		
        /// <summary>
        /// Removes all group storage data for the specified group.
        /// </summary>
        /// <param name="GroupID">Structure specifying the network object for which to remove the group storage data.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int RemoveAllGroupData(GroupID GroupID)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                if (ConnectionRole.Workstation == m_ConnectionRole)
                {
                    Tracer.Message("Not allowed for workstation role");
                    return hr.Value = ErrorCodes.E_ACCESSDENIED;
                }
                if (null == GroupID ||
                    Guid.Empty == GroupID.ID)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                hr.Value = _Try(() => m_CYLEDEXServerConnection.RemoveAllGroupData(GroupID));
                return hr;
            }
        }
		
        /// <summary>
        /// Removes group storage data for the specified group by ID.
        /// </summary>
        /// <param name="GroupDataID">Structure specifying the group storage data to be removed.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int RemoveGroupData(GroupStorageDataID GroupDataID)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                if (ConnectionRole.Workstation == m_ConnectionRole)
                {
                    Tracer.Message("Not allowed for workstation role");
                    return hr.Value = ErrorCodes.E_ACCESSDENIED;
                }
                if (null == GroupDataID ||
                    Guid.Empty == GroupDataID.ID ||
                    null == GroupDataID.Name)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                hr.Value = _Try(() => m_CYLEDEXServerConnection.RemoveGroupData(GroupDataID));
                return hr;
            }
        }
        
        /// <summary>
        /// Copies group storage data to another target group.
        /// </summary>
        /// <param name="srcGroupDataID">Structure specifying the source group storage data to be copied.</param>
        /// <param name="dstGID">Structure specifying the target group to copy the source data to. </param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int CopyGroupData(GroupStorageDataID srcGroupDataID, GroupID dstGID)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                if (ConnectionRole.Workstation == m_ConnectionRole)
                {
                    Tracer.Message("Not allowed for workstation role");
                    return hr.Value = ErrorCodes.E_ACCESSDENIED;
                }
                if (null == srcGroupDataID ||
                    Guid.Empty == srcGroupDataID.ID ||
                    null == srcGroupDataID.Name)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                // Both the source item and the target group must be given.
                if (null == dstGID ||
                    Guid.Empty == dstGID.ID)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                hr.Value = _Try(() => m_CYLEDEXServerConnection.CopyGroupData(srcGroupDataID, dstGID));
                return hr;
            }
        }

        /// <summary>
        /// Adds a user.
        /// </summary>
        /// <param name="NewUser">Structure specifying the user to add.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int AddUser(User NewUser)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                if (null == NewUser ||
                    Guid.Empty == NewUser.ID)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                hr.Value = _Try(() => m_CYLEDEXServerConnection.AddUser(NewUser));
                return hr;
            }
        }

        /// <summary>
        /// Modifies the attributes of a registered user.
        /// </summary>
        /// <param name="ModifiedUser">Structure specifying the modified user.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int ModifyUser(User ModifiedUser)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                if (null == ModifiedUser ||
                    Guid.Empty == ModifiedUser.ID)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                hr.Value = _Try(() => m_CYLEDEXServerConnection.ModifyUser(ModifiedUser));
                return hr;
            }
        }
        #endregion
        #region IClient2 methods.

        /// <summary>
        /// Adds user storage data.
        /// </summary>
        /// <param name="UserData">Structure specifying the user storage data to add.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int UploadUserData(UserStorageData UserData)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                if (null == UserData ||
                    Guid.Empty == UserData.ID)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                hr.Value = _Try(() => m_CYLEDEXServerConnection.UploadUserData(UserData));
                return hr;
            }
        }

        /// <summary>
        /// Gets the authentication data of a registered user.
        /// </summary>
        /// <param name="UserDataID">Structure specifying the network object for which to get the authentication data.</param>
        /// <param name="UserData">Pointer to a structure that receives user storage data for the specified user.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int DownloadUserData(UserStorageDataID UserDataID, out UserStorageData UserData)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                UserData = null;
                if (null == UserDataID ||
                    Guid.Empty == UserDataID.ID)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                try
                {
                    _ref<UserStorageData> data =
                        new _ref<UserStorageData>();
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.DownloadUserData(UserDataID, out data.Value));
                    if (Errors.Succeeded(hr))
                    {
                        UserData = data.Value;
                    }
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }

        /// <summary>
        /// Retrieves a registered user object.
        /// </summary>
        /// <param name="UID">Structure specifying the user object to be retrieved.</param>
        /// <param name="RetrievedUser">User structure.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int GetUser(UserID UID, out User RetrievedUser)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                RetrievedUser = null;
                if (null == UID ||
                    Guid.Empty == UID.ID)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                try
                {
                    _ref<User> user =
                        new _ref<User>();
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.GetUser(UID, out user.Value));
                    if (Errors.Succeeded(hr))
                    {
                        RetrievedUser = user.Value;
                    }
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }
        #endregion
        #region IClient3 methods.

        /// <summary>
        /// Adds a privileged user
        /// </summary>
        /// <param name="NewUser">The privileged user to be added.</param>
        /// <param name="MembershipCreateStatus">The status code returned by the membership service.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int AddPrivilegedUser(PrivilegedUser NewUser, out int MembershipCreateStatus)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                MembershipCreateStatus = 0;
                if (null == NewUser)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                try
                {
                    _ref<int> status =
                        new _ref<int>();
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.AddPrivilegedUser(NewUser, out status.Value));
                    if (Errors.Succeeded(hr))
                    {
                        MembershipCreateStatus = status.Value;
                    }
                }
                catch (Exception except)
                {
                    // Licence and privileged-user faults are rethrown only outside the workstation
                    // role, so admin callers see them as exceptions; everything else becomes a
                    // code.
                    if (_IsKnownFault(except))
                    {
                        throw;
                    }
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }

        /// <summary>
        /// Removes a privileged user.
        /// </summary>
        /// <param name="LoginName">The login name of the privileged user to remove.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int RemovePrivilegedUser(string LoginName)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                if (null == LoginName)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                // There is no try here, so a fault rethrown by _Try leaves this method as an
                // exception.
                hr.Value = _Try(() => m_CYLEDEXServerConnection.RemovePrivilegedUser(LoginName));
                return hr;
            }
        }

        /// <summary>
        /// Modifies a privileged user
        /// </summary>
        /// <param name="LoginName">The login name of the privileged user to modify.</param>
        /// <param name="ModifiedUser">Structure specifying the modified user.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int ModifyPrivilegedUser(string LoginName, PrivilegedUser ModifiedUser)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                if (null == LoginName || null == ModifiedUser)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                hr.Value = _Try(() => m_CYLEDEXServerConnection.ModifyPrivilegedUser(LoginName, ModifiedUser));
                return hr;
            }
        }

        /// <summary>
        /// Changes the password for a privileged user account.
        /// </summary>
        /// <param name="LoginName">The login name of the privileged user to change the password for.</param>
        /// <param name="OldPassword">The old password for this privileged user.</param>
        /// <param name="NewPassword">The new password for this privileged user.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int ChangePasswordPrivilegedUser(string LoginName, string OldPassword, string NewPassword)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                if (null == LoginName ||
                    null == OldPassword ||
                    null == NewPassword)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                hr.Value = _Try(() => m_CYLEDEXServerConnection.ChangePasswordPrivilegedUser(LoginName, OldPassword, NewPassword));
                // Runs only when the logged-on user changed their own password, compared without
                // regard to case against the factory's user name. The open factory still holds the
                // old password and cannot take a new one, so the session is rebuilt with the new
                // password.
                if (Errors.Succeeded(hr) &&
                    0 == string.Compare(LoginName, m_CYLEDEXProxy.Credentials.UserName.UserName, ignoreCase: true))
                {
                    /* attempt to restore the current session with the new password */
                    var bAdminSession = ConnectionRole.Workstation != m_ConnectionRole;
                    // The current endpoint address is reused, so the new session goes to the same
                    // server without reading the registry. Over Http it ends in the "/binary" that
                    // _EstablishChannel adds again, so that is taken off.
                    var szURL = m_CYLEDEXProxy.Endpoint.Address.Uri.OriginalString;
                    if (ConnectionBinding.Http == _GetServiceBinding(m_CYLEDEXProxy.Endpoint.Address.Uri))
                        szURL = szURL.Substring(0, szURL.Length - "/binary".Length);
                    // The reconnect result replaces the result of the password change. A reconnect
                    // failure does not undo the change on the server.
                    hr.Value = _EstablishChannel(LoginName, NewPassword, bAdminSession, szURL);
                }
                return hr;
            }
        }

        /// <summary>
        /// Unlock a privileged user.
        /// </summary>
        /// <param name="LoginName">The user to be unlocked.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int UnlockPrivilegedUser(string LoginName)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                if (null == LoginName)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                hr.Value = _Try(() => m_CYLEDEXServerConnection.UnlockPrivilegedUser(LoginName));
                return hr;
            }
        }

        /// <summary>
        /// Enumerates the privileged users.
        /// </summary>
        /// <param name="Enumerated">Receives the enumerated privileged users.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int EnumeratePrivilegedUsers(out EnumeratedPrivilegedUsers Enumerated)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                Enumerated = null;
                try
                {
                    _ref<PrivilegedUser[]> coll =
                        new _ref<PrivilegedUser[]>();
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.EnumeratePrivilegedUsers(out coll.Value));
                    if (Errors.Succeeded(hr))
                    {
                        Enumerated = new EnumeratedPrivilegedUsers();
                        if (null != coll.Value)
                        {
                            Enumerated.List.InsertRange(0, coll.Value);
                        }
                        Tracer.Message(string.Format("Count = {0}", Enumerated.Count));
                    }
                }
                catch (Exception except)
                {
                    if (_IsKnownFault(except))
                    {
                        throw;
                    }
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }
        #endregion
        #region IClient4 methods.

        /// <summary>
        /// Creates an administrative installation (MSI).
        /// </summary>
        /// <param name="URL">Endpoint URL which will be used by the workstation Agent to touch the server.</param>
        /// <param name="GID">GUID of the target group to place the new workstation in.</param>
        /// <param name="msiInfo">A pointer to a structure that receives Installation information.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int CreateAdministrativeInstallation(string URL, GroupID GID, out MSIInfo msiInfo)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                msiInfo = null;
                try
                {
                    _ref<MSIInfo> info =
                        new _ref<MSIInfo>();
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.CreateAdministrativeInstallation(URL, GID, out info.Value));
                    if (Errors.Succeeded(hr))
                    {
                        msiInfo = info.Value;
                    }
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }

        /// <summary>
        /// Creates a MSI with embedded Workstation registration data.
        /// </summary>
        /// <param name="LoginName">The login name of the individual (represented by a managing node account) authorized to perform the call operation.</param>
        /// <param name="URL">Endpoint URL to establish connection with the server.</param>
        /// <param name="GID">GUID of the target group to place the new workstation in.</param>
        /// <param name="msiInfo">A pointer to a structure that receives Installation information.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int CreateDelegatedInstallation(string LoginName, string URL, GroupID GID, out MSIInfo msiInfo)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                msiInfo = null;
                if (null == LoginName)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                try
                {
                    _ref<MSIInfo> info =
                        new _ref<MSIInfo>();
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.CreateDelegatedInstallation(LoginName, URL, GID, out info.Value));
                    if (Errors.Succeeded(hr))
                    {
                        msiInfo = info.Value;
                    }
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }

        /// <summary>
        /// Creates a MSI with embedded Workstation registration data and privileged user credentials.
        /// </summary>
        /// <param name="LoginName">Login name of a Privileged User to be embedded in the MSI.</param>
        /// <param name="Password">Password of a Privileged User to be embedded in the MSI.</param>
        /// <param name="URL">Endpoint URL to establish connection with the server.</param>
        /// <param name="GID">GUID of the target group to place the new workstation in.</param>
        /// <param name="msiInfo">A pointer to a structure that receives Installation information.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int CreateSilentInstallation(string LoginName, string Password, string URL, GroupID GID, out MSIInfo msiInfo)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                msiInfo = null;
                if (null == LoginName ||
                    null == Password)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                try
                {
                    _ref<MSIInfo> info =
                        new _ref<MSIInfo>();
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.CreateSilentInstallation(LoginName, Password, URL, GID, out info.Value));
                    if (Errors.Succeeded(hr))
                    {
                        msiInfo = info.Value;
                    }
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }

        /// <summary>
        /// Activates an Activation Session, a license in an Activated state and verifies the Token. This method must be called to activate Online Activation Session. 
        /// </summary>
        /// <param name="dwProductID">An ID of a product owning the license.</param>
        /// <param name="bsLicenseID">License Id.</param>
        /// <param name="bsPassword">Password.</param>
        /// <param name="bsUserCode1">'A' part of User's Code obtained from Unlicensed Server.</param>
        /// <param name="bsUserCode2">'B' part of User's Code obtained from Unlicensed Server.</param>
        /// <param name="bsActivationCode1">'A' part of Token obtained from Activation server.</param>
        /// <param name="bsActivationCode2">'B' part of Token obtained from Activation server.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int ActivateLicenseOffline(int dwProductID, string bsLicenseID, string bsPassword, string bsUserCode1, string bsUserCode2, string bsActivationCode1, string bsActivationCode2)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                // There is no try here either, so a licence fault rethrown by _Try reaches the
                // caller as an exception.
                hr.Value = _Try(() => m_CYLEDEXServerConnection.ActivateLicenseOffline(dwProductID, bsLicenseID, bsPassword, bsUserCode1, bsUserCode2, bsActivationCode1, bsActivationCode2));
                return hr;
            }
        }

        /// <summary>
        /// Tries to obtain seats for License activation session. Every new License activation session should be periodically updated, otherwise it is destroyed after timeout.
        /// </summary>
        /// <param name="dwProductID">An ID of a product owning the license.</param>
        /// <param name="bsLicenseID">License Id.</param>
        /// <param name="bsPassword">Password.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int ActivateLicenseOnline(int dwProductID, string bsLicenseID, string bsPassword)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                hr.Value = _Try(() => m_CYLEDEXServerConnection.ActivateLicenseOnline(dwProductID, bsLicenseID, bsPassword));
                return hr;
            }
        }

        /// <summary>
        /// Enumerates the current licenses.
        /// </summary>
        /// <param name="dwProductID">An ID of a product owning the license.</param>
        /// <param name="Enumerated">Structure containing information about installed licenses.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int EnumInstalledLicenses(int dwProductID, out EnumeratedLicenses Enumerated)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                Enumerated = null;
                try
                {
                    _ref<LicenseInfo[]> coll =
                        new _ref<LicenseInfo[]>();
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.EnumInstalledLicenses(dwProductID, out coll.Value));
                    if (Errors.Succeeded(hr))
                    {
                        Enumerated = new EnumeratedLicenses();
                        if (null != coll.Value)
                        {
                            Enumerated.List.InsertRange(0, coll.Value);
                        }
                        Tracer.Message(string.Format("Count = {0}", Enumerated.Count));
                    }
                }
                catch (Exception except)
                {
                    if (_IsKnownFault(except))
                    {
                        throw;
                    }
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }

        /// <summary>
        /// Retrieves the product and user code.
        /// </summary>
        /// <param name="dwProductID">An ID of a product owning the license.</param>
        /// <param name="bsUserCode1">'A' part of User's Code obtained from Unlicensed Server.</param>
        /// <param name="bsUserCode2">'B' part of User's Code obtained from Unlicensed Server.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int GetLicenseUserCodes(int dwProductID, out string bsUserCode1, out string bsUserCode2)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                bsUserCode1 = null;
                bsUserCode2 = null;
                try
                {
                    _ref<string> code1 =
                        new _ref<string>();
                    _ref<string> code2 =
                        new _ref<string>();
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.GetLicenseUserCodes(dwProductID, out code1.Value, out code2.Value));
                    if (Errors.Succeeded(hr))
                    {
                        bsUserCode1 = code1.Value;
                        bsUserCode2 = code2.Value;
                    }
                }
                catch (Exception except)
                {
                    if (_IsKnownFault(except))
                    {
                        throw;
                    }
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }

        /// <summary>
        /// Retrieves the Product Activation URL.
        /// </summary>
        /// <param name="bsLicenseID">License Id.</param>
        /// <param name="bsPassword">Password.</param>
        /// <param name="bsUserCode1">First half of User Code.</param>
        /// <param name="bsUserCode2">Second half of User Code.</param>
        /// <param name="bsURL">URL of the Web Activation Page (optional).</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int GetLicenseActivationURL(string bsLicenseID, string bsPassword, string bsUserCode1, string bsUserCode2, out string bsURL)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                bsURL = null;
                try
                {
                    _ref<string> url =
                        new _ref<string>();
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.GetLicenseActivationURL(bsLicenseID, bsPassword, bsUserCode1, bsUserCode2, out url.Value));
                    if (Errors.Succeeded(hr))
                    {
                        bsURL = url.Value;
                    }
                }
                catch (Exception except)
                {
                    if (_IsKnownFault(except))
                    {
                        throw;
                    }
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }

        /// <summary>
        /// Download all licenses for the specified group.
        /// </summary>
        /// <param name="GID">Group Id</param>
        /// <param name="Enumerated">Structure containing information about the stored licenses.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int DownloadGroupLicenses(GroupID GID, out EnumeratedLicenseEntries Enumerated)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                Enumerated = null;
                try
                {
                    _ref<LicenseEntry[]> coll =
                        new _ref<LicenseEntry[]>();
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.DownloadGroupLicenses(GID, out coll.Value));
                    if (Errors.Succeeded(hr))
                    {
                        Enumerated = new EnumeratedLicenseEntries();
                        if (null != coll.Value)
                        {
                            Enumerated.List.InsertRange(0, coll.Value);
                        }
                        Tracer.Message(string.Format("Count = {0}", Enumerated.Count));
                    }
                }
                catch (Exception except)
                {
                    if (_IsKnownFault(except))
                    {
                        throw;
                    }
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }

        /// <summary>
        /// Upload all enterprise licenses into the specified group.
        /// </summary>
        /// <param name="GID">Group Id</param>
        /// <param name="Enumerated">Structure containing information about the licenses</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int UploadGroupLicenses(GroupID GID, EnumeratedLicenseEntries Enumerated)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                try
                {
                    // Enumerated.List.ToArray runs inside the op, so it is evaluated again on
                    // every attempt.
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.UploadGroupLicenses(GID, Enumerated.List.ToArray()));
                }
                catch (Exception except)
                {
                    if (_IsKnownFault(except))
                    {
                        throw;
                    }
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }
        #endregion
        #region IClient5 methods.

        /// <summary>
        /// Checks if the connection is still alive.
        /// </summary>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int Ping()
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                // Returns the server's Ping code unchanged. During _EstablishChannel, one specific
                // Ping code switches to the Export address.
                hr.Value = _Try(() => m_CYLEDEXServerConnection.Ping());
                return hr;
            }
        }

        /// <summary>
        /// Retrieves information about a currently connected server.
        /// </summary>
        /// <param name="CurrentServerInfo">Structure containing information about a currently connected server.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int GetServerInfo(out ServerInfo CurrentServerInfo)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                CurrentServerInfo = null;
                try
                {
                    _ref<ServerInfo> info =
                        new _ref<ServerInfo>();
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.GetServerInfo(out info.Value));
                    if (Errors.Succeeded(hr))
                    {
                        CurrentServerInfo = info.Value;
                    }
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }

        /// <summary>
        /// Enumerates registered Groups.
        /// </summary>
        /// <param name="Enumerated">Group enumeration.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int EnumerateGroupIDs(out EnumeratedIDs Enumerated)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                Enumerated = null;
                try
                {
                    _ref<GroupID[]> coll =
                        new _ref<GroupID[]>();
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.EnumerateGroupIDs(out coll.Value));
                    if (Errors.Succeeded(hr))
                    {
                        Enumerated = new EnumeratedIDs();
                        if (null != coll.Value)
                        {
                            // Only the GUIDs are kept; the GroupID wrappers are dropped.
                            foreach (var GroupID in coll.Value)
                            {
                                Enumerated.List.Add(GroupID.ID);
                            }
                        }
                        Tracer.Message(string.Format("Count = {0}", Enumerated.Count));
                    }
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }
        #endregion
        #region IClient6 methods.

        /// <summary>
        /// Retrieves a privileged user.
        /// </summary>
        /// <param name="LoginName">Login name of the privileged user.</param>
        /// <param name="RetrievedPrivilegedUser">Privileged user.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int GetPrivilegedUser(string LoginName, out PrivilegedUser RetrievedPrivilegedUser)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                RetrievedPrivilegedUser = null;
                try
                {
                    _ref<PrivilegedUser> user =
                        new _ref<PrivilegedUser>();
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.GetPrivilegedUser(LoginName, out user.Value));
                    if (Errors.Succeeded(hr))
                    {
                        RetrievedPrivilegedUser = user.Value;
                    }
                }
                catch (Exception except)
                {
                    if (_IsKnownFault(except))
                    {
                        throw;
                    }
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }

        /// <summary>
        /// Enumerates all privileged users.
        /// </summary>
        /// <param name="Enumerated">List of privileged user names.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int EnumeratePrivilegedUserNames(out EnumeratedStrings Enumerated)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                Enumerated = null;
                try
                {
                    _ref<string[]> coll =
                        new _ref<string[]>();
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.EnumeratePrivilegedUserNames(out coll.Value));
                    if (Errors.Succeeded(hr))
                    {
                        Enumerated = new EnumeratedStrings();
                        if (null != coll.Value)
                        {
                            Enumerated.List.InsertRange(0, coll.Value);
                        }
                        Tracer.Message(string.Format("Count = {0}", Enumerated.Count));
                    }
                }
                catch (Exception except)
                {
                    if (_IsKnownFault(except))
                    {
                        throw;
                    }
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }
        #endregion
        #region Client4 methods.

        /// <summary>
        /// Secures a certificate request on the server.
        /// </summary>
        /// <param name="sCertRequest">Certificate request in PKCS#10 format.</param>
        /// <param name="sCertResponse">Certificate response in PKCS#7 format.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int CreateCertificate(string sCertRequest, out string sCertResponse)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                sCertResponse = null;
                try
                {
                    _ref<string> certResponse =
                        new _ref<string>();
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.CreateCertificate(sCertRequest, out certResponse.Value));
                    if (Errors.Succeeded(hr))
                    {
                        sCertResponse = certResponse.Value;
                    }
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }
        #endregion
        #region Client5 methods.

        /// <summary>
        /// Enumerates registered workstations.
        /// </summary>
        /// <param name="PartialName">A complete or partial workstation name.</param>
        /// <param name="Enumerated">A pointer to an Enumerated object that receives a collection of workstation objects.</param>
        /// <param name="EnumerationSpec">Structure designating the enumeration specification (optional). If left NIL, the call will result in an error.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int LookupWorkstation(string PartialName, out EnumeratedWorkstations Enumerated, WorkstationEnumSpec EnumerationSpec)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                Enumerated = null;
                if (null == PartialName)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                try
                {
                    _ref<Workstation[]> coll =
                        new _ref<Workstation[]>();
                    _ref<WorkstationEnumSpec> spec =
                        new _ref<WorkstationEnumSpec>(EnumerationSpec);
                    // EnumerationSpec is sent as given, and its TotalCount is copied back on
                    // success.
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.LookupWorkstation(PartialName, out coll.Value, ref spec.Value));
                    if (Errors.Succeeded(hr))
                    {
                        EnumerationSpec.TotalCount = spec.Value.TotalCount;
                        Enumerated = new EnumeratedWorkstations();
                        if (null != coll.Value)
                        {
                            Enumerated.List.InsertRange(0, coll.Value);
                        }
                        Tracer.Message(string.Format("Count = {0}", Enumerated.Count));
                    }
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }

        /// <summary>
        /// Enumerates registered users.
        /// </summary>
        /// <param name="PartialName">A complete or partial user name.</param>
        /// <param name="Enumerated">A pointer to an Enumerated object that receives a collection of user objects.</param>
        /// <param name="EnumerationSpec">Structure designating the enumeration specification (optional). If left NIL, the call will result in an error.</param>
        /// <returns>Error code, see the related documentation for details.</returns>
        public int LookupUser(string PartialName, out EnumeratedUsers Enumerated, UserEnumSpec EnumerationSpec)
        {
            using (Tracer.HRESULT hr = Tracer.HResult(MethodInfo.GetCurrentMethod()))
            {
                Enumerated = null;
                if (null == PartialName)
                {
                    return hr.Value = ErrorCodes.E_INVALIDARG;
                }
                try
                {
                    _ref<User[]> coll =
                        new _ref<User[]>();
                    _ref<UserEnumSpec> spec =
                        new _ref<UserEnumSpec>(EnumerationSpec);
                    hr.Value = _Try(() => m_CYLEDEXServerConnection.LookupUser(PartialName, out coll.Value, ref spec.Value));
                    if (Errors.Succeeded(hr))
                    {
                        EnumerationSpec.TotalCount = spec.Value.TotalCount;
                        Enumerated = new EnumeratedUsers();
                        if (null != coll.Value)
                        {
                            Enumerated.List.InsertRange(0, coll.Value);
                        }
                        Tracer.Message(string.Format("Count = {0}", Enumerated.Count));
                    }
                }
                catch (Exception except)
                {
                    hr.Value = Errors.ParseException(except);
                }
                return hr;
            }
        }
        #endregion
        #region helper classes

        // This class encapsulates references
        // captured by the service call lambdas,
        // since out and ref parameters cannot
        // be captured directly.
        private class _ref<T>
        {
            /// <summary>
            /// Each service lambda writes here. When _Try makes several attempts, the value written
            /// by the last attempt is the one read.
            /// </summary>
            public T Value;
            public _ref ()
            {
                Value = default(T);
            }
            public _ref (T init)
            {
                Value = init;
            }
        }

        #endregion
    }
}
