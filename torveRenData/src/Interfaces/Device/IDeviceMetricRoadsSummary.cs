/*
 * Declares the contract for road summary data: read it for a list of devices or for one driver
 * over an Interval, and save one summary per device and Interval.
 */
namespace _torveRen.Data.Interfaces.Device
{
    using System.Collections.Generic;
    using global::_torveRen.Common.Data.Device;
    using global::_torveRen.Common.Domain;
    using global::_torveRen.Common.Utilities;

    public interface IDeviceMetricRoadsSummary
    {

        List<DeviceMetricRoadsSummaryData> GetAll(List<string> devicesId, Interval interval);
        List<DeviceMetricRoadsSummaryData> GetAllByDriver(string driverId, Interval interval);

        void Save(string deviceId, Interval interval, DeviceMetricRoadsSummary deviceMetricRoadsSummary);

    }
}
