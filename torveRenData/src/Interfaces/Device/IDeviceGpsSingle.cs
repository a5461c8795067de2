/*
 * Declares the data-access contract for per-device GPS records keyed by device id string. It
 * offers single and batch reads returning DeviceGpsSingle, DeviceGpsData or the lighter
 * DeviceGpsDataSimple, targeted updates of single fields, and two Save overloads.
 * UpdateInFirmwareUpdate alone takes a MongoDB ObjectId, so a caller holding a string id must
 * convert it first.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Data.Api;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using System;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.Device
{
    /// <summary>
    /// Interface for DeviceGpsSingle operations
    /// </summary>
    public interface IDeviceGpsSingle
    {
        DeviceGpsSingle Get(string deviceId);
        DeviceGpsData GetDeviceGpsDataSingle(string deviceId);
        List<DeviceGpsDataSimple> GetAllWithoutLocation();
        DeviceGpsData GetData(string deviceId);
        IEnumerable<DeviceGpsData> Get(List<string> devicesId);
        IEnumerable<DeviceGpsDataSimple> GetAll(DateTime before);
        IEnumerable<DeviceGpsDataSimple> GetSimpleLocation(List<string> devicesId);
        IEnumerable<DeviceGpsDataSimple> GetSimple(List<string> devicesId);
        /// <summary>
        /// Takes the time threshold as a plain int count of minutes, not as a TimeSpan.
        /// </summary>
        IEnumerable<DeviceGpsDataSimple> GetSimpleWithoutSignal(List<string> devicesId, int minutes);
        IEnumerable<DeviceGpsDataSimple> GetAllWithLiveLeadTime();
        void UpdateQuanetoMonitoring(string deviceId, QuanetoMonitoring quaneto);
        void UpdateLiveLeadTime(List<string> devicesId, DeviceSummaryLeadTime liveLeadTime);
        /// <summary>
        /// Every parameter after deviceGps is optional, so a call passing only deviceId and
        /// deviceGps runs with every flag false and areaTypeStatus and location null. Several
        /// adjacent bool parameters share a type, so callers should pass them by name to avoid
        /// setting the wrong flag.
        /// </summary>
        void Save(string deviceId, DeviceGps deviceGps, bool doForceUpdate = false, bool processControl = false, DeviceAreaTypeStatus areaTypeStatus = null, bool forceRemoveAreaTypeStatus = false, bool isNorvelixBehavior = false, bool isNewTecBehavior = false, LocationNew location = null, bool driverNameOnIgnitionOff = false);
        void Save(string deviceId, BelbeVikStatus bcStatus);
        void UpdateLocation(string id, LocationNew location);
        void UpdateObservation(string deviceId, string observation);
        void UpdatePointOfInterest(string deviceGpsId, DevicePointOfInterest pointOfInterest);
        void UpdateMemoryIndex(string deviceId, long? memoryIndex);
        /// <summary>
        /// positionsId is a HashSet, so duplicate ids collapse before the call reaches the
        /// implementation.
        /// </summary>
        void UpdateDriver(HashSet<string> positionsId, string driverId, string ibutton);
        void UpdateLeadTimeRoute(string deviceId, string context);
        void UpdateLastPosition(string deviceGpsId, DevicePointOfInterest devicePointOfInterest, DeviceGeoFence deviceGeoFence, DeviceMacroInput deviceMacroInput, DeviceComm deviceComm, long? memoryIndex);
        void UpdateInFirmwareUpdate(ObjectId deviceID, bool inFirmwareUpdate);
    }
}
