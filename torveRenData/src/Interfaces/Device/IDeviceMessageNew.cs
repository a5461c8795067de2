/*
 * Declares the main store for DeviceMessageNew records. It covers single and batch inserts and
 * partial updates of location, telemetry, driver, odometer, info, event, climate, area and
 * notation. It also covers range reads by device, driver or id bounds, deletion, migration and
 * overwrite. Most range reads take params expressions naming fields to exclude; the telemetry
 * reads instead name fields to include, so callers can shrink the documents returned. Async
 * variants return Task-wrapped lists, and the parallel ones also take a partitions count.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using MessageDriverData = _torveRen.Common.Domain.DeviceMessageNew.DriverData;
using FlagData = _torveRen.Common.Domain.DeviceMessageNew.FlagData;
using TelemetryData = _torveRen.Common.Domain.DeviceMessageNew.TelemetryData;
using AreaData = _torveRen.Common.Domain.DeviceMessageNew.AreaData;
using ClimateData = _torveRen.Common.Domain.DeviceMessageNew.ClimateData;
using InfoData = _torveRen.Common.Domain.DeviceMessageNew.InfoData;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IDeviceMessageNew
    {
        void Insert(DeviceMessageNew message);
        void Insert(List<DeviceMessageNew> messages);
        void UpdateLocation(string messageId, LocationNew location);
        void Update(string messageId, TelemetryData telemetry);
        void UpdateDriver(List<string> messagesId, MessageDriverData driver);
        void UpdateOdometer(List<string> messagesId, double? odometer);
        void UpdateInfo(string messageId, InfoData info);
        void UpdateEvent(string messageId, EnumEventLogType? evt, AreaData area, FlagData flag, TelemetryData telemetry, MessageDriverData driver);
        List<DeviceMessageNew> GetLastWithCAN(string deviceId, DateTime before);
        /// <summary>
        /// exclude is a params array, so a call with no trailing arguments passes an empty array.
        /// </summary>
        List<DeviceMessageNew> GetAll(List<string> devicesId, Interval interval, params Expression<Func<DeviceMessageNew, object>>[] exclude);
        /// <summary>
        /// exclusiveStart defaults to false and comes before the params array, so a caller that
        /// passes exclusions must also supply exclusiveStart.
        /// </summary>
        Task<List<DeviceMessageNew>> GetAllAsync(List<string> devicesId, Interval interval, bool exclusiveStart = false, params Expression<Func<DeviceMessageNew, object>>[] exclude);
        Task<List<DeviceMessageNew>> GetAllParallelAsync(List<string> devicesId, Interval interval, int partitions, params Expression<Func<DeviceMessageNew, object>>[] exclude);
        List<DeviceMessageNew> GetAllDriver(List<string> devicesId, List<string> driversId, Interval interval, params Expression<Func<DeviceMessageNew, object>>[] exclude);
        List<DeviceMessageNew> GetAllByInsertionDateTime(List<string> devicesId, Interval interval, params Expression<Func<DeviceMessageNew, object>>[] exclude);
        List<DeviceMessageNew> GetAllUnsentToIntegration(List<string> devicesId, Interval interval, params Expression<Func<DeviceMessageNew, object>>[] exclude);
        /// <summary>
        /// Unlike the other range reads, this one takes include expressions that name the fields to
        /// keep.
        /// </summary>
        List<DeviceMessageNew> GetAllTelemetry(string deviceId, Interval interval, params Expression<Func<DeviceMessageNew, object>>[] include);
        Task<List<DeviceMessageNew>> GetAllTelemetryAsync(string deviceId, Interval interval, bool exclusiveStart = false, params Expression<Func<DeviceMessageNew, object>>[] include);
        Task<List<DeviceMessageNew>> GetAllTelemetryParallelAsync(string deviceId, Interval interval, int partitions, params Expression<Func<DeviceMessageNew, object>>[] include);
        /// <summary>
        /// includeTimeEqual defaults to false and doUseTemp to true, so a bare GetLast(id, before)
        /// call runs with those settings.
        /// </summary>
        DeviceMessageNew GetLast(string deviceId, DateTime before, bool includeTimeEqual = false, bool doUseTemp = true);
        DeviceMessageNew GetLast(List<string> devicesId, DateTime before);
        DeviceMessageNew GetLastWithOdometer(string deviceId, DateTime before);
        DeviceMessageNew GetLastWithHourmeter(string deviceId, DateTime before);
        DeviceMessageNew GetLastWithSequenceNumber(string deviceId, uint? sequenceNumber);
        List<DeviceMessageNew> GetLatest(string deviceId, DateTime before, int count);
        DeviceMessageNew Get(string messageId);
        DeviceMessageNew GetFirst(string deviceId);
        DeviceMessageNew GetFirstMachineWorkingEvent(string deviceId);
        /// <summary>
        /// These three methods read by a startId and endId pair. The GetBetween overloads default
        /// to a limit of 10000, and the second overload also restricts results to one device.
        /// </summary>
        DeviceMessageNew GetLastBetween(string startId, string endId);
        List<DeviceMessageNew> GetBetween(string startId, string endId, int limit = 10000);
        List<DeviceMessageNew> GetBetween(string deviceId, string startId, string endId, int limit = 10000);

        /// <summary>
        /// The notation reads follow. GetLastNotationPositionDateTimeByDevice returns DateTime?, so
        /// callers must handle a null result.
        /// </summary>
        List<DeviceMessageNew> GetAllNotation(List<string> devicesId, Interval interval);
        List<DeviceMessageNew> GetAllNotationByDevice(string deviceId, Interval interval);
        DateTime? GetLastNotationPositionDateTimeByDevice(string deviceId);
        DeviceMessageNew GetNotationByDeviceAndPositionDateTime(string deviceId, DateTime positionDateTime);

        /// <summary>
        /// Deletes take ObjectId lists rather than strings, and one DeleteByDevices overload also
        /// narrows deletion by an Interval.
        /// </summary>
        void Delete(List<ObjectId> messagesId);
        void DeleteByDevices(List<ObjectId> devicesId);
        void DeleteByDevices(List<ObjectId> devicesId, Interval interval);
        void UpdateClimate(string messageId, ClimateData climate);
        void UpdateArea(string messageId, AreaData area);
        void UpdateNotation(string messageId, Notation notation);
        void UpdateAndFilterAfterPostProcessing(string deviceId, DateTime positionDateTime, AreaData newArea, ClimateData newClimate, Notation newNotation);
        /// <summary>
        /// This overload also takes a sequenceNumber and returns an ObjectId? that callers must
        /// check for null, while the overload above returns nothing.
        /// </summary>
        ObjectId? UpdateAndFilterAfterPostProcessing(string deviceId, DateTime positionDateTime, uint sequenceNumber, AreaData newArea, ClimateData newClimate, Notation newNotation);
        void UpdateSentToIntegration(List<string> messagesId, bool sent);
        /// <summary>
        /// Takes source and target device id strings, the imeiTo value as a long, and an Interval
        /// bounding the messages involved.
        /// </summary>
        void MigrateDeviceMessageNew(string deviceFrom, string deviceTo, long imeiTo, Interval interval);
        void OverwriteAll(List<ObjectId> messagesIdOld, List<DeviceMessageNew> newMessages);
    }
}
