/*
 * Declares the per-device record built from DeviceMessage: read by device id, two Save overloads,
 * a simple projection for many devices, and targeted updates of location, observation, memory
 * index, driver and last position.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using System;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.Device
{
    /// <summary>
    /// Interface de Device Message Single (Ultima mensagem enviada de um veiculo/equipamento)
    /// </summary>
    public interface IDeviceMessageSingle
    {
        DeviceMessageSingle Get(string deviceId);
        /// <summary>
        /// Every flag after deviceMessage defaults to false and areaTypeStatus to null, so a
        /// two-argument call saves with those defaults.
        /// </summary>
        void Save(string deviceId, DeviceMessage deviceMessage, bool doForceUpdate = false, bool processControlAreas = false, DeviceAreaTypeStatus areaTypeStatus = null, bool forceRemoveAreaTypeStatus = false);
        void Save(string deviceId, BelbeVikStatus bcStatus);
        void UpdateLocation(string deviceMessageId, LocationNew location);
        void UpdateObservation(string deviceId, string observation);
        IEnumerable<DeviceMessageData> GetSimple(List<string> devicesId);
        void UpdateMemoryIndex(string deviceId, long? memoryIndex);
        /// <summary>
        /// positionsId is a HashSet, so duplicate ids collapse before the call.
        /// </summary>
        void UpdateDriver(HashSet<string> positionsId, string driverId, string ibutton);
        /// <summary>
        /// memoryIndex is nullable, so a caller can pass null for it.
        /// </summary>
        void UpdateLastPosition(string deviceMessageId, DevicePointOfInterest devicePointOfInterest, DeviceGeoFence deviceGeoFence, DeviceMacroInput deviceMacroInput, DeviceComm deviceComm, long? memoryIndex);
    }
}
