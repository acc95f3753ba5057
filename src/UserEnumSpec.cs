/*
 * UserEnumSpec describes a sorted slice of users, optionally tied to one workstation or one group,
 * with the index range and sort direction kept by EnumSpec and the sort column kept here.
 */
namespace CYLEDEX
{
	using System;

	using System.Runtime.Serialization;
	using System.Runtime.InteropServices;

	[
	ComVisible(true),
	DataContract,
	Guid("31995D53-8126-47c0-A0B5-55DF628C8858"),
	ClassInterface(ClassInterfaceType.None),
	ProgId("CYLEDEX.UserEnumSpec")
	]
	public class UserEnumSpec : EnumSpec, IUserEnumSpec
	{
		/// <summary>
		/// The explicit contract name keeps the wire name fixed. Members serialize by name, so
		/// renaming one changes its wire value while reordering them does not.
		/// </summary>
		[DataContract(Name = "UserSortColumn")]
		public enum SortColumnEnum
		{
			[EnumMember]
			LoginName,
			[EnumMember]
			DisplayName,
			[EnumMember]
			WorkstationName
		}

		private WorkstationID m_WSID;
		private GroupID m_GroupID;
		/// <summary>
		/// DisplayName is the default for new instances, but a deserialized instance whose payload
		/// lacks SortBy gets LoginName, the enum's zero value, because DataContractSerializer skips
		/// field initializers.
		/// </summary>
		private SortColumnEnum m_SortBy = SortColumnEnum.DisplayName;

		public UserEnumSpec()
		{
		}
		public UserEnumSpec(WorkstationID EnumByWS, EnumRange IndexRange, bool bAscending, SortColumnEnum SortByColumn) : 
			base(IndexRange, bAscending)
		{
			this.SortBy = SortByColumn;
			m_WSID = EnumByWS;
		}
		public UserEnumSpec(GroupID EnumByGroup, EnumRange IndexRange, bool bAscending, SortColumnEnum SortByColumn) :
			base(IndexRange, bAscending)
		{
			this.SortBy = SortByColumn;
			m_GroupID = EnumByGroup;
		}
		public UserEnumSpec(EnumRange IndexRange, bool bAscending, SortColumnEnum SortByColumn) : 
			base(IndexRange, bAscending)
		{
			this.SortBy = SortByColumn;
		}

		#region Properties

		[DataMember]
		public SortColumnEnum SortBy
		{
			get
			{
				return (m_SortBy);
			}
			set
			{
				m_SortBy = value;
			}
		}

		[DataMember]
		public WorkstationID EnumByWS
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

		[DataMember]
		public GroupID EnumByGroup
		{
			get
			{
				return (m_GroupID);
			}
			set
			{
				m_GroupID = value;
			}
		}

		#endregion
	};
}
