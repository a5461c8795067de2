/*
 * Declares reads of idleness summaries for a set of devices or drivers within an Interval, and a
 * Save for one device and interval.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IDeviceIdlenessSummary
    {
        List<DeviceIdlenessSummary> GetAll(List<string> devicesId, Interval interval);
        List<DeviceIdlenessSummary> GetAllByDrivers(List<string> driversId, Interval interval);
        void Save(string deviceId, Interval interval, DeviceIdlenessSummary deviceIdlenessSummary);
    }
}
