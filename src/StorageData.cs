/*
 * Named data records that belong to a group, a workstation or a user. StorageDataID pairs a Name
 * with the ID inherited from Identifiable. StorageData adds the payload bytes with their size, a
 * CRC-based hash, a flag, a description and an update time. The Group, Workstation and User
 * subclasses store the owner's ID as their own ID and expose it as a typed owner property. The ID
 * classes name a record without its payload, and each full record has a constructor that takes the
 * matching ID class. StorageDataEnumSpec carries one owner ID and a total count.
 */
namespace CYLEDEX
{
	using System;
	using System.Text;
	using System.Security.Cryptography;

	using System.Runtime.Serialization;
	using System.Runtime.InteropServices;
	using System.ComponentModel;

	[
	ComVisible(true),
	DataContract,
	Guid("CB6F9F31-E9DE-4a65-A319-B0E12C083861"),
	ClassInterface(ClassInterfaceType.None),
	ProgId("CYLEDEX.StorageDataID")
	]
	public class StorageDataID : Identifiable, IStorageDataID
	{
		private string m_szName;

		public StorageDataID()
		{
		}
		/// <summary>
		/// Only the name is set; ID is whatever Identifiable's parameterless constructor leaves.
		/// </summary>
		public StorageDataID(string szName)
		{
			m_szName = szName;
		}
		public StorageDataID(string szName, Guid ID)
			: base(ID)
		{
			m_szName = szName;
		}

		/// <summary>
		/// Copies both the ID and the Name of the other instance.
		/// </summary>
		public StorageDataID(StorageDataID OtherStorageDataID)
			: base(OtherStorageDataID.ID)
		{
			m_szName = OtherStorageDataID.Name;
		}

		#region Properties

		[DataMember]
		public string Name
		{
			get
			{
				return (m_szName);
			}
			set
			{
				m_szName = value;
			}
		}

		#endregion
	};

	[
	ComVisible(true),
	DataContract,
	Guid("A8AF6C82-190F-496a-9788-0447B69F3D01"),
	ClassInterface(ClassInterfaceType.None),
	ProgId("CYLEDEX.StorageData")
	]
	public abstract class StorageData : StorageDataID, IStorageData
	{
		private string m_szDescription;
		private int m_iFlag;
		/// <summary>
		/// Base64 text of the CRC value's bytes, written by SetDataString and SetDataBase64;
		/// assigning Hash directly stores the text without recomputing anything.
		/// </summary>
		private string m_szHash;
		private byte[] m_Data;
		private int m_iDataSize;
		DateTime m_dtLastUpdated = DateTime.MinValue;

		public StorageData()
		{
		}
		public StorageData(string szName) :
			base(szName)
		{
		}
		public StorageData(string szName, Guid ID) :
			base(szName, ID)
		{
		}

		/// <summary>
		/// Like the StorageDataID copy constructor, this one keeps both Name and ID.
		/// </summary>
		public StorageData(StorageDataID SomeStorageDataID) :
			base(SomeStorageDataID.Name, SomeStorageDataID.ID)
		{
		}

		#region Properties

		[DataMember]
		public string Description
		{
			get
			{
				return (m_szDescription);
			}
			set
			{
				m_szDescription = value;
			}
		}

		[DataMember]
		public DateTime LastUpdated
		{
			get
			{
				return (m_dtLastUpdated);
			}
			set
			{
				m_dtLastUpdated = value;
			}
		}
		/// <summary>
		/// Returns LastUpdated as a long from DateTime.ToBinary, which packs ticks and Kind
		/// together and is undone by DateTime.FromBinary.
		/// </summary>
		public long GetLastUpdated()
		{
			return (m_dtLastUpdated.ToBinary());
		}

		[DataMember]
		public int Flag
		{
			get
			{
				return (m_iFlag);
			}
			set
			{
				m_iFlag = value;
			}
		}

		[DataMember]
		public int DataSize
		{
			get
			{
				return (m_iDataSize);
			}
			set
			{
				m_iDataSize = value;
			}
		}

		[DataMember]
		public string Hash
		{
			get
			{
				return (m_szHash);
			}
			set
			{
				m_szHash = value;
			}
		}

		[DataMember]
		public byte[] Data
		{
			get
			{
				return (m_Data);
			}
			set
			{
				m_Data = value;
				// A null assignment clears Data but leaves DataSize at its previous value. For
				// example, after assigning a 10-byte array and then null, DataSize still reads 10.
				if (m_Data != null)
				{
					this.DataSize = m_Data.Length;
				}
			}
		}
		#endregion

		/// <summary>
		/// Stores the string through Encoders.GetBytes, but computes Hash from a CRC32 of the
		/// string's UTF-16 (Encoding.Unicode) bytes rather than of the stored bytes. If encoding
		/// throws, the method returns E_INVALIDARG and Data stays unchanged. If only the hash step
		/// throws, Data is already replaced, the old Hash stays, and S_SUCCESS is still returned.
		/// </summary>
		public int SetDataString(string szData)
		{
			try
			{
				// Goes through the Data setter, so DataSize follows the stored bytes.
				this.Data = Encoders.GetBytes(szData);

				try
				{
					CRC32 CRC = new CRC32();

					CRC.ComputeHash(Encoding.Unicode.GetBytes(szData));

					this.Hash = Convert.ToBase64String(BitConverter.GetBytes(CRC.CrcValue));
				}
				catch
				{
				}
			return (ErrorCodes.S_SUCCESS);
			}
			catch
			{
			}
			return (ErrorCodes.E_INVALIDARG);
		}
		/// <summary>
		/// Reverses SetDataString through Encoders.GetString, and any exception from that call
		/// becomes null, so a null result can mean the decode failed.
		/// </summary>
		public string GetDataString()
		{
			try
			{
				 return (Encoders.GetString(m_Data));
			}
			catch
			{
			}
			return (null);
		}

		/// <summary>
		/// Same contract as SetDataString. Invalid Base64 or a null input gives E_INVALIDARG, and
		/// leaves Data and DataSize as they were.
		/// </summary>
		public int SetDataBase64(string szData)
		{
			try
			{
				this.Data = Convert.FromBase64String(szData);

				try
				{
					CRC32 CRC = new CRC32();

					// The CRC covers the UTF-16 bytes of the Base64 text, not the decoded bytes,
					// so it need not match the hash that SetDataString gives for the same payload.
					CRC.ComputeHash(Encoding.Unicode.GetBytes(szData));

					this.Hash = Convert.ToBase64String(BitConverter.GetBytes(CRC.CrcValue));
				}
				catch
				{
				}
			return (ErrorCodes.S_SUCCESS);
			}
			catch
			{
			}
			return (ErrorCodes.E_INVALIDARG);
		}
		/// <summary>
		/// Convert.ToBase64String throws on a null array, so this returns null when Data is null.
		/// </summary>
		public string GetDataBase64()
		{
			try
			{
				 return (Convert.ToBase64String(m_Data));
			}
			catch
			{
			}
			return (null);
		}
	}

	[
	ComVisible(true),
	DataContract,
	Guid("2A02F399-5559-42f9-9630-9A8A5D006DB1"),
	ClassInterface(ClassInterfaceType.None),
	ProgId("CYLEDEX.GroupStorageDataID")
	]
	public class GroupStorageDataID : StorageDataID, IGroupStorageDataID
	{
		public GroupStorageDataID()
		{
		}
		public GroupStorageDataID(string szName, Guid ID) :
			base(szName, ID)
		{
		}
		public GroupStorageDataID(string szName, GroupID GID) :
			base(szName, GID.ID)
		{
		}
		public GroupStorageDataID(GroupStorageDataID OtherGroupStorageDataID)
			: base(OtherGroupStorageDataID)
		{
		}
	}

	[
	ComVisible(true),
	DataContract,
	Guid("6EB4ED93-C1B4-47bd-B0E3-D56DE860B259"),
	ClassInterface(ClassInterfaceType.None),
	ProgId("CYLEDEX.GroupStorageData")
	]
	public class GroupStorageData : StorageData, IGroupStorageData
	{
		public GroupStorageData() : this(null, Guid.Empty)
		{
		}

		/// <summary>
		/// ID holds the owner's Guid rather than a per-record one, so every record built for the
		/// same owner shares it. Name and ID are assigned through their property setters after
		/// StorageData's parameterless constructor has run.
		/// </summary>
		public GroupStorageData(string szName, Guid OwnerID)
		{
			this.Name = szName;
			this.ID = OwnerID;
		}
		public GroupStorageData(GroupStorageDataID OtherGroupStorageDataID) : this(OtherGroupStorageDataID.Name, OtherGroupStorageDataID.ID)
		{
		}

		#region Properties

		[DataMember]
		public GroupID OwnerGID
		{
			get
			{
				// Wraps the current ID in a new GroupID on each read; changing the returned object
				// does not alter this record's ID.
				return(new GroupID(this.ID));
			}
			set
			{
				// A null owner is ignored and the ID stays as it was.
				if ( value != null )
				{
					this.ID = value.ID;   // Name and data are immaterial.
				}
			}
		}

		#endregion
	}

	[
	ComVisible(true),
	DataContract,
	Guid("B1102363-F1EB-4196-BE5F-6379F002F9B1"),
	ClassInterface(ClassInterfaceType.None),
	ProgId("CYLEDEX.WorkstationStorageDataID")
	]
	public class WorkstationStorageDataID : StorageDataID, IWorkstationStorageDataID
	{
		public WorkstationStorageDataID()
		{
		}
		public WorkstationStorageDataID(string szName, Guid ID) :
			base(szName, ID)
		{
		}
		public WorkstationStorageDataID(string szName, WorkstationID WSID) :
			base(szName, WSID.ID)
		{
		}
		public WorkstationStorageDataID(WorkstationStorageDataID OtherWorkstationStorageDataID)
			: base(OtherWorkstationStorageDataID)
		{
		}
	}

	[
	ComVisible(true),
	DataContract,
	Guid("369C7D9A-23BF-41c6-B752-740C4F91CCEF"),
	ClassInterface(ClassInterfaceType.None),
	ProgId("CYLEDEX.WorkstationStorageData")
	]
	public class WorkstationStorageData : StorageData, IWorkstationStorageData
	{
		public WorkstationStorageData() : this(null, Guid.Empty)
		{
		}

		/// <summary>
		/// Same owner scheme as GroupStorageData: the record's ID is the workstation's Guid, so it
		/// is shared by every record of that workstation.
		/// </summary>
		public WorkstationStorageData(string szName, Guid OwnerID)
		{
			this.Name = szName;
			this.ID = OwnerID;
		}
		public WorkstationStorageData(WorkstationStorageDataID OtherWorkstationStorageDataID) : this(OtherWorkstationStorageDataID.Name, OtherWorkstationStorageDataID.ID)
		{
		}

		#region Properties

		[DataMember]
		public WorkstationID OwnerWSID
		{
			get
			{
				return(new WorkstationID(this.ID));
			}
			set
			{
				// A null workstation is ignored and the ID keeps its value.
				if ( value != null )
				{
					this.ID = value.ID;   // Name and data are immaterial.
				}
			}
		}
		#endregion
	}

	[
	ComVisible(true),
	DataContract,
	Guid("EFEC894F-04BC-4ce8-8361-C7AE90BE916D"),
	ClassInterface(ClassInterfaceType.None),
	ProgId("CYLEDEX.UserStorageDataID")
	]
	public class UserStorageDataID : StorageDataID, IUserStorageDataID
	{
		public UserStorageDataID()
		{
		}
		public UserStorageDataID(string szName, Guid ID) :
			base(szName, ID)
		{
		}
		public UserStorageDataID(string szName, UserID UID) :
			base(szName, UID.ID)
		{
		}
		public UserStorageDataID(UserStorageDataID OtherUserStorageDataID)
			: base(OtherUserStorageDataID)
		{
		}
	}

	[
	ComVisible(true),
	DataContract,
	Guid("224059F9-F6A4-4084-8587-057652FEB363"),
	ClassInterface(ClassInterfaceType.None),
	ProgId("CYLEDEX.UserStorageData")
	]
	public class UserStorageData : StorageData, IUserStorageData
	{
		public UserStorageData() : this(null, Guid.Empty)
		{
		}

		/// <summary>
		/// Same owner scheme again: ID is the user's Guid, set through the property setters.
		/// </summary>
		public UserStorageData(string szName, Guid OwnerID)
		{
			this.Name = szName;
			this.ID = OwnerID;
		}
		public UserStorageData(UserStorageDataID OtherUserStorageDataID) : this(OtherUserStorageDataID.Name, OtherUserStorageDataID.ID)
		{
		}

		#region Properties

		[DataMember]
		public UserID OwnerUserID
		{
			get
			{
				return(new UserID(this.ID));
			}
			set
			{
				if ( value != null )
				{
					this.ID = value.ID;   // Name and data are immaterial.
				}
			}
		}
		#endregion
	}

	[
	ComVisible(true),
	DataContract,
	Guid("97E83868-73F7-4cee-95CD-4DC2DD7E2156"),
	ClassInterface(ClassInterfaceType.None),
	ProgId("CYLEDEX.StorageDataEnumSpec")
	]
	public class StorageDataEnumSpec : IStorageDataEnumSpec
	{
		private int m_iTotalCount;
		private UserID m_OwnerUserID;
		private WorkstationID m_OwnerWSID;
		private GroupID m_OwnerGID;

		public StorageDataEnumSpec()
		{
		}
		/// <summary>
		/// Each owner constructor fills one owner field and leaves the other two null; the
		/// properties still let a caller set more than one.
		/// </summary>
		public StorageDataEnumSpec(UserID OwnerUserID)
		{
			m_OwnerUserID = OwnerUserID;
		}
		public StorageDataEnumSpec(WorkstationID OwnerWSID)
		{
			m_OwnerWSID = OwnerWSID;
		}
		public StorageDataEnumSpec(GroupID OwnerGID)
		{
			m_OwnerGID = OwnerGID;
		}

		#region Properties

		/// <summary>
		/// No constructor sets this, so it starts at 0.
		/// </summary>
		[DataMember]
		public int TotalCount
		{
			get
			{
				return (m_iTotalCount);
			}
			set
			{
				m_iTotalCount = value;
			}
		}

		[DataMember]
		public UserID OwnerUserID
		{
			get
			{
				return (m_OwnerUserID);
			}
			set
			{
				m_OwnerUserID = value;
			}
		}

		[DataMember]
		public WorkstationID OwnerWSID
		{
			get
			{
				return (m_OwnerWSID);
			}
			set
			{
				m_OwnerWSID = value;
			}
		}

		[DataMember]
		public GroupID OwnerGID
		{
			get
			{
				return (m_OwnerGID);
			}
			set
			{
				m_OwnerGID = value;
			}
		}

		#endregion
	};
}
