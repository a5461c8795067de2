/*
 * Records production tests of DriverId devices in MongoDB. Each log belongs to a serial number,
 * holds a list of per-device entries and stays open until a newer log replaces it. Add closes any
 * open log for that serial before inserting a new open one. The other write methods load the log,
 * change its Devices list in memory and write the whole list back, using a filter that requires
 * IsOpened to be true.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Policy;

namespace _torveRen.Data.Proxies.Device
{
	//******************************************************************************************************
	// Classe DriverIdTestLogProxy
	//******************************************************************************************************

	public class DriverIdTestLogProxy : MongoBaseNew<DriverIdTestLog>, IDriverIdTestLog
	{
		public DriverIdTestLogProxy() : base(true, true, true, true, false)
		{
		}

		#region Add / Update / Delete / CreateIndex

		public DriverIdTestLog Add( int productId, UInt32 number, string batch, string serialNumber )
		{
			// Closing first keeps a single open log per serial number, so GetLastOpened finds the
			// log created here.
			CloseAllOpened(serialNumber);

			var testLog = new DriverIdTestLog()
			{
				CreationTime = DateTimeUtil.UtcNow,
				Devices = new List<DriverIdInfo>(),
				ID_Product = productId,
				IsOpened = true,
				NumberOfDevices = number,
				ProductionBatch = batch,
				SerialNumber = serialNumber
			};

			MongoInsert(testLog);
			return testLog;
		}

		public DriverIdTestLog UpdateDeviceParameters( string id, string deviceID, string serialNumber, string firmwareVersion )
		{
			var testLog = GetByID(ObjectId.Parse(id));

			for (var i = 0; i < testLog.Devices.Count; i++)
			{
				if (testLog.Devices[i].DeviceID == ObjectId.Parse(deviceID))
				{
					testLog.Devices[i].SerialNumber = serialNumber;
					testLog.Devices[i].FirmwareVersion = firmwareVersion;
				}
			}

			// Because of the IsOpened condition, a log closed in the meantime is not written,
			// although the returned object still shows the changes.
			MongoUpdate(mongoFilter.And(mongoFilter.Eq(x => x.ID, ObjectId.Parse(id)), mongoFilter.Eq(x => x.IsOpened, true)), mongoUpdate.Set(x => x.Devices, testLog.Devices));

			return testLog;
		}

		/// <summary>
		/// deviceSerialNumber selects the open log, while serialNumber and firmwareVersion describe
		/// the device and go into a new entry with a fresh DeviceID.
		/// </summary>
		public DriverIdTestLog AddNewDeviceParameters( string deviceSerialNumber, string serialNumber, string firmwareVersion )
		{
			var testLog = GetLastOpened(deviceSerialNumber);

			testLog.Devices.Add(new DriverIdInfo() { DeviceID = ObjectId.GenerateNewId(), SerialNumber = serialNumber,
													 FirmwareVersion = firmwareVersion, TestTime = DateTimeUtil.UtcNow });

			MongoUpdate(mongoFilter.And(mongoFilter.Eq(x => x.ID, testLog.ID), mongoFilter.Eq(x => x.IsOpened, true)), mongoUpdate.Set(x => x.Devices, testLog.Devices));

			return testLog;
		}

		public DriverIdTestLog ConfirmTest( string serialNumber, string testResult, bool testSucess )
		{
			var testLog = GetLastOpened(serialNumber);
			var count = testLog.Devices.Count;

			// The result goes onto the last entry only when that entry has a serial or firmware.
			// Otherwise a result-only entry is appended, which also happens when the list is
			// empty. For example, after AddNewDeviceParameters the result fills that entry, while
			// two ConfirmTest calls in a row produce two entries.
			if (count == 0 || (string.IsNullOrEmpty(testLog.Devices[count - 1].SerialNumber) && string.IsNullOrEmpty(testLog.Devices[count - 1].FirmwareVersion)))
			{
				testLog.Devices.Add(new DriverIdInfo()
				{
					DeviceID = ObjectId.GenerateNewId(),
					TestResult = testResult,
					TestSucess = testSucess,
					TestTime = DateTimeUtil.UtcNow
				});
			}
			else
			{
				testLog.Devices[count - 1].TestResult = testResult;
				testLog.Devices[count - 1].TestSucess = testSucess;
				testLog.Devices[count - 1].TestTime = DateTimeUtil.UtcNow;
			}

			// This write finds the open log by serial number rather than by ID.
			MongoUpdate(mongoFilter.And(mongoFilter.Eq(x => x.SerialNumber, serialNumber), mongoFilter.Eq(x => x.IsOpened, true)), mongoUpdate.Set(x => x.Devices, testLog.Devices));

			return testLog;
		}
		#endregion

		#region Select 

		/// <summary>
		/// IsOpened is ignored and no sort is given, so when a serial has several logs, any one of
		/// them may be returned.
		/// </summary>
		public DriverIdTestLog Get( string serialNumber )
		{
			return MongoFirstOrDefault(mongoFilter.Eq(x => x.SerialNumber, serialNumber));
		}

		public DriverIdTestLog GetLastOpened( string serialNumber )
		{
			return MongoFirstOrDefault(mongoFilter.And(
								mongoFilter.Eq(x => x.SerialNumber, serialNumber), 
								mongoFilter.Eq(x => x.IsOpened, true)));
		}

		public DriverIdTestLog GetByID( ObjectId _ID )
		{
			return MongoFirstOrDefault(mongoFilter.Eq(x => x.ID, _ID));
		}

		public bool CloseAllOpened( string serialNumber )
		{
			return MongoUpdate(mongoFilter.And(mongoFilter.Eq(x => x.SerialNumber, serialNumber), mongoFilter.Eq(x => x.IsOpened, true)), mongoUpdate.Set(x => x.IsOpened, false));
		}

		#endregion
	}
}
