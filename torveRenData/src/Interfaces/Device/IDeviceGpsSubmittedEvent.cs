/*
 * Declares a store of submitted GPS events that is filled one event or one batch at a time,
 * counted by GetTotal, read in bounded batches (GetAll defaults to 10000) or by device, and
 * emptied by id.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using System;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IDeviceGpsSubmittedEvent
    {
        /// <summary>
        /// The nullable bools and memoryIndex let a caller pass null rather than a concrete false
        /// or zero.
        /// </summary>
        void Insert(string deviceGpsId, string deviceId, string driverId, bool trueDriver,
            List<string> drivers, double latitude, double longitude, double speed, string northAngle,
            DeviceCanBus deviceCanBus, DeviceComm deviceComm, DeviceEvent deviceEvent, DeviceInput deviceInput, DeviceLinearInput deviceLinearInput, DeviceOutput deviceOutput, DeviceMacroInput deviceMacroInput, DateTime creationTime,
            bool? engineRunning, bool? isReconstruction, bool? isLoraMessage, bool? slowRunning, long? memoryIndex, DeviceMessageEventDetail deviceEventDetail);
        void Remove(string itemId);
        void Remove(List<string> itemsId);
        long GetTotal();
        void Insert(List<DeviceGpsSubmittedEvent> submittedEvents);
        List<DeviceGpsSubmittedEvent> GetAll(int limit = 10000);
        List<DeviceGpsSubmittedEvent> GetAllByDevice(string deviceId);
    }
}
