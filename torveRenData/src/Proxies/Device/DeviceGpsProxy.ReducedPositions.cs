/*
 * Adds read-only queries to the Mongo-backed proxy of DeviceGps position documents, each building
 * a filter and handing it to the base class helpers MongoSelect or MongoDistinct. The two reduced
 * methods match positions by device ids (and, in one case, driver ids) within an open time window.
 * They keep a long exclusion projection so fewer fields come back. GetLast fetches the positions
 * of one device before a given time, newest first, converts them into DeviceGpsData and hands them
 * back oldest first. GetListMemoryIndex collects the distinct MemoryIndex values of one device
 * within a closed time window. The methods share no state and can be called in any order.
 */
using _torveRen.Common;
using _torveRen.Common.Data;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System;
using System.Collections.Generic;
using System.Linq;
using Builders = MongoDB.Driver.Builders;

namespace _torveRen.Data.Proxies.Device
{
	public partial class DeviceGpsProxy: MongoBase<DeviceGps,MongoSecondary>, IDeviceGps
	{
		#region public methods

		/// <summary>
		/// Returns slimmed DeviceGps positions for the given devices whose CreationTime lies
		/// strictly inside the interval.
		/// </summary>
		public List<DeviceGps> GetAllReduced(List<string> devicesId, Interval interval)
		{
			var queryList = new List<IMongoQuery>();
			// Each id goes through ObjectId.Parse, so any string that is not a valid ObjectId
			// throws before the query runs. An empty devicesId yields an $in over an empty array,
			// which matches no document, so the result is empty.
			queryList.Add(Builders.Query.In(PropertyName<DeviceGps>(x => x.ID_Device), devicesId.Select(x => BsonValue.Create(ObjectId.Parse(x)))));
			// GT and LT are strict, so a position stamped exactly at interval.Start or
			// interval.End is left out, unlike GetListMemoryIndex, which includes both ends.
			queryList.Add(Builders.Query.GT(PropertyName<DeviceGps>(x => x.CreationTime), interval.Start));
			queryList.Add(Builders.Query.LT(PropertyName<DeviceGps>(x => x.CreationTime), interval.End));
			var query = Builders.Query.And(queryList);

			// Exclusion projection: the listed properties are not read from the database, and
			// every other field, such as ID_Device and CreationTime, still comes back. The same
			// list is repeated in GetAllReducedDriver, so a field added or removed here has to
			// change there too if both are to return the same shape.
			var fields = Builders.Fields
			    .Exclude(PropertyName<DeviceGps>(x => x.IsReconstruction))
			    .Exclude(PropertyName<DeviceGps>(x => x.IsEventOnly))
			    .Exclude(PropertyName<DeviceGps>(x => x.IsLoraMessage))
			    .Exclude(PropertyName<DeviceGps>(x => x.IsMobile))
			    .Exclude(PropertyName<DeviceGps>(x => x.MobileBatteryState))
			    .Exclude(PropertyName<DeviceGps>(x => x.MemoryIndex))
			    .Exclude(PropertyName<DeviceGps>(x => x.CellMcc))
			    .Exclude(PropertyName<DeviceGps>(x => x.CellMnc))
			    .Exclude(PropertyName<DeviceGps>(x => x.CellLac))
			    .Exclude(PropertyName<DeviceGps>(x => x.CellId))
			    .Exclude(PropertyName<DeviceGps>(x => x.Idling))
			    .Exclude(PropertyName<DeviceGps>(x => x.IsRunningOutsidePeriod))
			    .Exclude(PropertyName<DeviceGps>(x => x.CellProviceName))
			    .Exclude(PropertyName<DeviceGps>(x => x.EventType))
			    .Exclude(PropertyName<DeviceGps>(x => x.EventsType))
			    .Exclude(PropertyName<DeviceGps>(x => x.DeviceEventDetail))
			    .Exclude(PropertyName<DeviceGps>(x => x.EventsTypeList))
			    .Exclude(PropertyName<DeviceGps>(x => x.DeviceComm))
			    .Exclude(PropertyName<DeviceGps>(x => x.DeviceLinearInput))
			    .Exclude(PropertyName<DeviceGps>(x => x.DeviceOutput))
			    .Exclude(PropertyName<DeviceGps>(x => x.DeviceCan))
			    .Exclude(PropertyName<DeviceGps>(x => x.DeviceCanBus))
			    .Exclude(PropertyName<DeviceGps>(x => x.DeviceBelbeVikStatus))
			    .Exclude(PropertyName<DeviceGps>(x => x.DeviceMacroInput))
			    .Exclude(PropertyName<DeviceGps>(x => x.QuanetoMonitoring))
			    .Exclude(PropertyName<DeviceGps>(x => x.ID_Manufacturer))
			    .Exclude(PropertyName<DeviceGps>(x => x.LastRouteId))
			    .Exclude(PropertyName<DeviceGps>(x => x.LastEventId))
			    .Exclude(PropertyName<DeviceGps>(x => x.PositionNotValid))
			    .Exclude(PropertyName<DeviceGps>(x => x.DoNeedCheckEvent))
			    .Exclude(PropertyName<DeviceGps>(x => x.Altitude))
			    .Exclude(PropertyName<DeviceGps>(x => x.NorthAngle))
			    .Exclude(PropertyName<DeviceGps>(x => x.SpeedRatioOd))
			    .Exclude(PropertyName<DeviceGps>(x => x.CableStatus))
			    .Exclude(PropertyName<DeviceGps>(x => x.SatNum))
			    .Exclude(PropertyName<DeviceGps>(x => x.Type))
			    .Exclude(PropertyName<DeviceGps>(x => x.GprsQuality))
			    .Exclude(PropertyName<DeviceGps>(x => x.Hdop))
			    .Exclude(PropertyName<DeviceGps>(x => x.IsLastPosition))
			    .Exclude(PropertyName<DeviceGps>(x => x.IsWorking))
			    .Exclude(PropertyName<DeviceGps>(x => x.Observation))
			    .Exclude(PropertyName<DeviceGps>(x => x.TimeEventChecked))
			    .Exclude(PropertyName<DeviceGps>(x => x.TimeElapsedSoFar))
			    .Exclude(PropertyName<DeviceGps>(x => x.FormattedTimeElapsedSoFar))
			    .Exclude(PropertyName<DeviceGps>(x => x.SlowRunning));

			// ToList runs the query and materializes every match in memory; the query sets no
			// limit.
			return MongoSelect(query, fields).ToList();
		}

        /// <summary>
        /// Like GetAllReduced, but the device and driver filters are each optional, and positions
        /// can be matched by DriverId as well.
        /// </summary>
        public List<DeviceGps> GetAllReducedDriver(List<string> devicesId,List<string> driversId, Interval interval)
        {
            var queryList = new List<IMongoQuery>();

            // An empty devicesId adds no device filter, so all devices are searched, unlike
            // GetAllReduced, where an empty list matches nothing.
            if (devicesId.Count > 0)
            {
                queryList.Add(Builders.Query.In(PropertyName<DeviceGps>(x => x.ID_Device),
                    devicesId.Select(x => BsonValue.Create(ObjectId.Parse(x)))));
            }

            // When both lists are non-empty, the And requires a position to match a listed device
            // and a listed driver together. When both are empty, only the time window filters.
            if (driversId.Count > 0)
            {
                queryList.Add(Builders.Query.In(PropertyName<DeviceGps>(x => x.DriverId),
                    driversId.Select(x => BsonValue.Create(ObjectId.Parse(x)))));
            }
            
            // Same strict bounds as GetAllReduced, so positions stamped exactly at either end are
            // excluded.
            queryList.Add(Builders.Query.GT(PropertyName<DeviceGps>(x => x.CreationTime), interval.Start));
            queryList.Add(Builders.Query.LT(PropertyName<DeviceGps>(x => x.CreationTime), interval.End));
            var query = Builders.Query.And(queryList);

            var fields = Builders.Fields
                .Exclude(PropertyName<DeviceGps>(x => x.IsReconstruction))
                .Exclude(PropertyName<DeviceGps>(x => x.IsEventOnly))
                .Exclude(PropertyName<DeviceGps>(x => x.IsLoraMessage))
                .Exclude(PropertyName<DeviceGps>(x => x.IsMobile))
                .Exclude(PropertyName<DeviceGps>(x => x.MobileBatteryState))
                .Exclude(PropertyName<DeviceGps>(x => x.MemoryIndex))
                .Exclude(PropertyName<DeviceGps>(x => x.CellMcc))
                .Exclude(PropertyName<DeviceGps>(x => x.CellMnc))
                .Exclude(PropertyName<DeviceGps>(x => x.CellLac))
                .Exclude(PropertyName<DeviceGps>(x => x.CellId))
                .Exclude(PropertyName<DeviceGps>(x => x.Idling))
                .Exclude(PropertyName<DeviceGps>(x => x.IsRunningOutsidePeriod))
                .Exclude(PropertyName<DeviceGps>(x => x.CellProviceName))
                .Exclude(PropertyName<DeviceGps>(x => x.EventType))
                .Exclude(PropertyName<DeviceGps>(x => x.EventsType))
                .Exclude(PropertyName<DeviceGps>(x => x.DeviceEventDetail))
                .Exclude(PropertyName<DeviceGps>(x => x.EventsTypeList))
                .Exclude(PropertyName<DeviceGps>(x => x.DeviceComm))
                .Exclude(PropertyName<DeviceGps>(x => x.DeviceLinearInput))
                .Exclude(PropertyName<DeviceGps>(x => x.DeviceOutput))
                .Exclude(PropertyName<DeviceGps>(x => x.DeviceCan))
                .Exclude(PropertyName<DeviceGps>(x => x.DeviceCanBus))
                .Exclude(PropertyName<DeviceGps>(x => x.DeviceBelbeVikStatus))
                .Exclude(PropertyName<DeviceGps>(x => x.DeviceMacroInput))
                .Exclude(PropertyName<DeviceGps>(x => x.QuanetoMonitoring))
                .Exclude(PropertyName<DeviceGps>(x => x.ID_Manufacturer))
                .Exclude(PropertyName<DeviceGps>(x => x.LastRouteId))
                .Exclude(PropertyName<DeviceGps>(x => x.LastEventId))
                .Exclude(PropertyName<DeviceGps>(x => x.PositionNotValid))
                .Exclude(PropertyName<DeviceGps>(x => x.DoNeedCheckEvent))
                .Exclude(PropertyName<DeviceGps>(x => x.Altitude))
                .Exclude(PropertyName<DeviceGps>(x => x.NorthAngle))
                .Exclude(PropertyName<DeviceGps>(x => x.SpeedRatioOd))
                .Exclude(PropertyName<DeviceGps>(x => x.CableStatus))
                .Exclude(PropertyName<DeviceGps>(x => x.SatNum))
                .Exclude(PropertyName<DeviceGps>(x => x.Type))
                .Exclude(PropertyName<DeviceGps>(x => x.GprsQuality))
                .Exclude(PropertyName<DeviceGps>(x => x.Hdop))
                .Exclude(PropertyName<DeviceGps>(x => x.IsLastPosition))
                .Exclude(PropertyName<DeviceGps>(x => x.IsWorking))
                .Exclude(PropertyName<DeviceGps>(x => x.Observation))
                .Exclude(PropertyName<DeviceGps>(x => x.TimeEventChecked))
                .Exclude(PropertyName<DeviceGps>(x => x.TimeElapsedSoFar))
                .Exclude(PropertyName<DeviceGps>(x => x.FormattedTimeElapsedSoFar))
                .Exclude(PropertyName<DeviceGps>(x => x.SlowRunning));

            return MongoSelect(query, fields).ToList();
        }

        /// <summary>
        /// Returns the positions of one device stamped before dateTime, converted to DeviceGpsData,
        /// with numberOfItems handed to MongoSelect together with a newest-first sort.
        /// </summary>
        public List<DeviceGpsData> GetLast(string deviceId , DateTime dateTime, int numberOfItems)
		{
			var queryList = new List<IMongoQuery>();
			queryList.Add(Builders.Query.EQ(PropertyName<DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId)));
			// Strictly before dateTime, so a position stamped at exactly that instant is not
			// returned.
			queryList.Add(Builders.Query.LT(PropertyName<DeviceGps>(x => x.CreationTime), dateTime));
			var query = Builders.Query.And(queryList);

			// The conversion flattens nested parts with defaults when a part is null. Missing
			// DeviceComm gives TransmissionReason 0 and an empty IButton. Missing DeviceOutput or
			// DeviceInput gives NONE for Blocker, Buzzer and Ignition, and false for Edn2 to Edn4,
			// which are true only when the stored value equals ON. Idling is true if DeviceEvent
			// reports IdlingTimeExceed, otherwise it falls back to DeviceComm.IsIdling, then
			// false.
			var result= MongoSelect(query,Builders.SortBy.Descending(PropertyName<DeviceGps>(x => x.CreationTime)), numberOfItems)
				.Select(x => new DeviceGpsData()
				{
					ID = x.ID.ToString(),
					TransmissionReason = x.DeviceComm?.TransmissionReason ?? 0,
					ID_Device = x.ID_Device.ToString(),
					Blocker = x.DeviceOutput?.Blocker ?? (int)EnumEventType.NONE,
					Buzzer = x.DeviceOutput?.Buzzer ?? (int)EnumEventType.NONE,
					MemoryIndex = x.MemoryIndex ?? 0,
					Speed = x.Speed,
					EventsType = x.EventsType,
					SpeedExceed = x.DeviceEvent != null && x.DeviceEvent.SpeedExceed,
					NormalSpeedReturn = x.DeviceEvent != null && x.DeviceEvent.NormalSpeedReturn,
					Idling = (x.DeviceEvent != null && x.DeviceEvent.IdlingTimeExceed) ? true : x.DeviceComm?.IsIdling ?? false,
					SpeedRpmExceed = x.DeviceEvent != null && x.DeviceEvent.SpeedRpmExceed,
					RpmMovingExceed = x.DeviceEvent != null && x.DeviceEvent.RpmMovingExceed,
					RpmStoppedExceed = x.DeviceEvent != null && x.DeviceEvent.RpmStoppedExceed,
					AccelerationExceed = x.DeviceEvent != null && x.DeviceEvent.AccelerationExceed,
					DecelerationExceed = x.DeviceEvent != null && x.DeviceEvent.DecelerationExceed,
					IsOnline = x.DeviceEvent?.IsGprsConnectionValid ?? false,
					IsMobile = x.IsMobile,
					IsMoving = x.IsMoving,
					IsOperating = x.IsWorking ?? false,
					Rpm = x.DeviceLinearInput?.Rpm ?? 0,
					Edn2 = (x.DeviceInput != null ? x.DeviceInput.Edn2 : (int)EnumEventType.NONE) == (int)EnumEventType.ON,
					Edn3 = (x.DeviceInput != null ? x.DeviceInput.Edn3 : (int)EnumEventType.NONE) == (int)EnumEventType.ON,
					Edn4 = (x.DeviceInput != null ? x.DeviceInput.Edn4 : (int)EnumEventType.NONE) == (int)EnumEventType.ON,
					PowerSupply = x.DeviceLinearInput?.PowerSupply ?? 0,
					IButton = x.DeviceComm != null ? x.DeviceComm.IButton : string.Empty,
					DriverId = x.DriverId.ToString(),
					TrueDriver = x.TrueDriver,
					Odometer = x.DeviceLinearInput?.Odometer ?? 0,
					CreationTime = x.CreationTime,
					Ignition = x.DeviceInput?.Ignition ?? (int)EnumEventType.NONE,
					Latitude = x.Latitude,
					Longitude = x.Longitude,
					Altitude = x.Altitude,
					NorthAngle = x.NorthAngle,
					Location = x.Location,
					DevicePointOfInterest = x.PointOfInterest,
					DeviceGeoFence = x.GeoFence,
					DeviceComm = x.DeviceComm,
					DeviceCanBus = x.DeviceCanBus,
					Macro = x.DeviceMacroInput,
					EngineRunning = x.EngineRunning,
					IsReconstruction = x.IsReconstruction,
					IsLoraMessage = x.IsLoraMessage,
					IsRunningOutsidePeriod = x.IsRunningOutsidePeriod,
					CellMcc = x.CellMcc,
					CellMnc = x.CellMnc,
				}).OrderBy(x=>x.CreationTime).ToList();

			// The final OrderBy reverses the descending fetch. For example, positions at 10:00,
			// 10:05 and 10:10 before a dateTime of 10:20 arrive as 10:10, 10:05, 10:00 and are
			// returned as 10:00, 10:05, 10:10.
			return result;
		}

		/// <summary>
		/// Returns each MemoryIndex value stored for one device within the interval, including both
		/// ends.
		/// </summary>
		public List<long> GetListMemoryIndex(string deviceId, Interval interval)
		{
			// Built as a raw QueryDocument with literal field names rather than PropertyName, so
			// renaming a mapped property will not update these strings. $gte and $lte make both
			// interval bounds inclusive.
			var query = new QueryDocument { { "ID_Device", new BsonDocument { { "$eq", ObjectId.Parse(deviceId) } } }, { "CreationTime", new BsonDocument { { "$gte", interval.Start }, { "$lte", interval.End } } } };
			// Distinct returns each MemoryIndex value once, however many positions share it.
			var mongoResult = MongoDistinct(query, "MemoryIndex");
			// The distinct values are written to JSON and read back through BsonSerializer to get
			// a typed List<long>. Each value must therefore be deserializable as a long, or this
			// call throws.
			return BsonSerializer.Deserialize<List<long>>(mongoResult.ToJson()).ToList();
		}
		#endregion
	}
}
