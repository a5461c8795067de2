/*
 * Declares the contract for storing and querying per-device metric records over an Interval. Reads
 * cover one device or a list of devices and return raw or grouped metrics, dashboard rows,
 * travelled miles, usage, blocker data and stops. Writes go through Save, Replace and RemoveAll.
 * Every query takes an Interval, so the caller always chooses the time window.
 */
namespace _torveRen.Data.Interfaces.Device
{

    using System.Collections.Generic;
    using global::_torveRen.Common.Data.Device;
    using global::_torveRen.Common.Domain;
    using global::_torveRen.Common.Utilities;
    using global::_torveRen.Data.Proxies.Device;

    public interface IDeviceMetric
    {

        List<DeviceMetric> GetAll(string deviceId, Interval interval);

        List<DeviceMetric> GetAll(List<string> devicesId, Interval interval);

        List<DeviceMetric> GetAllGrouped(List<string> devices, Interval interval);

        void Save(string deviceId, DeviceReportStatisticsData data, Period period, System.DateTime date, System.DateTime? startTime, System.DateTime? endTime);

        void Replace(string oldDeviceId, string newDeviceId);

        /// <summary>
        /// Calculates the average speed exceeded from the statistics of metricGroup
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="interval"></param>
        /// <returns></returns>
        double GetAverageSpeedExceeded(string deviceId, Interval interval);

        void RemoveAll(string deviceId);

        IEnumerable<DeviceMetricDashboardData> GetDashboard(List<string> devices, Interval interval);

        /// <summary>
        /// GetDashboardNew has the same parameters and return type as GetDashboard, so a caller can
        /// switch between the two without other changes.
        /// </summary>
        IEnumerable<DeviceMetricDashboardData> GetDashboardNew(List<string> devices, Interval interval);

        IEnumerable<DeviceMetricDashboardData> GetDevicesTravelledMiles(List<string> devices, Interval interval);

        IEnumerable<DeviceMetricUnit> GetUsage(List<string> devices, Interval interval);

        List<DeviceBlockerData> GetBlockerReport(List<string> devices, Interval interval);

        List<DeviceMetricStop> GetAllStops(List<string> devices, Interval interval);

    }

}
