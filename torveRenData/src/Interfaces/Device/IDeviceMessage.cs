/*
 * Declares the store for device messages. It adds a message and attaches accelerometer and
 * reconstruction samples located by device id and sequence number. It also reads single messages
 * by id, time or first/last ordering, reads ranges, and updates location, event and telemetry.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using System;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IDeviceMessage
    {
        void Add(DeviceMessage deviceMessage);
        void UpdateAccelerometerSamples(string deviceId, uint sequenceNumber, List<DeviceMessageAccelerometer> samples);
        void UpdateReconstruction(string deviceId, uint sequenceNumber, List<DeviceMessageReconstruction> samples);
        DeviceMessage GetById(string id);
        DeviceMessage GetByCreationTime(string deviceId, DateTime time);
        DeviceMessage GetSingleFirstOrdered(string deviceId);
        DeviceMessage GetSingleLastOrdered(string deviceId);
        DeviceMessage GetLastEvent(string deviceId, DateTime before);
        void UpdateLocation(string deviceMessageId, LocationNew location);
        void UpdateEvent(DeviceMessageSubmittedEvent message);
        List<DeviceMessage> GetAll(string deviceId, Interval interval);
        /// <summary>
        /// Pages across several devices using id strings as bounds: afterId and beforeId delimit
        /// the range and limit caps how many are returned.
        /// </summary>
        List<DeviceMessage> GetAll(List<string> devicesId, string afterId, string beforeId, int limit);
        void UpdateTelemetry(string deviceMessageId, DeviceMessageTelemetry telemetry);
    }
}
