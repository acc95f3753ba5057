/*
 * UserID wraps a user's Guid through Identifiable. User extends it with login, display, domain and
 * workstation names, a SID, a description, a last update time and the WorkstationID of its
 * workstation. Both are data contracts and COM classes, reached through IUserID and IUser.
 */
namespace CYLEDEX
{
	using System;

	using System.Runtime.Serialization;
	using System.Runtime.InteropServices;
	using System.ComponentModel;

	[
	ComVisible(true),
	DataContract,
	Guid("5CD8FDC5-E65E-473d-A3F6-0E7B72666122"),
	ClassInterface(ClassInterfaceType.None),
	ProgId("CYLEDEX.UserID")
	]
	public class UserID : Identifiable, IUserID
	{
		public UserID()
		{
		}
		public UserID(Guid ID) : 
			base(ID)
		{
		}
		/// <summary>
		/// Takes only the other instance's ID, and throws NullReferenceException when OtherUserID
		/// is null.
		/// </summary>
		public UserID(UserID OtherUserID)
			: base(OtherUserID.ID)
		{
		}
	}

	[
	ComVisible(true),
	DataContract,
	Guid("D3B5774B-35D0-4863-B54B-348E56518649"),
	ClassInterface(ClassInterfaceType.None),
	ProgId("CYLEDEX.User")
	]
	public class User : UserID, IUser
	{
		private string m_szLoginName;
		private string m_szDisplayName;
		private string m_szDomainName;
		/// <summary>
		/// WorkstationName and WSID are set independently, and nothing here keeps the name matching
		/// the referenced workstation.
		/// </summary>
		private string m_szWorkstationName;
		private string m_szSID;
		private string m_szDescription;
		private WorkstationID m_WSID;
		private DateTime m_dtLastUpdated = DateTime.MinValue;

		/// <summary>
		/// A new User gets a fresh random Guid; the other constructors reuse an existing one.
		/// </summary>
		public User()
			: base(Guid.NewGuid())
		{
		}
		public User(Guid ID)
			: base(ID)
		{
		}
		public User(UserID SomeUserID)
			: base(SomeUserID)
		{
		}

		#region Properties

		[DataMember]
		public string LoginName
		{
			get
			{
				return (m_szLoginName);
			}
			set
			{
				m_szLoginName = value;
			}
		}

		[DataMember]
		public string DisplayName
		{
			get
			{
				return (m_szDisplayName);
			}
			set
			{
				m_szDisplayName = value;
			}
		}

		[DataMember]
		public string DomainName
		{
			get
			{
				return (m_szDomainName);
			}
			set
			{
				m_szDomainName = value;
			}
		}

		[DataMember]
		public string WorkstationName
		{
			get
			{
				return (m_szWorkstationName);
			}
			set
			{
				m_szWorkstationName = value;
			}
		}

		[DataMember]
		public string SID
		{
			get
			{
				return (m_szSID);
			}
			set
			{
				m_szSID = value;
			}
		}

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
		/// Returns LastUpdated in DateTime.ToBinary form; with the default MinValue it returns 0,
		/// and DateTime.FromBinary gives the value back.
		/// </summary>
		public long GetLastUpdated()
		{
			return (m_dtLastUpdated.ToBinary());
		}

		[DataMember]
		public WorkstationID WSID
		{
			get
			{
				return (m_WSID);
			}
			set
			{
				m_WSID = value;
			}
		}

		#endregion
	};
}
