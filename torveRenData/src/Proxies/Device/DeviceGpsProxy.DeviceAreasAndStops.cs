/*
 * Reads a device's GPS position records from a MongoDB collection for a time interval and maps
 * them into lighter result objects sorted by creation time. Each reader builds a list of filter
 * clauses that are ANDed together and passes a field-exclusion projection to MongoSelect. The
 * mapping turns missing sub-documents into default values. GetAll can narrow results to given
 * point-of-interest or geofence ids, and the other two readers keep only area-tagged records or
 * stationary ones. For CAN-enabled devices, NormalizeOdometer is applied to the sorted list. Two
 * update methods overwrite speed or ignition and engine-running fields on one record chosen by its
 * ID.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceGpsProxy : MongoBase<DeviceGps, MongoSecondary>, IDeviceGps
    {
        /// <summary>
        /// Single-device reader; deviceId must be a valid ObjectId string or ObjectId.Parse throws
        /// before any query runs, and areasId must not be null because its Count is read.
        /// </summary>
        public List<DeviceGpsSimpleData> GetAll(string deviceId,
                                                List<string> areasId,
                                                Interval interval)
        {
            // Both interval bounds are inclusive, so a record stamped exactly at interval.End is
            // returned.
            var query = new List<IMongoQuery>
            {
                Query.EQ(PropertyName<DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                Query.GTE(PropertyName<DeviceGps>(x => x.CreationTime), interval.Start),
                Query.LTE(PropertyName<DeviceGps>(x => x.CreationTime), interval.End),
            };

            // An empty areasId adds no area clause, so every record of the device in the interval
            // comes back, tagged or not.
            if (areasId.Count > 0)
            {
                // A record matches when either its point-of-interest id or its geofence id is in
                // the list. The ids are wrapped with BsonValue.Create from strings, so they
                // compare as BSON strings.
                query.Add(Query.Or(
                          Query.In(PropertyName<DeviceGps>(x => x.PointOfInterest.Id), areasId.Select(x => BsonValue.Create(x))),
                          Query.In(PropertyName<DeviceGps>(y => y.GeoFence.Id), areasId.Select(y => BsonValue.Create(y)))));
            }

            // The excluded fields are never read by the mapping below, so dropping them only
            // shrinks what the server sends back.
            var fields = Fields.Exclude(PropertyName<DeviceGps>(x => x.Altitude),
                                        PropertyName<DeviceGps>(x => x.CableStatus),
                                        PropertyName<DeviceGps>(x => x.DeviceEvent),
                                        PropertyName<DeviceGps>(x => x.DeviceOutput),
                                        PropertyName<DeviceGps>(x => x.ID_Manufacturer),
                                        PropertyName<DeviceGps>(x => x.IsEventOnly),
                                        PropertyName<DeviceGps>(x => x.LastEventId),
                                        PropertyName<DeviceGps>(x => x.LastRouteId),
                                        PropertyName<DeviceGps>(x => x.NorthAngle),
                                        PropertyName<DeviceGps>(x => x.SatNum),
                                        PropertyName<DeviceGps>(x => x.SpeedRatioOd));

            // Missing sub-documents become defaults: no DeviceComm gives TrCode 0, no DeviceInput
            // gives Edn2 and Edn3 false and Ignition OFF's integer value, and an empty DriverId
            // becomes null. Sorting happens in memory after the query returns.
            return MongoSelect(Query.And(query), fields)
                .Select(x => new DeviceGpsSimpleData
                {
                    TrCode = x.DeviceComm?.TransmissionReason ?? 0,
                    Speed = x.Speed,
                    Rpm = x.DeviceLinearInput?.Rpm ?? 0,
                    Edn2 = x.DeviceInput != null && x.DeviceInput.Edn2 == EnumEventType.ON.ToInt(),
                    Edn3 = x.DeviceInput != null && x.DeviceInput.Edn3 == EnumEventType.ON.ToInt(),
                    CreationTime = x.CreationTime,
                    Ignition = x.DeviceInput?.Ignition ?? EnumEventType.OFF.ToInt(),
                    Latitude = x.Latitude,
                    Longitude = x.Longitude,
                    Location = x.Location,
                    DevicePointOfInterest = x.PointOfInterest,
                    DeviceGeoFence = x.GeoFence,
                    Id = x.ID.ToString(),
                    DriverId = x.DriverId != ObjectId.Empty ? x.DriverId.ToString() : null,
                    IButton = x.DeviceComm?.IButton,
                    Odometer = x.DeviceCanBus?.Odometer ?? 0,
                })
                .OrderBy(x => x.CreationTime)
                .ToList();
        }

        /// <summary>
        /// Multi-device version of GetAll: every entry of devicesId must parse as an ObjectId. An
        /// empty devicesId produces an $in over an empty array, which matches no documents, so the
        /// result is an empty list.
        /// </summary>
        public List<DeviceGpsSimpleData> GetAll(List<string> devicesId,
                                                List<string> areasId,
                                                Interval interval)
        {
            var query = new List<IMongoQuery>
            {
                Query.In(PropertyName<DeviceGps>(x => x.ID_Device), devicesId.Select(x => BsonValue.Create(ObjectId.Parse(x)))),
                Query.GTE(PropertyName<DeviceGps>(x => x.CreationTime), interval.Start),
                Query.LTE(PropertyName<DeviceGps>(x => x.CreationTime), interval.End),
            };

            // Same area rule as the single-device reader: an empty list disables area filtering.
            if (areasId.Count > 0)
            {
                query.Add(Query.Or(
                          Query.In(PropertyName<DeviceGps>(x => x.PointOfInterest.Id), areasId.Select(x => BsonValue.Create(x))),
                          Query.In(PropertyName<DeviceGps>(y => y.GeoFence.Id), areasId.Select(y => BsonValue.Create(y)))));
            }

            var fields = Fields.Exclude(PropertyName<DeviceGps>(x => x.Altitude),
                                        PropertyName<DeviceGps>(x => x.CableStatus),
                                        PropertyName<DeviceGps>(x => x.DeviceEvent),
                                        PropertyName<DeviceGps>(x => x.DeviceOutput),
                                        PropertyName<DeviceGps>(x => x.ID_Manufacturer),
                                        PropertyName<DeviceGps>(x => x.IsEventOnly),
                                        PropertyName<DeviceGps>(x => x.LastEventId),
                                        PropertyName<DeviceGps>(x => x.LastRouteId),
                                        PropertyName<DeviceGps>(x => x.NorthAngle),
                                        PropertyName<DeviceGps>(x => x.SatNum),
                                        PropertyName<DeviceGps>(x => x.SpeedRatioOd));

            // Records from all devices are merged into one list ordered only by CreationTime, so
            // DeviceId is set here to tell them apart. Unlike the single-device reader, Odometer
            // is not filled and keeps its default.
            return MongoSelect(Query.And(query), fields)
                .Select(x => new DeviceGpsSimpleData
                {
                    TrCode = x.DeviceComm?.TransmissionReason ?? 0,
                    Speed = x.Speed,
                    Rpm = x.DeviceLinearInput?.Rpm ?? 0,
                    Edn2 = x.DeviceInput != null && x.DeviceInput.Edn2 == EnumEventType.ON.ToInt(),
                    Edn3 = x.DeviceInput != null && x.DeviceInput.Edn3 == EnumEventType.ON.ToInt(),
                    CreationTime = x.CreationTime,
                    Ignition = x.DeviceInput?.Ignition ?? EnumEventType.OFF.ToInt(),
                    Latitude = x.Latitude,
                    Longitude = x.Longitude,
                    Location = x.Location,
                    DevicePointOfInterest = x.PointOfInterest,
                    DeviceGeoFence = x.GeoFence,
                    Id = x.ID.ToString(),
                    DriverId = x.DriverId != ObjectId.Empty ? x.DriverId.ToString() : null,
                    IButton = x.DeviceComm?.IButton,
                    DeviceId = x.ID_Device.ToString(),
                })
                .OrderBy(x => x.CreationTime)
                .ToList();
        }

        /// <summary>
        /// Returns the device's records in the interval that carry a point of interest or a
        /// geofence. canEnable chooses which odometer source is used and whether normalization
        /// runs.
        /// </summary>
        public List<DeviceGpsData> GetAllDeviceWithPointOfInterest(string deviceId,
                                                                   bool canEnable,
                                                                   Interval interval)
        {
            // Query.NE against BsonNull matches only documents where the field exists and is not
            // null, because MongoDB treats a missing field as equal to null. A record with neither
            // sub-document is therefore left out.
            var query = new List<IMongoQuery>
            {
                Query.EQ(PropertyName<DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                Query.GTE(PropertyName<DeviceGps>(x => x.CreationTime), interval.Start),
                Query.LTE(PropertyName<DeviceGps>(x => x.CreationTime), interval.End),
                Query.Or(Query.NE(PropertyName<DeviceGps>(x => x.PointOfInterest), BsonNull.Value),
                         Query.NE(PropertyName<DeviceGps>(x => x.GeoFence), BsonNull.Value))
            };
            // This exclusion list is longer than GetAll's, but DeviceInput, DeviceComm,
            // DeviceCanBus and DeviceLinearInput stay projected because the mapping reads them.
            var fields = Fields.Exclude(PropertyName<DeviceGps>(x => x.Altitude),
                                        PropertyName<DeviceGps>(x => x.CableStatus),
                                        PropertyName<DeviceGps>(x => x.DeviceEvent),
                                        PropertyName<DeviceGps>(x => x.DeviceOutput),
                                        PropertyName<DeviceGps>(x => x.ID_Manufacturer),
                                        PropertyName<DeviceGps>(x => x.IsEventOnly),
                                        PropertyName<DeviceGps>(x => x.LastEventId),
                                        PropertyName<DeviceGps>(x => x.LastRouteId),
                                        PropertyName<DeviceGps>(x => x.NorthAngle),
                                        PropertyName<DeviceGps>(x => x.Location),
                                        PropertyName<DeviceGps>(x => x.SatNum),
                                        PropertyName<DeviceGps>(x => x.Speed),
                                        PropertyName<DeviceGps>(x => x.DeviceCan),
                                        PropertyName<DeviceGps>(x => x.DeviceMacroInput),
                                        PropertyName<DeviceGps>(x => x.Drivers),
                                        PropertyName<DeviceGps>(x => x.EventsType),
                                        PropertyName<DeviceGps>(x => x.SpeedRatioOd));

            // The ?? operators bind tighter than ?:, so Odometer is DeviceCanBus.Odometer when
            // canEnable is true and DeviceLinearInput.Odometer otherwise, and 0 when the chosen
            // sub-document is missing.
            var gps = MongoSelect(Query.And(query), fields)
                .Select(x => new DeviceGpsData
                {
                    CreationTime = x.CreationTime,
                    Ignition = x.DeviceInput?.Ignition ?? EnumEventType.OFF.ToInt(),
                    Latitude = x.Latitude,
                    Longitude = x.Longitude,
                    Location = x.Location,
                    DevicePointOfInterest = x.PointOfInterest,
                    DeviceGeoFence = x.GeoFence,
                    DriverId = x.DriverId != ObjectId.Empty ? x.DriverId.ToString() : null,
                    IButton = x.DeviceComm?.IButton,
                    Odometer = canEnable ? x.DeviceCanBus?.Odometer ?? 0 : x.DeviceLinearInput?.Odometer ?? 0,
                    DeviceCanBus = x.DeviceCanBus
                })
                .OrderBy(x => x.CreationTime)
                .ToList();

            // NormalizeOdometer receives the list already ordered by CreationTime and replaces it
            // with its result. It runs only when canEnable is true, so linear-input odometers are
            // returned as read.
            if (canEnable)
            {
                gps = this.NormalizeOdometer(gps);
            }

            return gps;
        }

        /// <summary>
        /// Writes the same speed to Speed and to DeviceLinearInput.Speed in one update. The (int)
        /// cast truncates, so 12.7 is stored as 12 in the linear-input field. A null speedGps makes
        /// the cast throw while the list is being built, so no update is sent.
        /// </summary>
        public void UpdateSpeed(ObjectId id,
                                float? speedGps)
        {
            var update = new List<IMongoUpdate>
            {
                Update.SetWrapped(PropertyName<DeviceGps>(x => x.Speed), speedGps),
                Update.SetWrapped(PropertyName<DeviceGps>(x => x.DeviceLinearInput.Speed), (int)speedGps)
            };

            // Both fields are set in a single update document that targets the record whose ID
            // matches, so one field is never written without the other.
            MongoUpdate(Query.EQ(PropertyName<DeviceGps>(x => x.ID), id), Update.Combine(update));
        }

        /// <summary>
        /// Sets DeviceInput.Ignition and EngineRunning together on the record with the given ID.
        /// The caller supplies both values, and this method does not derive one from the other.
        /// </summary>
        public void UpdateEngineRunning(ObjectId id,
                                        int ignition,
                                        bool engineRunning)
        {
            // Ignition is written as the raw integer passed in, so the caller must use the same
            // encoding that the readers compare against, such as EnumEventType values converted
            // with ToInt.
            var updates = new List<IMongoUpdate>
            {
                Update.SetWrapped(PropertyName<DeviceGps>(x => x.DeviceInput.Ignition), ignition),
                Update.SetWrapped(PropertyName<DeviceGps>(x => x.EngineRunning), engineRunning)
            };

            MongoUpdate(Query.EQ(PropertyName<DeviceGps>(x => x.ID), id), Update.Combine(updates));
        }

        /// <summary>
        /// Returns the device's stationary records in the interval, meaning those whose Speed
        /// equals 0. canEnable chooses the odometer source and whether normalization runs.
        /// </summary>
        public List<DeviceGpsData> GetAllDeviceWithStops(string deviceId,
                                                         bool canEnable,
                                                         Interval interval)
        {
            // Speed is filtered on here even though the projection below excludes it. The filter
            // is applied on the server before projection, so every returned record had speed 0.
            var query = new List<IMongoQuery>
            {
                Query.EQ(PropertyName<DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                Query.GTE(PropertyName<DeviceGps>(x => x.CreationTime), interval.Start),
                Query.LTE(PropertyName<DeviceGps>(x => x.CreationTime), interval.End),
                Query.EQ(PropertyName<DeviceGps>(x => x.Speed), 0),
            };
            // Location is kept in this projection, unlike in GetAllDeviceWithPointOfInterest, so
            // the stop records carry their stored location.
            var fields = Fields.Exclude(PropertyName<DeviceGps>(x => x.Altitude),
                                        PropertyName<DeviceGps>(x => x.CableStatus),
                                        PropertyName<DeviceGps>(x => x.DeviceEvent),
                                        PropertyName<DeviceGps>(x => x.DeviceOutput),
                                        PropertyName<DeviceGps>(x => x.ID_Manufacturer),
                                        PropertyName<DeviceGps>(x => x.IsEventOnly),
                                        PropertyName<DeviceGps>(x => x.LastEventId),
                                        PropertyName<DeviceGps>(x => x.LastRouteId),
                                        PropertyName<DeviceGps>(x => x.NorthAngle),                                           
                                        PropertyName<DeviceGps>(x => x.SatNum),
                                        PropertyName<DeviceGps>(x => x.Speed),
                                        PropertyName<DeviceGps>(x => x.DeviceCan),
                                        PropertyName<DeviceGps>(x => x.DeviceMacroInput),
                                        PropertyName<DeviceGps>(x => x.Drivers),
                                        PropertyName<DeviceGps>(x => x.EventsType),
                                        PropertyName<DeviceGps>(x => x.SpeedRatioOd));

            // Records flagged IsReconstruction are dropped in memory after they are fetched, and a
            // null flag counts as false, so those records are kept. ID is mapped here so each stop
            // can refer back to its source record.
            var gps = MongoSelect(Query.And(query), fields).Where(x => !x.IsReconstruction.GetValueOrDefault())
                .Select(x => new DeviceGpsData
                {
                    ID = x.ID.ToString(),
                    CreationTime = x.CreationTime,
                    Latitude = x.Latitude,
                    Longitude = x.Longitude,
                    Location = x.Location,
                    DevicePointOfInterest = x.PointOfInterest,
                    DeviceGeoFence = x.GeoFence,
                    DriverId = x.DriverId != ObjectId.Empty ? x.DriverId.ToString() : null,
                    IButton = x.DeviceComm?.IButton,
                    Odometer = canEnable ? x.DeviceCanBus?.Odometer ?? 0 : x.DeviceLinearInput?.Odometer ?? 0,
                    DeviceCanBus = x.DeviceCanBus,
                    Ignition = x.DeviceInput?.Ignition ?? 7,
                })
                .OrderBy(x => x.CreationTime)
                .ToList();

            // As in the point-of-interest reader, only CAN odometers are normalized, and only
            // after sorting.
            if(canEnable)
            {
                gps = this.NormalizeOdometer(gps);
            }

            return gps;
        }
    }
}
