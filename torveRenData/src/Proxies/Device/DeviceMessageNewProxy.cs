using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using static _torveRen.Common.Enumerator.Telemetry;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using MessageDriverData = _torveRen.Common.Domain.DeviceMessageNew.DriverData;
using FlagData = _torveRen.Common.Domain.DeviceMessageNew.FlagData;
using TelemetryData = _torveRen.Common.Domain.DeviceMessageNew.TelemetryData;
using AreaData = _torveRen.Common.Domain.DeviceMessageNew.AreaData;
using ClimateData = _torveRen.Common.Domain.DeviceMessageNew.ClimateData;
using InfoData = _torveRen.Common.Domain.DeviceMessageNew.InfoData;

namespace _torveRen.Data.Proxies.Device
{
    /// <summary>
    /// Proxy over the main device message collection. The reads and writes it shares with
    /// DeviceMessageNewNoLicenseProxy follow that proxy (same flags, temporary collections and
    /// bounds); the others are written from IDeviceMessageNew's names and comments.
    /// </summary>
    public class DeviceMessageNewProxy : MongoBaseNew<DeviceMessageNew>, IDeviceMessageNew
    {
        public DeviceMessageNewProxy(bool doUseOnlineArchive = false)
            : base(true, true, false, true, doUseOnlineArchive)
        {
            this.doUseTempCollection = false;
            this.doUseTempCollection48Hr = true;
            this.tempCollectionStarTimeUtc = new DateTime(2024, 3, 15).ToUtc();
            this.tempCollectionStarTimeUtc48Hr = new DateTime(2024, 2, 9).ToUtc();
            this.doUseOnlineArchive = doUseOnlineArchive;
        }

        public void Insert(DeviceMessageNew message) => MongoInsert(message);

        public void Insert(List<DeviceMessageNew> messages) => MongoInsert(messages);

        public void UpdateLocation(string messageId, LocationNew location) => UpdateById(messageId, mongoUpdate.Set(x => x.Location, location));

        public void Update(string messageId, TelemetryData telemetry) => UpdateById(messageId, mongoUpdate.Set(x => x.Telemetry, telemetry));

        public void UpdateInfo(string messageId, InfoData info) => UpdateById(messageId, mongoUpdate.Set(x => x.Info, info));

        public void UpdateClimate(string messageId, ClimateData climate) => UpdateById(messageId, mongoUpdate.Set(x => x.Telemetry.Climate, climate));

        public void UpdateArea(string messageId, AreaData area) => UpdateById(messageId, mongoUpdate.Set(x => x.Area, area));

        public void UpdateNotation(string messageId, Notation notation) => UpdateById(messageId, mongoUpdate.Set(x => x.Telemetry.Notation, notation));

        public void UpdateDriver(List<string> messagesId, MessageDriverData driver) => UpdateByIds(messagesId, mongoUpdate.Set(x => x.Driver, driver));

        public void UpdateOdometer(List<string> messagesId, double? odometer) => UpdateByIds(messagesId, mongoUpdate.Set(x => x.Gps.Odometer, odometer));

        public void UpdateSentToIntegration(List<string> messagesId, bool sent) => UpdateByIds(messagesId, mongoUpdate.Set(x => x.SentToIntegration, sent));

        /// <summary>
        /// The null parts are left as stored; the others are written together.
        /// </summary>
        public void UpdateEvent(string messageId, EnumEventLogType? evt, AreaData area, FlagData flag, TelemetryData telemetry, MessageDriverData driver)
        {
            var updates = new List<UpdateDefinition<DeviceMessageNew>>();
            if (evt.HasValue) updates.Add(mongoUpdate.Set(x => x.Event, evt));
            if (area != null) updates.Add(mongoUpdate.Set(x => x.Area, area));
            if (flag != null) updates.Add(mongoUpdate.Set(x => x.Flag, flag));
            if (telemetry != null) updates.Add(mongoUpdate.Set(x => x.Telemetry, telemetry));
            if (driver != null) updates.Add(mongoUpdate.Set(x => x.Driver, driver));
            if (updates.Count > 0)
                UpdateById(messageId, mongoUpdate.Combine(updates));
        }

        /// <summary>
        /// Null parts are left as stored, as in DeviceMessageNewSingleProxy.UpdateAreaClimateNotationIfNeeded;
        /// the message is the device's one at exactly positionDateTime.
        /// </summary>
        public void UpdateAndFilterAfterPostProcessing(string deviceId, DateTime positionDateTime, AreaData newArea, ClimateData newClimate, Notation newNotation)
        {
            var update = PostProcessingUpdate(newArea, newClimate, newNotation);
            if (update != null)
                MongoUpdate(mongoFilter.And(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)), mongoFilter.Eq(x => x.PositionDateTime, positionDateTime)), update);
        }

        /// <summary>
        /// Also matches the sequence number; returns the id of the message found (null if none),
        /// whether or not there was anything to write.
        /// </summary>
        public ObjectId? UpdateAndFilterAfterPostProcessing(string deviceId, DateTime positionDateTime, uint sequenceNumber, AreaData newArea, ClimateData newClimate, Notation newNotation)
        {
            var message = MongoFirstOrDefault(mongoFilter.And(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoFilter.Eq(x => x.PositionDateTime, positionDateTime), mongoFilter.Eq(x => x.SequenceNumber, sequenceNumber)));
            if (message == null)
                return null;

            var update = PostProcessingUpdate(newArea, newClimate, newNotation);
            if (update != null)
                MongoUpdateOne(mongoFilter.Eq(x => x.Id, message.Id), update);
            return message.Id;
        }

        /// <summary>
        /// Moves the messages of deviceFrom within the interval (both ends inclusive) to deviceTo,
        /// with its IMEI.
        /// </summary>
        public void MigrateDeviceMessageNew(string deviceFrom, string deviceTo, long imeiTo, Interval interval)
        {
            MongoUpdate(mongoFilter.And(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceFrom)),
                    mongoFilter.Gte(x => x.PositionDateTime, interval.Start), mongoFilter.Lte(x => x.PositionDateTime, interval.End)),
                mongoUpdate.Combine(mongoUpdate.Set(x => x.DeviceId, ObjectId.Parse(deviceTo)), mongoUpdate.Set(x => x.Info.Imei, imeiTo)));
        }

        public DeviceMessageNew Get(string messageId) => MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(messageId)));

        public DeviceMessageNew GetFirst(string deviceId) => MongoFirstOrDefault(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)));

        public DeviceMessageNew GetFirstMachineWorkingEvent(string deviceId)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)) &
                                       mongoFilter.Eq(x => x.TransmissionReason, TransmissionReason.MACHINE_WORKING_EVENT));
        }

        public DeviceMessageNew GetLast(string deviceId, DateTime before, bool includeTimeEqual = false, bool doUseTemp = true)
        {
            return MongoFirstOrDefault(mongoFilter.And(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                includeTimeEqual ? mongoFilter.Lte(x => x.PositionDateTime, before) : mongoFilter.Lt(x => x.PositionDateTime, before)),
                mongoSort.Descending(x => x.PositionDateTime), doUseTemp: doUseTemp);
        }

        public DeviceMessageNew GetLast(List<string> devicesId, DateTime before)
        {
            return MongoFirstOrDefault(mongoFilter.And(mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)),
                mongoFilter.Lt(x => x.PositionDateTime, before)), mongoSort.Descending(x => x.PositionDateTime), doUseTemp: true);
        }

        public DeviceMessageNew GetLastWithOdometer(string deviceId, DateTime before) => GetLastWith(deviceId, before, mongoFilter.Ne(x => x.Gps.Odometer, null));

        public DeviceMessageNew GetLastWithHourmeter(string deviceId, DateTime before) => GetLastWith(deviceId, before, mongoFilter.Ne(x => x.Gps.Hourmeter, null));

        /// <summary>
        /// A null sequenceNumber gives the device's last message.
        /// </summary>
        public DeviceMessageNew GetLastWithSequenceNumber(string deviceId, uint? sequenceNumber)
        {
            return MongoFirstOrDefault(mongoFilter.And(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                sequenceNumber.HasValue ? mongoFilter.Eq(x => x.SequenceNumber, sequenceNumber.Value) : mongoFilter.Empty),
                mongoSort.Descending(x => x.PositionDateTime));
        }

        public List<DeviceMessageNew> GetLatest(string deviceId, DateTime before, int count)
        {
            return MongoList(mongoFilter.And(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoFilter.Lt(x => x.PositionDateTime, before)), mongoSort.Descending(x => x.PositionDateTime), 0, count);
        }

        public List<DeviceMessageNew> GetLastWithCAN(string deviceId, DateTime before)
        {
            return MongoList(mongoFilter.And(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoFilter.Lt(x => x.PositionDateTime, before),
                mongoFilter.Eq(x => x.Flag.Engine, true)), mongoSort.Descending(x => x.PositionDateTime), 0, 50, true);
        }

        public List<DeviceMessageNew> GetAll(List<string> devicesId, Interval interval, params Expression<Func<DeviceMessageNew, object>>[] exclude)
            => MongoList(DevicesIn(devicesId, interval), projection: Exclude(exclude));

        public Task<List<DeviceMessageNew>> GetAllAsync(List<string> devicesId, Interval interval, bool exclusiveStart = false, params Expression<Func<DeviceMessageNew, object>>[] exclude)
            => MongoListAsync(DevicesIn(devicesId, interval, exclusiveStart), Exclude(exclude));

        public Task<List<DeviceMessageNew>> GetAllParallelAsync(List<string> devicesId, Interval interval, int partitions, params Expression<Func<DeviceMessageNew, object>>[] exclude)
            => Parallel(interval, partitions, (part, exclusiveStart) => GetAllAsync(devicesId, part, exclusiveStart, exclude));

        public List<DeviceMessageNew> GetAllDriver(List<string> devicesId, List<string> driversId, Interval interval, params Expression<Func<DeviceMessageNew, object>>[] exclude)
            => MongoList(DevicesIn(devicesId, interval) & mongoFilter.In(x => x.Driver.Id, driversId.Select(x => (ObjectId?)ObjectId.Parse(x))), projection: Exclude(exclude));

        public List<DeviceMessageNew> GetAllUnsentToIntegration(List<string> devicesId, Interval interval, params Expression<Func<DeviceMessageNew, object>>[] exclude)
            => MongoList(DevicesIn(devicesId, interval) & mongoFilter.Ne(x => x.SentToIntegration, true), projection: Exclude(exclude));

        public List<DeviceMessageNew> GetAllByInsertionDateTime(List<string> devicesId, Interval interval, params Expression<Func<DeviceMessageNew, object>>[] exclude)
        {
            // As in the no-licence store: ids generated from the bounds filter the insertion time.
            return MongoList(mongoFilter.And(mongoFilter.Gte(x => x.Id, ObjectId.GenerateNewId(interval.Start)), mongoFilter.Lte(x => x.Id, ObjectId.GenerateNewId(interval.End)),
                mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse))), projection: Exclude(exclude));
        }

        public List<DeviceMessageNew> GetAllTelemetry(string deviceId, Interval interval, params Expression<Func<DeviceMessageNew, object>>[] include)
            => MongoList(DevicesIn([deviceId], interval), projection: Include(include));

        public Task<List<DeviceMessageNew>> GetAllTelemetryAsync(string deviceId, Interval interval, bool exclusiveStart = false, params Expression<Func<DeviceMessageNew, object>>[] include)
            => MongoListAsync(DevicesIn([deviceId], interval, exclusiveStart), Include(include));

        public Task<List<DeviceMessageNew>> GetAllTelemetryParallelAsync(string deviceId, Interval interval, int partitions, params Expression<Func<DeviceMessageNew, object>>[] include)
            => Parallel(interval, partitions, (part, exclusiveStart) => GetAllTelemetryAsync(deviceId, part, exclusiveStart, include));

        public List<DeviceMessageNew> GetAllNotation(List<string> devicesId, Interval interval)
            => MongoList(DevicesIn(devicesId, interval) & mongoFilter.Eq(x => x.Flag.NotationPack, true));

        public List<DeviceMessageNew> GetAllNotationByDevice(string deviceId, Interval interval) => GetAllNotation([deviceId], interval);

        public DateTime? GetLastNotationPositionDateTimeByDevice(string deviceId)
        {
            return MongoFirstOrDefault(mongoFilter.And(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)), mongoFilter.Eq(x => x.Flag.NotationPack, true)),
                mongoSort.Descending(x => x.PositionDateTime))?.PositionDateTime;
        }

        public DeviceMessageNew GetNotationByDeviceAndPositionDateTime(string deviceId, DateTime positionDateTime)
        {
            return MongoFirstOrDefault(mongoFilter.And(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoFilter.Eq(x => x.PositionDateTime, positionDateTime), mongoFilter.Eq(x => x.Flag.NotationPack, true)));
        }

        public DeviceMessageNew GetLastBetween(string startId, string endId)
        {
            return MongoFirstOrDefault(mongoFilter.And(mongoFilter.Gt(x => x.Id, ObjectId.Parse(startId)),
                mongoFilter.Lt(x => x.Id, ObjectId.Parse(endId))), mongoSort.Descending(x => x.Id), doUseTemp: true);
        }

        public List<DeviceMessageNew> GetBetween(string startId, string endId, int limit = 10000)
        {
            return MongoList(mongoFilter.And(mongoFilter.Gte(x => x.Id, ObjectId.Parse(startId)), mongoFilter.Lte(x => x.Id, ObjectId.Parse(endId))),
                new Paging(1, limit), mongoSort.Ascending(x => x.Id));
        }

        public List<DeviceMessageNew> GetBetween(string deviceId, string startId, string endId, int limit = 10000)
        {
            return MongoList(mongoFilter.And(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                    mongoFilter.Gte(x => x.Id, ObjectId.Parse(startId)), mongoFilter.Lte(x => x.Id, ObjectId.Parse(endId))),
                new Paging(1, limit), mongoSort.Ascending(x => x.Id));
        }

        public void Delete(List<ObjectId> messagesId) => MongoDelete(mongoFilter.In(x => x.Id, messagesId));

        public void DeleteByDevices(List<ObjectId> devicesId) => MongoDelete(mongoFilter.In(x => x.DeviceId, devicesId));

        public void DeleteByDevices(List<ObjectId> devicesId, Interval interval)
        {
            MongoDelete(mongoFilter.And(mongoFilter.In(x => x.DeviceId, devicesId), mongoFilter.Gte(x => x.PositionDateTime, interval.Start), mongoFilter.Lte(x => x.PositionDateTime, interval.End)));
        }

        public void OverwriteAll(List<ObjectId> messagesIdOld, List<DeviceMessageNew> newMessages)
        {
            MongoDelete(mongoFilter.In(x => x.Id, messagesIdOld));
            MongoInsert(newMessages);
        }

        private void UpdateById(string messageId, UpdateDefinition<DeviceMessageNew> update)
            => MongoUpdateOne(mongoFilter.Eq(x => x.Id, ObjectId.Parse(messageId)), update);

        private void UpdateByIds(List<string> messagesId, UpdateDefinition<DeviceMessageNew> update)
            => MongoUpdate(mongoFilter.In(x => x.Id, messagesId.Select(ObjectId.Parse)), update);

        private DeviceMessageNew GetLastWith(string deviceId, DateTime before, FilterDefinition<DeviceMessageNew> with)
        {
            return MongoFirstOrDefault(mongoFilter.And(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoFilter.Lt(x => x.PositionDateTime, before), with), mongoSort.Descending(x => x.PositionDateTime), doUseTemp: true);
        }

        /// <summary>
        /// Both interval ends are inclusive unless exclusiveStart leaves the start out.
        /// </summary>
        private FilterDefinition<DeviceMessageNew> DevicesIn(List<string> devicesId, Interval interval, bool exclusiveStart = false)
        {
            return mongoFilter.And(mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)),
                exclusiveStart ? mongoFilter.Gt(x => x.PositionDateTime, interval.Start) : mongoFilter.Gte(x => x.PositionDateTime, interval.Start),
                mongoFilter.Lte(x => x.PositionDateTime, interval.End));
        }

        private ProjectionDefinition<DeviceMessageNew> Exclude(Expression<Func<DeviceMessageNew, object>>[] exclude)
            => exclude?.Length > 0 ? mongoProjection.Combine(exclude.Select(expression => mongoProjection.Exclude(expression))) : null;

        /// <summary>
        /// The members DeviceMessageNew marks [BsonRequired], read whole with every include list (a
        /// document without them can't be read back, and their own classes have required members
        /// too). A requested path inside one of them comes with it and is not asked for again:
        /// MongoDB refuses a path together with a path inside it.
        /// </summary>
        private static readonly string[] Required = [nameof(DeviceMessageNew.DeviceId), nameof(DeviceMessageNew.PositionDateTime), nameof(DeviceMessageNew.TransmissionReason),
            nameof(DeviceMessageNew.Info), nameof(DeviceMessageNew.Flag), nameof(DeviceMessageNew.Gps), nameof(DeviceMessageNew.Telemetry), nameof(DeviceMessageNew.Network)];

        private ProjectionDefinition<DeviceMessageNew> Include(Expression<Func<DeviceMessageNew, object>>[] include)
            => include?.Length > 0 ? mongoProjection.Combine(Required.Select(name => mongoProjection.Include(name))
                .Concat(include.Where(expression => !Required.Contains(Root(expression))).Select(expression => mongoProjection.Include(expression)))) : null;

        /// <summary>
        /// The member of the message an include path starts from (Telemetry for x => x.Telemetry.Speed).
        /// </summary>
        private static string Root(Expression<Func<DeviceMessageNew, object>> expression)
        {
            var member = (expression.Body as UnaryExpression)?.Operand as MemberExpression ?? expression.Body as MemberExpression;
            while (member?.Expression is MemberExpression parent) member = parent;
            return member?.Member.Name;
        }

        private UpdateDefinition<DeviceMessageNew> PostProcessingUpdate(AreaData newArea, ClimateData newClimate, Notation newNotation)
        {
            var updates = new List<UpdateDefinition<DeviceMessageNew>>();
            if (newArea != null) updates.Add(mongoUpdate.Set(x => x.Area, newArea));
            if (newClimate != null) updates.Add(mongoUpdate.Set(x => x.Telemetry.Climate, newClimate));
            if (newNotation != null) updates.Add(mongoUpdate.Set(x => x.Telemetry.Notation, newNotation));
            return updates.Count > 0 ? mongoUpdate.Combine(updates) : null;
        }

        /// <summary>
        /// Splits the interval into `partitions` consecutive parts read at once; every part but
        /// the first leaves its start out, so a boundary message is read once (a message two parts
        /// share, once Interval widens an end given to the minute, is kept once).
        /// </summary>
        private static async Task<List<DeviceMessageNew>> Parallel(Interval interval, int partitions, Func<Interval, bool, Task<List<DeviceMessageNew>>> read)
        {
            partitions = Math.Max(1, partitions);
            var step = (interval.End - interval.Start) / partitions;
            var reads = Enumerable.Range(0, partitions).Select(i => read(
                new Interval(interval.Start + step * i, i == partitions - 1 ? interval.End : interval.Start + step * (i + 1)), i > 0));
            return (await Task.WhenAll(reads)).SelectMany(x => x).DistinctBy(x => x.Id).ToList();
        }
    }
}
