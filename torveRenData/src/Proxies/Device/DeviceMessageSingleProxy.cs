/*
 * Keeps one document per device (matched by DeviceId) that mirrors the newest device message, and
 * reads it back. Save copies a whole DeviceMessage into it, and a PositionDateTime guard stops an
 * older message from overwriting a newer one. The other update methods patch only parts of the
 * stored document. Some find it by DeviceId, and UpdateDriver, UpdateLastPosition and
 * UpdateLocation find it by the message id it holds. GetSimple turns the stored documents into
 * DeviceMessageData for a set of devices.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using static _torveRen.Common.Enumerator.Telemetry;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Text;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.Device
{
    public class DeviceMessageSingleProxy : MongoBaseNew<DeviceMessageSingle>, IDeviceMessageSingle
    {
        public DeviceMessageSingleProxy() : base()
        {
        }

        public DeviceMessageSingle Get(string deviceId)
        {
            // Returns null when the device has no document yet, and Save relies on that to choose
            // between upsert and plain update. ObjectId.Parse throws on an id that is not a valid
            // ObjectId, so callers must pass well-formed ids.
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)));
        }

        /// <summary>
        /// The core fields are always overwritten. Area and AreaTypeStatus change only when
        /// processControlAreas is true, and Macro only when the message carries one.
        /// </summary>
        public void Save(string deviceId, DeviceMessage deviceMessage, bool doForceUpdate = false, bool processControlAreas = false, DeviceAreaTypeStatus areaTypeStatus = null, bool forceRemoveAreaTypeStatus = false)
        {
            List<UpdateDefinition<DeviceMessageSingle>> updates =
            [
                mongoUpdate.Set(x => x.DeviceId, deviceMessage.DeviceId),
                mongoUpdate.Set(x => x.DeviceMessageId, deviceMessage.Id),
                mongoUpdate.Set(x => x.Gps, deviceMessage.Gps),
                mongoUpdate.Set(x => x.Info, deviceMessage.Info),
                mongoUpdate.Set(x => x.Network, deviceMessage.Network),
                mongoUpdate.Set(x => x.PositionDateTime, deviceMessage.PositionDateTime),
                mongoUpdate.Set(x => x.Location, deviceMessage.Location),
                mongoUpdate.Set(x => x.Events, deviceMessage.Events),
                mongoUpdate.Set(x => x.Driver, deviceMessage.Driver),
                mongoUpdate.Set(x => x.Flag, deviceMessage.Flag),
                mongoUpdate.Set(x => x.Telemetry, deviceMessage.Telemetry),
                mongoUpdate.Set(x => x.SequenceNumber, deviceMessage.SequenceNumber),
            ];

            if (processControlAreas)
            {
                updates.Add(mongoUpdate.Set(x => x.Area, deviceMessage.Area));
                // A non-null areaTypeStatus is stored unless removal is forced. A null one without
                // forceRemoveAreaTypeStatus leaves the stored status as it was.
                if (areaTypeStatus != null && !forceRemoveAreaTypeStatus)
                {
                    updates.Add(mongoUpdate.Set(x => x.AreaTypeStatus, areaTypeStatus));
                }
                else
                {
                    if (forceRemoveAreaTypeStatus)
                    {
                        // Forced removal writes an empty DeviceAreaTypeStatus object rather than
                        // unsetting the field, so readers still find a status object.
                        updates.Add(mongoUpdate.Set(x => x.AreaTypeStatus, new DeviceAreaTypeStatus()));
                    }
                }
            }

            // A message without a macro keeps the previously stored macro instead of clearing it.
            if (deviceMessage.Macro is not null)
            {
                updates.Add(mongoUpdate.Set(x => x.Macro, deviceMessage.Macro));
            }

            List<FilterDefinition<DeviceMessageSingle>> filters =
            [
                mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId))
            ];

            // The guard is skipped only when doForceUpdate is set and the message is under 5
            // minutes old. With doForceUpdate and a message 2 minutes old, only the DeviceId
            // filter is left, so it overwrites even a newer stored position. With doForceUpdate
            // and a message 10 minutes old, the Lt filter stays.
            if (!doForceUpdate || (DateTimeUtil.UtcNow.Subtract(deviceMessage.PositionDateTime).TotalMinutes >= 5))
            {
                filters.Add(mongoFilter.Lt(x => x.PositionDateTime, deviceMessage.PositionDateTime));
            }

            // With the date filter, upsert is used only when no document exists for the DeviceId, so a
            // newer stored document makes the filter miss without inserting a second one.
            bool isUpsert = filters.Count == 1 || Get(deviceId) == null;
            MongoUpdate(mongoFilter.And(filters), mongoUpdate.Combine(updates), new UpdateOptions { IsUpsert = isUpsert });
        }

        /// <summary>
        /// Upserts a BelbeVik status reading, as DeviceGpsSingleProxy does: no PositionDateTime
        /// guard, and latitude and longitude are written only when present.
        /// </summary>
        public void Save(string deviceId, BelbeVikStatus bcStatus)
        {
            // Nested fields are set by path, so the rest of Gps, Info, Flag and Network is kept.
            // Any network value other than WIFI is stored as GSM.
            List<UpdateDefinition<DeviceMessageSingle>> updates =
            [
                mongoUpdate.Set(x => x.PositionDateTime, bcStatus.DateTime),
                mongoUpdate.Set(x => x.Gps.Speed, bcStatus.Speed),
                mongoUpdate.Set(x => x.Info.DeviceInputVoltage, bcStatus.Battery),
                mongoUpdate.Set(x => x.Flag.Ignition, bcStatus.Igntion),
                mongoUpdate.Set(x => x.Network.Source, bcStatus.Network == EnumNetwork.WIFI ? Network.WIFI : Network.GSM),
                mongoUpdate.Set(x => x.Network.Gsm.Rssi, (int)bcStatus.Rssi),
            ];

            // A missing coordinate keeps the stored one, so a status without position still
            // refreshes speed, battery and ignition.
            if (bcStatus.Latitude.HasValue)
            {
                updates.Add(mongoUpdate.Set(x => x.Gps.Latitude, (double)bcStatus.Latitude));
            }
            if (bcStatus.Longitude.HasValue)
            {
                updates.Add(mongoUpdate.Set(x => x.Gps.Longitude, (double)bcStatus.Longitude));
            }

            MongoUpdate(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)), mongoUpdate.Combine(updates), new UpdateOptions { IsUpsert = true });
        }

        public void UpdateObservation(string deviceId, string observation)
        {
            MongoUpdate(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)), mongoUpdate.Set(x => x.Observation, observation));
        }

        /// <summary>
        /// positionsId holds message ids (DeviceMessageId, as UpdateLocation). Every matching
        /// document gets the same driver, and an empty set updates nothing.
        /// </summary>
        public void UpdateDriver(HashSet<string> positionsId, string driverId, string ibutton)
        {
            // DeviceMessageId is matched as ObjectId?, so each parsed id is cast to fit the
            // field's type. Only Driver.Id and Driver.Code change, and the iButton goes through
            // Text.OnlyNumbersAnLetters as in UpdateLastPosition.
            MongoUpdate(
                mongoFilter.In(x => x.DeviceMessageId, positionsId.Select(x => (ObjectId?)ObjectId.Parse(x))),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.Driver.Id, ObjectId.Parse(driverId)),
                    mongoUpdate.Set(x => x.Driver.Code, Text.OnlyNumbersAnLetters(ibutton))));
        }

        /// <summary>
        /// Only the non-null parts are written: geofence and point of interest become the stored
        /// areas, the macro input the macro, the comm's iButton the driver code. The memory index
        /// is always written as the sequence number, as UpdateMemoryIndex does.
        /// </summary>
        public void UpdateLastPosition(string deviceMessageId, DevicePointOfInterest devicePointOfInterest, DeviceGeoFence deviceGeoFence, DeviceMacroInput deviceMacroInput, DeviceComm deviceComm, long? memoryIndex)
        {
            // The sequence number is always part of the update. The optional parts below are added
            // only when given.
            List<UpdateDefinition<DeviceMessageSingle>> updates = [mongoUpdate.Set(x => (long)x.SequenceNumber, memoryIndex)];

            List<DeviceMessageArea> areas = [];
            if (deviceGeoFence != null)
            {
                // A geofence is stored as POLYGON and a point of interest as CIRCLE. An empty
                // AreaTypeId becomes null instead of being parsed. The geofence goes first when
                // both are present.
                areas.Add(new DeviceMessageArea { Id = ObjectId.Parse(deviceGeoFence.Id), AreaTypeId = string.IsNullOrEmpty(deviceGeoFence.AreaTypeId) ? null : ObjectId.Parse(deviceGeoFence.AreaTypeId), Code = deviceGeoFence.Code, Name = deviceGeoFence.Name, Type = EnumAreaType.POLYGON, TimeIn = deviceGeoFence.TimeIn });
            }
            if (devicePointOfInterest != null)
            {
                areas.Add(new DeviceMessageArea { Id = ObjectId.Parse(devicePointOfInterest.Id), AreaTypeId = string.IsNullOrEmpty(devicePointOfInterest.AreaTypeId) ? null : ObjectId.Parse(devicePointOfInterest.AreaTypeId), Code = devicePointOfInterest.Code, Name = devicePointOfInterest.Name, Type = EnumAreaType.CIRCLE, TimeIn = devicePointOfInterest.TimeIn });
            }
            // With no geofence or point of interest the stored Area is left as it was, not
            // cleared.
            if (areas.Count > 0)
            {
                updates.Add(mongoUpdate.Set(x => x.Area, areas));
            }

            if (deviceMacroInput != null)
            {
                updates.Add(mongoUpdate.Set(x => x.Macro, new DeviceMessageMacro { GroupId = deviceMacroInput.GroupId, GroupName = deviceMacroInput.GroupName, Code = deviceMacroInput.Code, Name = deviceMacroInput.Name, IsAlert = deviceMacroInput.IsAlert, CreationTime = deviceMacroInput.CreationTime }));
            }

            if (deviceComm != null)
            {
                // Only the driver code is set here, and Driver.Id is not touched.
                updates.Add(mongoUpdate.Set(x => x.Driver.Code, Text.OnlyNumbersAnLetters(deviceComm.IButton)));
            }

            // Matches by the message id held in the document. After Save has stored a newer
            // message for the device, this call finds no document for the old id.
            MongoUpdate(mongoFilter.Eq(x => x.DeviceMessageId, ObjectId.Parse(deviceMessageId)), mongoUpdate.Combine(updates));
        }

        public void UpdateLocation(string deviceMessageId, LocationNew location)
        {
            MongoUpdate(mongoFilter.Eq(x => x.DeviceMessageId, ObjectId.Parse(deviceMessageId)), mongoUpdate.Set(x => x.Location, location));
        }

        public void UpdateMemoryIndex(string deviceId, long? memoryIndex)
        {
            // The upsert creates a document for a device that has none, and MongoDB copies the
            // DeviceId from the equality filter into it.
            MongoUpdate(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)), mongoUpdate.Set(x => (long)x.SequenceNumber, memoryIndex), new UpdateOptions { IsUpsert = true });
        }

        public IEnumerable<DeviceMessageData> GetSimple(List<string> devicesId)
        {
            // Drops null and empty ids from the caller's own list, because ObjectId.Parse would
            // throw on them.
            devicesId.RemoveAll(string.IsNullOrEmpty);

            // Devices without a stored document give no entry. A null Moving or Ignition flag
            // becomes false. The projection is a deferred LINQ Select, so it runs when the result
            // is enumerated.
            return MongoList(mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse))).Select(
                    message => new DeviceMessageData
                    {
                        Id = message.DeviceMessageId.ToString(),
                        DeviceId = message.DeviceId.ToString(),
                        IsMoving = message.Flag.Moving.GetValueOrDefault(),
                        IsOnline = message.Network.Online,
                        CreationTime = message.PositionDateTime,
                        IgnitionOn = message.Flag.Ignition.GetValueOrDefault(),
                        Gps = message.Gps,
                        Telemetry = message.Telemetry
                    }
                );
        }
    }
}
