/*
 * Reads device GPS records from MongoDB with the legacy Query, Fields and SortBy builders and the
 * base-class helpers MongoSelect and MongoSingle. Most reads filter on a device or driver ObjectId
 * plus a CreationTime window, then flatten each document into a data object sorted by
 * CreationTime. GetMetricsCustomizedPeriod runs the single-device GetAll for every device in
 * parallel and passes each device's records, its own event logs and the shared command list to
 * MaterializeByPeriod. The only state shared between threads is the ConcurrentBag that collects
 * those results. Two lookups return one record matched by MongoSingle after a given time, with a
 * fixed set of fields left out of the projection.
 */
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using _torveRen.Common.Data.Device;
using System.Threading.Tasks;
using _torveRen.Common.Domain;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceGpsProxy:MongoBase<_torveRen.Common.Domain.DeviceGps, MongoSecondary>, IDeviceGps
    {
        /// <summary>
        /// Each device adds exactly one grouped entry, so the returned list has one item per input
        /// device. An exception inside any iteration surfaces from Parallel.ForEach as an
        /// AggregateException.
        /// </summary>
        public List<DeviceMetricGroupedByWeek> GetMetricsCustomizedPeriod(List<_torveRen.Common.Domain.Device> devices, List<DeviceEventLog> events, List<DeviceCommand> commands, Interval interval, Period period)
        {
            var result = new ConcurrentBag<DeviceMetricGroupedByWeek>();
            // At most 200 iterations run at once, and each one issues its own database query
            // through GetAll. Lowering this value reduces the number of concurrent queries against
            // the collection.
            Parallel.ForEach(devices, new ParallelOptions
            {
                MaxDegreeOfParallelism = 200
            }, device => {
                // The bag holds a single list, so SelectMany yields exactly that device's records.
                // OrderBy then keeps them in CreationTime order.
                var alldevice = new ConcurrentBag<List<DeviceGpsData>> { GetAll(device.ID_String, device.CanEnabled, interval) };
                var dataList = alldevice.SelectMany(x => x.ToList()).OrderBy(x => x.CreationTime);

                List<DeviceGpsData> deviceEvents = dataList.Select(x => x).ToList();
                // Event logs are matched on device.ID, whereas the GPS query uses
                // device.ID_String. The commands list is passed to every device unfiltered.
                var eventlog = events.Where(x => x.DeviceId == device.ID).ToList();
                result.Add(deviceEvents.MaterializeByPeriod(device, eventlog, commands, period, interval));
            });

            // A ConcurrentBag has no defined order, so sorting by DeviceName is what makes the
            // output order repeatable between calls.
            return result.OrderBy(x => x.DeviceName).ToList();
        }


        /// <summary>
        /// Matches records for the device with ignition ON, CreationTime at or after the given
        /// time, and Speed strictly below maxSpeed. For example, with maxSpeed 80 a speed of 79
        /// matches but 80 does not. ObjectId.Parse throws a FormatException when deviceId is not a
        /// valid ObjectId string.
        /// </summary>
        public _torveRen.Common.Domain.DeviceGps GetFirstEventWithNormalSpeed(string deviceId, int maxSpeed, DateTime after)
        {
            var deviceIdQuery = new IMongoQuery[]
            {
                Query.EQ(PropertyName<_torveRen.Common.Domain.DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                Query.EQ(PropertyName<_torveRen.Common.Domain.DeviceGps>(x => x.DeviceInput.Ignition), EnumEventType.ON.ToInt()),
                Query.GTE(PropertyName<_torveRen.Common.Domain.DeviceGps>(x => x.CreationTime), BsonValue.Create(after)),
                Query.LT(PropertyName<_torveRen.Common.Domain.DeviceGps>(x => x.Speed), maxSpeed)
            };

            // These fields are excluded from the projection, so on the returned object they keep
            // their default values. The same list appears in GetFirstEventAfterIdlingTime, so
            // changing one list does not change the other.
            var fields = new[]
            {
                PropertyName<_torveRen.Common.Domain.DeviceGps>(x=>x.Altitude),
                PropertyName<_torveRen.Common.Domain.DeviceGps>(x=>x.CableStatus),
                PropertyName<_torveRen.Common.Domain.DeviceGps>(x=>x.ID_Manufacturer),
                PropertyName<_torveRen.Common.Domain.DeviceGps>(x=>x.PositionNotValid),
                PropertyName<_torveRen.Common.Domain.DeviceGps>(x=>x.IsEventOnly),
                PropertyName<_torveRen.Common.Domain.DeviceGps>(x=>x.LastEventId),
                PropertyName<_torveRen.Common.Domain.DeviceGps>(x=>x.LastRouteId),
                PropertyName<_torveRen.Common.Domain.DeviceGps>(x=>x.SatNum),
                PropertyName<_torveRen.Common.Domain.DeviceGps>(x=>x.Type),
                PropertyName<_torveRen.Common.Domain.DeviceGps>(x=>x.GprsQuality),
                PropertyName<_torveRen.Common.Domain.DeviceGps>(x=>x.Hdop),
                PropertyName<_torveRen.Common.Domain.DeviceGps>(x=>x.IsLastPosition),
                PropertyName<_torveRen.Common.Domain.DeviceGps>(x=>x.SpeedRatioOd)
            };

            // Query.And requires all four conditions to hold. The record returned is whichever one
            // MongoSingle yields for that filter.
            return MongoSingle(Query.And(deviceIdQuery), Fields.Exclude(fields));
        }

        /// <summary>
        /// Requires ignition ON and CreationTime at or after the given time. Inside that window, a
        /// record matches if Speed is above zero, EngineRunning is false, or the ignition branch of
        /// the Or holds.
        /// </summary>
        public _torveRen.Common.Domain.DeviceGps GetFirstEventAfterIdlingTime(string deviceId, DateTime after)
        {
            var deviceIdQuery = new IMongoQuery[]
            {
                Query.EQ(PropertyName<_torveRen.Common.Domain.DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                Query.EQ(PropertyName<_torveRen.Common.Domain.DeviceGps>(x => x.DeviceInput.Ignition), EnumEventType.ON.ToInt()),
                Query.GTE(PropertyName<_torveRen.Common.Domain.DeviceGps>(x => x.CreationTime), BsonValue.Create(after)),
                Query.Or(
                    Query.GT(PropertyName<_torveRen.Common.Domain.DeviceGps>(x => x.Speed), 0),
                    Query.EQ(PropertyName<_torveRen.Common.Domain.DeviceGps>(x => x.DeviceInput.Ignition), EnumEventType.OFF.ToInt()),
                    Query.EQ(PropertyName<_torveRen.Common.Domain.DeviceGps>(x => x.EngineRunning), false)
                )
            };

            var fields = new[]
            {
                PropertyName<_torveRen.Common.Domain.DeviceGps>(x=>x.Altitude),
                PropertyName<_torveRen.Common.Domain.DeviceGps>(x=>x.CableStatus),
                PropertyName<_torveRen.Common.Domain.DeviceGps>(x=>x.ID_Manufacturer),
                PropertyName<_torveRen.Common.Domain.DeviceGps>(x=>x.PositionNotValid),
                PropertyName<_torveRen.Common.Domain.DeviceGps>(x=>x.IsEventOnly),
                PropertyName<_torveRen.Common.Domain.DeviceGps>(x=>x.LastEventId),
                PropertyName<_torveRen.Common.Domain.DeviceGps>(x=>x.LastRouteId),
                PropertyName<_torveRen.Common.Domain.DeviceGps>(x=>x.SatNum),
                PropertyName<_torveRen.Common.Domain.DeviceGps>(x=>x.Type),
                PropertyName<_torveRen.Common.Domain.DeviceGps>(x=>x.GprsQuality),
                PropertyName<_torveRen.Common.Domain.DeviceGps>(x=>x.Hdop),
                PropertyName<_torveRen.Common.Domain.DeviceGps>(x=>x.IsLastPosition),
                PropertyName<_torveRen.Common.Domain.DeviceGps>(x=>x.SpeedRatioOd)
            };

            // The same field exclusions as the normal-speed lookup apply here, so callers must not
            // rely on Altitude, SatNum, Hdop and the other listed fields.
            return MongoSingle(Query.And(deviceIdQuery), Fields.Exclude(fields));
        }

        /// <summary>
        /// Filters on DriverId rather than on the device, with both ends of the window inclusive.
        /// Records from several devices can therefore appear in the result, and each keeps its own
        /// DeviceId.
        /// </summary>
        public List<DeviceGpsSimpleData> GetAllByDriverSimple(string driverId, Interval interval)
        {
            var query = new IMongoQuery[]
            {
                Query.EQ(PropertyName<Common.Domain.DeviceGps>(x => x.DriverId), ObjectId.Parse(driverId)),
                Query.GTE(PropertyName<Common.Domain.DeviceGps>(x => x.CreationTime), interval.Start),
                Query.LTE(PropertyName<Common.Domain.DeviceGps>(x => x.CreationTime), interval.End)
            };

            // Dropping these fields reduces the size of each document read. Any of them added to
            // the mapping below would come back with its default value.
            var fieldsToExclude = new string[]
            {
                PropertyName<Common.Domain.DeviceGps>(x => x.Altitude),
                PropertyName<Common.Domain.DeviceGps>(x => x.CableStatus),
                PropertyName<Common.Domain.DeviceGps>(x => x.DeviceEvent),
                PropertyName<Common.Domain.DeviceGps>(x => x.DeviceOutput),
                PropertyName<Common.Domain.DeviceGps>(x => x.ID_Manufacturer),
                PropertyName<Common.Domain.DeviceGps>(x => x.IsEventOnly),
                PropertyName<Common.Domain.DeviceGps>(x => x.LastEventId),
                PropertyName<Common.Domain.DeviceGps>(x => x.LastRouteId),
                PropertyName<Common.Domain.DeviceGps>(x => x.NorthAngle),
                PropertyName<Common.Domain.DeviceGps>(x => x.SatNum),
                PropertyName<Common.Domain.DeviceGps>(x => x.SpeedRatioOd)
            };
            // Mapping and sorting happen in memory after the query returns, so the whole matching
            // set is loaded before CreationTime ordering is applied.
            List<DeviceGpsSimpleData> result = MongoSelect(Query.And(query), Fields.Exclude(fieldsToExclude))
                .Select(x =>
                {
                    // Missing sub-documents fall back to defaults: TrCode and Rpm become 0 and
                    // Ignition becomes OFF. For Edn2 and Edn3, a null DeviceInput makes the lifted
                    // comparison false, so the flag reads as not ON.
                    return new DeviceGpsSimpleData
                    {
                        TrCode = x.DeviceComm?.TransmissionReason ?? 0,
                        Speed = x.Speed,
                        Rpm = x.DeviceLinearInput?.Rpm ?? 0,
                        Edn2 = x.DeviceInput?.Edn2 == EnumEventType.ON.ToInt(),
                        Edn3 = x.DeviceInput?.Edn3 == EnumEventType.ON.ToInt(),

                        CreationTime = x.CreationTime,
                        Ignition = x.DeviceInput?.Ignition ?? EnumEventType.OFF.ToInt(),
                        Latitude = x.Latitude,
                        Longitude = x.Longitude,
                        Location = x.Location,
                        DevicePointOfInterest = x.PointOfInterest,

                        Id = x.ID.ToString(),
                        DeviceId = x.ID_Device.ToString()
                    };
                })
                .OrderBy(x => x.CreationTime)
                .ToList();
            return result;
        }



        /// <summary>
        /// Loads every field of the device's records in the inclusive CreationTime window. hasCan
        /// chooses the CAN bus sub-document over the linear input as the source of Rpm and
        /// Odometer.
        /// </summary>
        public List<DeviceGpsData> GetAll(string deviceId, bool hasCan, Interval interval)
        {
            var query = new IMongoQuery[]
            {
                Query.EQ(PropertyName<Common.Domain.DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                Query.GTE(PropertyName<Common.Domain.DeviceGps>(x => x.CreationTime), interval.Start),
                Query.LTE(PropertyName<Common.Domain.DeviceGps>(x => x.CreationTime), interval.End)
            };

            List<DeviceGpsData> result;
            // ToList materializes the cursor before projection, so every document is in memory
            // while it is mapped.
            result = MongoSelect(Query.And(query))
                .ToList()
                .Select(x =>
                {
                    // Several flags merge two sources. SpeedExceed is true if either the device
                    // flag or the system flag is set, and Idling is true if the idling-time event
                    // or the comm idling flag is set. Because ?? binds tighter than ?:, when
                    // hasCan is true and DeviceCanBus is null, Rpm and Odometer become 0 even if
                    // the linear input carries a value.
                    return new DeviceGpsData
                    {
                        ID = x.ID.ToString(),
                        IsReconstruction = x.IsReconstruction,
                        IsLoraMessage = x.IsLoraMessage,
                        TransmissionReason = x.DeviceComm?.TransmissionReason ?? 0,
                        ID_Device = x.ID_Device.ToString(),
                        Blocker = x.DeviceOutput?.Blocker ?? EnumEventType.OFF.ToInt(),
                        Buzzer = x.DeviceOutput?.Buzzer ?? EnumEventType.OFF.ToInt(),
                        MemoryIndex = x.MemoryIndex ?? 0,
                        Speed = x.Speed,
                        EventsType = x.EventsType,
                        SpeedExceed = x.DeviceEvent?.SpeedExceed == true ||  (x.DeviceEvent?.SpeedExceedBySystem == true),
                        NormalSpeedReturn = x.DeviceEvent?.NormalSpeedReturn == true,
                        SpeedRpmExceed = x.DeviceEvent?.SpeedRpmExceed == true,
                        RpmMovingExceed = x.DeviceEvent?.RpmMovingExceed == true,
                        RpmStoppedExceed = x.DeviceEvent?.RpmStoppedExceed == true,
                        AccelerationExceed = x.DeviceEvent?.AccelerationExceed == true,
                        DecelerationExceed = x.DeviceEvent?.DecelerationExceed == true,
                        IsOnline = x.DeviceEvent?.IsGprsConnectionValid ?? false,
                        Idling = x.DeviceEvent?.IdlingTimeExceed == true || x.DeviceComm?.IsIdling == true,
                        IsMobile = x.IsMobile,
                        IsMoving = x.IsMoving,
                        IsOperating = x.IsWorking == true,
                        Rpm = hasCan ? x.DeviceCanBus?.Rpm ?? 0 : x.DeviceLinearInput?.Rpm ?? 0,
                        Edn2 = x.DeviceInput?.Edn2 == EnumEventType.ON.ToInt(),
                        Edn3 = x.DeviceInput?.Edn3 == EnumEventType.ON.ToInt(),
                        Edn4 = x.DeviceInput?.Edn4 == EnumEventType.ON.ToInt(),
                        PowerSupply = x.DeviceLinearInput?.PowerSupply ?? 0,
                        IButton = x.DeviceComm != null ? x.DeviceComm.IButton : string.Empty,
                        DriverId = x.DriverId.ToString(),
                        TrueDriver = x.TrueDriver,
                        Odometer = hasCan ? x.DeviceCanBus?.Odometer ?? 0 : x.DeviceLinearInput?.Odometer ?? 0,
                        CreationTime = x.CreationTime,
                        Ignition = x.DeviceInput?.Ignition ?? EnumEventType.OFF.ToInt(),
                        Latitude = x.Latitude,
                        Longitude = x.Longitude,
                        Altitude = x.Altitude,
                        NorthAngle = x.NorthAngle,
                        Location = x.Location,
                        DevicePointOfInterest = x.PointOfInterest,
                        DeviceGeoFence = x.GeoFence,
                        DeviceComm = x.DeviceComm,
                        DeviceLinearInput = x.DeviceLinearInput,
                        DeviceCanBus = x.DeviceCanBus,
                        Macro = x.DeviceMacroInput,
                        EngineRunning = x.EngineRunning,
                        IsRunningOutsidePeriod = x.IsRunningOutsidePeriod,
                        CellMcc = x.CellMcc,
                        CellMnc = x.CellMnc,
                    };
                })
                .OrderBy(x => x.CreationTime)
                .ToList();


            return result;
        }

        /// <summary>
        /// Returns the raw documents for the inclusive window without projection or mapping. The
        /// query sets no sort, so the order is whatever MongoSelect produces.
        /// </summary>
        public List<_torveRen.Common.Domain.DeviceGps> GetAllDeviceGps(string deviceId, bool hasCan, Interval interval)
        {
            var query = new IMongoQuery[]
            {
                Query.EQ(PropertyName<Common.Domain.DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                Query.GTE(PropertyName<Common.Domain.DeviceGps>(x => x.CreationTime), interval.Start),
                Query.LTE(PropertyName<Common.Domain.DeviceGps>(x => x.CreationTime), interval.End)
            };


            return MongoSelect(Query.And(query)).ToList();
        }

        /// <summary>
        /// Multi-device overload whose window is exclusive at both ends (GT and LT), unlike the
        /// single-device reads, which include Start and End. An empty devicesId list gives an empty
        /// $in, which matches nothing.
        /// </summary>
        public List<_torveRen.Common.Domain.DeviceGps> GetAll(List<string> devicesId, Interval interval, int limit = 5000)
        {
            var query = new IMongoQuery[]
            {
                Query.In(PropertyName<_torveRen.Common.Domain.DeviceGps>(x => x.ID_Device), devicesId.Select(x => BsonValue.Create(ObjectId.Parse(x)))),
                Query.GT(PropertyName<_torveRen.Common.Domain.DeviceGps>(x => x.CreationTime), interval.Start),
                Query.LT(PropertyName<_torveRen.Common.Domain.DeviceGps>(x => x.CreationTime), interval.End)
            };

            // The server sorts ascending by CreationTime and applies the limit to the combined
            // result, not per device. For example, with two devices and the default of 5000, the
            // earliest 5000 records across both are returned, so one busy device can fill the
            // whole result.
            return MongoSelect(Query.And(query), SortBy.Ascending(PropertyName<_torveRen.Common.Domain.DeviceGps>(x => x.CreationTime)), limit).ToList();
        }
    }
}
