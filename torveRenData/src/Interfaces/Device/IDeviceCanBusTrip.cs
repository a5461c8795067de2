/*
 * Declares storage for CAN bus trip summaries. It covers bulk insert and single add from counter
 * readings. Reads and deletes are bounded by an Interval for one device or several, with a view
 * projection. Average kilometres-per-litre figures can be grouped by device or by driver.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IDeviceCanBusTrip
    {
        List<DeviceCanBusTrip> GetAll(string deviceId, Interval interval);
        List<DeviceCanBusTrip> GetAll(List<string> devicesId, Interval interval);
        List<ViewDeviceCanBusTrip> GetAllForView(List<string> devicesId, Interval interval);
        List<AverageKilometersPerLiter> GetDeviceAverageKilometersPerLiters(List<string> devicesIds, Interval interval);
        List<AverageKilometersPerLiter> GetDriverAverageKilometersPerLiters(List<string> driversIds, Interval interval);
        void Insert(List<DeviceCanBusTrip> trips);
        void Delete(string deviceId, Interval interval);
        /// <summary>
        /// The hourmeter, odometer and consumption readings and the totals are all nullable, so a
        /// trip with missing counters can still be recorded. creationTime is required.
        /// </summary>
        DeviceCanBusTrip Add(string deviceId, int? startHourmeter, int? endHourmeter, double? startOdometer, double? endOdometer, int? startConsumption, int? endConsumption, List<DeviceCanBusTripRange> speedRange, List<DeviceCanBusTripRange> rpmRange, List<DeviceCanBusTripRange> acceleratorRange, List<DeviceCanBusTripRange> turboRange, int? totalNeutralNumber, int? totalNeutralTime, int? totalAbruptAcceleration, int? totalAbruptDeceleration, System.DateTime creationTime);
    }
}
