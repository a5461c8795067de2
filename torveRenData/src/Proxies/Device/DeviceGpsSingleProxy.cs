/*
 * Keeps the latest state of each device in one MongoDB document of DeviceGpsSingle, upserted by
 * ID_Device, and turns those documents back into API shapes. The write side builds field-level
 * $set updates with UpdateBuilder. The DeviceGps Save uses its flags to pick the control fields,
 * the driver id and one of three CAN bus strategies, and adds a CreationTime filter so an older
 * reading does not replace a newer one. The smaller Update methods each set one field or block;
 * some match by ID or ID_DeviceGps rather than by the device. The read side loads documents by
 * device ids, by time or by marker fields, and projects them into DeviceGpsData or
 * DeviceGpsDataSimple with defaults for missing subdocuments. Save and GetAllWithoutLocation are
 * linked: a save without a location stores a Location with Submitted set to true, and that flag is
 * what GetAllWithoutLocation selects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using _torveRen.Common.Data.Api;
using _torveRen.Common.Text;

namespace _torveRen.Data.Proxies.Device
{
    /// <summary>
    /// Data proxy over the DeviceGpsSingle collection. It exposes upserts, targeted field updates
    /// and projections of the stored per-device document through IDeviceGpsSingle.
    /// </summary>
    public class DeviceGpsSingleProxy : MongoBase<DeviceGpsSingle, MongoPrimary>, IDeviceGpsSingle
    {
        public DeviceGpsSingleProxy()
            : base(false, true, true, false)
        {

        }

        #region Save

        /// <summary>
        /// Upserts the device document from one DeviceGps reading. Fields are written one by one
        /// with $set, so stored fields the reading does not touch keep their values. processControl
        /// adds the driver name, geofence, point of interest and area status.
        /// driverNameOnIgnitionOff decides when DriverId is written. The NewTec and Norvelix flags
        /// choose how DeviceCanBus is stored. doForceUpdate can drop the rule that only newer
        /// readings win. The deviceId string must parse as an ObjectId.
        /// </summary>
        public void Save(
            string deviceId,
            DeviceGps deviceGps,
            bool doForceUpdate = false,
            bool processControl = false,
            DeviceAreaTypeStatus areaTypeStatus = null,
            bool forceRemoveAreaTypeStatus = false,
            bool isNorvelixBehavior = false,
            bool isNewTecBehavior = false,
            LocationNew location = null,
            bool driverNameOnIgnitionOff = false)
        {
            // Every Set and SetWrapped below adds one field to a single update. All of them reach
            // the server together in the MongoUpdate call at the end, and nothing is written
            // before that call.
            var builder = new UpdateBuilder();
            // The stored ID_Device comes from the reading, while the filter uses the deviceId
            // argument. Both are expected to name the same device, or an upsert can create a
            // document whose ID_Device differs from the query.
            builder.Set(PropertyName<DeviceGpsSingle>(x => x.ID_Device), deviceGps.ID_Device);
            // ID_DeviceGps points at the reading this snapshot came from. UpdatePointOfInterest,
            // UpdateGeoFence and UpdatePosition later use it to find this document.
            builder.Set(PropertyName<DeviceGpsSingle>(x => x.ID_DeviceGps), deviceGps.ID);
            builder.Set(PropertyName<DeviceGpsSingle>(x => x.ID_Manufacturer), deviceGps.ID_Manufacturer);
            builder.Set(PropertyName<DeviceGpsSingle>(x => x.Altitude), deviceGps.Altitude);
            builder.Set(PropertyName<DeviceGpsSingle>(x => x.CreationTime), deviceGps.CreationTime); // data utc
            builder.Set(PropertyName<DeviceGpsSingle>(x => x.IsMobile), deviceGps.IsMobile);
            builder.Set(PropertyName<DeviceGpsSingle>(x => x.IsMoving), deviceGps.IsMoving);
            builder.Set(PropertyName<DeviceGpsSingle>(x => x.Latitude), deviceGps.Latitude);
            builder.Set(PropertyName<DeviceGpsSingle>(x => x.Longitude), deviceGps.Longitude);
            builder.Set(PropertyName<DeviceGpsSingle>(x => x.IsRunningOutsidePeriod), deviceGps.IsRunningOutsidePeriod);

            // The cell codes are written only as a pair. If either is missing, both stored values
            // stay as they were, so a half-filled pair never overwrites a complete one.
            if (deviceGps.CellMcc.HasValue && deviceGps.CellMnc.HasValue)
            {
                builder.Set(PropertyName<DeviceGpsSingle>(x => x.CellMcc), deviceGps.CellMcc);
                builder.Set(PropertyName<DeviceGpsSingle>(x => x.CellMnc), deviceGps.CellMnc);
            }

            if (processControl)
            {
                // These control fields are written only when processControl is true. Without it,
                // the stored driver name, geofence and point of interest stay unchanged.
                builder.Set(PropertyName<DeviceGpsSingle>(x => x.DriverName), deviceGps.DriverName);
                builder.SetWrapped<DeviceGeoFence>(PropertyName<DeviceGpsSingle>(x => x.GeoFence), deviceGps.GeoFence);
                builder.SetWrapped<DevicePointOfInterest>(PropertyName<DeviceGpsSingle>(x => x.PointOfInterest), deviceGps.PointOfInterest);

                // Three outcomes for AreaTypeStatus. With forceRemoveAreaTypeStatus set, an empty
                // DeviceAreaTypeStatus replaces the stored one, even if areaTypeStatus was passed.
                // With a non-null areaTypeStatus and no force, that status is written. With null
                // and no force, the stored status is kept.
                if (areaTypeStatus is not null && !forceRemoveAreaTypeStatus)
                    builder.SetWrapped(PropertyName<DeviceGpsSingle>(x => x.AreaTypeStatus), areaTypeStatus);
                else if (forceRemoveAreaTypeStatus)
                    builder.SetWrapped(PropertyName<DeviceGpsSingle>(x => x.AreaTypeStatus), new DeviceAreaTypeStatus());
            }

            // Copies a positive CAN bus Rpm into the linear input on the caller's own object, so
            // later reads of DeviceLinearInput.Rpm see the CAN value. It has to run before the Rpm
            // field below is queued. Example: CAN Rpm 1800 and linear Rpm 0 store 1800; CAN Rpm 0
            // or null leaves the linear value as it was.
            if (deviceGps.DeviceLinearInput != null && deviceGps.DeviceCanBus?.Rpm > 0)
                deviceGps.DeviceLinearInput.Rpm = deviceGps.DeviceCanBus.Rpm;

            // A null NorthAngle is stored as an empty string, not as a missing value.
            builder.Set(PropertyName<DeviceGpsSingle>(x => x.NorthAngle), deviceGps.NorthAngle ?? string.Empty);
            builder.Set(PropertyName<DeviceGpsSingle>(x => x.Speed), deviceGps.Speed);
            builder.Set(PropertyName<DeviceGpsSingle>(x => x.GprsQuality), deviceGps.GprsQuality);
            builder.Set(PropertyName<DeviceGpsSingle>(x => x.Hdop), deviceGps.Hdop);
            builder.Set(PropertyName<DeviceGpsSingle>(x => x.Type), deviceGps.Type);

            // These whole subdocuments are replaced on every save, whatever processControl says.
            // Any nested field the incoming objects do not carry is therefore lost.
            builder.SetWrapped<DeviceOutput>(PropertyName<DeviceGpsSingle>(x => x.DeviceOutput), deviceGps.DeviceOutput);
            builder.SetWrapped<DeviceComm>(PropertyName<DeviceGpsSingle>(x => x.DeviceComm), deviceGps.DeviceComm);
            builder.SetWrapped<DeviceEvent>(PropertyName<DeviceGpsSingle>(x => x.DeviceEvent), deviceGps.DeviceEvent);
            builder.SetWrapped<DeviceInput>(PropertyName<DeviceGpsSingle>(x => x.DeviceInput), deviceGps.DeviceInput);
            builder.SetWrapped<List<string>>(PropertyName<DeviceGpsSingle>(x => x.Drivers), deviceGps.Drivers);
            builder.SetWrapped<bool>(PropertyName<DeviceGpsSingle>(x => x.TrueDriver), deviceGps.TrueDriver);

            // The linear input is written as dotted paths, one nested field at a time. Nested
            // fields not listed here, such as the temperatures that are skipped below, keep their
            // stored values and the whole subdocument is not replaced.
            builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceLinearInput.Speed), deviceGps.DeviceLinearInput.Speed);
            builder.SetWrapped<double?>(PropertyName<DeviceGpsSingle>(x => x.DeviceLinearInput.SpeedTachograph), deviceGps.DeviceLinearInput.SpeedTachograph);
            builder.SetWrapped<double?>(PropertyName<DeviceGpsSingle>(x => x.DeviceLinearInput.Odometer), deviceGps.DeviceLinearInput.Odometer);
            builder.SetWrapped<long?>(PropertyName<DeviceGpsSingle>(x => x.DeviceLinearInput.Hourmeter), deviceGps.DeviceLinearInput.Hourmeter);
            builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceLinearInput.Rpm), deviceGps.DeviceLinearInput.Rpm);
            builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceLinearInput.MainBattery), deviceGps.DeviceLinearInput.MainBattery);
            builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceLinearInput.BackBattery), deviceGps.DeviceLinearInput.BackBattery);

            // Temperature1 and its status and raw value are written only when the reading has
            // Temperature1. DateTemperature is stamped with DateTimeUtil.Now only in this case, so
            // it records when the first probe last reported. Get(List) returns that stamp.
            if (deviceGps.DeviceLinearInput.Temperature1 is not null)
            {
                builder.SetWrapped<double?>(PropertyName<DeviceGpsSingle>(x => x.DeviceLinearInput.Temperature1), deviceGps.DeviceLinearInput.Temperature1);
                builder.SetWrapped<int>(PropertyName<DeviceGpsSingle>(x => x.DeviceLinearInput.Temperature1Status), deviceGps.DeviceLinearInput.Temperature1Status);
                builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceLinearInput.Temp1), deviceGps.DeviceLinearInput.Temp1);
                builder.SetWrapped<DateTime>(PropertyName<DeviceGpsSingle>(x => x.DateTemperature), DateTimeUtil.Now);
            }

            // Temperature2 follows the same rule as Temperature1 but does not touch
            // DateTemperature.
            if (deviceGps.DeviceLinearInput.Temperature2 is not null)
            {
                builder.SetWrapped<double?>(PropertyName<DeviceGpsSingle>(x => x.DeviceLinearInput.Temperature2), deviceGps.DeviceLinearInput.Temperature2);
                builder.SetWrapped<int>(PropertyName<DeviceGpsSingle>(x => x.DeviceLinearInput.Temperature2Status), deviceGps.DeviceLinearInput.Temperature2Status);
                builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceLinearInput.Temp2), deviceGps.DeviceLinearInput.Temp2);
            }

            // Temperature3, Temperature4 and the temperature flags are written on every save, even
            // when null, unlike probes 1 and 2.
            builder.SetWrapped<double?>(PropertyName<DeviceGpsSingle>(x => x.DeviceLinearInput.Temperature3), deviceGps.DeviceLinearInput.Temperature3);
            builder.SetWrapped<double?>(PropertyName<DeviceGpsSingle>(x => x.DeviceLinearInput.Temperature4), deviceGps.DeviceLinearInput.Temperature4);
            builder.SetWrapped<bool>(PropertyName<DeviceGpsSingle>(x => x.DeviceLinearInput.DoHaveTemperature), deviceGps.DeviceLinearInput.DoHaveTemperature);
            builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceLinearInput.Temp3), deviceGps.DeviceLinearInput.Temp3);
            builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceLinearInput.Temp4), deviceGps.DeviceLinearInput.Temp4);
            builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceLinearInput.Temp5), deviceGps.DeviceLinearInput.Temp5);
            builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceLinearInput.Temp6), deviceGps.DeviceLinearInput.Temp6);

            builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceLinearInput.Counter), deviceGps.DeviceLinearInput.Counter);
            builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceLinearInput.GPSSpeed), deviceGps.DeviceLinearInput.GPSSpeed);
            builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceLinearInput.OdometerAcc), deviceGps.DeviceLinearInput.OdometerAcc);
            builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceLinearInput.SpeedRatioOd), deviceGps.DeviceLinearInput.SpeedRatioOd);

            builder.SetWrapped<bool>(PropertyName<DeviceGpsSingle>(x => x.DeviceLinearInput.ChargingBattery), deviceGps.DeviceLinearInput.ChargingBattery);
            builder.SetWrapped<double?>(PropertyName<DeviceGpsSingle>(x => x.DeviceLinearInput.PowerSupply), deviceGps.DeviceLinearInput.PowerSupply);
            builder.SetWrapped<long?>(PropertyName<DeviceGpsSingle>(x => x.DeviceLinearInput.Temperature), deviceGps.DeviceLinearInput.Temperature);

            // Without a location, a LocationNew with only Submitted set to true is stored.
            // GetAllWithoutLocation selects documents by that flag, which is how positions still
            // waiting for an address are found.
            if (location is null)
            {
                builder.SetWrapped<LocationNew>(PropertyName<DeviceGpsSingle>(x => x.Location), new LocationNew { Submitted = true });
            }
            else
            {
                // A provided location replaces Location. KeepLocation is updated only when the
                // location has a non-empty State, so it holds the last location that carried one.
                builder.SetWrapped<LocationNew>(PropertyName<DeviceGpsSingle>(x => x.Location), location);

                if (!string.IsNullOrEmpty(location.State))
                    builder.SetWrapped<LocationNew>(PropertyName<DeviceGpsSingle>(x => x.KeepLocation), location);
            }

            // A reading without DeviceInput counts as ignition off.
            var isIgnitionOn = deviceGps.DeviceInput?.IgnitionOn ?? false;
            // isDriverValid is false for ObjectId.Empty and for the parsed literal compared here;
            // any other id counts as valid.
            var isDriverValid = deviceGps.DriverId != ObjectId.Empty && !deviceGps.DriverId.Equals(new ObjectId("000000000000000000000000"));

            // With driverNameOnIgnitionOff set, DriverId is written only when the ignition is on
            // and the driver is valid; every other case keeps the stored driver.
            if (driverNameOnIgnitionOff && (isIgnitionOn && isDriverValid))
            {
                builder.SetWrapped<ObjectId>(PropertyName<DeviceGpsSingle>(x => x.DriverId), deviceGps.DriverId);
            }
            else if (!driverNameOnIgnitionOff)
            {
                if (isDriverValid || !isIgnitionOn)
                    builder.SetWrapped<ObjectId>(PropertyName<DeviceGpsSingle>(x => x.DriverId), deviceGps.DriverId);
            }

            // MemoryIndex is written on every save, a null included.
            builder.SetWrapped<long?>(PropertyName<DeviceGpsSingle>(x => x.MemoryIndex), deviceGps.MemoryIndex);

            // Macro input is replaced only when the reading carries one; otherwise the stored
            // macro state stays.
            if (deviceGps.DeviceMacroInput != null)
                builder.SetWrapped<DeviceMacroInput>(PropertyName<DeviceGpsSingle>(x => x.DeviceMacroInput), deviceGps.DeviceMacroInput);

            // Only one CAN bus strategy applies per save. NewTec sets the speed and Rpm fields
            // field by field, even when they are null. Norvelix merges only the non-null fields.
            // All other devices replace the whole subdocument, and only when the odometer is
            // positive.
            if (isNewTecBehavior)
            {
                builder.SetWrapped<double?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.Speed), deviceGps.DeviceCanBus?.Speed);
                builder.SetWrapped<double?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.SpeedAverage), deviceGps.DeviceCanBus?.SpeedAverage);
                builder.SetWrapped<double?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.SpeedMax), deviceGps.DeviceCanBus?.SpeedMax);
                builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.Rpm), deviceGps.DeviceCanBus?.Rpm);
                builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.RpmAverage), deviceGps.DeviceCanBus?.RpmAverage);
                builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.RpmMax), deviceGps.DeviceCanBus?.RpmMax);
                // On the NewTec path the CAN CreationTime is the reading's CreationTime, not a
                // time carried inside DeviceCanBus.
                builder.SetWrapped<DateTime>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.CreationTime), deviceGps.CreationTime);

                // Hourmeter and Odometer are skipped when null, so a NewTec message without them
                // keeps the last stored counters.
                if (deviceGps.DeviceCanBus?.Hourmeter != null)
                    builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.Hourmeter), deviceGps.DeviceCanBus?.Hourmeter);

                if (deviceGps.DeviceCanBus?.Odometer != null)
                    builder.SetWrapped<double?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.Odometer), deviceGps.DeviceCanBus?.Odometer);
            }
            else if (isNorvelixBehavior)
            {
                // Norvelix readings go through MergeDeviceCanBus, which writes only the CAN fields
                // that have values.
                MergeDeviceCanBus(deviceGps, builder);
            }
            else if (deviceGps.DeviceCanBus?.Odometer > 0)
            {
                // For other devices the whole CAN subdocument is replaced only when Odometer is
                // above zero. Example: Odometer 0 or null writes nothing and keeps the stored
                // block. This line also stamps the caller's DeviceCanBus with the reading's
                // CreationTime before it is stored.
                deviceGps.DeviceCanBus.CreationTime = deviceGps.CreationTime;
                builder.SetWrapped<DeviceCanBus>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus), deviceGps.DeviceCanBus);
            }

            var queries = new List<IMongoQuery>();
            // The filter always starts with the device id. ObjectId.Parse throws a FormatException
            // when deviceId is not a 24-digit hex string, so nothing is written in that case.
            queries.Add(Query.EQ(PropertyName<DeviceGpsSingle>(x => x.ID_Device), ObjectId.Parse(deviceId)));

            if (!isNorvelixBehavior)
            {
                // Unless this is a Norvelix reading, the stored document is matched only while its
                // CreationTime is older than the incoming one, so a late or replayed reading never
                // overwrites a newer position. The filter is dropped only when doForceUpdate is
                // set and the reading is at least 5 minutes old; a forced reading from the last 5
                // minutes still has to be newer.
                if (doForceUpdate == false || DateTimeUtil.UtcNow.Subtract(deviceGps.CreationTime).TotalMinutes < 5)
                    queries.Add(Query.LT(PropertyName<DeviceGpsSingle>(x => x.CreationTime), deviceGps.CreationTime));
            }

            // Upsert creates the document when the filter matches none. The write concern is
            // Unacknowledged, so the call returns without waiting for the server, and a failed
            // write is not reported to the caller. Example for the guard above: with doForceUpdate
            // set, a reading 3 minutes old must still be newer than the stored one, while a
            // reading 10 minutes old overwrites it.
            MongoUpdate(Query.And(queries), builder, UpdateFlags.Upsert, MongoDB.Driver.WriteConcern.Unacknowledged);
        }

        /// <summary>
        /// Upserts a BelbeVik status reading. Unlike the DeviceGps overload it has no
        /// CreationTime guard, so an older status can overwrite a newer position time.
        /// </summary>
        public void Save(string deviceId, BelbeVikStatus bcStatus)
        {
            // Each BelbeVik field is set one at a time. Subdocument fields use dotted paths, so
            // other nested values in DeviceLinearInput, DeviceEvent, DeviceInput and DeviceComm
            // are kept.
            var builder = new UpdateBuilder();
            builder.Set(PropertyName<DeviceGpsSingle>(x => x.CreationTime), bcStatus.DateTime);
            // The float speed is widened to double for the top-level Speed field. The float itself
            // is also kept inside DeviceBelbeVikStatus below.
            builder.Set(PropertyName<DeviceGpsSingle>(x => x.Speed), (double)bcStatus.Speed);

            // Coordinates are written only when present, both at the top level and inside
            // DeviceBelbeVikStatus. A status without a fix keeps the last stored position.
            if (bcStatus.Latitude.HasValue)
            {
                builder.Set(PropertyName<DeviceGpsSingle>(x => x.Latitude), (double?)bcStatus.Latitude);
                builder.SetWrapped<float?>(PropertyName<DeviceGpsSingle>(x => x.DeviceBelbeVikStatus.Latitude), bcStatus.Latitude);
            }
            if (bcStatus.Longitude.HasValue)
            {
                builder.Set(PropertyName<DeviceGpsSingle>(x => x.Longitude), (double?)bcStatus.Longitude);
                builder.SetWrapped<float?>(PropertyName<DeviceGpsSingle>(x => x.DeviceBelbeVikStatus.Longitude), bcStatus.Longitude);
            }

            // UpdateTime inside DeviceBelbeVikStatus takes the same DateTime as the top-level
            // CreationTime.
            builder.SetWrapped<DateTime>(PropertyName<DeviceGpsSingle>(x => x.DeviceBelbeVikStatus.UpdateTime), bcStatus.DateTime);
            builder.SetWrapped<float>(PropertyName<DeviceGpsSingle>(x => x.DeviceBelbeVikStatus.Speed), bcStatus.Speed);
            // The status battery value is stored in DeviceLinearInput.PowerSupply, which the read
            // methods return as PowerSupply.
            builder.SetWrapped<float>(PropertyName<DeviceGpsSingle>(x => x.DeviceLinearInput.PowerSupply), bcStatus.Battery);

            // The single ignition boolean becomes EnumEventType.ON or OFF, and that same value is
            // written to three fields: DeviceEvent.Ignition, DeviceInput.Ignition and
            // DeviceInput.DiscAntGps.
            builder.SetWrapped<int>(PropertyName<DeviceGpsSingle>(x => x.DeviceEvent.Ignition), bcStatus.Igntion ? (int)EnumEventType.ON : (int)EnumEventType.OFF);
            builder.SetWrapped<int>(PropertyName<DeviceGpsSingle>(x => x.DeviceInput.Ignition), bcStatus.Igntion ? (int)EnumEventType.ON : (int)EnumEventType.OFF);
            builder.SetWrapped<int>(PropertyName<DeviceGpsSingle>(x => x.DeviceInput.DiscAntGps), bcStatus.Igntion ? (int)EnumEventType.ON : (int)EnumEventType.OFF);

            // Communication fields are set one by one. The nullable ones, Network, NetworkStrength
            // and TComStatus, are written even when null.
            builder.SetWrapped<short>(PropertyName<DeviceGpsSingle>(x => x.DeviceComm.Rssi), bcStatus.Rssi);
            builder.SetWrapped<EnumNetwork?>(PropertyName<DeviceGpsSingle>(x => x.DeviceComm.Network), bcStatus.Network);
            builder.SetWrapped<short?>(PropertyName<DeviceGpsSingle>(x => x.DeviceComm.NetworkStrength), bcStatus.NetworkStrength);
            builder.SetWrapped<bool>(PropertyName<DeviceGpsSingle>(x => x.DeviceComm.ConnectedAntenna), bcStatus.Antenna);
            builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceComm.TComStatus), bcStatus.TComStatus);

            var queries = new List<IMongoQuery>();

            // The filter matches by device id only, with no time condition.
            queries.Add(Query.EQ(PropertyName<DeviceGpsSingle>(x => x.ID_Device), ObjectId.Parse(deviceId)));

            MongoUpdate(Query.And(queries), builder, UpdateFlags.Upsert, MongoDB.Driver.WriteConcern.Unacknowledged);
        }

        /// <summary>
        /// Clears the speed and CAN engine readings of one device, for when its signal is lost.
        /// Top-level Speed becomes BSON null, and the CAN Rpm and Speed values with their averages
        /// and maxima become null. Everything else, including DeviceLinearInput.Rpm, is left as it
        /// was. Upsert means a device with no document gets one holding only these nulls and its
        /// ID_Device.
        /// </summary>
        public void UpdateRemovingValuesWhenLostSignal(string deviceId)
        {
            var builder = new UpdateBuilder();
            builder.Set(PropertyName<DeviceGpsSingle>(x => x.Speed), BsonNull.Value);

            builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.Rpm), null);
            builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.RpmAverage), null);
            builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.RpmMax), null);
            builder.SetWrapped<double?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.Speed), null);
            builder.SetWrapped<double?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.SpeedAverage), null);
            builder.SetWrapped<double?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.SpeedMax), null);

            var queries = new List<IMongoQuery>();

            queries.Add(Query.EQ(PropertyName<DeviceGpsSingle>(x => x.ID_Device), ObjectId.Parse(deviceId)));

            MongoUpdate(Query.And(queries), builder, UpdateFlags.Upsert, MongoDB.Driver.WriteConcern.Unacknowledged);
        }

        /// <summary>
        /// Replaces Location on the document whose own ID equals id, not ID_Device. Callers such as
        /// the geocoding flow pass the Id that GetAllWithoutLocation returns, which is that
        /// document ID.
        /// </summary>
        public void UpdateLocation(string id, LocationNew location)
        {
            MongoUpdate(
                Query.EQ(PropertyName<DeviceGpsSingle>(x => x.ID), ObjectId.Parse(id)),
                Update.SetWrapped<LocationNew>(PropertyName<DeviceGpsSingle>(x => x.Location), location)
            );
        }

        /// <summary>
        /// Refreshes the parts of the device document that come from the last position. Each null
        /// argument leaves its stored part alone, except memoryIndex, which is always written.
        /// Upsert creates the document when the device has none.
        /// </summary>
        public void UpdateLastPosition(string deviceId, DevicePointOfInterest devicePointOfInterest, DeviceGeoFence deviceGeoFence, DeviceMacroInput deviceMacroInput, DeviceComm deviceComm, long? memoryIndex)
        {
            var queries = new List<IMongoQuery>();
            queries.Add(Query.EQ(PropertyName<DeviceGpsSingle>(x => x.ID_Device), MongoDB.Bson.ObjectId.Parse(deviceId)));

            var builder = new UpdateBuilder();

            if (devicePointOfInterest != null)
                builder.SetWrapped<DevicePointOfInterest>(PropertyName<DeviceGpsSingle>(x => x.PointOfInterest), devicePointOfInterest);

            if (deviceGeoFence != null)
                builder.SetWrapped<DeviceGeoFence>(PropertyName<DeviceGpsSingle>(x => x.GeoFence), deviceGeoFence);

            if (deviceMacroInput != null)
                builder.SetWrapped<DeviceMacroInput>(PropertyName<DeviceGpsSingle>(x => x.DeviceMacroInput), deviceMacroInput);

            if (deviceComm != null)
            {
                // When DeviceComm is given, the top-level Ibutton gets a copy of its IButton
                // reduced by Text.OnlyNumbersAnLetters. GetSimple returns that copy as DriverCode.
                builder.Set(PropertyName<DeviceGpsSingle>(x => x.Ibutton), Text.OnlyNumbersAnLetters(deviceComm.IButton));
                builder.SetWrapped<DeviceComm>(PropertyName<DeviceGpsSingle>(x => x.DeviceComm), deviceComm);
            }

            builder.SetWrapped<long?>(PropertyName<DeviceGpsSingle>(x => x.MemoryIndex), memoryIndex);

            MongoUpdate(Query.And(queries), builder, UpdateFlags.Upsert, MongoDB.Driver.WriteConcern.Unacknowledged);
        }

        /// <summary>
        /// Sets only the InFirmwareUpdate flag. It takes an ObjectId rather than a string, so
        /// nothing is parsed here. UpdateBuilder.Set returns the builder itself, which is why its
        /// result can be passed straight in as the update. GetAll, GetSimple and the other simple
        /// projections return this flag.
        /// </summary>
        public void UpdateInFirmwareUpdate(ObjectId deviceId, bool inFirmwareUpdate)
        {
            var builder = new UpdateBuilder();

            MongoUpdate(Query.EQ(PropertyName<DeviceGpsSingle>(x => x.ID_Device), deviceId),
                builder.Set(PropertyName<DeviceGpsSingle>(x => x.InFirmwareUpdate), inFirmwareUpdate));
        }

        /// <summary>
        /// Writes only MemoryIndex for one device, a null included, and upserts like Save does.
        /// </summary>
        public void UpdateMemoryIndex(string deviceId, long? memoryIndex)
        {
            var queries = new List<IMongoQuery>();
            queries.Add(Query.EQ(PropertyName<DeviceGpsSingle>(x => x.ID_Device), MongoDB.Bson.ObjectId.Parse(deviceId)));

            var builder = new UpdateBuilder();
            builder.SetWrapped<long?>(PropertyName<DeviceGpsSingle>(x => x.MemoryIndex), memoryIndex);

            MongoUpdate(Query.And(queries), builder, UpdateFlags.Upsert, MongoDB.Driver.WriteConcern.Unacknowledged);
        }

        /// <summary>
        /// Sets the free-text Observation of the device document. GetDeviceGpsDataSingle and
        /// Get(List) return it.
        /// </summary>
        public void UpdateObservation(string deviceId, string observation)
        {
            MongoUpdate(
                Query.EQ(PropertyName<DeviceGpsSingle>(x => x.ID_Device), MongoDB.Bson.ObjectId.Parse(deviceId)),
                Update.Set(PropertyName<DeviceGpsSingle>(x => x.Observation), observation)
            );
        }

        /// <summary>
        /// Matches by ID_DeviceGps, the reading id that Save stored, not by the device. So the
        /// update lands only while the document still holds that reading. Once a newer save has
        /// replaced ID_DeviceGps, it matches nothing.
        /// </summary>
        public void UpdatePointOfInterest(string deviceGpsId, DevicePointOfInterest pointOfInterest)
        {
            MongoUpdate(
                Query.EQ(PropertyName<DeviceGpsSingle>(x => x.ID_DeviceGps), MongoDB.Bson.ObjectId.Parse(deviceGpsId)),
                Update.SetWrapped<DevicePointOfInterest>(PropertyName<DeviceGpsSingle>(x => x.PointOfInterest), pointOfInterest)
            );
        }

        /// <summary>
        /// Same reading-id match as UpdatePointOfInterest, here replacing GeoFence.
        /// </summary>
        public void UpdateGeoFence(string deviceGpsId, DeviceGeoFence geoFence)
        {
            MongoUpdate(
                Query.EQ(PropertyName<DeviceGpsSingle>(x => x.ID_DeviceGps), MongoDB.Bson.ObjectId.Parse(deviceGpsId)),
                Update.SetWrapped<DeviceGeoFence>(PropertyName<DeviceGpsSingle>(x => x.GeoFence), geoFence)
            );
        }

        /// <summary>
        /// Sets DriverId and DeviceComm.IButton on every document whose own ID is in positionsId;
        /// UpdateFlags.Multi lets one call update all of them. The IButton is cleaned with
        /// Text.OnlyNumbersAnLetters. Unlike UpdateLastPosition, the top-level Ibutton is not
        /// changed. Any id or driverId that is not a valid ObjectId throws before the update is
        /// sent.
        /// </summary>
        public void UpdateDriver(HashSet<string> positionsId, string driverId, string ibutton)
        {
            MongoUpdate(
                Query.In(PropertyName<DeviceGpsSingle>(x => x.ID), positionsId.Select(x => BsonValue.Create(ObjectId.Parse(x)))),
                Update.Combine(new IMongoUpdate[]
                {
                    Update.Set(PropertyName<DeviceGpsSingle>(x => x.DriverId), ObjectId.Parse(driverId)),
                    Update.Set(PropertyName<DeviceGpsSingle>(x => x.DeviceComm.IButton), Text.OnlyNumbersAnLetters(ibutton))
                }),
                UpdateFlags.Multi
            );
        }

        /// <summary>
        /// Replaces the QuanetoMonitoring block of one device. Get(List) returns it.
        /// </summary>
        public void UpdateQuanetoMonitoring(string deviceId, QuanetoMonitoring quaneto)
        {
            MongoUpdate(
                Query.EQ(PropertyName<DeviceGpsSingle>(x => x.ID_Device), MongoDB.Bson.ObjectId.Parse(deviceId)),
                Update.SetWrapped<QuanetoMonitoring>(PropertyName<DeviceGpsSingle>(x => x.QuanetoMonitoring), quaneto)
            );
        }

        /// <summary>
        /// Writes the same lead time block to every listed device in one multi-document update.
        /// GetAllWithLiveLeadTime later finds these documents by that block.
        /// </summary>
        public void UpdateLiveLeadTime(List<string> devicesId, DeviceSummaryLeadTime liveLeadTime)
        {
            MongoUpdate(
                Query.In(PropertyName<DeviceGpsSingle>(x => x.ID_Device), devicesId.Select(x => BsonValue.Create(ObjectId.Parse(x)))),
                Update.SetWrapped<DeviceSummaryLeadTime>(PropertyName<DeviceGpsSingle>(x => x.LiveLeadTime), liveLeadTime),
                UpdateFlags.Multi
            );
        }

        /// <summary>
        /// Stores context as MapRouteName, which Get(List) returns.
        /// </summary>
        public void UpdateLeadTimeRoute(string deviceId, string context)
        {
            MongoUpdate(
                Query.EQ(PropertyName<DeviceGpsSingle>(x => x.ID_Device), MongoDB.Bson.ObjectId.Parse(deviceId)),
                Update.Set(PropertyName<DeviceGpsSingle>(x => x.MapRouteName), context)
            );
        }

        /// <summary>
        /// Matches gpsId against both the document ID and ID_DeviceGps, so either kind of id
        /// reaches the document. It sets CreationTime directly, with no check that the new time is
        /// later than the stored one.
        /// </summary>
        public void UpdatePosition(string gpsId, DateTime dateTime)
        {
            MongoUpdate(
                Query.Or(new IMongoQuery[]
                {
                    Query.EQ(PropertyName<DeviceGpsSingle>(x => x.ID), ObjectId.Parse(gpsId)),
                    Query.EQ(PropertyName<DeviceGpsSingle>(x => x.ID_DeviceGps), ObjectId.Parse(gpsId)),
                }),
                Update.Set(PropertyName<DeviceGpsSingle>(x => x.CreationTime), dateTime)
            );
        }

        #endregion

        #region Get

        /// <summary>
        /// Returns the raw stored document for one device; deviceId must parse as an ObjectId.
        /// </summary>
        public DeviceGpsSingle Get(string deviceId)
        {
            return MongoSingle(
                Query.EQ(PropertyName<DeviceGpsSingle>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                true
            );
        }

        /// <summary>
        /// Returns null when the device has no document, whereas GetData returns a placeholder.
        /// </summary>
        public DeviceGpsData GetDeviceGpsDataSingle(string deviceId)
        {
            var deviceGps = MongoSingle(
                Query.EQ(PropertyName<DeviceGpsSingle>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                true
            );

            if (deviceGps == null) return null;

            // A stored document without DeviceComm or DeviceLinearInput gives an empty comm block
            // and null temperatures.
            var obj = new DeviceGpsData
            {
                ID = deviceGps.ID_DeviceGps.ToString(),
                ID_Device = deviceGps.ID_Device.ToString(),
                PositionNotValid = deviceGps.PositionNotValid,
                DeviceComm = deviceGps.DeviceComm == null ? new DeviceComm() : new DeviceComm
                {
                    Network = deviceGps.DeviceComm.Network,
                    NetworkStrength = deviceGps.DeviceComm.NetworkStrength,
                    ConnectedAntenna = deviceGps.DeviceComm.ConnectedAntenna
                },
                Altitude = deviceGps.Altitude,
                Latitude = deviceGps.Latitude,
                Longitude = deviceGps.Longitude,
                NorthAngle = deviceGps.NorthAngle,
                Rssi = deviceGps.DeviceComm?.Rssi,
                Speed = deviceGps.Speed,
                IsMobile = deviceGps.IsMobile,
                IsMoving = deviceGps.IsMoving,
                CreationTime = deviceGps.CreationTime,
                Blocker = deviceGps.DeviceOutput?.Blocker ?? (int)EnumEventType.OFF,
                Buzzer = deviceGps.DeviceOutput?.Buzzer ?? (int)EnumEventType.OFF,
                Ignition = deviceGps.DeviceInput?.Ignition ?? (int)EnumEventType.OFF,
                Location = deviceGps.Location,
                Temperature1 = deviceGps.DeviceLinearInput?.Temperature1,
                Temperature2 = deviceGps.DeviceLinearInput?.Temperature2,
                DevicePointOfInterest = deviceGps.PointOfInterest,
                DeviceGeoFence = deviceGps.GeoFence,
                IsReconstruction = deviceGps.IsReconstruction,
                IsLoraMessage = deviceGps.IsLoraMessage,
                Edn2 = deviceGps.DeviceInput != null && deviceGps.DeviceInput.Edn2 == (int)EnumEventType.ON,
                Edn3 = deviceGps.DeviceInput != null && deviceGps.DeviceInput.Edn3 == (int)EnumEventType.ON,
                Edn4 = deviceGps.DeviceInput != null && deviceGps.DeviceInput.Edn4 == (int)EnumEventType.ON,
                IButton = deviceGps.DeviceComm != null ? Text.OnlyNumbersAnLetters(deviceGps.DeviceComm.IButton) : string.Empty,
                DriverId = deviceGps.DriverId.ToString()
            };

            // Engine counters here come only from DeviceLinearInput, with 0 when it is missing.
            // CAN values are not consulted, unlike Get(List).
            obj.Rpm = deviceGps.DeviceLinearInput?.Rpm ?? 0;
            obj.Odometer = deviceGps.DeviceLinearInput?.Odometer ?? 0;
            obj.Hourmeter = deviceGps.DeviceLinearInput?.Hourmeter ?? 0;
            obj.PowerSupply = deviceGps.DeviceLinearInput?.PowerSupply ?? 0;
            obj.Macro = deviceGps.DeviceMacroInput;
            obj.MobileBateryState = deviceGps.DeviceComm != null ? deviceGps.DeviceComm.MobileBatteryState : string.Empty;
            obj.DeviceCanBus = deviceGps.DeviceCanBus;
            // The stored manufacturer number is cast straight to EnumManufacturer, so a number
            // with no enum member passes through unchecked.
            obj.Manufacturer = (EnumManufacturer)deviceGps.ID_Manufacturer;
            obj.Observation = deviceGps.Observation;
            obj.AreaTypeStatus = deviceGps.AreaTypeStatus;
            obj.IsRunningOutsidePeriod = deviceGps.IsRunningOutsidePeriod;
            // A null MemoryIndex is returned as 0.
            obj.MemoryIndex = deviceGps.MemoryIndex ?? 0;
            obj.CheckDateConection = true;

            return obj;
        }

        /// <summary>
        /// A smaller projection than GetDeviceGpsDataSingle, without DriverId, temperatures or CAN
        /// data.
        /// </summary>
        public DeviceGpsData GetData(string deviceId)
        {
            var deviceGps = MongoSingle(
                Query.EQ(PropertyName<DeviceGpsSingle>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                true
            );

            // A device with no document still yields an object, marked PositionNotValid with the
            // current UTC time, so callers do not have to handle null.
            if (deviceGps == null)
                return new DeviceGpsData
                {
                    PositionNotValid = true,
                    CreationTime = DateTimeUtil.UtcNow
                };

            var obj = new DeviceGpsData
            {
                ID = deviceGps.ID_DeviceGps.ToString(),
                ID_Device = deviceGps.ID_Device.ToString(),
                PositionNotValid = deviceGps.PositionNotValid,
                Altitude = deviceGps.Altitude,
                Latitude = deviceGps.Latitude,
                Longitude = deviceGps.Longitude,
                NorthAngle = deviceGps.NorthAngle,
                Speed = deviceGps.Speed,
                IsMobile = deviceGps.IsMobile,
                CreationTime = deviceGps.CreationTime,
                Blocker = deviceGps.DeviceOutput?.Blocker ?? (int)EnumEventType.OFF,
                Buzzer = deviceGps.DeviceOutput?.Buzzer ?? (int)EnumEventType.OFF,
                Ignition = deviceGps.DeviceInput?.Ignition ?? (int)EnumEventType.OFF,
                Location = deviceGps.Location,
                DevicePointOfInterest = deviceGps.PointOfInterest,
                DeviceGeoFence = deviceGps.GeoFence,
                CheckDateConection = true,
                Edn2 = deviceGps.DeviceInput != null && deviceGps.DeviceInput.Edn2 == (int)EnumEventType.ON,
                Edn3 = deviceGps.DeviceInput != null && deviceGps.DeviceInput.Edn3 == (int)EnumEventType.ON,
                Edn4 = deviceGps.DeviceInput != null && deviceGps.DeviceInput.Edn4 == (int)EnumEventType.ON,
                IButton = deviceGps.DeviceComm != null ? Text.OnlyNumbersAnLetters(deviceGps.DeviceComm.IButton) : string.Empty
            };            

            // Same linear-input fallbacks as GetDeviceGpsDataSingle. IsCharging is false when
            // DeviceLinearInput is missing.
            obj.Rpm = deviceGps.DeviceLinearInput?.Rpm ?? 0;
            obj.Odometer = deviceGps.DeviceLinearInput?.Odometer ?? 0;
            obj.Hourmeter = deviceGps.DeviceLinearInput?.Hourmeter ?? 0;
            obj.IsCharging = deviceGps.DeviceLinearInput != null && deviceGps.DeviceLinearInput.ChargingBattery;
            obj.IsRunningOutsidePeriod = deviceGps.IsRunningOutsidePeriod;
            return obj;
        }

        /// <summary>
        /// Loads the full projection for many devices in one Query.In request. RemoveAll deletes
        /// null and empty ids from the caller's own list. Only this method strips quote characters
        /// before parsing. The Select projection runs as the result is enumerated.
        /// </summary>
        public IEnumerable<DeviceGpsData> Get(List<string> devicesId)
        {
            devicesId.RemoveAll(string.IsNullOrEmpty);
            // Each projection line below falls back to a default when its subdocument is missing,
            // so a partial document maps without error.
            return MongoSelect(
                Query.In(PropertyName<DeviceGpsSingle>(x => x.ID_Device), devicesId.Select(x => BsonValue.Create(ObjectId.Parse(RemoveInvalidCharacters(x)))))
            ).Select(gps => new DeviceGpsData
            {
                ID = gps.ID_DeviceGps.ToString(),
                ID_Device = gps.ID_Device.ToString(),
                PositionNotValid = gps.PositionNotValid,
                DeviceComm = gps.DeviceComm == null ? new DeviceComm() : new DeviceComm
                {
                    Network = gps.DeviceComm.Network,
                    NetworkStrength = gps.DeviceComm.NetworkStrength,
                    ConnectedAntenna = gps.DeviceComm.ConnectedAntenna,
                    TransmissionReason = gps.DeviceComm.TransmissionReason
                },
                Altitude = gps.Altitude,
                Latitude = gps.Latitude,
                Longitude = gps.Longitude,
                NorthAngle = gps.NorthAngle,
                Rssi = gps.DeviceComm?.Rssi,
                Speed = gps.Speed,
                IsMobile = gps.IsMobile,
                IsMoving = gps.IsMoving,
                CreationTime = gps.CreationTime,
                Blocker = gps.DeviceOutput?.Blocker ?? (int)EnumEventType.OFF,
                Buzzer = gps.DeviceOutput?.Buzzer ?? (int)EnumEventType.OFF,
                Ignition = gps.DeviceInput?.Ignition ?? (int)EnumEventType.OFF,
                Location = gps.Location,
                Temperature1 = gps.DeviceLinearInput?.Temperature1,
                Temperature2 = gps.DeviceLinearInput?.Temperature2,
                DevicePointOfInterest = gps.PointOfInterest,
                DeviceGeoFence = gps.GeoFence,
                Edn2 = gps.DeviceInput != null && gps.DeviceInput.Edn2 == (int)EnumEventType.ON,
                Edn3 = gps.DeviceInput != null && gps.DeviceInput.Edn3 == (int)EnumEventType.ON,
                Edn4 = gps.DeviceInput != null && gps.DeviceInput.Edn4 == (int)EnumEventType.ON,
                IButton = gps.DeviceComm != null ? Text.OnlyNumbersAnLetters(gps.DeviceComm.IButton) : string.Empty,
                DriverId = gps.DriverId.ToString(),
                Rpm = gps.DeviceCanBus?.Rpm > 0 ? gps.DeviceCanBus?.Rpm ?? 0 : gps.DeviceLinearInput?.Rpm ?? 0,
                Odometer = gps.DeviceCanBus?.Odometer > 0 ? gps.DeviceCanBus?.Odometer ?? 0 : gps.DeviceLinearInput?.Odometer ?? 0,
                Hourmeter = gps.DeviceLinearInput?.Hourmeter ?? 0,
                PowerSupply = gps.DeviceLinearInput?.PowerSupply ?? 0,
                Macro = gps.DeviceMacroInput,
                MobileBateryState = gps.DeviceComm != null ? gps.DeviceComm.MobileBatteryState : string.Empty,
                DeviceCanBus = gps.DeviceCanBus,
                Manufacturer = (EnumManufacturer)gps.ID_Manufacturer,
                Observation = gps.Observation,
                AreaTypeStatus = gps.AreaTypeStatus,
                MapRouteName = gps.MapRouteName,
                IsRunningOutsidePeriod = gps.IsRunningOutsidePeriod,
                DeviceBelbeVikStatus = gps.DeviceBelbeVikStatus,
                QuanetoMonitoring = gps.QuanetoMonitoring,
                DriverName = gps.DriverName,
                CheckDateConection = true,
                LiveLeadTime = gps.LiveLeadTime,
                DateTemperature = gps.DateTemperature
            });
        }

        /// <summary>
        /// Returns every document whose CreationTime is earlier than before, across all devices.
        /// The And wrapper holds only that one condition.
        /// </summary>
        public IEnumerable<DeviceGpsDataSimple> GetAll(DateTime before)
        {
            return MongoSelect(Query.And(new IMongoQuery[] { Query.LT(PropertyName<DeviceGpsSingle>(x => x.CreationTime), before) })).Select(gps => new DeviceGpsDataSimple
            {
                Id = gps.ID_DeviceGps.ToString(),
                DeviceId = gps.ID_Device.ToString(),
                Latitude = gps.Latitude,
                Longitude = gps.Longitude,
                NorthAngle = gps.NorthAngle,
                Speed = gps.Speed,
                IgnitionOn = gps.DeviceInput?.Ignition == (int)EnumEventType.ON,
                IsOnline = gps.DeviceEvent?.IsGprsConnectionValid ?? false,
                IsMoving = gps.IsMoving,
                CreationTime = gps.CreationTime,
                Location = gps.Location,
                DevicePointOfInterest = gps.PointOfInterest,
                DeviceGeoFence = gps.GeoFence,
                Macro = gps.DeviceMacroInput,
                DeviceCanBus = gps.DeviceCanBus,
                IsMobile = gps.IsMobile,
                Manufacturer = (EnumManufacturer)gps.ID_Manufacturer,
                PowerSupply = gps.DeviceLinearInput?.PowerSupply ?? 0,
                InFirmwareUpdate = gps.InFirmwareUpdate
            });
        }
        
        /// <summary>
        /// Query.Exists fetches documents that have any LiveLeadTime field. The Where then drops
        /// those whose LeadTimeId is null or empty on the client, so a cleared block is skipped.
        /// </summary>
        public IEnumerable<DeviceGpsDataSimple> GetAllWithLiveLeadTime()
        {
            return MongoSelect(Query.Exists(PropertyName<DeviceGpsSingle>(x => x.LiveLeadTime)))
                .Where(x => !string.IsNullOrEmpty(x.LiveLeadTime?.LeadTimeId))
                .Select(gps => new DeviceGpsDataSimple
                {
                    Id = gps.ID_DeviceGps.ToString(),
                    DeviceId = gps.ID_Device.ToString(),
                    Latitude = gps.Latitude,
                    Longitude = gps.Longitude,
                    NorthAngle = gps.NorthAngle,
                    Speed = gps.Speed,
                    IgnitionOn = gps.DeviceInput?.Ignition == (int)EnumEventType.ON,
                    IsOnline = gps.DeviceEvent?.IsGprsConnectionValid ?? false,
                    IsMoving = gps.IsMoving,
                    CreationTime = gps.CreationTime,
                    Location = gps.Location,
                    DevicePointOfInterest = gps.PointOfInterest,
                    DeviceGeoFence = gps.GeoFence,
                    Macro = gps.DeviceMacroInput,
                    DeviceCanBus = gps.DeviceCanBus,
                    IsMobile = gps.IsMobile,
                    Manufacturer = (EnumManufacturer)gps.ID_Manufacturer,
                    PowerSupply = gps.DeviceLinearInput?.PowerSupply ?? 0,
                    InFirmwareUpdate = gps.InFirmwareUpdate
                });
        }


        /// <summary>
        /// Like Get(List) but returns DeviceGpsDataSimple, also removing null and empty ids from
        /// the caller's list. Quote characters are not stripped here.
        /// </summary>
        public IEnumerable<DeviceGpsDataSimple> GetSimple(List<string> devicesId)
        {
            devicesId.RemoveAll(string.IsNullOrEmpty);
            return MongoSelect(
                Query.In(PropertyName<DeviceGpsSingle>(x => x.ID_Device), devicesId.Select(x => BsonValue.Create(ObjectId.Parse(x))))
            ).Select(gps => new DeviceGpsDataSimple
            {
                Id = gps.ID_DeviceGps.ToString(),
                DeviceId = gps.ID_Device.ToString(),
                Latitude = gps.Latitude,
                Longitude = gps.Longitude,
                NorthAngle = gps.NorthAngle,
                Speed = gps.Speed,
                DriverId = gps.DriverId != ObjectId.Empty ? gps.DriverId.ToString() : "",
                DriverCode = gps.Ibutton ?? "",
                IgnitionOn = gps.DeviceInput?.Ignition == (int)EnumEventType.ON,
                IsOnline = gps.DeviceEvent?.IsGprsConnectionValid ?? false,
                IsMoving = gps.IsMoving,
                CreationTime = gps.CreationTime,
                Location = gps.Location,
                DevicePointOfInterest = gps.PointOfInterest,
                DeviceGeoFence = gps.GeoFence,
                Macro = gps.DeviceMacroInput,
                DeviceCanBus = gps.DeviceCanBus,
                DeviceEvent = gps.DeviceEvent,
                IsMobile = gps.IsMobile,
                Manufacturer = (EnumManufacturer)gps.ID_Manufacturer,
                PowerSupply = gps.DeviceLinearInput?.PowerSupply ?? 0,
                DeviceLinearInput = gps.DeviceLinearInput,
                CellProviceName = gps.CellProviceName.Contains("Mcc and Mnc not provided.") ? null : gps.CellProviceName,
                Blocker = gps.DeviceOutput?.Blocker ?? (int)EnumEventType.OFF,
                Buzzer = gps.DeviceOutput?.Buzzer ?? (int)EnumEventType.OFF,
                InFirmwareUpdate = gps.InFirmwareUpdate
            });
        }

        /// <summary>
        /// Loads only the fields listed by their literal names, so a renamed property would have to
        /// be changed here too. KeepLocation is fetched but not mapped into the result.
        /// </summary>
        public IEnumerable<DeviceGpsDataSimple> GetSimpleLocation(List<string> devicesId)
        {
            devicesId.RemoveAll(string.IsNullOrEmpty);
            var fields = new List<string>{
                "ID_DeviceGps",
                "ID_Device",
                "Location",
                "KeepLocation",
                "CreationTime"
            };
            return MongoSelect(
                Query.In(PropertyName<DeviceGpsSingle>(x => x.ID_Device), devicesId.Select(x => BsonValue.Create(ObjectId.Parse(x)))),
                Fields.Include(fields.ToArray()),
                false
            ).Select(gps => new DeviceGpsDataSimple
            {
                Id = gps.ID_DeviceGps.ToString(),
                DeviceId = gps.ID_Device.ToString(),
                Location = gps.Location,
                CreationTime = gps.CreationTime
            });
        }


        /// <summary>
        /// Finds documents whose Location.Submitted is true, which Save writes when it has no
        /// location. Only six fields are loaded. Id is the document's own ID, the value
        /// UpdateLocation expects, and not ID_DeviceGps. The result is materialized into a list.
        /// </summary>
        public List<DeviceGpsDataSimple> GetAllWithoutLocation()
        {
            return MongoSelect(Query.EQ(PropertyName<DeviceGpsSingle>(x => x.Location.Submitted), true), Fields.Include(new string[]{
                PropertyName<DeviceGpsSingle>(x => x.ID),
                PropertyName<DeviceGpsSingle>(x => x.ID_Device),
                PropertyName<DeviceGpsSingle>(x => x.Location),
                PropertyName<DeviceGpsSingle>(x => x.CreationTime),
                PropertyName<DeviceGpsSingle>(x => x.Latitude),
                PropertyName<DeviceGpsSingle>(x => x.Longitude)
            }), false).Select(x => new DeviceGpsDataSimple
            {
                Id = x.ID.ToString(),
                DeviceId = x.ID_Device.ToString(),
                Location = x.Location,
                CreationTime = x.CreationTime,
                Latitude = x.Latitude,
                Longitude = x.Longitude
            }).ToList();
        }

        /// <summary>
        /// Returns listed devices whose last CreationTime is older than the cutoff, taken from
        /// DateTimeUtil.Now plus (1 - minutes) minutes and then converted with DateTimeUtil.ToUtc.
        /// Example: at 12:00 with minutes 10, the cutoff is 11:51, so a device last seen at 11:50
        /// is returned and one seen at 11:52 is not. minutes 0 moves the cutoff one minute ahead.
        /// </summary>
        public IEnumerable<DeviceGpsDataSimple> GetSimpleWithoutSignal(List<string> devicesId, int minutes)
        {
            devicesId.RemoveAll(string.IsNullOrEmpty);
            return MongoSelect(
                Query.And(new IMongoQuery[]
                {
                    Query.In(PropertyName<DeviceGpsSingle>(x => x.ID_Device), devicesId.Select(x => BsonValue.Create(ObjectId.Parse(x)))),
                    Query.LT(
                        PropertyName<DeviceGpsSingle>(x => x.CreationTime),
                        DateTimeUtil.ToUtc(DateTimeUtil.Now.AddMinutes(-minutes + 1))
                    )
                })
            ).Select(gps => new DeviceGpsDataSimple
            {
                Id = gps.ID_DeviceGps.ToString(),
                DeviceId = gps.ID_Device.ToString(),
                Latitude = gps.Latitude,
                Longitude = gps.Longitude,
                NorthAngle = gps.NorthAngle,
                Speed = gps.Speed,
                IgnitionOn = gps.DeviceInput?.Ignition == (int)EnumEventType.ON,
                IsOnline = gps.DeviceEvent?.IsGprsConnectionValid ?? false,
                IsMoving = gps.IsMoving,
                CreationTime = gps.CreationTime,
                Location = gps.Location,
                DevicePointOfInterest = gps.PointOfInterest,
                DeviceGeoFence = gps.GeoFence,
                Macro = gps.DeviceMacroInput,
                DeviceCanBus = gps.DeviceCanBus,
                IsMobile = gps.IsMobile,
                Manufacturer = (EnumManufacturer)gps.ID_Manufacturer,
                PowerSupply = gps.DeviceLinearInput?.PowerSupply ?? 0,
                InFirmwareUpdate = gps.InFirmwareUpdate
            });
        }
        #endregion

        #region Clear
        /// <summary>
        /// Strips single and double quotes and leaves every other character. Get(List) calls it
        /// only after null and empty ids have been removed.
        /// </summary>
        public string RemoveInvalidCharacters(string value)
        {
            return value
                .Replace("'", "")
                .Replace("\"", "");
        }
        #endregion

        #region Indexes

        internal void CreateIndexes()
        {
        }

        #endregion

        #region ReplaceOne

        /// <summary>
        /// Hands the whole document to MongoSave in one call, unlike the field-level updates above.
        /// Every field of doc is sent as it stands.
        /// </summary>
        public void Replace(DeviceGpsSingle doc)
        {
            MongoSave(doc);
        }

        #endregion

        #region MongoUtils

        /// <summary>
        /// Writes only the CAN fields the reading actually carries, so values sent in earlier
        /// Norvelix messages are kept. A null DeviceCanBus writes nothing.
        /// </summary>
        private void MergeDeviceCanBus(DeviceGps deviceGps, UpdateBuilder builder)
        {
            // Returning early leaves the builder unchanged, so the stored CAN block stays as it
            // was.
            if (deviceGps.DeviceCanBus == null)
            {
                return;
            }

            if (deviceGps.DeviceCanBus.AmbientTemperature.HasValue)
            {
                builder.SetWrapped<double?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.AmbientTemperature), deviceGps.DeviceCanBus.AmbientTemperature);
            }

            if (deviceGps.DeviceCanBus.CabinTemperature.HasValue)
            {
                builder.SetWrapped<double?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.CabinTemperature), deviceGps.DeviceCanBus.CabinTemperature);
            }

            // Here CreationTime comes from the CAN block itself and is written only when present.
            // The NewTec and default branches of Save stamp the reading's time instead.
            if (deviceGps.DeviceCanBus.CreationTime.HasValue)
            {
                builder.SetWrapped<DateTime?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.CreationTime), deviceGps.DeviceCanBus.CreationTime);
            }

            if (deviceGps.DeviceCanBus.CurveExceed.HasValue)
            {
                builder.SetWrapped<bool?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.CurveExceed), deviceGps.DeviceCanBus.CurveExceed);
            }

            if (deviceGps.DeviceCanBus.CutPressureAverage.HasValue)
            {
                builder.SetWrapped<double?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.CutPressureAverage), deviceGps.DeviceCanBus.CutPressureAverage);
            }

            if (deviceGps.DeviceCanBus.DecelerationExceed.HasValue)
            {
                builder.SetWrapped<bool?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.DecelerationExceed), deviceGps.DeviceCanBus.DecelerationExceed);
            }

            if (deviceGps.DeviceCanBus.FuelTotal.HasValue)
            {
                builder.SetWrapped<double?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.FuelTotal), deviceGps.DeviceCanBus.FuelTotal);
            }

            if (deviceGps.DeviceCanBus.Hourmeter.HasValue)
            {
                builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.Hourmeter), deviceGps.DeviceCanBus.Hourmeter);
            }

            if (deviceGps.DeviceCanBus.HourmeterWorked.HasValue)
            {
                builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.HourmeterWorked), deviceGps.DeviceCanBus.HourmeterWorked);
            }

            if (deviceGps.DeviceCanBus.HydraulicTemperatureAverageMax.HasValue)
            {
                builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.HydraulicTemperatureAverageMax), deviceGps.DeviceCanBus.HydraulicTemperatureAverageMax);
            }

            // A zero Odometer is still written here, since only a missing value is skipped. The
            // default branch of Save needs it above zero.
            if (deviceGps.DeviceCanBus.Odometer.HasValue)
            {
                builder.SetWrapped<double?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.Odometer), deviceGps.DeviceCanBus.Odometer);
            }

            if (deviceGps.DeviceCanBus.OilPressureMax.HasValue)
            {
                builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.OilPressureMax), deviceGps.DeviceCanBus.OilPressureMax);
            }

            if (deviceGps.DeviceCanBus.OilTemperatureMax.HasValue)
            {
                builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.OilTemperatureMax), deviceGps.DeviceCanBus.OilTemperatureMax);
            }

            if (deviceGps.DeviceCanBus.OilTemperatureAverage.HasValue)
            {
                builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.OilTemperatureAverage), deviceGps.DeviceCanBus.OilTemperatureAverage);
            }

            if (deviceGps.DeviceCanBus.PlatformHeightAverage.HasValue)
            {
                builder.SetWrapped<double?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.PlatformHeightAverage), deviceGps.DeviceCanBus.PlatformHeightAverage);
            }

            if (deviceGps.DeviceCanBus.RadiatorTemperatureMax.HasValue)
            {
                builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.RadiatorTemperatureMax), deviceGps.DeviceCanBus.RadiatorTemperatureMax);
            }

            if (deviceGps.DeviceCanBus.RadiatorTemperatureAverage.HasValue)
            {
                builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.RadiatorTemperatureAverage), deviceGps.DeviceCanBus.RadiatorTemperatureAverage);
            }

            if (deviceGps.DeviceCanBus.RainCount.HasValue)
            {
                builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.RainCount), deviceGps.DeviceCanBus.RainCount);
            }

            if (deviceGps.DeviceCanBus.RainTime.HasValue)
            {
                builder.SetWrapped<double?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.RainTime), deviceGps.DeviceCanBus.RainTime);
            }

            // Rpm with RpmAverage and RpmMax, and SpeedAverage with SpeedMax, are each written
            // only when they have a value. CAN Speed itself is not among the merged fields, so a
            // Norvelix save leaves the stored DeviceCanBus.Speed unchanged.
            if (deviceGps.DeviceCanBus.Rpm.HasValue)
            {
                builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.Rpm), deviceGps.DeviceCanBus.Rpm);
            }

            if (deviceGps.DeviceCanBus.RpmAverage.HasValue)
            {
                builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.RpmAverage), deviceGps.DeviceCanBus.RpmAverage);
            }

            if (deviceGps.DeviceCanBus.RpmMax.HasValue)
            {
                builder.SetWrapped<int?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.RpmMax), deviceGps.DeviceCanBus.RpmMax);
            }

            if (deviceGps.DeviceCanBus.SeedAvg.HasValue)
            {
                builder.SetWrapped<double?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.SeedAvg), deviceGps.DeviceCanBus.SeedAvg);
            }

            if (deviceGps.DeviceCanBus.SeedFreq.HasValue)
            {
                builder.SetWrapped<double?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.SeedFreq), deviceGps.DeviceCanBus.SeedFreq);
            }

            if (deviceGps.DeviceCanBus.SpeedAverage.HasValue)
            {
                builder.SetWrapped<double?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.SpeedAverage), deviceGps.DeviceCanBus.SpeedAverage);
            }

            if (deviceGps.DeviceCanBus.SpeedMax.HasValue)
            {
                builder.SetWrapped<double?>(PropertyName<DeviceGpsSingle>(x => x.DeviceCanBus.SpeedMax), deviceGps.DeviceCanBus.SpeedMax);
            }
        }

        #endregion
    }
}
