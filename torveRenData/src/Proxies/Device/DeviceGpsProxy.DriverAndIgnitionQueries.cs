/*
 * Reads stored GPS records in three ways: by driver identifier over a time window, by one device
 * with no driver and a chosen digital input on, and by one device whose ignition field holds the
 * NONE value. Each method collects equality and range clauses into a list and joins them with
 * Query.And. It hands that query to the inherited MongoSelect with a projection that excludes the
 * same set of fields in every method. Each returned document is mapped into a DeviceGpsData with
 * null-safe defaults for missing sub-documents, then ordered by CreationTime ascending. The
 * methods share no state of their own.
 */
using _torveRen.Common.Data .Device;
using _torveRen.Common.Domain ;
using _torveRen.Common.Enumerator ;
using _torveRen.Common.Utilities ;
using _torveRen.Data.Framework.Context ;
using _torveRen.Data.Interfaces.Device ;
using MongoDB.Bson ;
using MongoDB.Driver ;
using MongoDB.Driver.Builders ;
using System ;
using System.Collections.Generic;
using System.Linq ;

namespace _torveRen.Data .Proxies.Device
{
    public partial class DeviceGpsProxy : MongoBase<DeviceGps, MongoSecondary>, IDeviceGps
    {

        #region About Select

        /// <summary>
        /// Returns the records whose Ibutton matches within the inclusive interval, optionally
        /// limited to a set of devices. A null devices list leaves the device unrestricted. An
        /// empty list produces an $in over no values, which matches nothing, so the result is then
        /// empty. Each device string goes through ObjectId.Parse, which throws FormatException for
        /// a string that is not a valid object id before any query runs.
        /// </summary>
        public List<DeviceGpsData> GetAllByDriverIbutton(string ibutton, Interval interval, List<string>? devices = null)
        {

            // When present, the device clause is first in this list and the remaining clauses are
            // appended after it; since everything is joined with And, the order of clauses does
            // not change which records match.
            var _filters = new List<IMongoQuery>();

            // Device ids are turned into BsonValue object ids, matching how the other two queries
            // compare ID_Device against parsed ObjectIds; a plain string value would not equal a
            // stored ObjectId.
            if (devices != null)
                _filters.Add(Query.In(PropertyName((DeviceGps x) => x.ID_Device), devices.Select(x => BsonValue.Create(MongoDB.Bson.ObjectId.Parse(x)))));

            var _andConditions = new List<IMongoQuery>();

            // Matches the top-level Ibutton property, while the IButton value in each result is
            // read from DeviceComm instead; these are separate fields, so a change to one side
            // should be checked against the other.
            _andConditions.Add(Query.EQ(PropertyName((DeviceGps x) => x.Ibutton), ibutton));
            // Both bounds are inclusive: with Start 08:00 and End 09:00, records stamped exactly
            // 08:00 or exactly 09:00 are both returned.
            _andConditions.Add(Query.GTE(PropertyName((DeviceGps x) => x.CreationTime), BsonValue.Create(interval.Start)));
            _andConditions.Add(Query.LTE(PropertyName((DeviceGps x) => x.CreationTime), BsonValue.Create(interval.End)));

            // Merges the driver and time clauses after the optional device clause so a single And
            // covers all of them.
            _filters.AddRange(_andConditions);

            // The exclusion projection keeps these fields out of each fetched document, and none
            // of them is read by the mapping below, so mapping one of them later also means
            // removing it from this list. In the mapping, a missing DeviceComm gives
            // TransmissionReason 0 and an empty IButton. A missing DeviceOutput or DeviceInput
            // gives NONE.ToInt() for Blocker, Buzzer and Ignition. A record with no DeviceEvent
            // but DeviceComm.IsIdling true maps to Idling true and SpeedExceed false.
            var mongoData = MongoSelect(Query.And(_filters), Fields.Exclude(PropertyName((DeviceGps x) => x.Altitude),
                                                                            PropertyName((DeviceGps x) => x.CableStatus),
                                                                            PropertyName((DeviceGps x) => x.ID_Manufacturer),
                                                                            PropertyName((DeviceGps x) => x.PositionNotValid),
                                                                            PropertyName((DeviceGps x) => x.IsEventOnly),
                                                                            PropertyName((DeviceGps x) => x.LastEventId),
                                                                            PropertyName((DeviceGps x) => x.LastRouteId),
                                                                            PropertyName((DeviceGps x) => x.SatNum),
                                                                            PropertyName((DeviceGps x) => x.Type),
                                                                            PropertyName((DeviceGps x) => x.GprsQuality),
                                                                            PropertyName((DeviceGps x) => x.Hdop),
                                                                            PropertyName((DeviceGps x) => x.IsLastPosition),
                                                                            PropertyName((DeviceGps x) => x.SpeedRatioOd)))
                                .Select(x => new DeviceGpsData
                                {
                                    ID = x.ID.ToString(),
                                    TransmissionReason = x.DeviceComm?.TransmissionReason ?? 0,
                                    ID_Device = x.ID_Device.ToString(),
                                    Blocker = x.DeviceOutput?.Blocker ?? EnumEventType.NONE.ToInt(),
                                    Buzzer = x.DeviceOutput?.Buzzer ?? EnumEventType.NONE.ToInt(),
                                    Speed = x.Speed,
                                    SpeedExceed = x.DeviceEvent?.SpeedExceed == true,
                                    NormalSpeedReturn = x.DeviceEvent?.NormalSpeedReturn == true,
                                    SpeedRpmExceed = x.DeviceEvent?.SpeedRpmExceed == true,
                                    AccelerationExceed = x.DeviceEvent?.AccelerationExceed == true,
                                    DecelerationExceed = x.DeviceEvent?.DecelerationExceed == true,
                                    CurveExceed = x.DeviceEvent?.CurveExceed == true,
                                    RpmMovingExceed = x.DeviceEvent?.RpmMovingExceed == true,
                                    RpmStoppedExceed = x.DeviceEvent?.RpmStoppedExceed == true,
                                    Idling = x.DeviceEvent?.IdlingTimeExceed == true || x.DeviceComm?.IsIdling == true,
                                    IsMobile = x.IsMobile,
                                    IsMoving = x.IsMoving,
                                    IsOperating = x.IsWorking == true,
                                    Rpm = x.DeviceLinearInput?.Rpm ?? 0,
                                    Edn2 = x.DeviceInput?.Edn2 == EnumEventType.ON.ToInt(),
                                    Edn3 = x.DeviceInput?.Edn3 == EnumEventType.ON.ToInt(),
                                    Edn4 = x.DeviceInput?.Edn4 == EnumEventType.ON.ToInt(),
                                    IButton = x.DeviceComm != null ? x.DeviceComm.IButton : string.Empty,
                                    CreationTime = x.CreationTime,
                                    Ignition = x.DeviceInput?.Ignition ?? EnumEventType.NONE.ToInt(),
                                    Latitude = x.Latitude,
                                    Longitude = x.Longitude,
                                    NorthAngle = x.NorthAngle,
                                    Location = x.Location,
                                    DevicePointOfInterest = x.PointOfInterest,
                                    DeviceGeoFence = x.GeoFence,
                                    DeviceLinearInput = x.DeviceLinearInput,
                                    DeviceCanBus = x.DeviceCanBus
                                }).OrderBy(x => x.CreationTime).ToList();

            // Only this query maps AccelerationExceed, DecelerationExceed, CurveExceed,
            // IsOperating, DeviceLinearInput and DeviceCanBus, and it leaves Odometer and DriverId
            // unset, unlike the two device queries. The list is ascending by CreationTime and
            // empty when nothing matches.
            return mongoData;
        }

        /// <summary>
        /// Returns one device's records in the inclusive interval whose DriverId equals
        /// ObjectId.Empty. When edn is 2, 3 or 4, the matching digital input must also equal
        /// EnumEventType.ON.ToInt().
        /// </summary>
        public List<DeviceGpsData> GetAllByDeviceWithMealTime(string deviceId, Interval interval, int edn)
        {

            var _andConditions = new List<IMongoQuery>();

            // ObjectId.Parse runs while the query is being built, so an invalid deviceId throws
            // FormatException before MongoSelect is called.
            _andConditions.Add(Query.EQ(PropertyName((DeviceGps x) => x.ID_Device), ObjectId.Parse(deviceId)));
            // A document whose DriverId holds any other object id is dropped here, whatever its
            // inputs show.
            _andConditions.Add(Query.EQ(PropertyName((DeviceGps x) => x.DriverId), ObjectId.Empty));
            _andConditions.Add(Query.GTE(PropertyName((DeviceGps x) => x.CreationTime), BsonValue.Create(interval.Start)));
            _andConditions.Add(Query.LTE(PropertyName((DeviceGps x) => x.CreationTime), BsonValue.Create(interval.End)));

            // Only 2, 3 and 4 add a clause. Any other value, such as 0 or 5, falls to default and
            // adds nothing, so the query then returns every driverless record for the device in
            // the interval regardless of inputs. For edn 3, only records with DeviceInput.Edn3
            // equal to ON.ToInt() are kept.
            switch (edn)
            {
                case 2:
                    // The dotted path reaches into the embedded DeviceInput document; a record
                    // without DeviceInput has no such field and does not match.
                    _andConditions.Add(Query.EQ(PropertyName((DeviceGps x) => x.DeviceInput.Edn2), EnumEventType.ON.ToInt()));
                    break;
                case 3:
                    _andConditions.Add(Query.EQ(PropertyName((DeviceGps x) => x.DeviceInput.Edn3), EnumEventType.ON.ToInt()));
                    break;
                case 4:
                    _andConditions.Add(Query.EQ(PropertyName((DeviceGps x) => x.DeviceInput.Edn4), EnumEventType.ON.ToInt()));
                    break;
                default:
                    break;
            }

            // Uses the same projection as the driver query. This mapping also fills Odometer,
            // which stays null when DeviceLinearInput is missing, and DriverId as a string.
            // Because the filter requires ObjectId.Empty, DriverId is the string form of that
            // value in every result. The acceleration and curve flags, IsOperating,
            // DeviceLinearInput and DeviceCanBus are not set, so they keep whatever DeviceGpsData
            // initialises them to.
            var mongoData = MongoSelect(Query.And(_andConditions), Fields.Exclude(PropertyName((DeviceGps x) => x.Altitude),
                                                                                      PropertyName((DeviceGps x) => x.CableStatus),
                                                                                      PropertyName((DeviceGps x) => x.ID_Manufacturer),
                                                                                      PropertyName((DeviceGps x) => x.PositionNotValid),
                                                                                      PropertyName((DeviceGps x) => x.IsEventOnly),
                                                                                      PropertyName((DeviceGps x) => x.LastEventId),
                                                                                      PropertyName((DeviceGps x) => x.LastRouteId),
                                                                                      PropertyName((DeviceGps x) => x.SatNum),
                                                                                      PropertyName((DeviceGps x) => x.Type),
                                                                                      PropertyName((DeviceGps x) => x.GprsQuality),
                                                                                      PropertyName((DeviceGps x) => x.Hdop),
                                                                                      PropertyName((DeviceGps x) => x.IsLastPosition),
                                                                                      PropertyName((DeviceGps x) => x.SpeedRatioOd)))
                                .Select(x => new DeviceGpsData
                                {

                                    ID = x.ID.ToString(),
                                    TransmissionReason = x.DeviceComm?.TransmissionReason ?? 0,
                                    ID_Device = x.ID_Device.ToString(),
                                    Blocker = x.DeviceOutput?.Blocker ?? EnumEventType.NONE.ToInt(),
                                    Buzzer = x.DeviceOutput?.Buzzer ?? EnumEventType.NONE.ToInt(),
                                    Speed = x.Speed,
                                    SpeedExceed = x.DeviceEvent?.SpeedExceed == true,
                                    NormalSpeedReturn = x.DeviceEvent?.NormalSpeedReturn == true,
                                    SpeedRpmExceed = x.DeviceEvent?.SpeedRpmExceed == true,
                                    RpmMovingExceed = x.DeviceEvent?.RpmMovingExceed == true,
                                    RpmStoppedExceed = x.DeviceEvent?.RpmStoppedExceed == true,
                                    Idling = x.DeviceEvent?.IdlingTimeExceed == true || x.DeviceComm?.IsIdling == true,
                                    IsMobile = x.IsMobile,
                                    IsMoving = x.IsMoving,
                                    Rpm = x.DeviceLinearInput?.Rpm ?? 0,
                                    Edn2 = x.DeviceInput?.Edn2 == EnumEventType.ON.ToInt(),
                                    Edn3 = x.DeviceInput?.Edn3 == EnumEventType.ON.ToInt(),
                                    Edn4 = x.DeviceInput?.Edn4 == EnumEventType.ON.ToInt(),
                                    IButton = x.DeviceComm != null ? x.DeviceComm.IButton : string.Empty,
                                    Odometer = x.DeviceLinearInput?.Odometer,
                                    CreationTime = x.CreationTime,
                                    Ignition = x.DeviceInput?.Ignition ?? EnumEventType.NONE.ToInt(),
                                    Latitude = x.Latitude,
                                    Longitude = x.Longitude,
                                    NorthAngle = x.NorthAngle,
                                    Location = x.Location,
                                    DevicePointOfInterest = x.PointOfInterest,
                                    DeviceGeoFence = x.GeoFence,
                                    DriverId = x.DriverId.ToString(),

                                }).OrderBy(x => x.CreationTime).ToList();

            // Ascending by CreationTime; an empty list when no record passes the filter.
            return mongoData;
        }

        /// <summary>
        /// Returns one device's records in the inclusive interval whose DeviceInput.Ignition equals
        /// EnumEventType.NONE.ToInt(), with no condition on driver or digital inputs. Since the
        /// filter and the mapping read the same stored value, every returned item carries Ignition
        /// equal to NONE.ToInt().
        /// </summary>
        public List<DeviceGpsData> GetAllByIgnitionOn(string deviceId, Interval interval)
        {

            var _andConditions = new List<IMongoQuery>();

            // As in the previous query, an invalid deviceId makes ObjectId.Parse throw before any
            // query is sent.
            _andConditions.Add(Query.EQ(PropertyName((DeviceGps x) => x.ID_Device), ObjectId.Parse(deviceId)));
            // Records with no DeviceInput lack this field and do not match, even though the
            // mapping would default their Ignition to NONE.ToInt() if they were fetched.
            _andConditions.Add(Query.EQ(PropertyName((DeviceGps x) => x.DeviceInput.Ignition), EnumEventType.NONE.ToInt()));
            _andConditions.Add(Query.GTE(PropertyName((DeviceGps x) => x.CreationTime), BsonValue.Create(interval.Start)));
            _andConditions.Add(Query.LTE(PropertyName((DeviceGps x) => x.CreationTime), BsonValue.Create(interval.End)));

            // The projection and mapping here match GetAllByDeviceWithMealTime field for field, so
            // keeping the two alike means editing both. DriverId comes back as the string form of
            // whatever driver id is stored, because this query does not filter on it.
            var mongoData = MongoSelect(Query.And(_andConditions), Fields.Exclude(PropertyName((DeviceGps x) => x.Altitude),
                                                                                      PropertyName((DeviceGps x) => x.CableStatus),
                                                                                      PropertyName((DeviceGps x) => x.ID_Manufacturer),
                                                                                      PropertyName((DeviceGps x) => x.PositionNotValid),
                                                                                      PropertyName((DeviceGps x) => x.IsEventOnly),
                                                                                      PropertyName((DeviceGps x) => x.LastEventId),
                                                                                      PropertyName((DeviceGps x) => x.LastRouteId),
                                                                                      PropertyName((DeviceGps x) => x.SatNum),
                                                                                      PropertyName((DeviceGps x) => x.Type),
                                                                                      PropertyName((DeviceGps x) => x.GprsQuality),
                                                                                      PropertyName((DeviceGps x) => x.Hdop),
                                                                                      PropertyName((DeviceGps x) => x.IsLastPosition),
                                                                                      PropertyName((DeviceGps x) => x.SpeedRatioOd)))
                                .Select(x => new DeviceGpsData
                                {

                                    ID = x.ID.ToString(),
                                    TransmissionReason = x.DeviceComm?.TransmissionReason ?? 0,
                                    ID_Device = x.ID_Device.ToString(),
                                    Blocker = x.DeviceOutput?.Blocker ?? EnumEventType.NONE.ToInt(),
                                    Buzzer = x.DeviceOutput?.Buzzer ?? EnumEventType.NONE.ToInt(),
                                    Speed = x.Speed,
                                    SpeedExceed = x.DeviceEvent?.SpeedExceed == true,
                                    NormalSpeedReturn = x.DeviceEvent?.NormalSpeedReturn == true,
                                    SpeedRpmExceed = x.DeviceEvent?.SpeedRpmExceed == true,
                                    RpmMovingExceed = x.DeviceEvent?.RpmMovingExceed == true,
                                    RpmStoppedExceed = x.DeviceEvent?.RpmStoppedExceed == true,
                                    Idling = x.DeviceEvent?.IdlingTimeExceed == true || x.DeviceComm?.IsIdling == true,
                                    IsMobile = x.IsMobile,
                                    IsMoving = x.IsMoving,
                                    Rpm = x.DeviceLinearInput?.Rpm ?? 0,
                                    Edn2 = x.DeviceInput?.Edn2 == EnumEventType.ON.ToInt(),
                                    Edn3 = x.DeviceInput?.Edn3 == EnumEventType.ON.ToInt(),
                                    Edn4 = x.DeviceInput?.Edn4 == EnumEventType.ON.ToInt(),
                                    IButton = x.DeviceComm != null ? x.DeviceComm.IButton : string.Empty,
                                    Odometer = x.DeviceLinearInput?.Odometer,
                                    CreationTime = x.CreationTime,
                                    Ignition = x.DeviceInput?.Ignition ?? EnumEventType.NONE.ToInt(),
                                    Latitude = x.Latitude,
                                    Longitude = x.Longitude,
                                    NorthAngle = x.NorthAngle,
                                    Location = x.Location,
                                    DevicePointOfInterest = x.PointOfInterest,
                                    DeviceGeoFence = x.GeoFence,
                                    DriverId = x.DriverId.ToString(),

                                }).OrderBy(x => x.CreationTime).ToList();

            // Ascending by CreationTime; an empty list when nothing matches the device, ignition
            // value and interval.
            return mongoData;
        }

        #endregion

    }
}
