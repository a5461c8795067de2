namespace _torveRen.Data.Interfaces.Device
{

    using System.Collections.Generic;
    using global::_torveRen.Common.Data.Device;
    using global::_torveRen.Common.Data.General;
    using global::_torveRen.Common.Domain;
    using global::_torveRen.Common.Utilities;

    /// <summary>
    /// Data-access contract for device visits to points and areas, each with time in and time out.
    /// </summary>
    public interface IDevicePointMetric
    {

        /// <summary>
        /// Get all device point metrics of the devices where point type is in points.
        /// </summary>
        /// <param name="points">List<KeyValueData<string, int>>: all point types (string) and points levels (int) to be returned.</param>
        /// <param name="areasType">List<string>: all point types (string) to be returned.</param>
        /// <param name="devicesId">List<string>: device ids to be considered in the query.</param>
        /// <param name="interval">Interval: between this date times should have been the metrics.</param>
        /// <param name="minimunMinutes">double: If time in is inferior to this, the query is not returned.</param>
        /// <param name="onlyMaxTimeExceed">double: consider time exceeded only.</param>
        /// <param name="anyExclude">bool: consider setting anyExclude points, areas and/or areas types to exclude.</param>
        /// <returns>List<DevicePointMetric></returns>
        List<DevicePointMetric> GetAll(List<KeyValueData<string, int>> points, List<string> areasType, List<string> devicesId, Interval interval, double minimunMinutes, bool onlyMaxTimeExceed, bool anyExclude = false);
        /// <summary>
        /// API overload that returns DevicePointMetricApi and takes no point or area filter.
        /// </summary>
        List<DevicePointMetricApi> GetAll(List<string> devicesId, Interval interval, double minimunMinutes);
        /// <summary>
        /// minutes acts as the minimum stay, as minimunMinutes does in the overload above.
        /// </summary>
        List<DevicePointMetric> GetAll(string deviceId, Interval interval, double minutes);
        /// <summary>
        /// Same filters as GetAll over a device list, shaped for metric calculations.
        /// </summary>
        List<DevicePointMetric> GetAllForMetrics(List<string> devicesId, Interval interval, double minutes);
        /// <summary>
        /// Pega a metric com doorOut com o valor igual a menor que timeOut
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="dateTimeOut"></param>
        /// <returns></returns>
        DevicePointMetric GetLessThanTimeOut(string deviceId, System.DateTime dateTimeOut);
        /// <summary>
        /// Pega a metric com doorIn com o valor igual a menor ou igual a timeIn
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="dateTimeIn"></param>
        /// <returns></returns>
        DevicePointMetric GetLessThanEqualTimeOut(string deviceId, System.DateTime dateTimeIn);
        /// <summary>
        /// Pega a metric com doorIn com o valor menor que timeIn
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="dateTimeIn"></param>
        /// <returns></returns>
        DevicePointMetric GetLessThanTimeIn(string deviceId, System.DateTime dateTimeIn);
        /// <summary>
        /// Pega a metric com doorIn com o valor igual a menor ou igual a timeIn
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="dateTimeIn"></param>
        /// <returns></returns>
        DevicePointMetric GetLessThanEqualTimeIn(string deviceId, System.DateTime dateTimeIn);
        /// <summary>
        /// Also filters by driver ids, so one call can limit a query by both devices and drivers.
        /// </summary>
        List<DevicePointMetric> GetAllPointMetric(List<string> devicesId, List<string> driversId, Interval interval, double minutes);

        /// <summary>
        /// Returns summaries, not single visits, with the same minimum-stay filter.
        /// </summary>
        List<DevicePointMetricSummary> GetAllSummary(List<string> devicesId, Interval interval, double minimunMinutes);

        /// <summary>
        /// Grupo ocorrencias consecutivas para mesma area
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        List<DevicePointMetric> GroupSameAreasOccurrences(List<DevicePointMetric> list);

        /// <summary>
        /// Alternative grouping of consecutive occurrences; both versions take and return the same
        /// list type.
        /// </summary>
        List<DevicePointMetric> GroupSameAreasOccurrencesNew(List<DevicePointMetric> list);

        /// <summary>
        /// Reads one visit by its id.
        /// </summary>
        DevicePointMetric Get(string metricId);
        void Add(DevicePointMetric metric);
        void Update(DevicePointMetric item);
        /// <summary>
        /// Atualiza as macros de current conforme metric
        /// </summary>
        /// <param name="current"></param>
        /// <param name="metric"></param>
        void Update(DevicePointMetric current, DevicePointMetric metric);
        /// <summary>
        /// Replaces the macro set and the observation of one visit; the HashSet keeps the macro
        /// pairs unique.
        /// </summary>
        void Update(string metricId, System.Collections.Generic.HashSet<KeyValueData<int,string>> macros, string observation);
        /// <summary>
        /// Deletes the visits whose ids are listed.
        /// </summary>
        void RemoveAll(List<string> metricsId);
        /// <summary>
        /// Remove todos os registros de acordo com a placa e periodo e que não estejam tomatados
        /// </summary>
        /// <param name="deviceId">Placa</param>
        /// <param name="interval">Periodo</param>
        void RemoveTimeInInterval(string deviceId, Interval interval);

        /// <summary>
        /// Dashboard data grouped by area for the devices over the interval.
        /// </summary>
        IEnumerable<DeviceAreaGroupDashboardData> GetDashboard(List<string> devices, Interval interval);
        /// <summary>
        /// Statistics per area; minutes is the minimum stay, as in GetAll.
        /// </summary>
        IEnumerable<DeviceAreaStatisticData> GetAllGroupedByArea(List<string> devices, Interval interval, double minutes);

        /// <summary>
        /// Visits of one driver that can take a justification.
        /// </summary>
        List<DevicePointMetricJustification> GetAllForJustification(string driverId);

        /// <summary>
        /// Same as the driver overload, keyed by device ids.
        /// </summary>
        List<DevicePointMetricJustification> GetAllForJustification(List<string> devicesId);
    }
}
