/*
 * Declares the late-bound COM surface for sessions, groups, workstations, users, privileged users,
 * installation packages, licenses and certificates. Each interface is dispatch-only, so callers
 * reach a member through its DispId rather than a vtable slot. Every method returns an int, and
 * results come back through out parameters as Enumerated*, Group, Workstation and similar objects.
 * IClient2 extends IClient and IClient3 extends IClient2, and each only adds members. Their
 * DispIds come from numbers left unused inside IClient's ranges, so none repeats across the three
 * interfaces.
 */
namespace CYLEDEX
{
  using System;
  using System.Runtime.InteropServices;

  #region COM Interfaces
  //===================
  
  #region Interface IClient
  //-------------------------------------------
  [ComVisible(true)]
  [Guid("3C2C5116-2E93-4dce-9558-19EC743E73A8")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IClient
  {
    #region Session Methods
    //----------------------
    [DispId(1)]
    int OpenSession(string szwLogonName, 
                    string szwLogonPassword);

    /// <summary>
    /// Takes the OpenSession logon pair plus szURL under its own DispId 2, which leaves DispId 1
    /// bound to the two-argument form.
    /// </summary>
    [DispId(2)]
    int OpenSessionEx(string szwLogonName, 
                      string szwLogonPassword, 
                      string szURL);

    [DispId(3)]
    int CloseSession();

    [DispId(4)]
    int AbortSession();

    /// <summary>
    /// DispIds 1 to 6 cover the session and server calls. Enumerations sit in 10 to 17, and manual
    /// work on workstations, groups and users uses the 100, 200 and 300 blocks.
    /// </summary>
    [DispId(5)]
    int Ping();
    #endregion Session methods

    #region Server methods
    //-----------------------
    [DispId(6)]
    int GetServerInfo(out ServerInfo CurrentServerInfo);
    #endregion Server methods
    
    #region Group methods
    //----------------------

    #region Enumerate
    //- - - - - - - - -

    #region Data
    //^^^^^^^^^^^
    [DispId(11)]
    int EnumerateGroups(out EnumeratedGroups Enumerated);

    /// <summary>
    /// The group, workstation and user storage enumerations all take the same StorageDataEnumSpec,
    /// whose OwnerGID, OwnerWSID and OwnerUserID properties carry the owner for each kind.
    /// EnumerateGroups alone takes no spec.
    /// </summary>
    [DispId(13)]
    int EnumerateGroupStorageData(out EnumeratedGroupStorage Enumerated, 
                                  StorageDataEnumSpec EnumerationSpec);
    #endregion Data
    #endregion Enumerate

    #region Manual
    //===============

    #region Recover
    //^^^^^^^^^^^^^^^
    [DispId(20)]
    int RecoverWorkstation(WorkstationID RecoverWSID, 
                           out string RecoveryPassword);

    /// <summary>
    /// Unlike RecoverWorkstation, which needs only the workstation ID, this call also sends an
    /// EncRecoveryPassword before the RecoveryPassword comes back through the out parameter.
    /// </summary>
    [DispId(21)]
    int RecoverUser(UserID RecoverUserID, 
                    string EncRecoveryPassword, 
                    out string RecoveryPassword);
    #endregion Recover

    #region Add - Remove
    //^^^^^^^^^^^^^^^^^^^^^
    [DispId(200)]
    int AddGroup(Group NewGroup);

    /// <summary>
    /// Array form of RemoveGroup. IDPWGServer declares only array forms for group removal,
    /// unregistering and assignment, so the single-ID calls at DispIds 202, 102 and 105 have no
    /// one-to-one server operation.
    /// </summary>
    [DispId(201)]
    int RemoveGroups(GroupID[] GroupIDCol);

    [DispId(202)]
    int RemoveGroup(GroupID GroupID);

    [DispId(203)]
    int ModifyGroup(Group ModifiedGroup);

    /// <summary>
    /// Reads one group by GroupID into an out Group, whereas AddGroup and ModifyGroup take the
    /// whole Group object instead of an ID.
    /// </summary>
    [DispId(204)]
    int GetGroup(GroupID GID, out Group RetrievedGroup);
    #endregion Add - Remove

    #region Storage
    //^^^^^^^^^^^^^^^^
    [DispId(210)]
    int UploadGroupData(GroupStorageData GroupData);

    /// <summary>
    /// Single storage entries are addressed by GroupStorageDataID, while RemoveAllGroupData takes
    /// the owning GroupID rather than an entry ID.
    /// </summary>
    [DispId(211)]
    int DownloadGroupData(GroupStorageDataID GroupDataID, 
                          out GroupStorageData GroupData);

    [DispId(212)]
    int RemoveAllGroupData(GroupID GID);

    [DispId(213)]
    int RemoveGroupData(GroupStorageDataID GroupDataID);
    #endregion Storage
    #endregion Manual
    #endregion Group methods
    
    #region Workstation methods
    //---------------------------
 
    #region Enumerate
    //- - - - - - - - -

    #region Data
    //^^^^^^^^^^^
    [DispId(10)]
    int EnumerateWorkstations(out EnumeratedWorkstations Enumerated,
                              WorkstationEnumSpec EnumerationSpec);

    [DispId(14)]
    int EnumerateWorkstationStorageData(out EnumeratedWorkstationStorage Enumerated,
                                        StorageDataEnumSpec EnumerationSpec);
    #endregion Data
    #endregion Enumerate

    #region Methods for manual mode
    //================================

    #region Add - Remove
    //^^^^^^^^^^^^^^^^^^^^^
    [DispId(100)]
    int RegisterWorkstation(Workstation NewWS);
    
    /// <summary>
    /// The array and single-ID forms sit at DispIds 101 and 102. RemoveWorkstation is a separate
    /// operation at 106 and is declared out of numeric order, which dispatch callers never see
    /// because they bind by number.
    /// </summary>
    [DispId(101)]
    int UnregisterWorkstations(WorkstationID[] WSIDCol);

    [DispId(102)]
    int UnregisterWorkstation(WorkstationID WSID);

    [DispId(106)]
    int RemoveWorkstation(WorkstationID WSID);

    [DispId(103)]
    int ModifyWorkstation(Workstation ModifiedWS);

    /// <summary>
    /// Takes a WorkstationReportedStatus rather than a Workstation, so it is a separate call from
    /// ModifyWorkstation at DispId 103.
    /// </summary>
    [DispId(120)]
    int ReportWorkstation(WorkstationReportedStatus WSStatus);

    [DispId(121)]
    int GetWorkstation(WorkstationID WSID, out Workstation RetrievedWS);
    #endregion Add - Remove

    #region Assignment
    //^^^^^^^^^^^^^^^^^^^
    [DispId(104)]
    int AssignWorkstations(WorkstationID[] WSIDCol, 
                           GroupID WSGroupID);

    [DispId(105)]
    int AssignWorkstation(WorkstationID WSID, 
                          GroupID WSGroupID);
    #endregion Assignment

    #region Storage
    //^^^^^^^^^^^^^^^^

    #region Encrypted
    //................
    [DispId(113)]
    int UploadWorkstationData(WorkstationStorageData WSData);

    /// <summary>
    /// Entries in this block use DispIds 113 to 116. IClient2 adds a parallel set of Plain calls at
    /// 122 to 125 with the same parameter types.
    /// </summary>
    [DispId(114)]
    int DownloadWorkstationData(WorkstationStorageDataID WSDataID, 
                                out WorkstationStorageData WSData);

    [DispId(115)]
    int RemoveAllWorkstationData(WorkstationID WSID);

    [DispId(116)]
    int RemoveWorkstationData(WorkstationStorageDataID WSDataID);
    #endregion Encrypted
    #endregion Storage
    #endregion Manual
    #endregion Workstation methods

    #region User methods
    //---------------------
  
    #region Enumerate
    //- - - - - - - - -

    #region Data
    //^^^^^^^^^^^
    [DispId(12)]
    int EnumerateUsers(out EnumeratedUsers Enumerated,
                       UserEnumSpec EnumerationSpec);

    [DispId(15)]
    int EnumerateUserStorageData(out EnumeratedUserStorage Enumerated,
                                 StorageDataEnumSpec EnumerationSpec);
    #endregion Data
    #endregion Enumerate

    #region Manual
    //===============

    #region Add - Remove
    //^^^^^^^^^^^^^^^^^^^^^
    [DispId(300)]
    int AddUser(User NewUser);
    
    [DispId(301)]
    int ModifyUser(User ModifiedUser);

    [DispId(304)]
    int GetUser(UserID UID, out User RetrievedUser);
    #endregion Add - Remove

    #region Storage
    //^^^^^^^^^^^^^^^^
    [DispId(302)]
    int UploadUserData(UserStorageData UserData);

    [DispId(303)]
    int DownloadUserData(UserStorageDataID UserDataID, 
                         out UserStorageData UserData);
    #endregion Storage
    #endregion Manual
    #endregion User methods

    #region Privileged User methods
    //--------------------------------
    [DispId(310)]
    int AddPrivilegedUser(PrivilegedUser NewUser, out int MembershipCreateStatus);

    /// <summary>
    /// From here to DispId 314, privileged users are addressed by a LoginName string, not by a
    /// UserID.
    /// </summary>
    [DispId(311)]
    int RemovePrivilegedUser(string LoginName);

    [DispId(312)]
    int ModifyPrivilegedUser(string LoginName, PrivilegedUser ModifiedUser);

    /// <summary>
    /// Needs the old password as well as the new one, unlike ModifyPrivilegedUser, which takes a
    /// whole PrivilegedUser object.
    /// </summary>
    [DispId(313)]
    int ChangePasswordPrivilegedUser(string LoginName, string OldPassword, string NewPassword);

    [DispId(314)]
    int UnlockPrivilegedUser(string LoginName);

    [DispId(315)]
    int EnumeratePrivilegedUsers(out EnumeratedPrivilegedUsers Enumerated);
    #endregion Privileged User methods

    #region Installation methods
    //-----------------------------
    [DispId(400)]
    int CreateAdministrativeInstallation(string URL, 
                                         GroupID GID, 
                                         out MSIInfo msiInfo);

    /// <summary>
    /// The three installation calls all send a URL and a GroupID. Beyond that, the administrative
    /// call sends nothing more, the delegated call adds a LoginName, and the silent call adds a
    /// LoginName and a Password. Each returns an MSIInfo.
    /// </summary>
    [DispId(401)]
    int CreateDelegatedInstallation(string LoginName, 
                                    string URL, 
                                    GroupID GID, 
                                    out MSIInfo msiInfo);

    [DispId(402)]
    int CreateSilentInstallation(string LoginName, 
                                 string Password, 
                                 string URL, 
                                 GroupID GID, 
                                 out MSIInfo msiInfo);
    #endregion Installation methods
    
    #region License methods
    //------------------------ 
    [DispId(500)]
    int ActivateLicenseOffline(int dwProductID, 
                               string bsLicenseID, 
                               string bsPassword, 
                               string bsUserCode1, 
                               string bsUserCode2, 
                               string bsActivationCode1, 
                               string bsActivationCode2);

    /// <summary>
    /// Online activation needs only the product, license ID and password. ActivateLicenseOffline at
    /// DispId 500 also takes two user codes and two activation codes.
    /// </summary>
    [DispId(501)]
    int ActivateLicenseOnline(int dwProductID, 
                              string bsLicenseID, 
                              string bsPassword);

    [DispId(502)]
    int EnumInstalledLicenses(int dwProductID, out EnumeratedLicenses Enumerated);

    /// <summary>
    /// Returns the pair of user codes that ActivateLicenseOffline and GetLicenseActivationURL take
    /// as bsUserCode1 and bsUserCode2.
    /// </summary>
    [DispId(503)]
    int GetLicenseUserCodes(int dwProductID, out string bsUserCode1, out string bsUserCode2);

    [DispId(504)]
    int GetLicenseActivationURL(string bsLicenseID, string bsPassword, string bsUserCode1, string bsUserCode2, out string bsURL);
    #endregion License methods
  }
  //-------------------------------------------
  #endregion Interface IClient

  #region Interface IClient2
  //-------------------------------------------
  [Guid("B95EB3C2-7938-41ce-857D-9EEBB1F44AB2")]
  [ComVisible(true)]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IClient2 : IClient
  {
    /// <summary>
    /// Returns group IDs only, wrapped in EnumeratedIDs, unlike EnumerateGroups, which returns full
    /// groups.
    /// </summary>
    [DispId(16)]
    int EnumerateGroupIDs(out EnumeratedIDs Enumerated);
        
    [DispId(122)]
    int UploadPlainWorkstationData(WorkstationStorageData WSData);
    
    [DispId(123)]
    int DownloadPlainWorkstationData(WorkstationStorageDataID WSDataID, 
                                     out WorkstationStorageData WSData);
    
    [DispId(124)]
    int RemoveAllPlainWorkstationData(WorkstationID WSID);
    
    [DispId(125)]
    int RemovePlainWorkstationData(WorkstationStorageDataID WSDataID);
    
    /// <summary>
    /// Copies an entry by its source ID into a destination GroupID. The signature returns no ID for
    /// the new copy.
    /// </summary>
    [DispId(214)]
    int CopyGroupData(GroupStorageDataID srcGroupDataID, 
                      GroupID dstGID);

    [DispId(316)]
    int GetPrivilegedUser(string LoginName, out PrivilegedUser RetrievedPrivilegedUser);

    [DispId(317)]
    int EnumeratePrivilegedUserNames(out EnumeratedStrings Enumerated);

    /// <summary>
    /// Download and upload use the same EnumeratedLicenseEntries type, so a list read here has the
    /// shape UploadGroupLicenses accepts.
    /// </summary>
    [DispId(505)]
    int DownloadGroupLicenses(GroupID GID, out EnumeratedLicenseEntries Enumerated);

    [DispId(506)]
    int UploadGroupLicenses(GroupID GID, EnumeratedLicenseEntries Enumerated);

    #region Certificate methods
    //------------------------ 

    [DispId(600)]
    int CreateCertificate(string sCertRequest, 
                          out string sCertResponse);

    #endregion Certificate methods

  }
  //-------------------------------------------
  #endregion Interface IClient2

  #region Interface IClient3
  //-------------------------------------------
  [Guid("C6CCA885-F7B9-42a1-8978-D46BDB840392")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  [ComVisible(true)]
  public interface IClient3 : IClient2
  {
    /// <summary>
    /// Takes enumeration slot 17 next to 10 to 16 and returns EnumeratedWorkstationStorage, the
    /// same type as the workstation storage enumeration at DispId 14.
    /// </summary>
    [DispId(17)]
    int EnumeratePlainWorkstationStorageData(out EnumeratedWorkstationStorage Enumerated,
                                             StorageDataEnumSpec EnumerationSpec);

    /// <summary>
    /// Lock state is written as a WorkstationLockStatus but read back by GetWorkstationLockInfo as
    /// a WorkstationLockInfo, so the two calls use different types.
    /// </summary>
    [DispId(126)]
    int SetWorkstationLockStatus(WorkstationID WSID,
                                 WorkstationLockStatus LockStatus);

    [DispId(127)]
    int GetWorkstationLockInfo(WorkstationID WSID,
                               out WorkstationLockInfo LockInfo);


  }
  #endregion Interface IClient3

  //===================
  #endregion COM Interfaces
}
