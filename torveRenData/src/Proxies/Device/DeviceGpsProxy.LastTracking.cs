/*
 * Reads GPS tracking records for a device from a MongoDB collection and shapes them into the data,
 * API and report objects used elsewhere. The single-record lookups filter by device id and/or a
 * time cutoff, sort on CreationTime, and take the one record MongoSingle hands back: descending
 * order yields the newest record and ascending order the oldest. Each mapping replaces missing
 * sub-documents (outputs, inputs, linear inputs, comms) with fixed fallbacks so callers never have
 * to null-check them. The range queries return every record in an inclusive time window, either
 * through a LINQ projection or through a raw aggregation pipeline built from BSON stages.
 */
using _torveRen.Common.Data.Api;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using System;
using System.Linq;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using _torveRen.Common.Enumerator;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace _torveRen.Data.Proxies.Device
{
    /// <summary>Proxy para os dados do GpsGprs</summary>
    public partial class DeviceGpsProxy : MongoBase<DeviceGps, MongoSecondary>, IDeviceGps
    {
        #region Methods

        /// <summary>Busca o ultimo Tracking do GpsGprs</summary>
        /// <param name="deviceId">Identificador do GpsGprs</param>
        /// <returns>Dados do GpsGprs</returns>
        public DeviceGpsData GetLastTraking(string deviceId)
        {
            // The device id string goes through ObjectId.Parse, so a value that is not a valid
            // 24-digit hex id throws before any query runs. Sorting CreationTime descending puts
            // the device's newest record first.
            var data = MongoSingle(
                Query.And(
                    Query.EQ(PropertyName<DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId))),
                SortBy.Descending(PropertyName<DeviceGps>(x => x.CreationTime)));

            // With no record for the device, the caller still gets an object rather than null:
            // PositionNotValid is set and CreationTime is the current UTC time, while every other
            // field keeps its type default.
            if (data == null)
                return new DeviceGpsData { PositionNotValid = true, CreationTime = DateTimeUtil.UtcNow };

            // Each absent sub-document gets a fallback instead of throwing. Blocker, Buzzer and
            // Ignition fall back to the NONE event's int value, and PowerSupply falls back to -1
            // so it stays distinct from a real zero reading. Rpm and Hourmeter become 0 when
            // missing, IButton becomes an empty string, and IsOperating is false when IsWorking is
            // null. Edn2 to Edn4 are true only when the input equals the ON value, so NONE and OFF
            // both read as false.
            return new DeviceGpsData
            {
                ID = data.ID.ToString(),
                ID_Device = data.ID_Device.ToString(),
                Altitude = data.Altitude,
                Latitude = data.Latitude,
                Longitude = data.Longitude,
                NorthAngle = data.NorthAngle,
                Speed = data.Speed,
                IsMobile = data.IsMobile,
                CreationTime = data.CreationTime,
                Blocker = data.DeviceOutput != default ? data.DeviceOutput.Blocker : EnumEventType.NONE.ToInt(),
                Buzzer = data.DeviceOutput != default ? data.DeviceOutput.Buzzer : EnumEventType.NONE.ToInt(),
                PowerSupply = data.DeviceLinearInput != default && data.DeviceLinearInput.PowerSupply != default ? data.DeviceLinearInput.PowerSupply.Value : -1,
                Ignition = data.DeviceInput != default ? data.DeviceInput.Ignition : EnumEventType.NONE.ToInt(),
                Location = data.Location,
                DevicePointOfInterest = data.PointOfInterest,
                DeviceGeoFence = data.GeoFence,
                Edn2 = data.DeviceInput != default && data.DeviceInput.Edn2 == EnumEventType.ON.ToInt(),
                Edn3 = data.DeviceInput != default && data.DeviceInput.Edn3 == EnumEventType.ON.ToInt(),
                Edn4 = data.DeviceInput != default && data.DeviceInput.Edn4 == EnumEventType.ON.ToInt(),
                IButton = data.DeviceComm != default ? data.DeviceComm.IButton : "",
                Rpm = data.DeviceLinearInput != default && data.DeviceLinearInput.Rpm != default ? data.DeviceLinearInput.Rpm.Value : 0,
                Odometer = data.DeviceLinearInput != default ? data.DeviceLinearInput.Odometer : 0,
                Hourmeter = data.DeviceLinearInput != default && data.DeviceLinearInput.Hourmeter != default ? data.DeviceLinearInput.Hourmeter.Value : 0,
                DeviceCanBus = data.DeviceCanBus,
                CheckDateConection = true,
                IsMoving = data.IsMoving,
                IsOperating = data.IsWorking ?? false,
                Temperature1 = data.DeviceLinearInput != default ? data.DeviceLinearInput.Temperature1 : default,
                Temperature2 = data.DeviceLinearInput != default ? data.DeviceLinearInput.Temperature2 : default,
            };
        }

        /// <summary>Busca o ultimo Tracking do GpsGprs</summary>
        /// <param name="before">Data limite da busca</param>
        /// <returns>Dados do GpsGprs</returns>
        public DeviceGps GetLastTrackingBeforeDate(DateTime before)
        {
            // No device filter is applied, so this returns the newest record of any device whose
            // CreationTime is at or before the cutoff. The cutoff is passed through ToUtc first.
            var data = MongoSingle(
                Query.And(
                    Query.LTE(PropertyName<DeviceGps>(x => x.CreationTime), before.ToUtc())),
                SortBy.Descending(PropertyName<DeviceGps>(x => x.CreationTime)));

            // When nothing lies at or before the cutoff the result is null, unlike GetLastTraking,
            // which returns a placeholder.
            if (data == null)
                return null;

            return data;
        }

        /// <summary>Busca o ultimo Tracking do GpsGprs</summary>
        /// <param name="deviceId">Identificador do GpsGprs</param>
        /// <returns>Dados do GpsGprs</returns>
        public DeviceGpsApi GetLastTrakingApi(string deviceId, EnumManufacturer manufacturer, DateTime before)
        {
            // The device filter and the cutoff are combined with And. For example, if a device has
            // records at 10:00, 11:00 and 12:00 and before is 11:30, the descending sort makes the
            // 11:00 record the one returned.
            var data = MongoSingle(
                Query.And(
                    Query.EQ(PropertyName<DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                    Query.LTE(PropertyName<DeviceGps>(x => x.CreationTime), before.ToUtc())),
                SortBy.Descending(PropertyName<DeviceGps>(x => x.CreationTime)));

            // A device with no record at or before the cutoff yields null, so callers must check
            // for it.
            if (data == null)
                return null;

            // Blocker, buzzer and ignition become booleans that are true only for the ON value, so
            // a missing sub-document reads as off. The nullable Odometer is unwrapped, defaulting
            // to 0, and then cast to int. In the DateTime pattern, '/' and ':' are the current
            // culture's date and time separators, so the text depends on the thread culture.
            // TransmissionReason and DriverCode use null-conditional access and stay null when
            // DeviceComm is absent.
            return new DeviceGpsApi
            {
                Id = data.ID.ToString(),
                DeviceId = data.ID_Device.ToString(),
                Manufacturer = manufacturer,
                Altitude = data.Altitude,
                Latitude = data.Latitude,
                Longitude = data.Longitude,
                Direction = data.NorthAngle,
                Speed = data.Speed,
                BlockerOn = data.DeviceOutput != default && data.DeviceOutput.Blocker == EnumEventType.ON.ToInt(),
                BuzzerOn = data.DeviceOutput != default && data.DeviceOutput.Buzzer == EnumEventType.ON.ToInt(),
                IgnitionOn = data.DeviceInput != default && data.DeviceInput.Ignition == EnumEventType.ON.ToInt(),
                Rpm = data.DeviceLinearInput != default && data.DeviceLinearInput.Rpm != default ? data.DeviceLinearInput.Rpm.Value : 0,
                Odometer = (int)(data.DeviceLinearInput != default && data.DeviceLinearInput.Odometer != default ? data.DeviceLinearInput.Odometer.Value : 0),
                Hourmeter = data.DeviceLinearInput != default && data.DeviceLinearInput.Hourmeter != default ? data.DeviceLinearInput.Hourmeter.Value : 0,
                Location = data.Location,
                DriverId = data.DriverId.ToString(),
                TransmissionReason = data.DeviceComm?.TransmissionReason,
                DriverCode = data.DeviceComm?.IButton,
                DateTime = data.LocalCreationTime.ToString("dd/MM/yyyy HH:mm:ss"),
            };
        }

        /// <summary>Busca o ultimo Tracking do GpsGprs</summary>
        /// <param name="deviceId">Identificador do GpsGprs</param>
        /// <returns>Dados do GpsGprs</returns>
        public DeviceGpsApi GetLastTrakingApi(string deviceId, EnumManufacturer manufacturer)
        {
            // This overload uses only the device filter, so it returns the device's newest record
            // regardless of time.
            var data = MongoSingle(
                Query.And(
                    Query.EQ(PropertyName<DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId))),
                SortBy.Descending(PropertyName<DeviceGps>(x => x.CreationTime)));

            // A device with no records yields null here, not the PositionNotValid placeholder used
            // by GetLastTraking.
            if (data == null)
                return null;

            // The field mapping matches the overload that takes a cutoff, so any change to one
            // should be mirrored in the other to keep both API shapes identical.
            return new DeviceGpsApi
            {
                Id = data.ID.ToString(),
                DeviceId = data.ID_Device.ToString(),
                Manufacturer = manufacturer,
                Altitude = data.Altitude,
                Latitude = data.Latitude,
                Longitude = data.Longitude,
                Direction = data.NorthAngle,
                Speed = data.Speed,
                BlockerOn = data.DeviceOutput != default && data.DeviceOutput.Blocker == EnumEventType.ON.ToInt(),
                BuzzerOn = data.DeviceOutput != default && data.DeviceOutput.Buzzer == EnumEventType.ON.ToInt(),
                IgnitionOn = data.DeviceInput != default && data.DeviceInput.Ignition == EnumEventType.ON.ToInt(),
                Rpm = data.DeviceLinearInput != default && data.DeviceLinearInput.Rpm != default ? data.DeviceLinearInput.Rpm.Value : 0,
                Odometer = (int)(data.DeviceLinearInput != default && data.DeviceLinearInput.Odometer != default ? data.DeviceLinearInput.Odometer.Value : 0),
                Hourmeter = data.DeviceLinearInput != default && data.DeviceLinearInput.Hourmeter != default ? data.DeviceLinearInput.Hourmeter.Value : 0,
                Location = data.Location,
                DriverId = data.DriverId.ToString(),
                TransmissionReason = data.DeviceComm?.TransmissionReason,
                DriverCode = data.DeviceComm?.IButton,
                DateTime = data.LocalCreationTime.ToString("dd/MM/yyyy HH:mm:ss"),
            };
        }

        /// <summary>Busca o primeiro Tracking do GpsGprs</summary>
        /// <param name="deviceId">Identificador do GpsGprs</param>
        /// <returns>Dados do GpsGprs</returns>
        public DeviceGpsData GetFirstTraking(string deviceId)
        {
            // The ascending sort on CreationTime puts the device's oldest record first.
            var data = MongoSingle(
                Query.EQ(PropertyName<DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId)), SortBy.Ascending(PropertyName<DeviceGps>(x => x.CreationTime)));

            // This is the same placeholder as GetLastTraking: PositionNotValid with the current
            // UTC time when the device has no records.
            if (data == null)
                return new DeviceGpsData { PositionNotValid = true, CreationTime = DateTimeUtil.UtcNow };

            // Only position, outputs, ignition and location fields are filled. PowerSupply, Rpm,
            // Odometer, Hourmeter, the Edn inputs, IButton and the temperatures keep their type
            // defaults, not the fallbacks GetLastTraking uses.
            return new DeviceGpsData
            {
                ID = data.ID.ToString(),
                ID_Device = data.ID_Device.ToString(),
                Altitude = data.Altitude,
                Latitude = data.Latitude,
                Longitude = data.Longitude,
                NorthAngle = data.NorthAngle,
                Speed = data.Speed,
                IsMobile = data.IsMobile,
                CreationTime = data.CreationTime,
                Blocker = data.DeviceOutput != default ? data.DeviceOutput.Blocker : EnumEventType.NONE.ToInt(),
                Buzzer = data.DeviceOutput != default ? data.DeviceOutput.Buzzer : EnumEventType.NONE.ToInt(),
                Ignition = data.DeviceInput != default ? data.DeviceInput.Ignition : EnumEventType.NONE.ToInt(),
                Location = data.Location,
                DevicePointOfInterest = data.PointOfInterest,
                DeviceGeoFence = data.GeoFence,
                CheckDateConection = true,
            };
        }

        /// <summary>
        /// Both ends of the interval are inclusive, so a record stamped exactly at interval.End is
        /// included. A missing DeviceInput or DeviceLinearInput, or a null Rpm, maps to the NONE
        /// value or 0 through the null-coalescing chains. Latitude and Longitude are packed into a
        /// PointData for the report row.
        /// </summary>
        public List<DeviceReportSpeedRpmData> GetSpeedRpmReport(string deviceId, Interval interval) =>
            MongoSelect(x => x.ID_Device == ObjectId.Parse(deviceId) && x.CreationTime >= interval.Start && x.CreationTime <= interval.End)
                .Select(x => new DeviceReportSpeedRpmData
                {
                    ID_DeviceGps = x.ID.ToString(),
                    Ignition = x.DeviceInput?.Ignition ?? EnumEventType.NONE.ToInt(),
                    Speed = x.Speed,
                    Rpm = x.DeviceLinearInput?.Rpm ?? 0,
                    CreationTime = x.CreationTime,
                    Point = new PointData
                    {
                        Latitude = x.Latitude,
                        Longitude = x.Longitude
                    },
                    Location = x.Location,
                    DevicePointOfInterest = x.PointOfInterest,
                    DeviceGeoFence = x.GeoFence
                }).Materialize(true);

        /// <summary>
        /// This builds a four-stage aggregation pipeline (match, project, group, sort) and
        /// deserializes its output into DeviceTracerData rows. The stages must stay in this order:
        /// the group and sort stages refer to the short field names that only exist after the
        /// project stage.
        /// </summary>
        public List<DeviceTracerData> GetAllForTracer(string deviceId, Interval interval)
        {
            // Field names come from nameof on DeviceGps, so they only match if the stored BSON
            // element names equal the C# property names. The interval bounds use $gte and $lte, so
            // both ends are inclusive, matching GetSpeedRpmReport.
            var match = new BsonDocument
            {
                {
                    "$match", new BsonDocument()
                                        .Add(nameof(DeviceGps.ID_Device), new BsonDocument()
                                                                .Add("$eq", ObjectId.Parse(deviceId)))
                                        .Add(nameof(DeviceGps.CreationTime), new BsonDocument
                                        {
                                            { "$gte", interval.Start },
                                            { "$lte", interval.End }
                                        })
                }
            };

            // Stored fields, including nested paths such as DeviceLinearInput.Rpm and
            // DeviceComm.Network, are renamed to DeviceTracerData's short property names. A path
            // missing from a document is simply left out of that projected document. The
            // document's _id is copied into Id so the next stage can group on it.
            var project = new BsonDocument
            {
                {
                    "$project", new BsonDocument
                                    {
                                        { "Id", "$_id" },
                                        { nameof(DeviceTracerData.Speed),"$Speed" },
                                        { nameof(DeviceTracerData.Rpm),"$DeviceLinearInput.Rpm" },
                                        { nameof(DeviceTracerData.Ign),"$DeviceInput.Ignition" },
                                        { nameof(DeviceTracerData.Time),"$CreationTime"},
                                        { nameof(DeviceTracerData.Lat),"$Latitude" },
                                        { nameof(DeviceTracerData.Lng),"$Longitude" },
                                        { nameof(DeviceTracerData.Ntw),"$DeviceComm.Network" },
                                        { nameof(DeviceTracerData.Evt),"$DeviceComm.Events" },
                                        { nameof(DeviceTracerData.Scn),"$DeviceCanBus.SpraySection" },
                                        { nameof(DeviceTracerData.Seed),"$DeviceCanBus.Seed" },
                                        { nameof(DeviceTracerData.Idx),"$MemoryIndex" }
                                    }
                }
            };

            // The grouping key is the original document _id, which is unique in a collection, so
            // each group holds exactly one document. Each $max therefore just returns that
            // document's own value; $max ignores nulls and yields null when the field is absent.
            // The output carries the key as _id alongside the short field names.
            var group = new BsonDocument
            {
                {
                    "$group", new BsonDocument
                                    {
                                        { "_id", "$Id" },
                                        { nameof(DeviceTracerData.Speed), new BsonDocument()
                                                            .Add("$max", "$"+nameof(DeviceTracerData.Speed)) },
                                        { nameof(DeviceTracerData.Rpm), new BsonDocument()
                                                            .Add("$max", "$"+nameof(DeviceTracerData.Rpm)) },
                                        { nameof(DeviceTracerData.Ign),new BsonDocument()
                                                            .Add("$max", "$"+nameof(DeviceTracerData.Ign)) },
                                        { nameof(DeviceTracerData.Lat),new BsonDocument()
                                                            .Add("$max", "$"+nameof(DeviceTracerData.Lat)) },
                                        { nameof(DeviceTracerData.Lng),new BsonDocument()
                                                            .Add("$max", "$"+nameof(DeviceTracerData.Lng)) },
                                        { nameof(DeviceTracerData.Idx),new BsonDocument()
                                                            .Add("$max", "$"+nameof(DeviceTracerData.Idx)) },
                                        { nameof(DeviceTracerData.Evt),new BsonDocument()
                                                            .Add("$max", "$"+nameof(DeviceTracerData.Evt)) },
                                        { nameof(DeviceTracerData.Ntw),new BsonDocument()
                                                            .Add("$max", "$"+nameof(DeviceTracerData.Ntw)) },
                                        { nameof(DeviceTracerData.Scn),new BsonDocument()
                                                            .Add("$max", "$"+nameof(DeviceTracerData.Scn)) },
                                        { nameof(DeviceTracerData.Seed),new BsonDocument()
                                                            .Add("$max", "$"+nameof(DeviceTracerData.Seed)) },
                                        { nameof(DeviceTracerData.Time),new BsonDocument()
                                                            .Add("$max", "$"+nameof(DeviceTracerData.Time)) },
                                    }
                }
            };

            // MongoDB does not guarantee any order for $group output, so this stage sorts the rows
            // by Time ascending to restore chronological order.
            var sort = new BsonDocument
            {
                {
                    "$sort", new BsonDocument
                                    {
                                        { nameof(DeviceTracerData.Time), 1 }
                                    }
                }
            };

            // The aggregate result is converted to JSON text and read back with BsonSerializer as
            // a list of DeviceTracerData. Any renaming in the project or group stages must
            // therefore stay in line with how DeviceTracerData is mapped, or those fields will
            // come back empty.
            return BsonSerializer.Deserialize<List<DeviceTracerData>>(MongoAggregate(match, project, group, sort).ToJson());
        }

        #endregion Methods
    }
}
