/*
 * Keeps one diagnostics document per device in a MongoDB collection and looks it up by DeviceId.
 * Update validates its input and then upserts by DeviceId. On insert it sets Id and DeviceId, and
 * on every call it applies the field-by-field update built by BuildUpdateDefinition. That builder
 * relies on the AddSetIfHasValue overloads to skip missing values, so a partial report leaves
 * earlier stored values in place. The delete and get methods parse string ids into ObjectId first
 * and throw ArgumentException on a bad format before any query runs.
 */
using System;
using System.Collections.Generic;
using _torveRen.Common.Domain;
using _torveRen.Data.Proxies;
using _torveRen.Data.Framework.Context;
using MongoDB.Driver;
using MongoDB.Bson;
using _torveRen.Common;
using System.Linq;


namespace _torveRen.Data.Proxies.General
{
	public sealed class DeviceAndTcuDiagnosticsProxy : MongoBaseNew<DeviceAndTcuDiagnostics>, IDeviceAndTcuDiagnostics
	{
		public DeviceAndTcuDiagnosticsProxy() : base()
		{
			// The unique index allows at most one document per DeviceId, which is what lets Update
			// treat the DeviceId filter as identifying a single record.
			MongoIndex(mongoIndexKeys.Ascending(x => x.DeviceId),
				new CreateIndexOptions { Unique = true, Name = "DeviceAndTcuDiagnostics_DeviceId" });
		}

		public void Update(DeviceAndTcuDiagnostics data)
		{
			if (data == null)
			{
				throw new ArgumentNullException(nameof(data));
			}

			// An empty ObjectId would become both the filter key and, on insert, the stored
			// DeviceId, so it is rejected up front.
			if (data.DeviceId == ObjectId.Empty)
			{
				throw new ArgumentException("DeviceId inválido.", nameof(data));
			}

			// Processing is required because BuildUpdateDefinition reads its three fields without
			// a null check.
			if (data.Processing == null)
			{
				throw new ArgumentException("Processing inválido.", nameof(data));
			}

			var filter = mongoFilter.Eq(x => x.DeviceId, data.DeviceId);

			// SetOnInsert applies only when the upsert creates a document. For example, the first
			// Update for a device inserts it with a freshly generated Id. A second Update for the
			// same device matches that document, keeps its Id and DeviceId, and only applies the
			// field sets.
			var update = mongoUpdate.Combine(
				mongoUpdate.SetOnInsert(x => x.Id, ObjectId.GenerateNewId()),
				mongoUpdate.SetOnInsert(x => x.DeviceId, data.DeviceId),
				BuildUpdateDefinition(data));

			// With IsUpsert, a DeviceId that matches nothing creates a new document instead of
			// doing nothing.
			MongoUpdateOne(filter, update, new UpdateOptions { IsUpsert = true });
		}

		public void DeleteAll()
		{
			// The empty filter matches every document, so this clears the whole collection.
			MongoDelete(mongoFilter.Empty);
		}

		public void DeleteByDevice(string deviceId)
		{
			// TryParse accepts only a well-formed ObjectId string; anything else, including null,
			// ends in ArgumentException before the database is touched.
			if (!ObjectId.TryParse(deviceId, out ObjectId objectId))
			{
				throw new ArgumentException("Invalid ObjectId format", nameof(deviceId));
			}

			var filter = mongoFilter.Eq(x => x.DeviceId, objectId);
			MongoDelete(filter);
		}

		public void DeleteByDevice(List<string> deviceIds)
		{
			if (deviceIds == null)
			{
				throw new ArgumentNullException(nameof(deviceIds));
			}

			// All ids are parsed before any delete, so a single malformed entry aborts the whole
			// batch with nothing removed.
			var objectIds = new List<ObjectId>(deviceIds.Count);
			for (int i = 0; i < deviceIds.Count; i++)
			{
				if (!ObjectId.TryParse(deviceIds[i], out ObjectId objectId))
				{
					throw new ArgumentException($"Invalid ObjectId format: {deviceIds[i]}", nameof(deviceIds));
				}

				objectIds.Add(objectId);
			}

			// An empty input list returns here without a database call.
			if (objectIds.Count == 0)
			{
				return;
			}

			var filter = mongoFilter.In(x => x.DeviceId, objectIds);
			MongoDelete(filter);
		}

		public void DeleteById(string id)
		{
			if (!ObjectId.TryParse(id, out ObjectId objectId))
			{
				throw new ArgumentException("Invalid ObjectId format", nameof(id));
			}

			// This filters on the document Id, not on DeviceId, unlike DeleteByDevice.
			var filter = mongoFilter.Eq(x => x.Id, objectId);
			MongoDelete(filter);
		}

		public DeviceAndTcuDiagnostics GetById(string id)
		{
			if (!ObjectId.TryParse(id, out ObjectId objectId))
			{
				throw new ArgumentException("Invalid ObjectId format", nameof(id));
			}

			var filter = mongoFilter.Eq(x => x.Id, objectId);
			return MongoFirstOrDefault(filter);
		}

		public DeviceAndTcuDiagnostics GetByDevice(string deviceId)
		{
			if (!ObjectId.TryParse(deviceId, out ObjectId objectId))
			{
				throw new ArgumentException("Invalid ObjectId format", nameof(deviceId));
			}

			var filter = mongoFilter.Eq(x => x.DeviceId, objectId);
			return MongoFirstOrDefault(filter);
		}

		private UpdateDefinition<DeviceAndTcuDiagnostics> BuildUpdateDefinition(DeviceAndTcuDiagnostics data)
		{
			// CompanyId and ID_User are always written, even when they hold default or null
			// values, so they overwrite whatever is stored.
			var updates = new List<UpdateDefinition<DeviceAndTcuDiagnostics>>
			{
				mongoUpdate.Set(x => x.CompanyId, data.CompanyId),
				mongoUpdate.Set(x => x.ID_User, data.ID_User),
			};

			// Blank or whitespace strings are skipped rather than written, so Update can never
			// clear MachineName, TcuSerialNumber or CompanyName once they are set.
			if (!string.IsNullOrWhiteSpace(data.MachineName))
			{
				updates.Add(mongoUpdate.Set(x => x.MachineName, data.MachineName));
			}

			if (!string.IsNullOrWhiteSpace(data.TcuSerialNumber))
			{
				updates.Add(mongoUpdate.Set(x => x.TcuSerialNumber, data.TcuSerialNumber));
			}

			if (!string.IsNullOrWhiteSpace(data.CompanyName))
			{
				updates.Add(mongoUpdate.Set(x => x.CompanyName, data.CompanyName));
			}

			// The three Processing fields are written on every call, whatever their values.
			updates.Add(mongoUpdate.Set(x => x.Processing.LastProcessedWindowStartUtc, data.Processing.LastProcessedWindowStartUtc));
			updates.Add(mongoUpdate.Set(x => x.Processing.LastProcessedWindowEndUtc, data.Processing.LastProcessedWindowEndUtc));
			updates.Add(mongoUpdate.Set(x => x.Processing.LastProcessedAtUtc, data.Processing.LastProcessedAtUtc));

			// Each optional group is added only when its parent objects are non-null, and each
			// value inside it only when it has a value. For example, if Can.Timestamps carries
			// only LastBusOneActiveTrueUtc, only that path is set and the other stored Can
			// timestamps stay unchanged.
			if (data.Usb?.Timestamps != null)
			{
				AddSetIfHasValue(updates, x => x.Usb.Timestamps.LastConnectedTrueUtc, data.Usb.Timestamps.LastConnectedTrueUtc);
			}

			if (data.Can?.Timestamps != null)
			{
				AddSetIfHasValue(updates, x => x.Can.Timestamps.LastBusOneActiveTrueUtc, data.Can.Timestamps.LastBusOneActiveTrueUtc);
				AddSetIfHasValue(updates, x => x.Can.Timestamps.LastBusTwoActiveTrueUtc, data.Can.Timestamps.LastBusTwoActiveTrueUtc);
				AddSetIfHasValue(updates, x => x.Can.Timestamps.LastCoordinatesTrueUtc, data.Can.Timestamps.LastCoordinatesTrueUtc);
			}

			if (data.Can?.Percentages != null)
			{
				AddSetIfHasValue(updates, x => x.Can.Percentages.BusOneActiveWhileEngineOn, data.Can.Percentages.BusOneActiveWhileEngineOn);
				AddSetIfHasValue(updates, x => x.Can.Percentages.BusTwoActiveWhileEngineOn, data.Can.Percentages.BusTwoActiveWhileEngineOn);
			}

			if (data.Packets?.Timestamps != null)
			{
				AddSetIfHasValue(updates, x => x.Packets.Timestamps.LastNotationPackTrueUtc, data.Packets.Timestamps.LastNotationPackTrueUtc);
				AddSetIfHasValue(updates, x => x.Packets.Timestamps.LastEmbeddedWeatherStationTrueUtc, data.Packets.Timestamps.LastEmbeddedWeatherStationTrueUtc);
			}

			if (data.PowerSupply?.Timestamps != null)
			{
				AddSetIfHasValue(updates, x => x.PowerSupply.Timestamps.LastPowerLineDownTrueUtc, data.PowerSupply.Timestamps.LastPowerLineDownTrueUtc);
			}

			if (data.PowerSupply?.InputVoltage?.Mins != null)
			{
				// Voltage?.Value yields null when Voltage itself is null, so that field is then
				// skipped, just as an unset value would be.
				AddSetIfHasValue(updates, x => x.PowerSupply.InputVoltage.Mins.Voltage.Value, data.PowerSupply.InputVoltage.Mins.Voltage?.Value);
				AddSetIfHasValue(updates, x => x.PowerSupply.InputVoltage.Mins.Voltage.UtcDateTime, data.PowerSupply.InputVoltage.Mins.Voltage?.UtcDateTime);
			}

			if (data.PowerSupply?.InputVoltage?.Averages != null)
			{
				AddSetIfHasValue(updates, x => x.PowerSupply.InputVoltage.Averages.Voltage, data.PowerSupply.InputVoltage.Averages.Voltage);
			}

			if (data.Operation?.Timestamps != null)
			{
				AddSetIfHasValue(updates, x => x.Operation.Timestamps.LastEngineTrueUtc, data.Operation.Timestamps.LastEngineTrueUtc);
				AddSetIfHasValue(updates, x => x.Operation.Timestamps.LastWorkingTrueUtc, data.Operation.Timestamps.LastWorkingTrueUtc);
				AddSetIfHasValue(updates, x => x.Operation.Timestamps.LastManeuveringTrueUtc, data.Operation.Timestamps.LastManeuveringTrueUtc);
				AddSetIfHasValue(updates, x => x.Operation.Timestamps.LastMovingTrueUtc, data.Operation.Timestamps.LastMovingTrueUtc);
				AddSetIfHasValue(updates, x => x.Operation.Timestamps.LastDislocatingTrueUtc, data.Operation.Timestamps.LastDislocatingTrueUtc);
				AddSetIfHasValue(updates, x => x.Operation.Timestamps.LastIdlingTrueUtc, data.Operation.Timestamps.LastIdlingTrueUtc);
			}

			if (data.Gnss?.Timestamps != null)
			{
				AddSetIfHasValue(updates, x => x.Gnss.Timestamps.LastSignalBadTrueUtc, data.Gnss.Timestamps.LastSignalBadTrueUtc);
			}

			if (data.Gnss?.Percentages != null)
			{
				AddSetIfHasValue(updates, x => x.Gnss.Percentages.SignalBad, data.Gnss.Percentages.SignalBad);
			}

			if (data.Network?.Percentages != null)
			{
				AddSetIfHasValue(updates, x => x.Network.Percentages.Online, data.Network.Percentages.Online);
				AddSetIfHasValue(updates, x => x.Network.Percentages.SourceWifi, data.Network.Percentages.SourceWifi);
				AddSetIfHasValue(updates, x => x.Network.Percentages.SourceMobile, data.Network.Percentages.SourceMobile);
			}

			if (data.Gsm?.Averages != null)
			{
				AddSetIfHasValue(updates, x => x.Gsm.Averages.Rssi, data.Gsm.Averages.Rssi);
			}

			if (data.TcuBattery?.Mins != null)
			{
				AddSetIfHasValue(updates, x => x.TcuBattery.Mins.Voltage.Value, data.TcuBattery.Mins.Voltage?.Value);
				AddSetIfHasValue(updates, x => x.TcuBattery.Mins.Voltage.UtcDateTime, data.TcuBattery.Mins.Voltage?.UtcDateTime);
			}

			// All collected sets are merged into one update definition, which Update applies
			// together with its SetOnInsert parts in a single operation.
			return mongoUpdate.Combine(updates);
		}

		/// <summary>
		/// This overload handles nullable value types: it adds a Set only when value.HasValue, so a
		/// null means "leave as stored" rather than "store null".
		/// </summary>
		private void AddSetIfHasValue<TValue>(List<UpdateDefinition<DeviceAndTcuDiagnostics>> updates, System.Linq.Expressions.Expression<Func<DeviceAndTcuDiagnostics, TValue?>> field, TValue? value) where TValue : struct
		{
			if (value.HasValue)
			{
				updates.Add(mongoUpdate.Set(field, value));
			}
		}

		/// <summary>
		/// This overload is the string counterpart: null, empty or whitespace values add nothing,
		/// which matches the inline string checks in BuildUpdateDefinition.
		/// </summary>
		private void AddSetIfHasValue(List<UpdateDefinition<DeviceAndTcuDiagnostics>> updates, System.Linq.Expressions.Expression<Func<DeviceAndTcuDiagnostics, string>> field, string value)
		{
			if (!string.IsNullOrWhiteSpace(value))
			{
				updates.Add(mongoUpdate.Set(field, value));
			}
		}
	}
}
