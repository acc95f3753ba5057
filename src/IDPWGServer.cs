/*
 * Defines the WCF service contract through which the server offers many of the same group,
 * workstation, user, storage, privileged user, installation, license and certificate operations as
 * the COM interfaces. The contract requires a session and asks for every message to be encrypted
 * and signed. It can therefore only be used over a binding that supports both, and WCF raises an
 * error when a host or channel is opened otherwise. Results travel as out parameters and plain
 * arrays rather than Enumerated* wrappers, and enumeration specs are passed by ref. Privileged
 * user and license operations declare typed faults.
 */
namespace CYLEDEX
{
  using System.Net.Security;
  using System.ServiceModel;
  using System.ServiceModel.Channels;
  using System.ServiceModel.Configuration;
  using System.ServiceModel.Security;

  /// <summary>
  /// ConfigurationName is the name that an endpoint's contract setting in configuration must use to
  /// bind to this interface.
  /// </summary>
  [ServiceContract(ConfigurationName = "CYLEDEX.IDPWGServer", SessionMode = SessionMode.Required, ProtectionLevel = ProtectionLevel.EncryptAndSign)]
  public interface IDPWGServer
  {
    /// <summary>
    /// The spec goes out with the request, and the service's copy of it is returned in the reply,
    /// so values the service sets on it reach the caller.
    /// </summary>
    [OperationContract]
    int EnumerateWorkstations(out Workstation[] Enumerated, ref WorkstationEnumSpec EnumerationSpec);

    /// <summary>
    /// Takes no spec, so groups come back as one array with no range or sort control.
    /// </summary>
    [OperationContract]
    int EnumerateGroups(out Group[] Enumerated);

    [OperationContract]
    int EnumerateUsers(out User[] Enumerated, ref UserEnumSpec EnumerationSpec);

    [OperationContract]
    int EnumerateGroupStorageData(out GroupStorageData[] Enumerated, ref StorageDataEnumSpec EnumerationSpec);

    [OperationContract]
    int EnumerateWorkstationStorageData(out WorkstationStorageData[] Enumerated, ref StorageDataEnumSpec EnumerationSpec);

    [OperationContract]
    int EnumeratePlainWorkstationStorageData(out WorkstationStorageData[] Enumerated, ref StorageDataEnumSpec EnumerationSpec);

    [OperationContract]
    int EnumerateUserStorageData(out UserStorageData[] Enumerated, ref StorageDataEnumSpec EnumerationSpec);

    [OperationContract]
    int EnumerateGroupIDs(out GroupID[] Enumerated);

    [OperationContract]
    int RecoverWorkstation(WorkstationID RecoverWSID, out string RecoveryPassword);

    [OperationContract]
    int RecoverUser(UserID RecoverUserID, string EncRecoveryPassword, out string RecoveryPassword);

    /// <summary>
    /// Unlike IClient.RegisterWorkstation, this operation also returns a MachinePassword through an
    /// out parameter.
    /// </summary>
    [OperationContract]
    int RegisterWorkstation(Workstation NewWS, out string MachinePassword);

    /// <summary>
    /// Only array forms exist here for unregistering, assigning and removing groups, so a single ID
    /// is sent as a one-element array.
    /// </summary>
    [OperationContract]
    int UnregisterWorkstations(WorkstationID[] WSIDCol);

    [OperationContract]
    int RemoveWorkstation(WorkstationID WSID);

    [OperationContract]
    int GetWorkstation(WorkstationID WSID, out Workstation RetrievedWS);

    [OperationContract]
    int ModifyWorkstation(Workstation ModifiedWS);

    [OperationContract]
    int AssignWorkstations(WorkstationID[] WSIDCol, GroupID WSGroupID);

    [OperationContract]
    int ReportWorkstation(WorkstationReportedStatus WSStatus);

    /// <summary>
    /// Encrypted and plain workstation storage have parallel operations with the same
    /// WorkstationStorageData and WorkstationStorageDataID types. Which operation is called is what
    /// separates the two stores.
    /// </summary>
    [OperationContract]
    int UploadWorkstationData(WorkstationStorageData WSData);

    [OperationContract]
    int DownloadWorkstationData(WorkstationStorageDataID WSDataID, out WorkstationStorageData WSData);

    [OperationContract]
    int RemoveAllWorkstationData(WorkstationID WSID);

    [OperationContract]
    int RemoveWorkstationData(WorkstationStorageDataID WSDataID);

    [OperationContract]
    int UploadPlainWorkstationData(WorkstationStorageData WSData);

    [OperationContract]
    int DownloadPlainWorkstationData(WorkstationStorageDataID WSDataID, out WorkstationStorageData WSData);

    [OperationContract]
    int RemoveAllPlainWorkstationData(WorkstationID WSID);

    [OperationContract]
    int RemovePlainWorkstationData(WorkstationStorageDataID WSDataID);

    [OperationContract]
    int SetWorkstationLockStatus(WorkstationID WSID, WorkstationLockStatus LockStatus);

    [OperationContract]
    int GetWorkstationLockInfo(WorkstationID WSID, out WorkstationLockInfo LockInfo);

    [OperationContract]
    int AddGroup(Group NewGroup);

    [OperationContract]
    int RemoveGroups(GroupID[] GroupIDCol);

    [OperationContract]
    int GetGroup(GroupID GID, out Group RetrievedGroup);

    [OperationContract]
    int ModifyGroup(Group ModifiedGroup);

    [OperationContract]
    int UploadGroupData(GroupStorageData GroupData);

    [OperationContract]
    int DownloadGroupData(GroupStorageDataID GroupDataID, out GroupStorageData GroupData);

    [OperationContract]
    int RemoveAllGroupData(GroupID GID);

    [OperationContract]
    int RemoveGroupData(GroupStorageDataID GroupDataID);

    [OperationContract]
    int CopyGroupData(GroupStorageDataID srcGroupDataID, GroupID dstGID);

    [OperationContract]
    int AddUser(User NewUser);

    [OperationContract]
    int GetUser(UserID UID, out User RetrievedUser);

    [OperationContract]
    int ModifyUser(User ModifiedUser);

    [OperationContract]
    int UploadUserData(UserStorageData UserData);

    [OperationContract]
    int DownloadUserData(UserStorageDataID UserDataID, out UserStorageData UserData);
    #region Privileged User methods
    //--------------------------------
    [OperationContract]
    [FaultContract(typeof(CYLEDEX.PrivilegedUserErrorDetails))]
    int AddPrivilegedUser(PrivilegedUser NewUser, out int MembershipCreateStatus);

    /// <summary>
    /// Each privileged user operation lists PrivilegedUserErrorDetails as a fault contract. The
    /// service can therefore fail with a typed FaultException carrying that detail, which the
    /// caller receives instead of an int result.
    /// </summary>
    [OperationContract]
    [FaultContract(typeof(CYLEDEX.PrivilegedUserErrorDetails))]
    int RemovePrivilegedUser(string LoginName);

    [OperationContract]
    [FaultContract(typeof(CYLEDEX.PrivilegedUserErrorDetails))]
    int ModifyPrivilegedUser(string LoginName, PrivilegedUser ModifiedUser);

    [OperationContract]
    [FaultContract(typeof(CYLEDEX.PrivilegedUserErrorDetails))]
    int ChangePasswordPrivilegedUser(string LoginName, string OldPassword, string NewPassword);

    [OperationContract]
    [FaultContract(typeof(CYLEDEX.PrivilegedUserErrorDetails))]
    int UnlockPrivilegedUser(string LoginName);

    [OperationContract]
    [FaultContract(typeof(CYLEDEX.PrivilegedUserErrorDetails))]
    int EnumeratePrivilegedUsers(out PrivilegedUser[] Enumerated);

    [OperationContract]
    [FaultContract(typeof(CYLEDEX.PrivilegedUserErrorDetails))]
    int GetPrivilegedUser(string LoginName, out PrivilegedUser RetrievedPrivilegedUser);

    [OperationContract]
    [FaultContract(typeof(CYLEDEX.PrivilegedUserErrorDetails))]
    int EnumeratePrivilegedUserNames(out string[] Enumerated);
    #endregion Privileged User methods

    #region Installation methods
    //-----------------------------
    [OperationContract]
    int CreateAdministrativeInstallation(string URL, GroupID GID, out MSIInfo msiInfo);

    [OperationContract]
    int CreateDelegatedInstallation(string LoginName, string URL, GroupID GID, out MSIInfo msiInfo);

    [OperationContract]
    int CreateSilentInstallation(string LoginName, string Password, string URL, GroupID GID, out MSIInfo msiInfo);
    #endregion Installation methods

    #region License methods
    //------------------------ 
    [OperationContract]
    [FaultContract(typeof(CYLEDEX.LicenseErrorDetails))]
    int ActivateLicenseOffline(int dwProductID, string bsLicenseID, string bsPassword, string bsUserCode1, string bsUserCode2, string bsActivationCode1, string bsActivationCode2);

    /// <summary>
    /// License operations declare LicenseErrorDetails in the same way. The qualified and short type
    /// names used across these attributes resolve to the same type inside this namespace.
    /// </summary>
    [OperationContract]
    [FaultContract(typeof(CYLEDEX.LicenseErrorDetails))]
    int ActivateLicenseOnline(int dwProductID, string bsLicenseID, string bsPassword);

    /// <summary>
    /// Returns LicenseInfo[], where IClient returns EnumeratedLicenses for the same call.
    /// </summary>
    [OperationContract]
    [FaultContract(typeof(CYLEDEX.LicenseErrorDetails))]
    int EnumInstalledLicenses(int dwProductID, out LicenseInfo[] Licenses);

    [OperationContract]
    [FaultContract(typeof(CYLEDEX.LicenseErrorDetails))]
    int GetLicenseUserCodes(int dwProductID, out string bsUserCode1, out string bsUserCode2);

    [OperationContract()]
    [FaultContract(typeof(LicenseErrorDetails))]
    int GetLicenseActivationURL(string bsLicenseID, string bsPassword, string bsUserCode1, string bsUserCode2, out string bsURL);

    /// <summary>
    /// Uses LicenseEntry[] in both directions, where IClient2 uses EnumeratedLicenseEntries.
    /// </summary>
    [OperationContract]
    [FaultContract(typeof(LicenseErrorDetails))]
    int DownloadGroupLicenses(GroupID GID, out LicenseEntry[] LicenseEntries);

    [OperationContract()]
    [FaultContract(typeof(LicenseErrorDetails))]
    int UploadGroupLicenses(GroupID GID, LicenseEntry[] LicenseEntries);
    #endregion License methods

    #region Certificate methods
    //------------------------ 
    [OperationContract]
    int CreateCertificate(string sCertRequest, out string sCertResponse);
    #endregion Certificate methods

    /// <summary>
    /// Takes a PartialName filter along with the usual spec and returns matching records as an
    /// array. None of the IClient interfaces declares a lookup operation.
    /// </summary>
    [OperationContract]
    int LookupWorkstation(string PartialName, out Workstation[] Enumerated, ref WorkstationEnumSpec EnumerationSpec);

    /// <summary>
    /// Same pattern as LookupWorkstation, applied to users with a UserEnumSpec.
    /// </summary>
    [OperationContract]
    int LookupUser(string PartialName, out User[] Enumerated, ref UserEnumSpec EnumerationSpec);

    #region Session methods
    //----------------------   
    [OperationContract]
    int Ping();
    #endregion Session methods

    #region Server methods
    //-----------------------
    [OperationContract]
    int GetServerInfo(out ServerInfo CurrentServerInfo);
    #endregion Server methods
  }
}
