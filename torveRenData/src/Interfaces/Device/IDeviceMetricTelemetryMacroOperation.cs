/*
 * Declares the contract to insert a batch of macro-operation telemetry records and read back those
 * within an Interval; neither call takes a device id.
 */
namespace _torveRen.Data.Interfaces.Device
{
    using System.Collections.Generic;
    using global::_torveRen.Common.Domain;
    using global::_torveRen.Common.Utilities;

    public interface IDeviceMetricTelemetryMacroOperation
    {

        void Insert(List<DeviceMetricTelemetryMacroOperation> news);
        List<DeviceMetricTelemetryMacroOperation> GetAllIn(Interval interval);

    }
}
