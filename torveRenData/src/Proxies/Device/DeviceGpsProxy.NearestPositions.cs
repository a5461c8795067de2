/*
 * Reads GPS position records for a device from a MongoDB collection of DeviceGps documents,
 * filtering every query by device or record id and ordering by CreationTime so a single-document
 * lookup yields either the newest record at or before a moment or the oldest one at or after it.
 * GetData and GetPreviousEqual flatten a stored document into a DeviceGpsData view, substituting
 * zero, false, NONE codes or an empty string where nested sub-documents are absent.
 * GetAllFirstOcurrenceOdometers runs GetOdometerByDate per device in parallel to build a list of
 * odometer baselines. The remaining lookups differ only in their filters, such as ignition ON,
 * positive odometer or RPM, present CAN bus data, or a recent time window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver.Builders;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceGpsProxy : MongoBase<DeviceGps, MongoSecondary>, IDeviceGps
    {
        /// <summary>
        /// Finds a record by its own document id rather than by device id, and returns null when
        /// nothing matches; ObjectId.Parse throws when the string is not a valid ObjectId.
        /// </summary>
        public DeviceGpsData GetData(string deviceGpsId)
        {
            var deviceGps = MongoSingle(Query.EQ(PropertyName<DeviceGps>(x => x.ID), ObjectId.Parse(deviceGpsId)), SortBy.Ascending(PropertyName<DeviceGps>(x => x.CreationTime)), true);

            if (deviceGps == null) return null;

            // Absent sub-documents map to defaults rather than failing: Rpm becomes 0 without
            // DeviceLinearInput, each Edn flag is true only when that input equals the ON code,
            // and Blocker, Buzzer and Ignition fall back to the NONE code.
            return new DeviceGpsData
            {
                ID = deviceGps.ID.ToString(),
                ID_Device = deviceGps.ID_Device.ToString(),
                Altitude = deviceGps.Altitude,
                Latitude = deviceGps.Latitude,
                Longitude = deviceGps.Longitude,
                NorthAngle = deviceGps.NorthAngle,
                Speed = deviceGps.Speed,
                Rpm = deviceGps.DeviceLinearInput?.Rpm ?? 0,
                IsMobile = deviceGps.IsMobile,
                Edn2 = deviceGps.DeviceInput != null && deviceGps.DeviceInput.Edn2 == EnumEventType.ON.ToInt(),
                Edn3 = deviceGps.DeviceInput != null && deviceGps.DeviceInput.Edn3 == EnumEventType.ON.ToInt(),
                Edn4 = deviceGps.DeviceInput != null && deviceGps.DeviceInput.Edn4 == EnumEventType.ON.ToInt(),
                CreationTime = deviceGps.CreationTime,
                Blocker = deviceGps.DeviceOutput != null ? deviceGps.DeviceOutput.Blocker : EnumEventType.NONE.ToInt(),
                Buzzer = deviceGps.DeviceOutput != null ? deviceGps.DeviceOutput.Buzzer : EnumEventType.NONE.ToInt(),
                Ignition = deviceGps.DeviceInput != null ? deviceGps.DeviceInput.Ignition : EnumEventType.NONE.ToInt(),
                Location = deviceGps.Location,
                DevicePointOfInterest = deviceGps.PointOfInterest,
                DeviceGeoFence = deviceGps.GeoFence,
                CellId = deviceGps.CellId,
                CellLac = deviceGps.CellLac,
                CellMcc = deviceGps.CellMcc,
                CellMnc = deviceGps.CellMnc,
                DriverId = deviceGps.DriverId.ToString()
            };
        }

        /// <summary>
        /// Returns the newest record at or before `before` that counts as a valid reading; which
        /// fields make a reading valid depends on the two flags, and null comes back when no record
        /// qualifies.
        /// </summary>
        public DeviceGps GetLast(string deviceId, DateTime before, bool withDeviceCanBus = false, bool is3SatDevice = false)
        {
            if (withDeviceCanBus)
            {
                // A CAN device that is not torveRen counts as valid when its CAN hourmeter is
                // present.
                if (!is3SatDevice)
                {
                    return NewMongoSingle(Query.And(
                    Query.EQ(PropertyName<DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                    Query.LTE(PropertyName<DeviceGps>(x => x.CreationTime), before),
                    Query.NE(PropertyName<DeviceGps>(x => x.DeviceCanBus.Hourmeter), BsonNull.Value)), SortBy.Descending(PropertyName<DeviceGps>(x => x.CreationTime)));
                }

                // A torveRen CAN device counts as valid only when its CAN RPM is above zero.
                return NewMongoSingle(Query.And(
                Query.EQ(PropertyName<DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                Query.LTE(PropertyName<DeviceGps>(x => x.CreationTime), before),
                Query.GT(PropertyName<DeviceGps>(x => x.DeviceCanBus.Rpm), 0)), SortBy.Descending(PropertyName<DeviceGps>(x => x.CreationTime)));
            }

            // The non-CAN path requires a positive linear-input odometer and ignition ON, so
            // records taken with the engine off or without an odometer are skipped even if they
            // are newer.
            return NewMongoSingle(Query.And(
                Query.EQ(PropertyName<DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                Query.LTE(PropertyName<DeviceGps>(x => x.CreationTime), before),
                Query.GT(PropertyName<DeviceGps>(x => x.DeviceLinearInput.Odometer), 0),
                Query.Exists(PropertyName<DeviceGps>(x => x.DeviceInput)),
                Query.EQ(PropertyName<DeviceGps>(x => x.DeviceInput.Ignition), EnumEventType.ON.ToInt())), SortBy.Descending(PropertyName<DeviceGps>(x => x.CreationTime)));
        }

        /// <summary>
        /// Returns one record nearest to `date` on the side chosen by `after`, or null when the
        /// device has no matching record on that side.
        /// </summary>
        public DeviceGps GetOdometerByDate(string deviceId, DateTime date, bool hasCan, bool after, double minimumOdometer)
        {
            List<IMongoQuery> queries = new List<IMongoQuery>();
            queries.Add(Query.EQ(PropertyName<DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId)));

            // CAN devices additionally need CAN bus data present and ignition ON; without hasCan,
            // any record of the device qualifies, whatever its odometer.
            if (hasCan)
            {
                queries.Add(Query.Exists(PropertyName<DeviceGps>(x => x.DeviceCanBus)));
                queries.Add(Query.Exists(PropertyName<DeviceGps>(x => x.DeviceInput)));
                queries.Add(Query.EQ(PropertyName<DeviceGps>(x => x.DeviceInput.Ignition), EnumEventType.ON.ToInt()));
            }

            // Projection that leaves these fields out of the fetched document, so on returned
            // objects they hold default values and callers must not read them.
            FieldsBuilder fieldsBuilder = Fields.Exclude(
            PropertyName<DeviceGps>(x => x.Altitude),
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

            // Example: with records at 09:50 and 10:05 and date 10:00, after=true gives the 10:05
            // record and after=false gives the 09:50 record.
            if (after)
            {
                queries.Add(Query.GTE(PropertyName<DeviceGps>(x => x.CreationTime), date));
                // This path takes the earliest matching document.
                return MongoSingle(
                    Query.And(queries),
                    SortBy.Ascending(PropertyName<DeviceGps>(x => x.CreationTime)),
                    fieldsBuilder,
                    false);
            }

            queries.Add(Query.LTE(PropertyName<DeviceGps>(x => x.CreationTime), date));

            return MongoSingle(
                Query.And(queries),
                SortBy.Descending(PropertyName<DeviceGps>(x => x.CreationTime)),
                fieldsBuilder,
                false);
        }

        /// <summary>
        /// Builds one odometer baseline per device that has data, using `date` when given or else
        /// each device's own Date. Devices with no usable record are left out, so the result can be
        /// shorter than the input, and because entries are added from parallel workers, their order
        /// need not follow the input.
        /// </summary>
        public List<DeviceData> GetAllFirstOcurrenceOdometers(List<DeviceData> devices, DateTime? date = null)
        {
            var callBack = new List<DeviceData>(devices.Count);
            // List<T> is not safe for concurrent Add, so every write to callBack goes through this
            // lock.
            var callBackLock = new object();

            // Limits the work to two devices at a time, and so to at most two concurrent database
            // lookups from this method.
            Parallel.ForEach(devices, new ParallelOptions() { MaxDegreeOfParallelism = 2 }, device =>
            {
                var deviceId = device.Id;
                // The first attempt looks forward in time for the earliest record at or after the
                // reference date.
                var firstCandidateDeviceGps = GetOdometerByDate(deviceId, date ?? device.Date, device.HasCan, true, device.Odometer);

                // Only CAN devices get a second, backward-looking attempt; a non-CAN device with
                // nothing after the date is dropped from the result.
                if (firstCandidateDeviceGps == null)
                {
                    // !!! se a localização é antes do dispositivo entrar no ar o retorno é nulo...
                    if (!device.HasCan)
                    {
                        firstCandidateDeviceGps = null;
                    }
                    else
                    {
                        // Falls back to the newest CAN record at or before the reference date, so
                        // the baseline's Date can be earlier than the requested date.
                        firstCandidateDeviceGps = GetOdometerByDate(deviceId, date ?? device.Date, device.HasCan, false, device.Odometer);
                    }
                }

                if (firstCandidateDeviceGps != null)
                {
                    // The CAN odometer is used only when the device is flagged HasCan and the
                    // record carries CAN data; otherwise the linear-input odometer is used, and
                    // when that value is missing the result is 1. Example: HasCan true, no
                    // DeviceCanBus and no DeviceLinearInput gives Odometer 1.
                    var deviceData = new DeviceData
                    {
                        Odometer = ((firstCandidateDeviceGps.DeviceCanBus != null && device.HasCan) ? firstCandidateDeviceGps.DeviceCanBus.Odometer : firstCandidateDeviceGps.DeviceLinearInput?.Odometer) ?? 1,
                        Date = firstCandidateDeviceGps.CreationTime,
                        Id = device.Id,
                        HasCan = device.HasCan,
                        SerialNumber = device.SerialNumber
                    };

                    lock (callBackLock)
                    {
                        callBack.Add(deviceData);
                    }
                }
            });


            return callBack;
        }

        /// <summary>
        /// Returns the newest record at or before `date` whose field named by `fieldName` is
        /// greater than 0. The name is passed to the query as given, so it must match the stored
        /// element name rather than the C# property name.
        /// </summary>
        public DeviceGps GetPrevious(string deviceId, DateTime date, string fieldName)
        {
            return MongoSingle(
                            Query.And(
                            Query.EQ(PropertyName<DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                            Query.LTE(PropertyName<DeviceGps>(x => x.CreationTime), date),
                            Query.GT(fieldName, 0)),
                            SortBy.Descending(PropertyName<DeviceGps>(x => x.CreationTime)),
                            true
                            );
        }

        /// <summary>
        /// Uses a strict less-than, so a record stamped exactly at `date` is excluded, unlike
        /// GetPreviousEqual, which includes it.
        /// </summary>
        public DeviceGps GetPrevious(string deviceId, DateTime date)
        {
            return NewMongoSingle
            (
                Query.And
                (
                    Query.EQ(PropertyName<DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                    Query.LT(PropertyName<DeviceGps>(x => x.CreationTime), date)),
                SortBy.Descending(PropertyName<DeviceGps>(x => x.CreationTime)
                )
            );
        }

        /// <summary>
        /// Returns the newest record at or before `date` as a flattened DeviceGpsData, or null when
        /// the device has none in that range.
        /// </summary>
        public DeviceGpsData GetPreviousEqual(string deviceId, DateTime date)
        {
            var deviceGps = MongoSingle
            (
                Query.And
                (
                    Query.EQ(PropertyName<DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                    Query.LTE(PropertyName<DeviceGps>(x => x.CreationTime), date)
                ),
                SortBy.Descending(PropertyName<DeviceGps>(x => x.CreationTime)),
                false
            );

            if (deviceGps == null)
                return null;

            // Idling is true when the device event reports that idling time was exceeded or when
            // DeviceComm reports IsIdling, because && binds tighter than ||. IButton becomes an
            // empty string without DeviceComm, and MemoryIndex, Odometer, PowerSupply and
            // TransmissionReason fall back to 0.
            return new DeviceGpsData
            {
                ID = deviceGps.ID.ToString(),
                IsReconstruction = deviceGps.IsReconstruction,
                IsLoraMessage = deviceGps.IsLoraMessage,
                TransmissionReason = deviceGps.DeviceComm?.TransmissionReason ?? 0,
                ID_Device = deviceGps.ID_Device.ToString(),
                Blocker = deviceGps.DeviceOutput?.Blocker ?? EnumEventType.NONE.ToInt(),
                Buzzer = deviceGps.DeviceOutput?.Buzzer ?? EnumEventType.NONE.ToInt(),
                MemoryIndex = deviceGps.MemoryIndex ?? 0,
                Speed = deviceGps.Speed,
                EventsType = deviceGps.EventsType,
                SpeedExceed = deviceGps.DeviceEvent != null && deviceGps.DeviceEvent.SpeedExceed,
                NormalSpeedReturn = deviceGps.DeviceEvent != null && deviceGps.DeviceEvent.NormalSpeedReturn,
                SpeedRpmExceed = deviceGps.DeviceEvent != null && deviceGps.DeviceEvent.SpeedRpmExceed,
                RpmMovingExceed = deviceGps.DeviceEvent != null && deviceGps.DeviceEvent.RpmMovingExceed,
                RpmStoppedExceed = deviceGps.DeviceEvent != null && deviceGps.DeviceEvent.RpmStoppedExceed,
                AccelerationExceed = deviceGps.DeviceEvent != null && deviceGps.DeviceEvent.AccelerationExceed,
                DecelerationExceed = deviceGps.DeviceEvent != null && deviceGps.DeviceEvent.DecelerationExceed,
                IsOnline = deviceGps.DeviceEvent?.IsGprsConnectionValid ?? false,
                Idling = deviceGps.DeviceEvent != null && deviceGps.DeviceEvent.IdlingTimeExceed || (deviceGps.DeviceComm?.IsIdling ?? false),
                IsMobile = deviceGps.IsMobile,
                IsMoving = deviceGps.IsMoving,
                Rpm = deviceGps.DeviceLinearInput?.Rpm ?? 0,
                Edn2 = deviceGps.DeviceInput != null && deviceGps.DeviceInput.Edn2 == EnumEventType.ON.ToInt(),
                Edn3 = deviceGps.DeviceInput != null && deviceGps.DeviceInput.Edn3 == EnumEventType.ON.ToInt(),
                Edn4 = deviceGps.DeviceInput != null && deviceGps.DeviceInput.Edn4 == EnumEventType.ON.ToInt(),
                PowerSupply = deviceGps.DeviceLinearInput?.PowerSupply ?? 0,
                IButton = deviceGps.DeviceComm != null ? deviceGps.DeviceComm.IButton : string.Empty,
                DriverId = deviceGps.DriverId.ToString(),
                TrueDriver = deviceGps.TrueDriver,
                Odometer = deviceGps.DeviceLinearInput?.Odometer ?? 0,
                CreationTime = deviceGps.CreationTime,
                Ignition = deviceGps.DeviceInput?.Ignition ?? EnumEventType.NONE.ToInt(),
                Latitude = deviceGps.Latitude,
                Longitude = deviceGps.Longitude,
                Altitude = deviceGps.Altitude,
                NorthAngle = deviceGps.NorthAngle,
                Location = deviceGps.Location,
                DevicePointOfInterest = deviceGps.PointOfInterest,
                DeviceGeoFence = deviceGps.GeoFence,
                DeviceComm = deviceGps.DeviceComm,
                DeviceCanBus = deviceGps.DeviceCanBus,
                Macro = deviceGps.DeviceMacroInput,
                EngineRunning = deviceGps.EngineRunning,
                IsRunningOutsidePeriod = deviceGps.IsRunningOutsidePeriod,
                CellMcc = deviceGps.CellMcc,
                CellMnc = deviceGps.CellMnc
            };
        }

        /// <summary>
        /// Mirror of GetPrevious: the earliest record strictly after `date`, so a record stamped
        /// exactly at `date` is not returned.
        /// </summary>
        public DeviceGps GetNext(string deviceId, DateTime date)
        {
            return MongoSingle
            (
                Query.And
                (
                    Query.EQ(PropertyName<DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                    Query.GT(PropertyName<DeviceGps>(x => x.CreationTime), date)
                ),
                SortBy.Ascending(PropertyName<DeviceGps>(x => x.CreationTime)),
                true
            );
        }

        /// <summary>
        /// Newest record for the device regardless of content or ignition state, or null when the
        /// device has no records.
        /// </summary>
        public DeviceGps GetLast(string deviceId)
        {
            return MongoSingle
            (
                Query.And
                (
                    Query.EQ(PropertyName<DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId))
                ),
                SortBy.Descending(PropertyName<DeviceGps>(x => x.CreationTime)),
                true
            );
        }

        /// <summary>
        /// Newest record in the last ten days that has CAN data with a positive CAN odometer and
        /// ignition ON. Older valid records are ignored, so a device that has reported nothing
        /// valid within that window yields null.
        /// </summary>
        public DeviceGps GetLastValidDeviceCanBus(string deviceId)
        {
            return MongoSingle
            (
                Query.And
                (
                    Query.EQ(PropertyName<DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                    Query.Exists(PropertyName<DeviceGps>(x => x.DeviceCanBus)),
                    Query.Exists(PropertyName<DeviceGps>(x => x.DeviceInput)),
                    Query.EQ(PropertyName<DeviceGps>(x => x.DeviceInput.Ignition), EnumEventType.ON.ToInt()),
                    Query.GT(PropertyName<DeviceGps>(x => x.DeviceCanBus.Odometer), 0),
                    Query.GT(PropertyName<DeviceGps>(x => x.CreationTime), DateTimeUtil.Now.ToUtc().AddDays(-10D)) // NOSONAR
                ),
                SortBy.Descending(PropertyName<DeviceGps>(x => x.CreationTime)),
                true
            );
        }
    }
}
