/*
 * Checks the HRESULTs that Client returns from its own checks, before or around a server call.
 * These cover a missing server identity, workstation logon by GUID with a password read from the
 * registry, cleanup after a stored password fails to decrypt, registration against this host's
 * Machine value, what a workstation session is refused, and null or empty arguments. xUnit builds
 * a new instance for each test, so every test gets its own Client from the constructor and
 * disposes it through Dispose. Registry values are written through Key before the Client call that
 * reads them, so the order of steps inside a test matters.
 */
using System;
using System.Text;
using Xunit;

namespace CYLEDEX.Tests
{
    /// <summary>
    /// What the client decides before and around the server call: no server is reachable here.
    /// </summary>
    public class ClientTests : Sandbox, IDisposable
    {
        /// <summary>
        /// The three codes the client is expected to return. unchecked is needed because each
        /// value, 0x80070005 = 2147942405 for example, is above int.MaxValue and has to wrap to a
        /// negative int.
        /// </summary>
        const int E_ACCESSDENIED = unchecked((int)0x80070005);
        const int E_INVALIDARG = unchecked((int)0x80070057);
        const int E_BADCONFIG = unchecked((int)0x8007064A);

        /// <summary>
        /// One client per test instance, so no session opened in one test is seen by another.
        /// </summary>
        Client client;

        // Created here, after Sandbox has moved the registry, not in a field initializer.
        public ClientTests()
        {
            client = new Client();
        }

        public void Dispose()
        {
            // This runs after every test, including
            // WorkstationRoleIsRefusedChangesAndOtherWorkstationsData, which opens a session and
            // never closes it.
            client.Dispose();
        }

        /// <summary>
        /// Stores a machine password for a new workstation GUID as registration leaves it: under
        /// Client\Crypt, in the form Encrypt gives for the container named after DPHOST\HostId.
        /// </summary>
        Guid StoreMachinePassword(Func<RSACrypt, byte[]> Encrypt)
        {
            // WSID is the workstation GUID a test later logs on as. HostId only names the RSA key
            // container, so each call also gets a new container name.
            Guid WSID = Guid.NewGuid();
            Guid HostId = Guid.NewGuid();
            // HostId is stored as its 16 raw bytes, while the container below is named by its
            // string form. The client has to rebuild the same string from these bytes to reach the
            // key that encrypted the password.
            Key(RegistrySettings.HKLM_DPHOST).SetValue("HostId", HostId.ToByteArray());
            // The value name is the workstation GUID as text, and the data is whatever Encrypt
            // returns. This lets a test store either a real ciphertext or bytes that cannot
            // decrypt.
            Key(RegistrySettings.HKLM_CYLEDEX_CLIENT_CRYPT).SetValue(WSID.ToString(), Encrypt(new RSACrypt(HostId.ToString())));
            // Machine records which workstation this host is. The decryption-failure test checks
            // that it is removed, and RegisterWorkstation compares against it.
            Key(RegistrySettings.HKLM_CYLEDEX_CLIENT).SetValue("Machine", WSID.ToString());
            // Callers pass this GUID's string as the logon name.
            return WSID;
        }

        [Fact]
        public void SessionNeedsTheServerIdentityAndClosingNothingSucceeds()
        {
            // With no server identity configured, opening a session returns E_BADCONFIG before any
            // connection is attempted.
            Assert.Equal(E_BADCONFIG, client.OpenSession("admin", "secret"));
            // A URL given by the caller does not stand in for the identity.
            Assert.Equal(E_BADCONFIG, client.OpenSessionEx("admin", "secret", "http://localhost:8000/CYLEDEXServer.svc"));
            // Closing or aborting when no session was ever opened reports success, so cleanup code
            // can call these calls without checking first.
            Assert.Equal(0, client.CloseSession());
            Assert.Equal(0, client.AbortSession());
        }

        [Fact]
        public void WorkstationLogonNeedsAGuidAndAStoredPassword()
        {
            // An empty password selects a workstation logon, and its name has to parse as a GUID.
            // "workstation01" does not parse, so the result is E_INVALIDARG rather than a refusal.
            Assert.Equal(E_INVALIDARG, client.OpenSession("workstation01", ""));
            // A null password takes the same workstation path. The GUID parses, but nothing is
            // stored for it under Client\Crypt, so access is denied.
            Assert.Equal(E_ACCESSDENIED, client.OpenSession(Guid.NewGuid().ToString(), null));
        }

        [Fact]
        public void WorkstationLogonDecryptsTheStoredPassword()
        {
            // The password is encrypted with the host's named key pair, the same pair the client
            // opens to decrypt it.
            Guid WSID = StoreMachinePassword(RSA => RSA.Encrypt(Encoding.ASCII.GetBytes("machine-password")));

            // Past the credentials, the open stops at the missing server identity.
            Assert.Equal(E_BADCONFIG, client.OpenSession(WSID.ToString(), ""));
            // After a successful decryption the stored value is kept, unlike the failing case
            // below, where it is deleted.
            Assert.NotNull(Key(RegistrySettings.HKLM_CYLEDEX_CLIENT_CRYPT).GetValue(WSID.ToString()));
        }

        [Fact]
        public void StoredPasswordThatDoesNotDecryptIsRefusedAndRemoved()
        {
            // Longer than the host's key, so no encryption with it gave this value. (Mono's PKCS#1
            // decryption lets many wrong values of the right length through.)
            Guid WSID = StoreMachinePassword(RSA => new byte[300]);

            // A value that does not decrypt gives E_ACCESSDENIED. The client then deletes both the
            // Crypt entry and the Machine value, so the host no longer claims this workstation.
            Assert.Equal(E_ACCESSDENIED, client.OpenSession(WSID.ToString(), ""));
            Assert.Null(Key(RegistrySettings.HKLM_CYLEDEX_CLIENT_CRYPT).GetValue(WSID.ToString()));
            Assert.Null(Key(RegistrySettings.HKLM_CYLEDEX_CLIENT).GetValue("Machine"));
        }

        [Fact]
        public void RegisterWorkstationChecksTheWorkstationAndThisHostsMachine()
        {
            // A null workstation and a Guid.Empty ID are both refused before the Machine value is
            // set at all.
            Assert.Equal(E_INVALIDARG, client.RegisterWorkstation(null));
            Assert.Equal(E_INVALIDARG, client.RegisterWorkstation(new Workstation(Guid.Empty)));

            Guid Registered = Guid.NewGuid();
            // From here on, this host already claims Registered as its workstation.
            Key(RegistrySettings.HKLM_CYLEDEX_CLIENT).SetValue("Machine", Registered.ToString());
            // Once Machine is set, a workstation other than Registered is refused with 0x800700B7.
            Assert.Equal(unchecked((int)0x800700B7), client.RegisterWorkstation(new Workstation()));
            // The same workstation may register again; that call goes on to the server.
            int hr = client.RegisterWorkstation(new Workstation(Registered));
            // Only the two local refusals are ruled out. The actual code depends on the server
            // call, which fails here in whatever way it fails.
            Assert.NotEqual(unchecked((int)0x800700B7), hr);
            Assert.NotEqual(E_INVALIDARG, hr);
        }

        [Fact]
        public void WorkstationRoleIsRefusedChangesAndOtherWorkstationsData()
        {
            Guid WSID = StoreMachinePassword(RSA => RSA.Encrypt(Encoding.ASCII.GetBytes("machine-password")));
            // The result is ignored: as in WorkstationLogonDecryptsTheStoredPassword, the open
            // stops at E_BADCONFIG. The refusals below still depend on the workstation role this
            // logon sets up, since the same null arguments give E_INVALIDARG in
            // CallsRefuseMissingArguments.
            client.OpenSession(WSID.ToString(), "");

            // Refused before any argument is looked at.
            Assert.Equal(E_ACCESSDENIED, client.UploadWorkstationData(null));
            Assert.Equal(E_ACCESSDENIED, client.UploadGroupData(null));
            Assert.Equal(E_ACCESSDENIED, client.RemoveAllGroupData(null));
            Assert.Equal(E_ACCESSDENIED, client.RemoveGroupData(null));
            Assert.Equal(E_ACCESSDENIED, client.CopyGroupData(null, null));

            WorkstationStorageData Data;
            var Other = new WorkstationStorageDataID("Settings", Guid.NewGuid());
            // Reading another workstation's data is refused, in both the encrypted and the plain
            // form, even though a workstation may read its own.
            Assert.Equal(E_ACCESSDENIED, client.DownloadWorkstationData(Other, out Data));
            Assert.Equal(E_ACCESSDENIED, client.DownloadPlainWorkstationData(Other, out Data));
            // Its own data passes the check and goes on to the server.
            var Own = new WorkstationStorageDataID("Settings", WSID);
            // Only NotEqual is asserted, because after the ownership check the result comes from
            // the server step.
            Assert.NotEqual(E_ACCESSDENIED, client.DownloadWorkstationData(Own, out Data));
            Assert.NotEqual(E_ACCESSDENIED, client.DownloadPlainWorkstationData(Own, out Data));
        }

        [Fact]
        public void CallsRefuseMissingArguments()
        {
            // These out locals exist only to satisfy the signatures and are never read.
            EnumeratedWorkstations ws; EnumeratedUsers users; EnumeratedGroupStorage gs;
            EnumeratedWorkstationStorage wss; EnumeratedUserStorage us; string s;
            Workstation w; WorkstationStorageData wsd; WorkstationLockInfo li; Group g;
            GroupStorageData gsd; UserStorageData usd; User u; int status; MSIInfo msi;
            // Guid.Empty is treated as a missing ID, in the same way as a null object.
            var NoID = new WorkstationID(Guid.Empty);
            var GID = new GroupID(Guid.NewGuid());
            // A real owner GUID with a null name, so the name is the only thing the check can fail
            // on.
            var Unnamed = new GroupStorageDataID(null, Guid.NewGuid());

            // Null specs
            Assert.Equal(E_INVALIDARG, client.EnumerateWorkstations(out ws, null));
            Assert.Equal(E_INVALIDARG, client.EnumerateUsers(out users, null));
            Assert.Equal(E_INVALIDARG, client.EnumerateGroupStorageData(out gs, null));
            Assert.Equal(E_INVALIDARG, client.EnumerateWorkstationStorageData(out wss, null));
            Assert.Equal(E_INVALIDARG, client.EnumeratePlainWorkstationStorageData(out wss, null));
            Assert.Equal(E_INVALIDARG, client.EnumerateUserStorageData(out us, null));
            // Null objects and empty IDs
            Assert.Equal(E_INVALIDARG, client.RecoverWorkstation(null, out s));
            Assert.Equal(E_INVALIDARG, client.RecoverUser(null, "x", out s));
            Assert.Equal(E_INVALIDARG, client.UnregisterWorkstations(null));
            Assert.Equal(E_INVALIDARG, client.RemoveWorkstation(null));
            Assert.Equal(E_INVALIDARG, client.ModifyWorkstation(new Workstation(Guid.Empty)));
            Assert.Equal(E_INVALIDARG, client.AssignWorkstations(null, GID));
            Assert.Equal(E_INVALIDARG, client.AssignWorkstation(new WorkstationID(Guid.NewGuid()), new GroupID(Guid.Empty)));
            // The report fails on its empty workstation ID. Status 0 is not the reason.
            Assert.Equal(E_INVALIDARG, client.ReportWorkstation(new WorkstationReportedStatus(NoID, 0)));
            Assert.Equal(E_INVALIDARG, client.UploadWorkstationData(new WorkstationStorageData("x", Guid.Empty)));
            Assert.Equal(E_INVALIDARG, client.DownloadWorkstationData(null, out wsd));
            Assert.Equal(E_INVALIDARG, client.RemoveAllWorkstationData(NoID));
            Assert.Equal(E_INVALIDARG, client.RemoveWorkstationData(null));
            Assert.Equal(E_INVALIDARG, client.GetWorkstation(NoID, out w));
            Assert.Equal(E_INVALIDARG, client.UploadPlainWorkstationData(null));
            Assert.Equal(E_INVALIDARG, client.DownloadPlainWorkstationData(new WorkstationStorageDataID("x", Guid.Empty), out wsd));
            Assert.Equal(E_INVALIDARG, client.RemoveAllPlainWorkstationData(null));
            Assert.Equal(E_INVALIDARG, client.RemovePlainWorkstationData(null));
            Assert.Equal(E_INVALIDARG, client.SetWorkstationLockStatus(NoID, WorkstationLockStatus.Locked));
            Assert.Equal(E_INVALIDARG, client.GetWorkstationLockInfo(null, out li));
            Assert.Equal(E_INVALIDARG, client.AddGroup(new Group(Guid.Empty)));
            Assert.Equal(E_INVALIDARG, client.RemoveGroups(null));
            Assert.Equal(E_INVALIDARG, client.ModifyGroup(null));
            Assert.Equal(E_INVALIDARG, client.GetGroup(new GroupID(Guid.Empty), out g));
            Assert.Equal(E_INVALIDARG, client.RemoveAllGroupData(null));
            Assert.Equal(E_INVALIDARG, client.AddUser(new User(Guid.Empty)));
            Assert.Equal(E_INVALIDARG, client.ModifyUser(null));
            Assert.Equal(E_INVALIDARG, client.UploadUserData(null));
            Assert.Equal(E_INVALIDARG, client.DownloadUserData(new UserStorageDataID("x", Guid.Empty), out usd));
            Assert.Equal(E_INVALIDARG, client.GetUser(null, out u));
            // Missing names
            Assert.Equal(E_INVALIDARG, client.UploadGroupData(new GroupStorageData(null, Guid.NewGuid())));
            Assert.Equal(E_INVALIDARG, client.DownloadGroupData(Unnamed, out gsd));
            Assert.Equal(E_INVALIDARG, client.RemoveGroupData(Unnamed));
            Assert.Equal(E_INVALIDARG, client.CopyGroupData(Unnamed, GID));
            // A named source with a null target group also fails, so CopyGroupData checks both
            // arguments.
            Assert.Equal(E_INVALIDARG, client.CopyGroupData(new GroupStorageDataID("x", Guid.NewGuid()), null));
            Assert.Equal(E_INVALIDARG, client.AddPrivilegedUser(null, out status));
            Assert.Equal(E_INVALIDARG, client.RemovePrivilegedUser(null));
            // Privileged-user calls check every string argument, not only the user name: here the
            // second argument is null while the name is set.
            Assert.Equal(E_INVALIDARG, client.ModifyPrivilegedUser("operator", null));
            Assert.Equal(E_INVALIDARG, client.ChangePasswordPrivilegedUser("operator", null, "new"));
            Assert.Equal(E_INVALIDARG, client.UnlockPrivilegedUser(null));
            Assert.Equal(E_INVALIDARG, client.CreateDelegatedInstallation(null, "url", GID, out msi));
            Assert.Equal(E_INVALIDARG, client.CreateSilentInstallation("operator", null, "url", GID, out msi));
            // A lookup refuses a null search value even when it is given a valid spec.
            Assert.Equal(E_INVALIDARG, client.LookupWorkstation(null, out ws, new WorkstationEnumSpec()));
            Assert.Equal(E_INVALIDARG, client.LookupUser(null, out users, new UserEnumSpec()));
        }
    }
}
