/*
 * Finds a device position from stored device messages. Each method first tries the message named
 * by the position id, then falls back to the device's last message for the given time. It returns
 * null when neither message loads into a DevicePositionData. The hourmeter variant also rejects
 * messages that load but carry no hourmeter reading.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Data.Services.Abstraction.Devices;
using System;

namespace _torveRen.Data.Services.Devices
{
    public class DevicePositionService : IDevicePositionService
    {
        private readonly IDeviceMessageNew _deviceMessageNewProxy;
        public DevicePositionService(IDeviceMessageNew deviceMessageNewProxy)
        {
            _deviceMessageNewProxy = deviceMessageNewProxy;
        }

        public DevicePositionData GetDevicePosition (string deviceIdAsStr,string positionIdAsStr, DateTime when)
        {
            var data = new DevicePositionData();
            DeviceMessageNew msg;
            if (positionIdAsStr != null)
            {
                msg = _deviceMessageNewProxy.Get(positionIdAsStr);
                // The result of Load decides whether to stop here. A failed load falls through to
                // the fallback query, which passes the same data object to Load again.
                if (data.Load(msg))
                    return data;
            }
            msg = _deviceMessageNewProxy.GetLast(deviceIdAsStr, when, false, true);
            if (data.Load(msg))
                return data;

            return null;
        }
        
        public DevicePositionData GetDevicePositionWithHourmeter(string deviceIdAsStr, string positionIdAsStr, DateTime when)
        {
            var data = new DevicePositionData();
            DeviceMessageNew msg;
            if (positionIdAsStr != null)
            {
                msg = _deviceMessageNewProxy.Get(positionIdAsStr);
                // A message found by id that has no hourmeter data is not returned. The search
                // moves on to GetLastWithHourmeter instead.
                if (data.Load(msg) && data.IsHourmeterLoaded())
                    return data;
            }
            msg = _deviceMessageNewProxy.GetLastWithHourmeter(deviceIdAsStr, when);
            if (data.Load(msg) && data.IsHourmeterLoaded())
                return data; 

            return null;
        }
    }
}
