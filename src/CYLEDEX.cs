/*
 * Defines the data objects of a COM-visible API. Typed list wrappers let COM clients walk or index
 * a result. Shared bases hold an identifier, a hash and an HRESULT status. EnumRange and EnumSpec
 * describe a paged, sorted request, and a set of records describes a workstation's ID, reported
 * status, server timestamps and lock state. Each class carries a fixed ProgId and Guid and
 * generates no class interface, so COM reaches it only through its interfaces; every class after
 * the Enumerated* wrappers is a DataContract type whose DataMember properties
 * DataContractSerializer reads and writes. Records that describe a workstation derive from
 * WorkstationID, so a status object can carry the same ID as the workstation it belongs to.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Collections;
using System.Collections.Generic;

namespace CYLEDEX
{
    /// <summary>
    /// Wraps a list of Workstation objects for COM callers. The other Enumerated* classes below
    /// repeat this shape with their own element type, ProgId and Guid, so a change to one usually
    /// belongs in all of them.
    /// </summary>
    [ProgId("CYLEDEX.EnumeratedWorkstations")]
    [Guid("85CB2831-503A-4edd-ABAF-E0ED43CC6891")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class EnumeratedWorkstations : IEnumerated
    {
        /// <summary>
        /// Holds the elements in insertion order. The List property and the implicit conversion
        /// hand out this same instance, so additions made through either show up in Count, the
        /// indexer and any new enumeration.
        /// </summary>
        internal List<Workstation> m_WS = new List<Workstation>();

        public IEnumerator GetEnumerator()
        {
            // Hands out the list's own enumerator, which throws InvalidOperationException on its
            // next MoveNext if the list changes during a walk.
            return m_WS.GetEnumerator();
        }

        /// <summary>
        /// Returns the wrapped list itself rather than a copy, so the wrapper and the converted
        /// value share their contents. Converting a null reference throws NullReferenceException,
        /// because List is read on it.
        /// </summary>
        public static implicit operator List<Workstation>(EnumeratedWorkstations Enumerated)
        {
            return Enumerated.List;
        }

        public List<Workstation> List
        {
            get{return m_WS;}
        }

        public int Count
        {
            get { return m_WS.Count; }
        }

        /// <summary>
        /// The indexer is typed as object so that late-bound COM callers can read any element type
        /// through the common interface.
        /// </summary>
        public object this[int index]
        {
            get
            {
                // An out-of-range index gives null instead of throwing: with 3 elements, index -1
                // and index 3 both return null, and 0 through 2 return elements. A stored null
                // element also comes back as null, so the value alone does not show which case
                // occurred.
                if (index < 0) return null;
                if (index >= Count) return null;
                return m_WS[index];
            }
        }
    }

    [ProgId("CYLEDEX.EnumeratedGroups")]
    [Guid("2ABB3541-A371-4f26-930D-B295CCE1FDD0")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class EnumeratedGroups : IEnumerated
    {
        /// <summary>
        /// Same wrapper shape as EnumeratedWorkstations, over Group elements.
        /// </summary>
        internal List<Group> m_Groups = new List<Group>();

        public IEnumerator GetEnumerator()
        {
            return m_Groups.GetEnumerator();
        }

        public static implicit operator List<Group>(EnumeratedGroups Enumerated)
        {
            return Enumerated.List;
        }

        public List<Group> List
        {
            get { return m_Groups; }
        }

        public int Count
        {
            get { return m_Groups.Count; }
        }

        public object this[int index]
        {
            get
            {
                if (index < 0) return null;
                if (index >= Count) return null;
                return m_Groups[index];
            }
        }
    }

    [ProgId("CYLEDEX.EnumeratedUsers")]
    [Guid("68CF08D6-53A8-4d81-84A8-1E18798AF7D4")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class EnumeratedUsers : IEnumerated
    {
        /// <summary>
        /// Same wrapper shape, over User elements.
        /// </summary>
        internal List<User> m_Users = new List<User>();

        public IEnumerator GetEnumerator()
        {
            return m_Users.GetEnumerator();
        }

        public static implicit operator List<User>(EnumeratedUsers Enumerated)
        {
            return Enumerated.List;
        }

        public List<User> List
        {
            get { return m_Users; }
        }

        public int Count
        {
            get { return m_Users.Count; }
        }

        public object this[int index]
        {
            get
            {
                if (index < 0) return null;
                if (index >= Count) return null;
                return m_Users[index];
            }
        }
    }

    [ProgId("CYLEDEX.EnumeratedGroupStorage")]
    [Guid("710E6DAF-4CD1-447b-9BC9-8779C2FBB7B0")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class EnumeratedGroupStorage : IEnumerated
    {
        /// <summary>
        /// Same wrapper shape, over GroupStorageData elements.
        /// </summary>
        internal List<GroupStorageData> m_GS = new List<GroupStorageData>();

        public IEnumerator GetEnumerator()
        {
            return m_GS.GetEnumerator();
        }

        public static implicit operator List<GroupStorageData>(EnumeratedGroupStorage Enumerated)
        {
            return Enumerated.List;
        }

        public List<GroupStorageData> List
        {
            get { return m_GS; }
        }

        public int Count
        {
            get { return m_GS.Count; }
        }

        public object this[int index]
        {
            get
            {
                if (index < 0) return null;
                if (index >= Count) return null;
                return m_GS[index];
            }
        }
    }

    [ProgId("CYLEDEX.EnumeratedWorkstationStorage")]
    [Guid("B9826936-FFD2-4684-8CF6-FBAEAD6147BB")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class EnumeratedWorkstationStorage : IEnumerated
    {
        /// <summary>
        /// Same wrapper shape, over WorkstationStorageData elements.
        /// </summary>
        internal List<WorkstationStorageData> m_WS = new List<WorkstationStorageData>();

        public IEnumerator GetEnumerator()
        {
            return m_WS.GetEnumerator();
        }

        public static implicit operator List<WorkstationStorageData>(EnumeratedWorkstationStorage Enumerated)
        {
            return Enumerated.List;
        }

        public List<WorkstationStorageData> List
        {
            get { return m_WS; }
        }

        public int Count
        {
            get { return m_WS.Count; }
        }

        public object this[int index]
        {
            get
            {
                if (index < 0) return null;
                if (index >= Count) return null;
                return m_WS[index];
            }
        }
    }

    [ProgId("CYLEDEX.EnumeratedUserStorage")]
    [Guid("ED604FD3-1FA7-4881-A2B8-0D9EEACD504F")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class EnumeratedUserStorage : IEnumerated
    {
        /// <summary>
        /// Same wrapper shape, over UserStorageData elements.
        /// </summary>
        internal List<UserStorageData> m_UserStorage = new List<UserStorageData>();

        public IEnumerator GetEnumerator()
        {
            return m_UserStorage.GetEnumerator();
        }

        public static implicit operator List<UserStorageData>(EnumeratedUserStorage Enumerated)
        {
            return Enumerated.List;
        }

        public List<UserStorageData> List
        {
            get { return m_UserStorage; }
        }

        public int Count
        {
            get { return m_UserStorage.Count; }
        }

        public object this[int index]
        {
            get
            {
                if (index < 0) return null;
                if (index >= Count) return null;
                return m_UserStorage[index];
            }
        }
    }

    [ProgId("CYLEDEX.EnumeratedPrivilegedUsers")]
    [Guid("158AE6DB-370C-437f-B607-E28CA5D73488")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class EnumeratedPrivilegedUsers : IEnumerated
    {
        /// <summary>
        /// Same wrapper shape, over PrivilegedUser elements.
        /// </summary>
        internal List<PrivilegedUser> m_PU = new List<PrivilegedUser>();

        public IEnumerator GetEnumerator()
        {
            return m_PU.GetEnumerator();
        }

        public static implicit operator List<PrivilegedUser>(EnumeratedPrivilegedUsers Enumerated)
        {
            return Enumerated.List;
        }

        public List<PrivilegedUser> List
        {
            get { return m_PU; }
        }

        public int Count
        {
            get { return m_PU.Count; }
        }

        public object this[int index]
        {
            get
            {
                if (index < 0) return null;
                if (index >= Count) return null;
                return m_PU[index];
            }
        }
    }

    [ProgId("CYLEDEX.EnumeratedLicenses")]
    [Guid("48326EEB-7083-461f-AE35-CCFC4CC6A874")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class EnumeratedLicenses : IEnumerated
    {
        /// <summary>
        /// Same wrapper shape, over LicenseInfo elements.
        /// </summary>
        internal List<LicenseInfo> m_LS = new List<LicenseInfo>();

        public IEnumerator GetEnumerator()
        {
            return m_LS.GetEnumerator();
        }

        public static implicit operator List<LicenseInfo>(EnumeratedLicenses Enumerated)
        {
            return Enumerated.List;
        }

        public List<LicenseInfo> List
        {
            get { return m_LS; }
        }

        public int Count
        {
            get { return m_LS.Count; }
        }

        public object this[int index]
        {
            get
            {
                if (index < 0) return null;
                if (index >= Count) return null;
                return m_LS[index];
            }
        }
    }

    [ProgId("CYLEDEX.EnumeratedLicenseEntries")]
    [Guid("843D0BCE-4877-4950-9328-2997092C7303")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class EnumeratedLicenseEntries : IEnumerated
    {
        /// <summary>
        /// Same wrapper shape, over LicenseEntry elements.
        /// </summary>
        internal List<LicenseEntry> m_LS = new List<LicenseEntry>();

        public IEnumerator GetEnumerator()
        {
            return m_LS.GetEnumerator();
        }

        public static implicit operator List<LicenseEntry>(EnumeratedLicenseEntries Enumerated)
        {
            return Enumerated.List;
        }

        public List<LicenseEntry> List
        {
            get { return m_LS; }
        }

        public int Count
        {
            get { return m_LS.Count; }
        }

        public object this[int index]
        {
            get
            {
                if (index < 0) return null;
                if (index >= Count) return null;
                return m_LS[index];
            }
        }
    }

    [ProgId("CYLEDEX.EnumeratedIDs")]
    [Guid("BE6A9FB4-FC19-4b13-8D43-5A3F02ECEFE9")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class EnumeratedIDs : IEnumerated
    {
        /// <summary>
        /// Guid is a value type, so each element read through the indexer or the non-generic
        /// enumerator is boxed. A null from the indexer therefore always means a bad index, never a
        /// stored element.
        /// </summary>
        internal List<Guid> m_ID = new List<Guid>();

        public IEnumerator GetEnumerator()
        {
            return m_ID.GetEnumerator();
        }

        public static implicit operator List<Guid>(EnumeratedIDs Enumerated)
        {
            return Enumerated.List;
        }

        public List<Guid> List
        {
            get { return m_ID; }
        }

        public int Count
        {
            get { return m_ID.Count; }
        }

        public object this[int index]
        {
            get
            {
                if (index < 0) return null;
                if (index >= Count) return null;
                return m_ID[index];
            }
        }
    }

    [ProgId("CYLEDEX.EnumeratedStrings")]
    [Guid("264D37B1-F920-4a54-B1D8-82B5160988BC")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class EnumeratedStrings : IEnumerated
    {
        /// <summary>
        /// Same wrapper shape over strings; a stored null string and an out-of-range index both
        /// read as null through the indexer.
        /// </summary>
        internal List<string> m_LS = new List<string>();

        public IEnumerator GetEnumerator()
        {
            return m_LS.GetEnumerator();
        }

        public static implicit operator List<string>(EnumeratedStrings Enumerated)
        {
            return Enumerated.List;
        }

        public List<string> List
        {
            get { return m_LS; }
        }

        public int Count
        {
            get { return m_LS.Count; }
        }

        public object this[int index]
        {
            get
            {
                if (index < 0) return null;
                if (index >= Count) return null;
                return m_LS[index];
            }
        }
    }

    // common interfaces

    [ProgId("CYLEDEX.Identifiable")]
    [Guid("B6CA30DC-2290-4d7b-B94B-00D75FD47C5D")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [DataContract]
    public abstract class Identifiable : IIdentifiable
    {
        /// <summary>
        /// Starts as Guid.Empty, which SetStringID also falls back to when parsing fails. A caller
        /// therefore sees Guid.Empty both for an object never given an ID and after a failed parse.
        /// </summary>
        Guid m_ID = Guid.Empty;

        public Identifiable()
        {}

        public Identifiable(Guid ID)
        {
            m_ID = ID;
        }

        [DataMember()]
        public Guid ID
        {
            set { m_ID = value; }
            get { return m_ID; }
        }

        /// <summary>
        /// Parses szID with the Guid constructor, which accepts 32 hex digits with or without
        /// hyphens and with or without braces or parentheses, and returns 0 on success. A null or
        /// malformed string is caught, the ID is reset to Guid.Empty and E_INVALIDARG is returned,
        /// so a failed call never leaves the previous ID in place.
        /// </summary>
        public int SetStringID(string szID)
        {
            try
            {
                m_ID = new Guid(szID);
                return 0;
            }
            catch
            {
                m_ID = Guid.Empty;
                return ErrorCodes.E_INVALIDARG;
            }
        }

        public string GetStringID()
        {
            try
            {
                // Wraps the default hyphenated format in braces, giving 38 characters: 32 hex
                // digits, four hyphens and two braces. SetStringID accepts this form back.
                return "{" + m_ID.ToString() + "}";
            }
            catch
            {
                return null;
            }
        }
    }

    [ProgId("CYLEDEX.Hashed")]
    [Guid("976E8B6A-64E6-462c-B697-FCDF65929603")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [DataContract]
    public abstract class Hashed : IHashed
    {
        /// <summary>
        /// Null until it is set; the class does no checking or formatting of the hash text.
        /// </summary>
        string m_szHash;

        public Hashed()
        {}

        public Hashed(string szHash)
        {
            m_szHash = szHash;
        }

        [DataMember()]
        public string Hash
        {
            get { return m_szHash; }
            set { m_szHash = value; }
        }
    }

    [ProgId("CYLEDEX.StatusContainer")]
    [Guid("0DA33EC5-3112-4cf4-AAA5-3AD74D865F5E")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [DataContract]
    public abstract class StatusContainer : IStatusContainer
    {
        /// <summary>
        /// Starts at -1, which counts as a failure HRESULT because its sign bit is set, so a status
        /// nobody set does not read as success (0).
        /// </summary>
        int m_iHResult = -1;

        public StatusContainer()
        {}

        public StatusContainer(int iHResult)
        {
            m_iHResult = iHResult;
        }

        /// <summary>
        /// Copies only HResult. OtherStatus must not be null, or reading its field throws
        /// NullReferenceException.
        /// </summary>
        public StatusContainer(StatusContainer OtherStatus)
        {
            m_iHResult = OtherStatus.m_iHResult;
        }

        [DataMember()]
        public int HResult
        {
            set { m_iHResult = value; }
            get { return m_iHResult; }
        }
    }

    [ProgId("CYLEDEX.EnumRange")]
    [Guid("4308D39B-F749-47a5-8454-550D7621492A")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [DataContract]
    public class EnumRange : IEnumRange
    {
        int m_iStart;
        int m_iLength;

        /// <summary>
        /// Without arguments the range covers the first 1024 records: Start 0, Length 1024.
        /// </summary>
        public EnumRange()
        {
            Start = 0;
            Length = 1024;
        }

        /// <summary>
        /// Both values go through the property setters, so a negative start or length throws
        /// ArgumentOutOfRangeException here as well.
        /// </summary>
        public EnumRange(int iStart, int iLength)
        {
            Start = iStart;
            Length = iLength;
        }

        [DataMember()]
        public int Start
        {
            get
            {
                return m_iStart;
            }
            set
            {
                // Rejects negatives; zero is allowed.
                if (value < 0) throw new ArgumentOutOfRangeException();
                m_iStart = value;
            }
        }

        [DataMember()]
        public int Length
        {
            get
            {
                return m_iLength;
            }
            set
            {
                // Zero is allowed, and with Length 0 End reports 0.
                if (value < 0) throw new ArgumentOutOfRangeException();
                m_iLength = value;
            }
        }
       
        /// <summary>
        /// End is the inclusive last index, derived from Start and Length: Start 10 with Length 5
        /// covers 10 through 14, so End is 14. DataContractSerializer runs no constructor and by
        /// default applies members in alphabetical order (End, Length, Start), so a deserialized
        /// End is overwritten by the Length and Start that follow it.
        /// </summary>
        [DataMember()]
        public int End
        {
            get
            {
                if (Length <= 0) return 0;
                return Length + Start - 1;
            }
            set
            {
                // Setting End below Start moves the start down and keeps the old Start as the last
                // index: with Start 10, End = 4 gives Start 4 and Length 7, covering 4 through 10.
                // Otherwise Start stays put and only Length changes: with Start 10, End = 20 gives
                // Length 11.
                if (value < Start)
                {
                    // These lines write the fields directly rather than going through the Start
                    // and Length setters.
                    m_iLength = Start - value + 1;
                    m_iStart = value;
                }
                else
                {
                    m_iLength = value - Start + 1;
                }
            }
        }
    }

    [ProgId("CYLEDEX.EnumSpec")]
    [Guid("24E99436-AA31-4d1c-B1DB-EF5341072FA2")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [DataContract]
    public class EnumSpec : IEnumSpec
    {
        /// <summary>
        /// The range stays null until a non-null one is passed in; TotalCount starts at 0 and
        /// sorting starts ascending.
        /// </summary>
        EnumRange m_Range = null;
        int m_iTotalCount;
        bool m_bSortAscending = true;

        public EnumSpec(EnumRange IndexRange, bool bSortAscending)
        {
            // The range is assigned through the Records setter, so a null IndexRange leaves
            // m_Range null rather than putting a default EnumRange in its place.
            Records = IndexRange;
            m_bSortAscending = bSortAscending;
        }

        public EnumSpec(EnumRange IndexRange):this(IndexRange, true)
        {
        }

        /// <summary>
        /// Records stays null because the setter ignores null.
        /// </summary>
        public EnumSpec():this(null, true)
        {
        }

        [DataMember()]
        public EnumRange Records
        {
            get { return m_Range; }
            // The setter ignores null, so a range can be replaced once set but never cleared. Code
            // reading Records must still handle null on a spec that was built without a range.
            set 
            { if (value != null) 
                m_Range = value; 
            }
        }

        [DataMember()]
        public bool SortAscending
        {
            set { m_bSortAscending = value; }
            get { return m_bSortAscending;}
        }

        /// <summary>
        /// TotalCount is not derived from Records or checked against it; it holds whatever the last
        /// writer stored.
        /// </summary>
        [DataMember()]
        public int TotalCount
        {
            get { return m_iTotalCount; }
            set { m_iTotalCount = value; }
        }
    }

    // Workstation interfaces
    [ProgId("CYLEDEX.WorkstationID")]
    [Guid("4236EDC1-A84D-4a63-BB23-E5A146989DC5")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [DataContract]
    public class WorkstationID : Identifiable, IWorkstationID
    {
        /// <summary>
        /// The parameterless constructor leaves the ID at Guid.Empty.
        /// </summary>
        public WorkstationID()
        {}

        public WorkstationID(Guid ID):
            base (ID)
        {}

        /// <summary>
        /// Copies the other object's ID; passing null throws NullReferenceException when
        /// OtherWSID.ID is read.
        /// </summary>
        public WorkstationID(WorkstationID OtherWSID):
            base(OtherWSID.ID)
        {}
    }

    [ProgId("CYLEDEX.Workstation")]
    [Guid("66F55E63-8E05-442a-924C-18591F8A95F0")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [DataContract]
    public class Workstation: WorkstationID, IWorkstation
    {
        /// <summary>
        /// The group, reported-status and statuses references start null, as do the string fields,
        /// until their setters run.
        /// </summary>
        GroupID m_GroupID;
        string m_szName;
        string m_szDescription;
        string m_szDomainName;
        string m_szSID;
        WorkstationReportedStatus m_ReportedStatus;
        WorkstationStatuses m_ServerStatuses;

        /// <summary>
        /// Unlike its base class, the parameterless constructor gives each new workstation a fresh
        /// random Guid. Deserialization runs no constructor, so a deserialized workstation takes
        /// its ID from the data instead.
        /// </summary>
        public Workstation():base(Guid.NewGuid())
        {
        }

        public Workstation(Guid ID):
            base(ID)
        {}

        /// <summary>
        /// Copies the ID from SomeWSID through the WorkstationID copy constructor, which throws on
        /// null.
        /// </summary>
        public Workstation(WorkstationID SomeWSID):
            base(SomeWSID)
        {}

        [DataMember()]
        public string Name
        {
            set { m_szName = value; }
            get { return m_szName;}
        }

        [DataMember()]
        public string Description
        {
            set { m_szDescription = value; }
            get { return m_szDescription; }
        }

        [DataMember()]
        public GroupID AssignedGroupID
        {
            set { m_GroupID = value; }
            get { return m_GroupID; }
        }

        [DataMember()]
        public string DomainName
        {
            set { m_szDomainName = value; }
            get { return m_szDomainName; }
        }

        [DataMember()]
        public string SID
        {
            set { m_szSID = value; }
            get { return m_szSID; }
        }

        [DataMember()]
        public WorkstationReportedStatus ReportedStatus
        {
            // Stores the object and then overwrites its ID with this workstation's ID, so the
            // caller's WorkstationReportedStatus is changed in place and names its owner right
            // after assignment. A later change to this workstation's ID does not reach the stored
            // status. During deserialization the base ID member is read before ReportedStatus, so
            // the stamped ID is the deserialized one.
            set {
                m_ReportedStatus = value; 
                if (value != null)
                    m_ReportedStatus.ID = ID;
            }
            get { return m_ReportedStatus; }
        }

        [DataMember()]
        public WorkstationStatuses Statuses
        {
            // Unlike ReportedStatus, this setter leaves the status object's own ID untouched, so
            // that ID may differ from the workstation's.
            set { m_ServerStatuses = value; }
            get { return m_ServerStatuses; }
        }
    }

    [ProgId("CYLEDEX.WorkstationEnumSpec")]
    [Guid("47A9640E-BFAF-430f-A466-A30F1033AEC5")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [DataContract]
    public class WorkstationEnumSpec : EnumSpec, IWorkstationEnumSpec
    {
        /// <summary>
        /// The Name attribute gives this nested enum its own data contract name instead of the
        /// default one derived from SortColumnEnum.
        /// </summary>
        [DataContract(Name = "WorkstationSortColumn")]
        public enum SortColumnEnum
        { 
            [EnumMember()]Name, 
            [EnumMember()]Description, 
            [EnumMember()]LastRefreshed 
        };

        /// <summary>
        /// The sort column defaults to Name, the first member (value 0), and the group filter stays
        /// null unless a constructor or setter supplies one.
        /// </summary>
        SortColumnEnum m_SortBy;
        GroupID m_GroupID = null;

        /// <summary>
        /// Chains to EnumSpec(), so Records starts null and SortAscending starts true.
        /// </summary>
        public WorkstationEnumSpec() 
        {
        }

        public WorkstationEnumSpec(GroupID EnumByGroup, EnumRange IndexRange, bool bAscending, SortColumnEnum SortByColumn) :
            base (IndexRange, bAscending)
        {
            SortBy = SortByColumn;
            // Stores the caller's GroupID reference, not a copy.
            m_GroupID = EnumByGroup;
        }

        /// <summary>
        /// This constructor leaves EnumByGroup null.
        /// </summary>
        public WorkstationEnumSpec(EnumRange IndexRange, bool bAscending, SortColumnEnum SortByColumn) :
            base (IndexRange, bAscending)
        {
            SortBy = SortByColumn;
        }

        [DataMember()]
        public SortColumnEnum SortBy
        {
            set { m_SortBy = value; }
            get { return m_SortBy; }
        }

        [DataMember()]
        public GroupID EnumByGroup
        {
            set { m_GroupID = value; }
            get { return m_GroupID; }
        }
    }

    [ProgId("CYLEDEX.WorkstationStatuses")]
    [Guid("2A778035-E5F5-4047-A561-838394FB57F1")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [DataContract]
    public class WorkstationStatuses : WorkstationID, IWorkstationStatuses 
    {
        /// <summary>
        /// Each timestamp starts at DateTime.MinValue, so an unset time reads as the earliest
        /// possible date rather than as null.
        /// </summary>
        DateTime m_dtLastAssigned = DateTime.MinValue;
        DateTime m_dtLastConnected = DateTime.MinValue;
        DateTime m_dtLastRefreshed = DateTime.MinValue;

        public WorkstationStatuses()
        {}

        public WorkstationStatuses(Guid ID):
            base(ID)
        {}

        public WorkstationStatuses(WorkstationID WSID):
            base(WSID)
        {}

        [DataMember()]
        public DateTime LastAssigned
        {
            set { m_dtLastAssigned = value; }
            get { return m_dtLastAssigned; }
        }

        /// <summary>
        /// Returns DateTime.ToBinary: a 64-bit value that keeps the DateTimeKind along with the
        /// ticks, which DateTime.FromBinary turns back into a DateTime. For the MinValue default
        /// the result is 0.
        /// </summary>
        public long GetLastAssigned()
        {
            return m_dtLastAssigned.ToBinary();
        }

        [DataMember()]
        public DateTime LastConnected
        {
            set { m_dtLastConnected = value; }
            get { return m_dtLastConnected; }
        }

        public long GetLastConnected()
        {
            // Uses the same ToBinary encoding as GetLastAssigned.
            return m_dtLastConnected.ToBinary();
        }

        [DataMember()]
        public DateTime LastRefreshed
        {
            set { m_dtLastRefreshed = value; }
            get { return m_dtLastRefreshed; }
        }

        public long GetLastRefreshed()
        {
            // Uses the same ToBinary encoding as GetLastAssigned.
            return m_dtLastRefreshed.ToBinary();
        }
    }

    [ProgId("CYLEDEX.WorkstationReportedStatus")]
    [Guid("B19A8369-A529-47e8-8C70-9597894D812A")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [DataContract]
    public class WorkstationReportedStatus : WorkstationID, IWorkstationReportedStatus
    {
        /// <summary>
        /// HResult starts at -1 and LastUpdated at DateTime.MinValue until a constructor or setter
        /// replaces them; Comment stays null unless it is given.
        /// </summary>
        string m_szComment;
        int m_iHResult = -1;
        DateTime m_dtLastUpdated = DateTime.MinValue;

        /// <summary>
        /// Status codes a workstation reports.
        /// </summary>
        public static class Value
        {
            // Reported when a workstation session opens. Nothing in these files fixes its number;
            // 0 (S_OK) is chosen here: a started agent reports no error.
            public const int AGENT_STARTED = 0;
        }

        public WorkstationReportedStatus()
        {}

        /// <summary>
        /// Copies the ID from WSID through the WorkstationID copy constructor, which throws on
        /// null. Assigning the result to Workstation.ReportedStatus later replaces that ID with the
        /// owning workstation's.
        /// </summary>
        public WorkstationReportedStatus(WorkstationID WSID, int iHResult, string szComment):
            base(WSID)
        {
            HResult = iHResult;
            Comment = szComment;
        }

        /// <summary>
        /// This overload leaves Comment null and LastUpdated at MinValue.
        /// </summary>
        public WorkstationReportedStatus(WorkstationID WSID, int iHResult):
            this(WSID, iHResult, null)
        {
        }

        [DataMember()]
        public int HResult
        {
            set { m_iHResult = value; }
            get { return m_iHResult; }
        }

        [DataMember()]
        public DateTime LastUpdated
        {
            set { m_dtLastUpdated = value; }
            get { return m_dtLastUpdated; }
        }

        public long GetLastUpdated()
        {
            // Uses the same ToBinary encoding as the WorkstationStatuses getters, so FromBinary
            // restores the DateTime.
            return m_dtLastUpdated.ToBinary();
        }

        [DataMember()]
        public string Comment
        {
            set { m_szComment = value; }
            get { return m_szComment; }
        }
    }

    /// <summary>
    /// Unlike the other workstation records, this class does not derive from WorkstationID, so it
    /// carries no ID of its own.
    /// </summary>
    [ProgId("CYLEDEX.WorkstationLockInfo")]
    [Guid("1E59B769-13F2-41FC-B19E-82FDA14584BD")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [DataContract]
    public class WorkstationLockInfo: IWorkstationLockInfo
    {
        WorkstationLockStatus m_lockStatus ;
        /// <summary>
        /// LastChanged starts at DateTime.MinValue until it is set.
        /// </summary>
        DateTime m_dtLastChanged = DateTime.MinValue;

        public WorkstationLockInfo()
        {
        }

        [DataMember()]
        public DateTime LastChanged
        {
            set { m_dtLastChanged = value; }
            get { return m_dtLastChanged; }
        }

        [DataMember()]
        public WorkstationLockStatus LockStatus
        {
            set { m_lockStatus = value; }
            get { return m_lockStatus; }
        }

        public long GetLastChanged()
        {
            // Uses the same ToBinary encoding as the other timestamp getters.
            return m_dtLastChanged.ToBinary();
        }
    }

    /// <summary>
    /// The KnownType attribute registers Group with DataContractSerializer, so the serializer
    /// accepts Group instances in members declared as GroupID, such as Workstation.AssignedGroupID
    /// and WorkstationEnumSpec.EnumByGroup.
    /// </summary>
    [ProgId("CYLEDEX.GroupID")]
    [Guid("61263D3A-CE10-43bc-907A-BD5EEB68F9FA")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [DataContract]
    [KnownType(typeof(Group))]
    public class GroupID : Identifiable, IGroupID
    {
        /// <summary>
        /// The parameterless constructor leaves the ID at Guid.Empty; unlike Workstation, it
        /// generates no fresh Guid.
        /// </summary>
        public GroupID()
        {
        }

        public GroupID(Guid ID):
            base (ID)
        {}

        /// <summary>
        /// Copies the other group's ID; passing null throws NullReferenceException when
        /// OtherGroupID.ID is read.
        /// </summary>
        public GroupID(GroupID OtherGroupID):
            base(OtherGroupID.ID)
        {}
    }
}
