/*
 * Group carries a group's identity, inherited from GroupID, together with its name, description,
 * workstation count, settings flag and last upload time, as a data contract and as a COM class
 * reachable only through IGroup.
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
	Guid("057F2640-23A7-49ef-B112-BE9BE4E2636B"),
	ClassInterface(ClassInterfaceType.None),
	ProgId("CYLEDEX.Group")
	]
	public class Group : GroupID, IGroup
	{
		private string m_szName;
		private string m_szDescription;
		private int m_iWorkstationCount;
		private bool m_bHasSettings;
		private DateTime m_dtLastUploaded = DateTime.MinValue;

		/// <summary>
		/// A new Group gets a fresh random Guid; the Guid and GroupID overloads wrap an existing
		/// group instead.
		/// </summary>
		public Group() : 
			base(Guid.NewGuid())
		{
		}
		public Group(Guid ID)
			: base(ID)
		{
		}
		public Group(GroupID SomeGroupID)
			: base(SomeGroupID)
		{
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
		public int WorkstationCount
		{
			get
			{
				return (m_iWorkstationCount);
			}
			set
			{
				m_iWorkstationCount = value;
			}
		}

		[DataMember]
		public DateTime LastUploaded
		{
			get
			{
				return (m_dtLastUploaded);
			}
			set
			{
				m_dtLastUploaded = value;
			}
		}
		/// <summary>
		/// Packs LastUploaded into a long with DateTime.ToBinary, which keeps ticks and Kind
		/// together and is undone by DateTime.FromBinary; the default MinValue gives 0.
		/// </summary>
		public long GetLastUploaded()
		{
			return (m_dtLastUploaded.ToBinary());
		}

		[DataMember]
		public bool HasSettings
		{
			get
			{
				return (m_bHasSettings);
			}
			set
			{
				m_bHasSettings = value;
			}
		}

		#endregion
	};
}
