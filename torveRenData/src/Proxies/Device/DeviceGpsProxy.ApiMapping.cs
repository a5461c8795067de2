/*
 * Converts one stored GPS record into its API form, turning optional sensor sub-objects into plain
 * values and looking up the driver's name in a list the caller passes in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Data.Api;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceGpsProxy : MongoBase<DeviceGps, MongoSecondary>, IDeviceGps
    {
        /// <summary>
        /// x and drivers must be non-null. If no driver's ID equals x.DriverId, DriverName is null.
        /// </summary>
        private DeviceGpsApi ToDeviceGpsApi(
          DeviceGps x,
          List<Driver> drivers)
        {
            // A missing output or input sub-object makes its flag false. Rpm and Odometer use the
            // CAN bus value when it is positive, then the linear input, then 0. For example, a CAN
            // odometer of 0 with a linear-input odometer of 1234.7 gives 1234, because the int
            // cast drops the fraction. The date is written day-first with 24-hour time.
            return new DeviceGpsApi()
            {
                Id = x.ID.ToString(),
                DeviceId = x.ID_Device.ToString(),
                Altitude = x.Altitude,
                Latitude = x.Latitude,
                Longitude = x.Longitude,
                Direction = x.NorthAngle,
                Speed = x.Speed,
                DateTime = x.LocalCreationTime.ToString("dd/MM/yyyy HH:mm:ss"),
                BlockerOn = x.DeviceOutput != null && x.DeviceOutput.Blocker == EnumEventType.ON.ToInt(),
                BuzzerOn = x.DeviceOutput != null && x.DeviceOutput.Buzzer == EnumEventType.ON.ToInt(),
                IgnitionOn = x.DeviceInput != null && x.DeviceInput.Ignition == EnumEventType.ON.ToInt(),
                Rpm = (x.DeviceCanBus != null && x.DeviceCanBus.Rpm > 0
                  ? x.DeviceCanBus.Rpm
                  : x.DeviceLinearInput?.Rpm).GetValueOrDefault(),
                Odometer = x.DeviceCanBus != null && x.DeviceCanBus.Odometer > 0.0
                  ? (int) x.DeviceCanBus.Odometer.Value
                  : (x.DeviceLinearInput != null && x.DeviceLinearInput.Odometer > 0.0
                    ? (int) x.DeviceLinearInput.Odometer.Value
                    : 0),
                Hourmeter = (x.DeviceLinearInput?.Hourmeter).GetValueOrDefault(),
                Location = x.Location,
                DriverCode = x.DeviceComm?.IButton,
                DriverId = x.DriverId.ToString(),
                DriverName = drivers.FirstOrDefault(y => y.ID == x.DriverId)?.Name,
                TransmissionReason = x.DeviceComm?.TransmissionReason
            };
        }
    }
}
