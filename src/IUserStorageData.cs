/*
 * Declares a dispatch-only COM contract for stored data tied to a user: ID, name, hash, a byte
 * payload with string and Base64 accessor pairs, description, update time, flag and size.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace CYLEDEX
{
	[ComVisible(true), GuidAttribute("61A1BB22-D3FB-47f8-B418-46051E9C6430"),
	InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IUserStorageData:IStorageData,IStorageDataID, IIdentifiable,IHashed,IDataContainer
	{
		Guid ID
		{
		get; set;
		}

		string Name
		{
        get; set;
		}

		string Hash
		{
        get; set;
		}

		byte[] Data
		{
        get; set;
		}
		int SetDataString(string szData);
		string GetDataString();
		int SetDataBase64(string szData);
		string GetDataBase64();
		
		
		string Description
		{
        get; set;
		}

		long GetLastUpdated();

		int Flag
		{
        get; set;
		}
		/// <summary>
		/// DataSize has its own setter apart from Data, and this contract does not tie the two
		/// together.
		/// </summary>
		int DataSize
		{
		get; set;
		}	
		// Additional tracking fields
		UserID OwnerUserID
		{
        get; set;
		}	
	}
}
