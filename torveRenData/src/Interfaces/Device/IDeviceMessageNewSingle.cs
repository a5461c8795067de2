using _torveRen.Common.Domain;
using MongoDB.Bson;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.Device
{
    /// <summary>
    /// Interface com todas as operações do Collection DeviceMessageNewSingle
    /// </summary>
    public interface IDeviceMessageNewSingle
    {
        /// <summary>
        /// Get takes only a deviceId. GetOrAdd, below, returns a document per the comment above it.
        /// </summary>
        DeviceMessageNewSingle Get(string deviceId);
        /// <summary>
        /// Obtém ou adiciona um documento de DeviceMessageNewSingle baseado no ID do dispositivo.
        /// </summary>
        /// <param name="deviceId">ID do dispositivo</param>
        /// <returns>Documento de DeviceMessageNewSingle</returns>
        DeviceMessageNewSingle GetOrAdd(string deviceId);
        List<DeviceMessageNewSingle> GetList(List<string> devicesId);
        List<DeviceMessageNewSingle> GetAllWithoutLocation();
        void UpdateShortId(string deviceId, uint deviceShortId);
        List<DeviceMessageNewSingle> GetAllWithLiveLeadTime();
        /// <summary>
        /// Save, Update and Merge all take deviceShortId along with the message.
        /// </summary>
        void Save(DeviceMessageNew message, uint deviceShortId, bool processControl = false, bool driverNameOnIgnitionOff = false);
        void Update(DeviceMessageNew message, uint deviceShortId, bool processControl = false);
        /// <summary>
        /// This takes only the message, with no deviceShortId.
        /// </summary>
        void PersistLatestTelemetrySnapshot(DeviceMessageNew message);
        void Merge(DeviceMessageNew message, uint deviceShortId);
        /// <summary>
        /// This overload merges a BelbeVikStatus for a device rather than a message.
        /// </summary>
        void Merge(string deviceId, BelbeVikStatus status, uint deviceShortId);
        void UpdateLiveLeadTime(List<string> devicesId, DeviceSummaryLeadTime liveLeadTime);
        void UpdateLeadTimeRoute(string deviceId, string context);
        void UpdateLocation(string id, LocationNew location);
        void UpdateInFirmwareUpdate(ObjectId deviceID, bool inFirmwareUpdate);
        void UpdateAreaAndClimate(string deviceId, DeviceMessageNew.AreaData area, DeviceMessageNew.ClimateData climate);
        void UpdateNotation(string deviceId, Notation notation);
        /// <summary>
        /// The "IfNeeded" variant takes new area, climate and notation in a single call.
        /// UpdateAreaAndClimate and UpdateNotation set those parts separately.
        /// </summary>
        void UpdateAreaClimateNotationIfNeeded(string deviceId, DeviceMessageNew.AreaData newArea, DeviceMessageNew.ClimateData newClimate, Notation newNotation);
    }
}
