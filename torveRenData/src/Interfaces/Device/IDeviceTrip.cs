/*
 * Declares the contract for device trips. It covers batch insert, reads by id, by date or before a
 * time, and updates to location, group, driver, short id, fine score and justifications. Deletes
 * work by device and Interval or by an ObjectId list. Queries select trips by devices, drivers, an
 * area or an Interval, and either take params expressions naming DeviceTrip members to exclude or
 * take a MongoDB projection builder. Further members turn a trip list into hourmeter, engine-on
 * and idle figures, overall or per device. Working and moving days can be read per device or in
 * bulk, synchronously or asynchronously.
 */
namespace _torveRen.Data.Interfaces.Device
{

    using MongoDB.Bson;
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using global::_torveRen.Common.Data.Device;
    using global::_torveRen.Common.Domain;
    using global::_torveRen.Common.Domain.View;
    using global::_torveRen.Common.Utilities;
    using MongoDB.Driver;

    public interface IDeviceTrip
    {

        DeviceTrip Get(string id);

        void Insert(List<DeviceTrip> trips);

        /// <summary>
        /// UpdateLocation and UpdateDriver are keyed by messageId, not by the trip id used by Get
        /// and UpdateGroup.
        /// </summary>
        void UpdateLocation(string messageId, LocationNew start);

        void UpdateGroup(string id, string groupId, string groupname);

        void UpdateDriver(string messageId, Driver driver);

        /// <summary>
        /// UpdateShortId targets a device and a start-to-end time range rather than a single trip
        /// id.
        /// </summary>
        void UpdateShortId(string deviceId, System.DateTime start, System.DateTime end, uint deviceShortId);

        void Delete(string deviceId, Interval interval);

        /// <summary>
        /// The return type is a nullable DateTime, so callers must handle null instead of expecting
        /// a default date.
        /// </summary>
        System.DateTime? GetLastTimeBefore(string deviceId, System.DateTime before);
        DeviceTrip GetLastBefore(string deviceId, System.DateTime before);
        List<DeviceTrip> GetLastsBefore(List<string> deviceIds, System.DateTime before);

        void UpdateFineScore(string id, int trafficFineQuantity, double? score);

        void UpdateJustifications(List<string> ids, string justification);

        void UpdateTripJustification(string id, List<DeviceTrip.Comment> comments);

        DeviceTrip GetByDate(string deviceId, System.DateTime date);

        void DeleteAll(List<ObjectId> ids);

        List<DeviceTrip> GetAll(List<string> deviceIds, List<string> driverIds, Interval interval, params Expression<Func<DeviceTrip, object>>[] exclude);
        List<DeviceTrip> GetAllByEndTime(List<string> deviceIds, List<string> driverIds, Interval interval, params Expression<Func<DeviceTrip, object>>[] exclude);

        List<DeviceTripYearly> GetAggregateByDevice(List<string> deviceIds, List<string> driverIds, Interval interval);

        List<DeviceTrip> GetAllTelemetry(List<string> deviceIds, List<string> driverIds, Interval interval, params Expression<Func<DeviceTrip, object>>[] exclude);
        Task<List<DeviceTrip>> GetAllTelemetryAsync(List<string> deviceIds, List<string> driverIds, Interval interval, params Expression<Func<DeviceTrip, object>>[] exclude);

        /// <summary>
        /// This overload takes a function that builds a MongoDB ProjectionDefinition from the
        /// builder, so callers can shape the returned fields instead of only excluding members.
        /// </summary>
        List<DeviceTrip> GetAllTelemetry(List<string> deviceIds, List<string> driverIds, Interval interval, Func<ProjectionDefinitionBuilder<DeviceTrip>, ProjectionDefinition<DeviceTrip>> setProjection);

        List<DeviceTrip> GetAreaTrip(string areaId, Interval interval);

        List<DeviceTrip> GetByDriver(string driverId, Interval interval, params Expression<Func<DeviceTrip, object>>[] exclude);

        List<DeviceTrip> GetByDevice(string deviceId, Interval interval, params Expression<Func<DeviceTrip, object>>[] exclude);

        List<DeviceWorkingMovingDay> GetWorkingAndMovingDays(string deviceId);
        List<DeviceWorkingMovingDay> GetWorkingAndMovingDays(string deviceId, DateTime startDate, DateTime endDate);
        /// <summary>
        /// The async variants take an optional timeZoneId that defaults to null; the list overload
        /// returns DeviceWorkingMovingDayBulk rows rather than DeviceWorkingMovingDay.
        /// </summary>
        Task<List<DeviceWorkingMovingDay>> GetWorkingAndMovingDaysAsync(string deviceId, DateTime startDate, DateTime endDate, string timeZoneId = null);
        Task<List<DeviceWorkingMovingDayBulk>> GetWorkingAndMovingDaysAsync(List<string> deviceIds, DateTime startDate, DateTime endDate, string timeZoneId = null);
        List<DeviceWorkingMovingDay> GetWorkingAndMovingDaysInBulk(List<string> deviceIds);
        
        List<DeviceTripMetricView1> GetTelemetriesStatistics(List<string> devicesId, Interval interval);

        /// <summary>
        /// Returns a summary view and also hands back a trip list through the out parameter.
        /// </summary>
        DeviceTripMetricView2 GetDataForMobileApi(string deviceId, Interval interval, out List<DeviceTrip> trips);

        /// <summary>
        /// Calculates Hourmeter using a list os trips.
        /// </summary>
        /// <param name="trips"></param>
        /// <returns></returns>
        double? CalculateHourmeter(List<DeviceTrip> trips);

        /// <summary>
        /// The overall calculators return nullable doubles, while the per-device variants return
        /// dynamic, so their members are resolved at runtime and a misspelled member fails only
        /// then.
        /// </summary>
        double? CalculateEngineOnTime(List<DeviceTrip> trips);

        /// <summary>
        /// Calculates Each Devices Hourmeter, using a list os trips.
        /// </summary>
        /// <param name="trips"></param>
        /// <returns></returns>
        dynamic CalculateDevicesHourmeter(List<DeviceTrip> trips);

        /// <summary>
        /// Calculates IDLE Hourmeter using a list os trips.
        /// </summary>
        /// <param name="trips"></param>
        /// <returns></returns>
        double? CalculateIdleHourmeter(List<DeviceTrip> trips);

        /// <summary>
        /// Calculates Each Devices IDLE Hourmeter, using a list os trips.
        /// </summary>
        /// <param name="trips"></param>
        /// <returns></returns>
        dynamic CalculateDevicesIdleHourmeter(List<DeviceTrip> trips);

    }

}
