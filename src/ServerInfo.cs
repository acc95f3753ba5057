/*
 * Plain serializable containers for licensing and installation data: server license counts and
 * activation status, an installer package with its server address and login, a license action and
 * its result, a stored license entry, a locale wrapper and two error-detail records. Each class
 * only holds values, and nothing here validates them or relates them to one another. Four of them
 * are also COM classes with a fixed Guid and ProgId and no class interface, so COM clients reach
 * them only through their interfaces. The rest are data contracts only.
 */
namespace CYLEDEX
{
	using System;

	using System.Runtime.Serialization;
	using System.Runtime.InteropServices;

	[
	ComVisible(true),
	DataContract,
	Guid("46C7755A-53FF-4188-8595-C26B7C01AB50"),
	ClassInterface(ClassInterfaceType.None),
	ProgId("CYLEDEX.ServerInfo")
	]
	public class ServerInfo : IServerInfo
	{
		/// <summary>
		/// All of these are stored as given; no setter checks ranges or compares RegisteredCount
		/// with LicenseCount.
		/// </summary>
		private int m_iLicenseCount;
		private int m_iRegisteredCount;
		private int m_iDaysBeforeExpiration;
		private int m_iLicenseType;
		private int m_iProductID;
		private ProductActivationStatus m_eProductStatus;

		public ServerInfo()
		{
		}

		#region Properties

		[DataMember]
		public int LicenseCount
		{
			get
			{
				return (m_iLicenseCount);
			}
			set
			{
				m_iLicenseCount = value;
			}
		}

		[DataMember]
		public int RegisteredCount
		{
			get
			{
				return (m_iRegisteredCount);
			}
			set
			{
				m_iRegisteredCount = value;
			}
		}

		[DataMember]
		public int DaysBeforeExpiration
		{
			get
			{
				return (m_iDaysBeforeExpiration);
			}
			set
			{
				m_iDaysBeforeExpiration = value;
			}
		}

		[DataMember]
		public int LicenseType
		{
			get
			{
				return (m_iLicenseType);
			}
			set
			{
				m_iLicenseType = value;
			}
		}

		[DataMember]
		public int ProductID
		{
			get
			{
				return (m_iProductID);
			}
			set
			{
				m_iProductID = value;
			}
		}

		[DataMember]
		public ProductActivationStatus ProductStatus
		{
			get
			{
				return (m_eProductStatus);
			}
			set
			{
				m_eProductStatus = value;
			}
		}

		#endregion
	};

	[
	ComVisible(true),
	DataContract,
	Guid("C61FFF5B-14AF-4bbf-9B54-52B1DB0CE49C"),
	ClassInterface(ClassInterfaceType.None),
	ProgId("CYLEDEX.MSIInfo")
	]
	public class MSIInfo : IMSIInfo
	{
		private string m_serverURL;
		private string m_loginName;
		private byte[] m_msiStream;

		public MSIInfo()
		{
		}

		#region Properties

		[DataMember]
		public string serverURL
		{
			get
			{
				return (m_serverURL);
			}
			set
			{
				m_serverURL = value;
			}
		}

		[DataMember]
		public string loginName
		{
			get
			{
				return (m_loginName);
			}
			set
			{
				m_loginName = value;
			}
		}

		/// <summary>
		/// The setter keeps the caller's array reference and the getter returns that same array, so
		/// changes the caller makes to it after assignment show up here and in what gets
		/// serialized.
		/// </summary>
		[DataMember]
		public byte[] msiStream
		{
			get
			{
				return (m_msiStream);
			}
			set
			{
				m_msiStream = value;
			}
		}

		#endregion
	};

	[ComVisible(true),
	DataContract,
	Guid("AD7BBA93-9EA3-4845-8533-A01ED817B37B"),
	ClassInterface(ClassInterfaceType.None),
	ProgId("CYLEDEX.LicenseInfo")
	]
	public class LicenseInfo : ILicenseInfo
	{
		private int m_iLicenseAction;
		private int m_iLicenseStatus;
		private int m_iNumberOfUnits;
		private int m_iProductID;
		private string m_sLicenseID;
		/// <summary>
		/// Text form of the status, set separately from LicenseStatus; nothing here keeps the two
		/// in step.
		/// </summary>
		private string m_sLicenseStatusText;

		public LicenseInfo()
		{
		}

		#region Properties

		[DataMember]
		public int LicenseAction
		{
			get
			{
				return (m_iLicenseAction);
			}
			set
			{
				m_iLicenseAction = value;
			}
		}

		[DataMember]
		public int LicenseStatus
		{
			get
			{
				return (m_iLicenseStatus);
			}
			set
			{
				m_iLicenseStatus = value;
			}
		}

		[DataMember]
		public int NumberOfUnits
		{
			get
			{
				return (m_iNumberOfUnits);
			}
			set
			{
				m_iNumberOfUnits = value;
			}
		}

		[DataMember]
		public int ProductID
		{
			get
			{
				return (m_iProductID);
			}
			set
			{
				m_iProductID = value;
			}
		}

		[DataMember]
		public string LicenseID
		{
			get
			{
				return (m_sLicenseID);
			}
			set
			{
				m_sLicenseID = value;
			}
		}

		[DataMember]
		public string LicenseStatusText
		{
			get
			{
				return (m_sLicenseStatusText);
			}
			set
			{
				m_sLicenseStatusText = value;
			}
		}

		#endregion
	};

	[
	ComVisible(true),
	DataContract,
	Guid("40982EB2-A3E2-4663-9BC2-D40A461B46D5"),
	ClassInterface(ClassInterfaceType.None),
	ProgId("CYLEDEX.LicenseEntry")
	]
	public class LicenseEntry : ILicenseEntry
	{
		private int m_iProductID;
		private string m_sLicenseID;
		private string m_sPassword;
		private bool m_bEnabled;

		public LicenseEntry()
		{
		}

		#region Properties

		[DataMember]
		public int ProductID
		{
			get
			{
				return (m_iProductID);
			}
			set
			{
				m_iProductID = value;
			}
		}

		[DataMember]
		public string LicenseID
		{
			get
			{
				return (m_sLicenseID);
			}
			set
			{
				m_sLicenseID = value;
			}
		}

		[DataMember]
		public string Password
		{
			get
			{
				return (m_sPassword);
			}
			set
			{
				m_sPassword = value;
			}
		}

		[DataMember]
		public bool Enabled
		{
			get
			{
				return (m_bEnabled);
			}
			set
			{
				m_bEnabled = value;
			}
		}
		#endregion
	};

	/// <summary>
	/// The explicit contract Name and Namespace fix the wire identity, so renaming the class or
	/// moving it to another CLR namespace leaves its serialized form unchanged. The other classes
	/// in this file take default names derived from their CLR names.
	/// </summary>
	[
	DataContract(Name = "DPInternational", Namespace = "http://schemas.vendor.example/2010/03/wg")
	]
	public class DPInternational
	{
		string _locale;

		/// <summary>
		/// The explicit element name keeps the wire name fixed even if the property is renamed.
		/// </summary>
		[
		DataMember(Name = "Locale"),
		]
		public string Locale
		{
			get
			{
				return (_locale);
			}
			set
			{
				_locale = value;
			}
		}
	}

	[
	DataContract
	]
	public class LicenseErrorDetails
	{
		/// <summary>
		/// Starts at 0 until a caller assigns a code, and a deserialized instance whose payload
		/// omits ErrorCode also reads 0.
		/// </summary>
		int _errorCode = 0;
		string _reason;

		#region Properties
		[DataMember]
		public int ErrorCode
		{
			get
			{
				return (_errorCode);
			}
			set
			{
				_errorCode = value;
			}
		}

		[DataMember]
		public string Reason
		{
			get
			{
				return (_reason);
			}
			set
			{
				_reason = value;
			}
		}
		#endregion
	}

	/// <summary>
	/// Same shape as LicenseErrorDetails but a separate contract, so the two serialize under
	/// different names and cannot stand in for each other on the wire.
	/// </summary>
	[
	DataContract
	]
	public class PrivilegedUserErrorDetails
	{
		int _errorCode = 0;
		string _reason;

		#region Properties
		[DataMember]
		public int ErrorCode
		{
			get
			{
				return (_errorCode);
			}
			set
			{
				_errorCode = value;
			}
		}

		[DataMember]
		public string Reason
		{
			get
			{
				return (_reason);
			}
			set
			{
				_reason = value;
			}
		}
		#endregion

	}
}
