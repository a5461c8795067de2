/*
 * Writes vehicle, license, fleet-policy and debit-integration data onto device documents and looks
 * devices up by policy, serial number, plate, chassi, free text, access code or id. Each write
 * runs one MongoUpdate filtered by parsed ObjectId, then blocks on a Task.Run that touches
 * DeviceCache. Single-device writes re-read the document with Get and update the cache with it,
 * while multi-device writes remove the cached entries. Most lookups skip deleted devices, and the
 * policy and chassi lookups return only active ones.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Caching;

using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Resources;
using MongoDB.Bson.Serialization;
using _torveRen.Common.Text;


namespace _torveRen.Data.Proxies.Device
{
    using Device = _torveRen.Common.Domain.Device;

    public partial class DeviceProxy : MongoBaseNew<_torveRen.Common.Domain.Device>, IDevice
    {
		/// <summary>
		/// Overwrites the company link and all vehicle and implement fields in one update. The
		/// ObjectId.Parse calls and plate.ToUpper run while the arguments are built, so a malformed
		/// id or a null plate throws before anything is written. The plate is uppercased and cut to
		/// letters and digits, so "abc-1234" is stored as "ABC1234".
		/// </summary>
		public void UpdateCompany(string companyId, string deviceId, string name, string vehicleInfoId, string plate, string renavam, string chassi, int yearModel, string color, int fuelType, int fuelCapacity, int maxSpeed,
			double? implementLength, double? numberOfLines, double? numberOfSprayNozzles, double? lineSpacing, double? implementCapacity, string updateUserID, string updateUserName)
		{
			MongoUpdate(
				mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
				mongoUpdate.Combine(
					mongoUpdate.Set(x => x.CompanyId, (ObjectId?)ObjectId.Parse(companyId)),
					mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
					mongoUpdate.Set(x => x.Name, name),
					mongoUpdate.Set(x => x.VehicleInfoId, (ObjectId?)ObjectId.Parse(vehicleInfoId)),
					mongoUpdate.Set(x => x.Plate, Text.OnlyNumbersAnLetters(plate.ToUpper())),
					mongoUpdate.Set(x => x.Renavam, renavam),
					mongoUpdate.Set(x => x.Chassi, chassi),
					mongoUpdate.Set(x => x.YearModel, yearModel),
					mongoUpdate.Set(x => x.Color, color),
					mongoUpdate.Set(x => x.FuelType, fuelType),
					mongoUpdate.Set(x => x.FuelCapacity, fuelCapacity),
					mongoUpdate.Set(x => x.MaxSpeed, maxSpeed),
					mongoUpdate.Set(x => x.ImplementLength, implementLength),
					mongoUpdate.Set(x => x.NumberOfLines, numberOfLines),
					mongoUpdate.Set(x => x.NumberOfSprayNozzles, numberOfSprayNozzles),
					mongoUpdate.Set(x => x.ImplementCapacity, implementCapacity),
					mongoUpdate.Set(x => x.LineSpacing, lineSpacing),
					mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
					mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
				)
			);

			// Reading the device back with Get means the cache receives the stored document rather
			// than the arguments. Wait makes the caller block until the cache is updated, and a
			// failure there surfaces as an AggregateException after the database write has already
			// happened.
			Task.Run
			(
				async delegate
				{
					await DeviceCache.Update(Get(deviceId));
				}
			).Wait();
		}

		/// <summary>
		/// The whole LicenseHistory array is replaced by the given list, with no merge with
		/// existing entries.
		/// </summary>
		public void UpdateLicenseHistory(string deviceId, List<DeviceLicense> license)
		{
			MongoUpdate(
				mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
				mongoUpdate.Set(x => x.LicenseHistory, license)
			);

			Task.Run
			(
				async delegate
				{
					await DeviceCache.Update(Get(deviceId));
				}
			).Wait();
		}

		/// <summary>
		/// A null settings still stores the policy id but resets the limits. Numeric limits become
		/// 0, flags become false and nullable values become null.
		/// </summary>
		public void UpdateFleetPolicy(string deviceId, string fleetPolicyId, FleetPolicySettings settings, string updateUserID, string updateUserName)
		{
			var list = new List<UpdateDefinition<Device>>();
			list.Add(mongoUpdate.Set(x => x.FleetPolicyId, fleetPolicyId));
			list.Add(mongoUpdate.Set(x => x.MaxSpeed, settings?.MaxSpeed ?? 0));
			// The rain speed falls back to the normal limit. With MaxSpeed 80 and
			// MaxSpeedOnTheRain null, 80 is stored, and with both null, 0 is stored.
			list.Add(mongoUpdate.Set(x => x.MaxSpeedSpecial, settings?.MaxSpeedOnTheRain ?? settings?.MaxSpeed ?? 0));
			list.Add(mongoUpdate.Set(x => x.OutputMaxSpeedDisable, settings?.OutputMaxSpeedDisable));
			list.Add(mongoUpdate.Set(x => x.MaxSpeedTolerance, settings?.MaxSpeedToleranceTime ?? 0));
			list.Add(mongoUpdate.Set(x => x.MaxIdlingTime, settings?.MaxIdleEngineTime ?? 0));
			list.Add(mongoUpdate.Set(x => x.AccelerometerSensitivity, settings?.AccelerometerSensitivity));
			list.Add(mongoUpdate.Set(x => x.RoadSpeedSetting, settings?.RoadSpeedSetting));
			list.Add(mongoUpdate.Set(x => x.PeriodOfMovement, settings?.PeriodOfMovement));
			list.Add(mongoUpdate.Set(x => x.AvoidMovementOnHoliday, settings?.AvoidMovementOnHoliday ?? false));
			list.Add(mongoUpdate.Set(x => x.EnableEngineOffAlertInWorkPeriod, settings?.EnableEngineOffAlertInWorkPeriod ?? false));
			list.Add(mongoUpdate.Set(x => x.DoBlockAutomatically, settings?.DoBlockAutomatically ?? false));
			list.Add(mongoUpdate.Set(x => x.MaxTimeInUninterruptedDriving, settings?.MaxTimeInUninterruptedDriving));
			list.Add(mongoUpdate.Set(x => x.MaxTimeWithoutSignal, settings?.MaxTimeWithoutSignalForAlert));
			// From here the policy's event values go into device fields with different names, such
			// as LowFuelLevelEventValue into FuelLevelMin, so renaming either side needs both kept
			// in step.
			list.Add(mongoUpdate.Set(x => x.FuelLevelMin, settings?.LowFuelLevelEventValue));
			list.Add(mongoUpdate.Set(x => x.MaxFuelLevelDrop, settings?.MaxFuelLevelDropEventValue));
			list.Add(mongoUpdate.Set(x => x.AdBlueLevelMin, settings?.LowAdBlueTankLevelEventValue));
			list.Add(mongoUpdate.Set(x => x.ToleranceToConsiderFuelSupply, settings?.SupplyEventValue));
			list.Add(mongoUpdate.Set(x => x.MaxRpmValue, settings?.RpmExceededEventValue));
			list.Add(mongoUpdate.Set(x => x.NeutralRpm, settings?.MaxRpmToNeutralPointEventValue));
			list.Add(mongoUpdate.Set(x => x.NeutralSpeed, settings?.MinSpeedToNeutralPointEventValue));
			list.Add(mongoUpdate.Set(x => x.ToleranceToTurnOffAfterStop, settings?.EngineOffToleranceAfterStopEventValue));
			list.Add(mongoUpdate.Set(x => x.ToleranceToConsiderKickDown, settings?.KickdownEventValue));
			list.Add(mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow));
			list.Add(mongoUpdate.Set(x => x.UpdateUserID, updateUserID));
			list.Add(mongoUpdate.Set(x => x.UpdateUserName, updateUserName));

			MongoUpdate(
				mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
				mongoUpdate.Combine(list));

			Task.Run
			(
				async delegate
				{
					await DeviceCache.Update(Get(deviceId));
				}
			).Wait();
		}

		/// <summary>
		/// Only devices whose status is active are returned, so inactive devices that still carry
		/// the policy id are left out.
		/// </summary>
		public List<Device> GetAllWithFleetPolicy(string fleetPolicyId)
		{
			return MongoList(mongoFilter.And(mongoFilter.Eq(x => x.FleetPolicyId, fleetPolicyId), mongoFilter.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt())));
		}

		/// <summary>
		/// The null check comes before the Enabled test so that devices without debit data are
		/// excluded. An empty userId behaves like null and returns the enabled devices of every
		/// user.
		/// </summary>
		public List<Device> GetAllWithDebitIntegrationEnabled(string userId = null)
		{
			var filters = new List<FilterDefinition<Device>>();
			filters.Add(mongoFilter.Ne(x => x.DebitIntegration, null));
			filters.Add(mongoFilter.Eq(x => x.DebitIntegration.Enabled, true));

			if (!string.IsNullOrEmpty(userId))
			{
				filters.Add(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)));
			}

			return MongoList(mongoFilter.And(filters));
		}

		/// <summary>
		/// The same DebitIntegration value is written to every listed device. The cache entries are
		/// removed rather than refreshed, so the next read loads from the database.
		/// </summary>
		public void UpdateDebitIntegration(List<string> devicesId, _torveRen.Common.Domain.Device.DebitIntegrationData debitIntegration)
		{
			MongoUpdate(
				mongoFilter.In(x => x.ID, devicesId.Select(ObjectId.Parse)),
				mongoUpdate.Set(x => x.DebitIntegration, debitIntegration));

			Task.Run
			(
				async delegate
				{
					await DeviceCache.RemoveMultipleDevices(devicesId);
				}
			).Wait();
		}

		/// <summary>
		/// Only the nested LastTimeVerified is set, and the rest of each device's debit data is
		/// left as it is.
		/// </summary>
		public void UpdateDebitIntegrationLastTimeVerified(List<string> devicesId, DateTime date)
		{
			MongoUpdate(
				mongoFilter.In(x => x.ID, devicesId.Select(ObjectId.Parse)),
				mongoUpdate.Set(x => x.DebitIntegration.LastTimeVerified, date));

			Task.Run
			(
				async delegate
				{
					await DeviceCache.RemoveMultipleDevices(devicesId);
				}
			).Wait();
		}

		/// <summary>
		/// Detaches a device from its alerts, replication record and groups, in that order.
		/// </summary>
		private void CleanUpDevices(string deviceId, string updateUserID, string updateUserName)
		{
			deviceAlertProxy.CleanDevice(deviceId);
			deviceReplicationProxy.Delete(deviceId);
			deviceGroupProxy.DeleteFromAnyGroup(deviceId, updateUserID, updateUserName);
		}

		/// <summary>
		/// The serial number must match exactly, and deleted devices are skipped.
		/// </summary>
		public Device GetBySerialNumber(string serialNumber)
		{
			return MongoFirstOrDefault(mongoFilter.And(mongoFilter.Eq(x => x.SerialNumber, serialNumber), mongoFilter.Ne(x => x.Status, EnumDeviceStatus.DELETED.ToInt())));
		}

		/// <summary>
		/// A null or empty list returns an empty result without querying. Distinct removes repeated
		/// serial numbers from the $in list.
		/// </summary>
		public List<Device> NewGetAllBySerialNumbers(List<string> serialNumbers)
		{
			if (serialNumbers == null || serialNumbers.Count == 0)
			{
				return new List<Device>();
			}
			return MongoList(mongoFilter.And(mongoFilter.In(x => x.SerialNumber, serialNumbers.Distinct()), mongoFilter.Ne(x => x.Status, EnumDeviceStatus.DELETED.ToInt())));
		}

		/// <summary>
		/// Regex.Escape makes the serial match as a literal substring, so "12.3" matches "A12.3B"
		/// but not "1243". The status is not checked, so deleted devices can be returned.
		/// </summary>
		public Device GetSerialNumberSimiliar(string serialNumber, EnumManufacturer manufacturer)
		{
			var filterRegexSerialNumber = new BsonRegularExpression(Regex.Escape(serialNumber));

			return MongoFirstOrDefault(mongoFilter.And(mongoFilter.Eq(x => x.Manufacturer, manufacturer.ToInt()), mongoFilter.Regex(x => x.SerialNumber, filterRegexSerialNumber)));
		}

		/// <summary>
		/// Seven-character plates get a hyphen after the third character, so "abc1d23" becomes
		/// "ABC-1D23". The second pattern strips it again, which lets both hyphenated and plain
		/// stored plates match. The patterns are unanchored, so a stored plate that contains the
		/// text also matches.
		/// </summary>
		public Device GetByPlate(string plate)
		{
			plate = Text.OnlyNumbersAnLetters(plate.ToUpper());

			if (plate.Length == 7)
				plate = plate.Insert(3, "-");

			return MongoFirstOrDefault(mongoFilter.And(
				mongoFilter.Or(
					mongoFilter.Regex(x => x.Plate, new BsonRegularExpression(new Regex(plate, RegexOptions.IgnoreCase))),
					mongoFilter.Regex(x => x.Plate, new BsonRegularExpression(new Regex(Text.OnlyNumbersAnLetters(plate), RegexOptions.IgnoreCase)))
				),
				mongoFilter.Ne(x => x.Status, EnumDeviceStatus.DELETED.ToInt())
			));
		}

		/// <summary>
		/// Unlike GetByPlate no hyphen is inserted, so both alternatives search the same normalized
		/// text, limited to the given owner.
		/// </summary>
		public Device GetByPlateAndUser(string plate, string userId)
		{
			plate = Text.OnlyNumbersAnLetters(plate.ToUpper());

			return MongoFirstOrDefault(mongoFilter.And(
				mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
				mongoFilter.Or(
					mongoFilter.Regex(x => x.Plate, new BsonRegularExpression(new Regex(plate, RegexOptions.IgnoreCase))),
					mongoFilter.Regex(x => x.Plate, new BsonRegularExpression(new Regex(Text.OnlyNumbersAnLetters(plate), RegexOptions.IgnoreCase)))
				),
				mongoFilter.Ne(x => x.Status, EnumDeviceStatus.DELETED.ToInt())
			));
		}

		/// <summary>
		/// Only an active device with exactly this chassi is returned.
		/// </summary>
		public Device GetByChassi(string chassi)
		{
			return MongoFirstOrDefault(mongoFilter.And(mongoFilter.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt()), mongoFilter.Eq(x => x.Chassi, chassi)));
		}

		public List<Device> Search(string query)
		{
			// As UserProxy.Search: the mapped text matches anywhere in name, plate, serial number
			// or chassi, ignoring case and accents. Deleted units are left out, as in the lookups above.
			var regex = new BsonRegularExpression(new Regex(Text.MapCharsForRegex(query), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant));

			return MongoList(mongoFilter.And(
				mongoFilter.Or(
					mongoFilter.Regex(x => x.Name, regex),
					mongoFilter.Regex(x => x.Plate, regex),
					mongoFilter.Regex(x => x.SerialNumber, regex),
					mongoFilter.Regex(x => x.Chassi, regex)),
				mongoFilter.Ne(x => x.Status, EnumDeviceStatus.DELETED.ToInt())));
		}

		/// <summary>
		/// Sorting descending on ShortId and taking the first document yields the largest ShortId
		/// stored.
		/// </summary>
		private uint GetLastShortId()
		{
			return MongoFirstOrDefault(mongoFilter.Empty, mongoSort.Descending(x => x.ShortId), false, true).ShortId;
		}

		/// <summary>
		/// Matches on the nested LogApp.AccessCode with no status filter, so a deleted device can
		/// also be returned.
		/// </summary>
		public Device GetLogApp(string accessCode)
		{
			return MongoFirstOrDefault(
				mongoFilter.Eq(x => x.LogApp.AccessCode, accessCode)
			);
		}

		/// <summary>
		/// A null or empty id, or the text of ObjectId.Empty, returns null without a query. Any
		/// other malformed id makes ObjectId.Parse throw.
		/// </summary>
		public Device Get(string deviceId)
		{
			if (String.IsNullOrEmpty(deviceId) || deviceId == ObjectId.Empty.ToString())
				return null;

			return MongoFirstOrDefault(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)));
		}
	}
}
