/*
 * Reads and updates DeviceMessage documents. A message is found either by its ObjectId or by the
 * pair DeviceId plus SequenceNumber. Updates by that pair append accelerometer or reconstruction
 * samples to arrays, while updates by id overwrite the location, telemetry or event fields. Reads
 * filter by device and a PositionDateTime window. Some reads sort ascending or descending, and
 * others pass no sort and take MongoList's default order.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using static _torveRen.Common.Enumerator.Telemetry;
using _torveRen.Common.Utilities;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Data.Interfaces.Device;

namespace _torveRen.Data.Proxies.Device
{
    public class DeviceMessageProxy : MongoBaseNew<DeviceMessage>, IDeviceMessage
    {
        public DeviceMessageProxy() : base(true, true, true, true, false)
        {
            // These are base-class fields set after the base constructor has returned, so nothing
            // that constructor does can see them.
            doUseTempCollection = true;
            doUseTempCollection48Hr = true;
            // The 48-hour setting gets a fixed start instant, converted to UTC with
            // DateTimeUtil.ToUtc.
            tempCollectionStarTimeUtc48Hr = DateTimeUtil.ToUtc(new DateTime(2020, 06, 01));
        }

        public void Add(DeviceMessage deviceMessage)
        {
            MongoInsert(deviceMessage);
        }

        public void UpdateAccelerometerSamples(string deviceId, uint sequenceNumber, List<DeviceMessageAccelerometer> samples)
        {
            // PushEach appends all samples to the matched message in one update and does not check
            // for duplicates, so calling twice with the same list stores the samples twice.
            MongoUpdate(mongoFilter.And(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)), mongoFilter.Eq(x => x.SequenceNumber, sequenceNumber)),
                mongoUpdate.PushEach(x => x.AccelerometerSamples, samples));
        }

        public void UpdateReconstruction(string deviceId, uint sequenceNumber, List<DeviceMessageReconstruction> samples)
        {
            // Uses the same DeviceId plus SequenceNumber match as UpdateAccelerometerSamples, but
            // appends to ReconstructionsSamples.
            MongoUpdate(mongoFilter.And(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)), mongoFilter.Eq(x => x.SequenceNumber, sequenceNumber)),
                mongoUpdate.PushEach(x => x.ReconstructionsSamples, samples));
        }

        public void UpdateLocation(string deviceMessageId, LocationNew location)
        {
            // An And around a single Eq matches the same documents as the Eq alone.
            MongoUpdate(mongoFilter.And(mongoFilter.Eq(x => x.Id, ObjectId.Parse(deviceMessageId))),
                mongoUpdate.Set(x => x.Location, location));
        }

        public void UpdateTelemetry(string deviceMessageId, DeviceMessageTelemetry deviceMessageTelemetry)
        {
            MongoUpdate(mongoFilter.And(mongoFilter.Eq(x => x.Id, ObjectId.Parse(deviceMessageId))),
                mongoUpdate.Set(x => x.Telemetry, deviceMessageTelemetry));
        }

        public void UpdateEvent(DeviceMessageSubmittedEvent message)
        {
            // DeviceMessageId is compared directly, with no parsing. All five fields are replaced
            // in one update request, and Area is filled from message.Areas.
            MongoUpdate(mongoFilter.And(mongoFilter.Eq(x => x.Id, message.DeviceMessageId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.Driver, message.Driver),
                    mongoUpdate.Set(x => x.Events, message.Events),
                    mongoUpdate.Set(x => x.Location, message.Location),
                    mongoUpdate.Set(x => x.Flag, message.Flag),
                    mongoUpdate.Set(x => x.Area, message.Areas)
                ));
        }

        public List<DeviceMessage> GetAll(string deviceId, Interval interval)
        {
            // Both ends are inclusive; with an interval of 10:00 to 11:00, messages stamped
            // exactly 10:00 or 11:00 are returned.
            return MongoList(mongoFilter.And(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoFilter.Gte(x => x.PositionDateTime, interval.Start),
                mongoFilter.Lte(x => x.PositionDateTime, interval.End)));
        }

        public List<DeviceMessage> GetAll(List<string> devicesId, string afterId, string beforeId, int limit)
        {
            // Both id bounds are exclusive. ObjectIds begin with a timestamp, so this range
            // roughly follows insertion time. The size of the result is set through Paging(1,
            // limit).
            return MongoList(mongoFilter.And(mongoFilter.Gt(x => x.Id, ObjectId.Parse(afterId)),
                    mongoFilter.Lt(x => x.Id, ObjectId.Parse(beforeId)),
                    mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse))),
                new Paging(1, limit));
        }

        public List<DeviceMessage> GetAllWithOldCanData(string deviceId, Interval interval)
        {
            // Keeps only messages that have at least one of CanOne or CanTwo, inside an inclusive
            // PositionDateTime window.
            return MongoList(mongoFilter.And(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoFilter.Or(
                    mongoFilter.Exists(x => x.CanOne),
                    mongoFilter.Exists(x => x.CanTwo)),
                mongoFilter.Gte(x => x.PositionDateTime, interval.Start),
                mongoFilter.Lte(x => x.PositionDateTime, interval.End)));
        }

        public DeviceMessage GetById(string id)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }

        public DeviceMessage GetByCreationTime(string deviceId, DateTime time)
        {
            // Matches PositionDateTime exactly, not CreationTime, so a time that differs by even a
            // millisecond finds nothing.
            return MongoFirstOrDefault(mongoFilter.And(
                mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoFilter.Eq(x => x.PositionDateTime, time)));
        }

        /// <summary>
        ///  Retorna o último evento
        /// </summary>
        public DeviceMessage GetLastEvent(string deviceId, DateTime before)
        {
            // Descending order with limit 1 gives the newest message strictly before the before
            // argument. An empty list gives null through FirstOrDefault.
            return MongoList(mongoFilter.And(
                        mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                        mongoFilter.Lt(x => x.PositionDateTime, before)),
                        mongoSort.Descending(x => x.PositionDateTime), 0, 1)
                .ToList()
                .FirstOrDefault();
        }

        public DeviceMessage GetLastEvent(string deviceId, DateTime time, TransmissionReason telemetryEvent)
        {
            // Despite the name, this looks at messages after time whose first Events element
            // equals telemetryEvent. No sort is given, so the match returned is whichever one
            // MongoFirstOrDefault yields first.
            return MongoFirstOrDefault(mongoFilter.And(
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                    mongoFilter.Gt(x => x.PositionDateTime, time),
                    mongoFilter.Eq(x => x.Events[0], telemetryEvent)));
        }

        public List<DeviceMessage> GetLast(string deviceId, DateTime begin, int limit)
        {
            var filter = mongoFilter.And(
                mongoFilter.Eq(dm => dm.DeviceId, ObjectId.Parse(deviceId)),
                mongoFilter.Lt(dm => dm.PositionDateTime, begin));

            // No sort is passed, so which limit messages before begin come back depends on
            // MongoList's default ordering; GetLastOrdered sorts explicitly.
            return MongoList(filter, limit: limit);
        }

        public List<DeviceMessage> GetLastOrdered(string deviceId, DateTime begin, int limit)
        {
            var filter = mongoFilter.And(
                mongoFilter.Eq(dm => dm.DeviceId, ObjectId.Parse(deviceId)),
                mongoFilter.Lt(dm => dm.PositionDateTime, begin));
            // Newest first, so the result is the limit messages immediately before begin.
            return MongoList(filter, mongoSort.Descending(dm => dm.PositionDateTime), limit: limit);
        }

        public DeviceMessage GetSingleFirstOrdered(string deviceId)
        {
            var filter = mongoFilter.And(
                mongoFilter.Eq(dm => dm.DeviceId, ObjectId.Parse(deviceId)));
            // The earliest message of the device by PositionDateTime, or null when the device has
            // none.
            return MongoList(filter,
                mongoSort.Ascending(dm => dm.PositionDateTime), limit: 1).FirstOrDefault();
        }

        public DeviceMessage GetSingleLastOrdered(string deviceId)
        {
            var filter = mongoFilter.And(
                mongoFilter.Eq(dm => dm.DeviceId, ObjectId.Parse(deviceId)));
            // The latest message of the device by PositionDateTime, or null when there is none.
            return MongoList(filter,
                mongoSort.Descending(dm => dm.PositionDateTime), limit: 1).FirstOrDefault();
        }
    }
}
