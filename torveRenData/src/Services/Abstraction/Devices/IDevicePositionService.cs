/*
 * Declares two position lookups with the same signature, string device and position ids plus a
 * time, each returning DevicePositionData.
 */
using System;
using _torveRen.Common.Data.Device;

namespace _torveRen.Data.Services.Abstraction.Devices
{
    public interface IDevicePositionService
    {
        DevicePositionData GetDevicePosition(
            string deviceIdAsStr, string positionIdAsStr, DateTime when);
        DevicePositionData GetDevicePositionWithHourmeter(
            string deviceIdAsStr, string positionIdAsStr, DateTime when);
    }
}
