/*
 * Declares the workstation counterpart of the user storage-data contract, with the same payload,
 * hash, description, flag and size members but owned by a workstation ID instead of a user.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace CYLEDEX
{
	[ComVisible(true), GuidAttribute("386CC4B9-11EF-4bc3-B771-35A820D447E0"),
	InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IWorkstationStorageData:IStorageData,IStorageDataID, IIdentifiable,IHashed,IDataContainer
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
		/// As with the user version, DataSize can be set on its own, and nothing here links it to
		/// Data.
		/// </summary>
		int DataSize
		{
		get; set;
		}	
		// Additional tracking fields
		WorkstationID OwnerWSID
		{
        get; set;
		}	
	}
}
