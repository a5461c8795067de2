/*
 * Data-access contract for stored device positions (DeviceGps) and the reports built from them.
 * Readers fetch raw positions, projected data types or report rows by device, driver, area,
 * address or Interval. Writers add single or bulk positions and patch fields of a stored position
 * by its id, given either as a string or as a MongoDB ObjectId. Several overload families (GetAll,
 * GetLast, GetLastEvent, GetPrevious, GetLastTrakingApi) differ only in parameter types or count,
 * so the arguments passed decide which query runs.
 */
using _torveRen.Common.Data.Api;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Criteria;
using MongoDB.Bson;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IDeviceGps
    {
        List<DeviceGpsSimpleData> GetAll(string deviceId, List<string> areasId, Interval interval);
        List<DeviceGpsSimpleData> GetAll(List<string> devicesId, List<string> areasId, Interval interval);
        List<DeviceGpsData> GetAllDeviceWithPointOfInterest(string deviceId, bool canEnable, Interval interval);
        List<DeviceGpsData> GetAllDeviceWithStops(string deviceId, bool canEnable, Interval interval);
        List<DeviceGpsData> GetAllDriverWithStops(string driverIds, Interval interval);
        List<DeviceGpsData> GetAllUserDevicesWithStops(List<string> devicesId, Interval interval);
        /// <summary>
        /// date is optional and defaults to null, and the result uses DeviceData, the same type as
        /// the input list.
        /// </summary>
        List<DeviceData> GetAllFirstOcurrenceOdometers(List<DeviceData> devices, DateTime? date = null);
        /// <summary>
        /// commands is optional and nullable, so a summary can be asked for with or without the
        /// device's commands.
        /// </summary>
        DeviceGpsDataYearlySummary GetYearlySummary(List<DeviceData> devices, int year, List<DeviceCommand>? commands = null);

        List<DeviceGpsApi> GetAllApi(string deviceId, EnumManufacturer manufacturer, Interval interval, List<Driver> drivers);
        /// <summary>
        /// Unlike GetAllApi, which takes an Interval, this overload reads from a position id, an
        /// optional after time and a required limit.
        /// </summary>
        List<DeviceGpsApi> GetAllApiFrom(string deviceId, EnumManufacturer manufacturer, string lastPositionId, List<Driver> drivers, DateTime? after, int limit);

        List<DeviceReportSpeedRpmData> GetSpeedRpmReport(string deviceId, Interval interval);
        List<DeviceReportSpeedRpmDataNew> GetSpeedRpmReport(List<string> devices, Interval interval);
        List<DeviceBlockerData> GetBlockerReport(List<string> devices, Interval interval);
        List<DeviceGpsData> GetAllInvalidPositions(string deviceId, Paging paging);
        PaginationResult<DeviceGps> GetAllForTest(string deviceId, Interval interval, Paging paging = null);
        List<DeviceGps> GetAllForTestWithFilters(string deviceId, Interval interval, List<long?> listManufacturer);
        List<DeviceGpsOnlineAverage> GetSincardOnlineAverage(List<string> deviceId, Interval interval);
        double GetLoRaOnlineAverage(string deviceId, Interval interval);
        IEnumerable<DeviceGpsProductivity> GetProductivity(List<string> devices, Interval interval);
        void AssignPositions(string newDeviceId, string oldDeviceId);
        List<DeviceEventStatData> GetStat(Interval interval);
        List<DeviceGps> GetAllByAddress(string deviceId, bool ignitionOn, string city, Interval interval);
        List<DeviceReportTemperatureData> GetTemperatureReport(List<string> devices, Interval interval);
        /// <summary>
        /// speed is required, ignition is an optional int that defaults to null, and the trailing
        /// bool defaults to false.
        /// </summary>
        List<DeviceReportHistoryData> GetHistoryReport(string deviceId, Interval interval, int speed, int? ignition = null, bool isNorvelixCompany = false);
        List<DeviceTelemetryData> GetTelemetryReport(string deviceId, Interval interval);

        /// <summary>
        /// doIncludeAllPositions defaults to true, so callers that omit it get the true case.
        /// </summary>
        List<DeviceTelemetryCanBusData> GetCanBusReport(List<string> devices, Interval interval, bool doIncludeAllPositions = true);

        DeviceGps Get(string deviceGpsId);

        DeviceGpsData GetData(string deviceGpsId);
        DeviceGpsEventData GetEventData(string deviceGpsId);

        DeviceGpsApi GetLastTrakingApi(string deviceId, EnumManufacturer manufacturer);
        DeviceGpsApi GetLastTrakingApi(string deviceId, EnumManufacturer manufacturer, DateTime before);
        /// <summary>
        /// Returns a nullable DeviceGps and takes minimumOdometer as a required double. GetOdometer
        /// below instead takes an int that defaults to 10 and returns a double.
        /// </summary>
        DeviceGps? GetOdometerByDate(string deviceId, DateTime date, bool hasCan, bool after, double minimumOdometer);

        void DeleteAllBefore(string deviceId, DateTime before);

        DeviceGps GetFirstEventAfterIdlingTime(string deviceId, DateTime after);

        DeviceGpsEventData GetEvent(string deviceId, DateTime after);
        DeviceGpsSubmittedEvent? GetLastSubmittedEvent(string deviceId, DateTime before, bool withDriver = false);
        /// <summary>
        /// A call with only a device id binds here, since the DateTime overload below needs a
        /// second argument; only that DateTime overload is declared nullable.
        /// </summary>
        DeviceGpsEventData GetLastEvent(string deviceId, long? memoryIndex = null);
        DeviceGpsEventData? GetLastEvent(string deviceId, DateTime before, bool withDriver = false);
        DeviceGpsData GetLastTraking(string deviceId);

        DeviceGps? GetLastTrackingBeforeDate(DateTime before);

        /// <summary>
        /// A call with a device id and a date binds to the two-parameter overload; this one runs
        /// only when a field name is passed.
        /// </summary>
        DeviceGps GetPrevious(string deviceId, DateTime date, string fieldName);
        DeviceGps GetPrevious(string deviceId, DateTime date);
        DeviceGpsData GetPreviousEqual(string deviceId, DateTime date);
        /// <summary>
        /// numberToTake defaults to 1000.
        /// </summary>
        List<DeviceGpsEventData> GetAllSubmittedForEvents(int numberToTake = 1000);
        /// <summary>
        /// date defaults to null and before defaults to true.
        /// </summary>
        DeviceGps GetLastWithDriver(string deviceId, DateTime? date = null, bool before = true);
        DeviceGpsData GetFirstTraking(string deviceId);
        List<DeviceGpsData> GetAllByDriver(string driverId, Interval interval);
        List<DeviceGpsData> GetAllByDriverIbutton(string ibutton, Interval interval, List<string> devicesId);
        List<DeviceGps> GetAllById(List<string> deviceGpsId);
        List<DeviceTracerData> GetAllForTracer(string deviceId, Interval interval);
        List<DeviceGpsSimpleData> GetAllByDriverSimple(string driverId, Interval interval);
        List<DeviceGpsData> GetAllByIgnitionOn(string deviceId, Interval interval);
        DeviceGps? GetFirstEventWithNormalSpeed(string deviceId, int maxSpeed, DateTime after);
        List<DeviceGpsData> GetAllByDeviceWithMealTime(string deviceId, Interval interval, int edn);
        List<DeviceMetricGroupedByWeek> GetMetricsCustomizedPeriod(List<Common.Domain.Device> devices, List<DeviceEventLog> deviceEventLogs, List<DeviceCommand> commands, Interval interval, Period periods);
        string GetLatLngJson(List<string> devicesId, Interval interval, List<EnumEventLogType> types, int? startHour, int? endHour, bool? ignitionOff);
        List<DeviceGps> GetPositionsSoftLog(List<string> devicesId, Interval interval);
        /// <summary>
        /// GetLast(id, date) binds to this nullable overload with both flags false. GetLast(id,
        /// date, count) binds to the list overload further down, since an int argument cannot
        /// convert to bool. GetLast(id) binds to the one-parameter overload.
        /// </summary>
        DeviceGps? GetLast(string deviceId, DateTime before, bool withDeviceCanBus = false, bool is3SatDevice = false);
        DeviceGps GetLast(string deviceId);
        DeviceGps GetLastValidDeviceCanBus(string deviceId);
        double GetOdometer(string deviceId, DateTime date, bool withCan, bool after = false, int minimumOdometer = 10);
        /// <summary>
        /// Both Add overloads return a bool, one for a single position and one for a bulk list.
        /// </summary>
        bool Add(DeviceGps deviceGps);
        bool Add(List<DeviceGps> bulk);
        DeviceGps GetDeviceGpsByCreationTime(string deviceId, DateTime Time);
        void UpdateEvent(string deviceGpsId, bool speedExceed, bool NormalSpeedReturn, bool idlingTimeExceed, bool driverNotIdentified, bool driverNotAuthenticated, string ibutton, string driverId, List<EnumEventLogType> events, DeviceGeoFence geoFence, DevicePointOfInterest pointOfInterest, int speed, LocationNew location);
        void UpdateLocation(string deviceGpsId, LocationNew location);
        /// <summary>
        /// This overload is keyed by ObjectId and also sets ignition; the string-keyed overload
        /// further down sets only engineRunning.
        /// </summary>
        void UpdateEngineRunning(ObjectId id, int ignition, bool engineRunning);
        void UpdateLocation(List<string> gpsId, LocationNew location);
        void RemoveDriverId(string deviceGpsId);
        void UpdatePointOfInterest(string deviceGpsId, DevicePointOfInterest pointOfInterest);
        /// <summary>
        /// Position ids come as a HashSet, so each id appears once; UpdateDeviceId and
        /// UpdateTrueDriver take ids the same way.
        /// </summary>
        void UpdateDriver(HashSet<string> positionsId, string driverId, string ibutton);
        void UpdateRoadType(string deviceGpsId, EnumRoadType roadType);
        void UpdateEngineRunning(string deviceGpsId, bool engineRunning);
        void UpdateDeviceId(HashSet<string> positionsId, string deviceId);
        void UpdateTrueDriver(HashSet<string> positionsId, string driverId, string ibutton);
        void UpdateGeoFence(string deviceGpsId, DeviceGeoFence geoFence);
        void UpdateLinearInput(string deviceGpsId, DeviceLinearInput deviceLinearInput);
        void UpdateComm(string deviceGpsId, DeviceComm deviceComm);
        void UpdateCanBus(string deviceGpsId, DeviceCanBus deviceCanBus);
        void UpdateCanOdometerBulk(List<string> deviceGpsId, int? odometer);
        void UpdateGpsOdometer(string deviceGpsId, DeviceLinearInput input);
        /// <summary>
        /// Both Normalize methods take only a list of positions and return a list of the same type,
        /// with no device id or Interval.
        /// </summary>
        List<DeviceGpsData> NormalizeOdometer(List<DeviceGpsData> positions);
        List<DeviceGpsData> NormalizeConsumption(List<DeviceGpsData> positions);
        List<DeviceGpsData> GetAll(string deviceId, bool hasCan, Interval interval);
        List<DeviceGps> GetAllDeviceGps(string deviceId, bool hasCan, Interval interval);
        List<DeviceGpsData> GetLast(string deviceId, DateTime dateTime, int numberOfItems);

        List<long> GetListMemoryIndex(string deviceId, Interval interval);
        void DeleteAllPositions(string deviceId);
        bool IsLastEdn2On(string deviceId);
        bool IsLastEdn3On(string deviceId);

        List<DeviceGpsData> GetIntervalAndPrevious(string deviceId, bool hasCan, Interval interval, int limitOfPrevious);
        /// <summary>
        /// Each tuple carries a position id together with a geofence and a point of interest.
        /// </summary>
        void UpdateFromTelemetry(IEnumerable<(string Id, DeviceGeoFence Fence, DevicePointOfInterest Poi)> toUpdate);
        void UpdateSpeed(ObjectId id, float? speedGps);

        /// <summary>
        /// Unlike the other GetAll overloads, this one selects by a range of position ids and a
        /// required limit; the next overload defaults its limit to 5000.
        /// </summary>
        List<DeviceGps> GetAll(string afterId, string beforeId, int limit);
        List<DeviceGps> GetAll(List<string> devicesId, Interval interval, int limit = 5000);
        List<DeviceGps> GetAllReduced(List<string> devicesId, Interval interval);
        List<DeviceGps> GetAllReducedDriver(List<string> devicesId, List<string> driversId, Interval interval);
    }
}
