namespace _torveRen.Data.Interfaces.Device
{

    using MongoDB.Bson;
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using global::_torveRen.Common.Data.Device;
    using global::_torveRen.Common.Domain;
    using global::_torveRen.Common.Enumerator;
    using global::_torveRen.Common.Utilities;
    using global::_torveRen.Data.Proxies.Device;

    /// <summary>
    /// Data-access contract for raw telemetry records of devices and their parameters.
    /// </summary>
    public interface IDeviceMetricTelemetry
    {

        /// <summary>
        /// Retorna os registros (telemetry) necessários para cálculo da quilometragem percorrida, velocidade média, velocidade máxima e porcentual de exceção de velocidade
        /// É utilizado para apoio na criação de viagens (trips)
        /// </summary>
        DeviceMetricTelemetry Get(string deviceId, string areaId, Interval interval, params Expression<Func<DeviceMetricTelemetryParameter, object>>[] parameters);

        /// <summary>
        /// Used in DataServices methods.
        /// </summary>
        List<DeviceMetricTelemetry> GetAllGroupedByArea(string deviceId, Interval interval);
        /// <summary>
        /// The field lists are optional; left null, the projection is decided by the
        /// implementation.
        /// </summary>
        List<DeviceMetricTelemetry> GetAll(ObjectId deviceId, Interval interval, List<Expression<Func<DeviceMetricTelemetry, object>>> telemetriesFields = null, List<Expression<Func<DeviceMetricTelemetryParameter, object>>> parametersFields = null);
        List<DeviceMetricTelemetry> GetAll(string deviceId, Interval interval);
        /// <summary>
        /// Takes an ObjectId, while the overload above takes a string id, so callers must convert
        /// ids to match.
        /// </summary>
        List<DeviceMetricTelemetry> GetAllIn(ObjectId deviceId, Interval interval);

        /// <summary>
        /// Get prior telemetry of dateTime
        /// </summary>
        DeviceMetricTelemetry GetPrior(ObjectId deviceId, DateTime dateTime);

        /// <summary>
        /// Counterpart of GetPrior that looks for the telemetry after dateTime.
        /// </summary>
        DeviceMetricTelemetry GetNext(ObjectId deviceId, DateTime dateTime);

        /// <summary>
        /// Reads only the parameter records, optionally limited to the given fields.
        /// </summary>
        List<DeviceMetricTelemetryParameter> GetAllParametersIn(ObjectId deviceId, Interval interval, List<Expression<Func<DeviceMetricTelemetryParameter, object>>> parametersFields = null);

        /// <summary>
        /// Retorna todos os registros (telemetry) desejados para o dispositivo de acordo com o intervalo
        /// (Utilizado em testes)
        /// </summary>
        DeviceMetricTelemetry GetAllParameters(string deviceId, Interval interval);
        
        /// <summary>
        /// Returns the mobile DTO and also hands back the raw telemetries it read through the out
        /// parameter.
        /// </summary>
        DeviceMetricTelemetryProxy.DtoMobileApi GetDataForMobileApi(string deviceId, Interval interval, out List<DeviceMetricTelemetry> rawTelemetries);

        /// <summary>
        /// isNorvelix changes how the rows are built; the result is untyped, so callers cast each
        /// element.
        /// </summary>
        List<object> GetAll(List<string> devicesId, Interval interval, bool doSumHourData, bool isNorvelix, params Expression<Func<DeviceMetricTelemetryParameter, object>>[] parameters);

        /// <summary>
        /// Returns statistics for each device over the interval.
        /// </summary>
        List<DeviceMetricTelemetryStat> GetStats(List<string> devicesId, Interval interval);

        List<DeviceMetricTelemetryResumeByDevice> GetResume(List<string> devicesList, Interval interval);

        /// <summary>
        /// status is nullable; null leaves the status out of the filter.
        /// </summary>
        List<DeviceMetricTelemetry> GetMetricTelemetry(List<string> devicesList, List<string> areasList, EnumPositionStatus? status, Interval interval, List<Expression<Func<DeviceMetricTelemetry, object>>> telemetriesFields, List<Expression<Func<DeviceMetricTelemetryParameter, object>>> parametersFields);

        /// <summary>
        /// Returns sum of hourmeter and odometer by device
        /// </summary>
        /// <param name="devicesList"></param>
        /// <param name="areasList"></param>
        /// <param name="interval"></param>
        /// <returns></returns>
        List<DeviceSumHourmeterOdometer> GetTotals(List<string> devicesList, List<string> areasList, Interval interval);

        /// <summary>
        /// Aggregates too many hours of data and return a list data sum per device report.
        /// </summary>
        /// <param name="devicesList"></param>
        /// <param name="interval"></param>
        /// <returns></returns>
        List<DeviceMetricTelemetryResumeByKeys> GetDeviceMetricTelemetrySummary(List<string> devicesList, Interval interval);

        /// <summary>
        /// Obtém as informações de hodômetro, horímetro, distância percorrida e consumo resumidas por hora
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="interval"></param>
        /// <returns></returns>
        List<SummaryDeviceMetricTelemetry> GetSummaryDeviceMetricTelemetry(string deviceId, string areaId, Interval interval);

        /// <summary>
        /// Obtém as informações totalizadas de horímetro por horário de acordo com cada nível de Operação
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="interval"></param>
        /// <returns></returns>
        List<SummaryHourmeterLevel> GetSummaryHourmeterByOperation(string deviceId, Interval interval);

        /// <summary>
        /// Obtém as informações totalizadas de horímetro por horário de acordo com cada nível de Área
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="interval"></param>
        /// <returns></returns>
        List<SummaryHourmeterLevel> GetSummaryHourmeterByArea(string deviceId, Interval interval);

        /// <summary>
        /// Obtém a última telemetria do dispositivo
        /// </summary>
        /// <param name="deviceId">Id do dispositivo</param>
        /// <returns>A última telemetria do dispositivo</returns>
        DeviceMetricTelemetry GetLast(string deviceId);

        /// <summary>
        /// Single-device API variant; the untyped result follows the parameters chosen.
        /// </summary>
        object GetAllApi(string deviceId, Interval interval, bool doSumData, params Expression<Func<DeviceMetricTelemetryParameter, object>>[] parameters);

        /// <summary>
        /// delay is an int; the overload below takes an explicit Interval instead.
        /// </summary>
        List<DeviceStatisticsPerStatus> GetTotalTimePerStatus(string deviceId, int delay);

        List<DeviceStatisticsPerStatus> GetAverageSpeedPerStatus(string deviceId, int delay);

        List<DeviceStatisticsPerStatus> GetTotalTimePerStatus(string deviceId, Interval interval);

        List<DeviceRpmPerformance> GetRpmPerformancePerStatus(string deviceId, Interval interval);

        List<DeviceStatisticsByHourStatus> GetStatisticsPerHour(string deviceId, Interval interval);

        List<DeviceStatisticsByDateStatus> GetStatisticsPerDay(string deviceId, Interval interval);

        List<DeviceStatisticsByWeekStatus> GetStatisticsPerWeek(string deviceId, Interval interval);

        /// <summary>
        /// Returns the working days as long values.
        /// </summary>
        List<long> GetWorkingDays(string deviceId);

        void Insert(List<DeviceMetricTelemetry> list);

        /// <summary>
        /// Atualiza o último state da telemetry de cada recebida
        /// </summary>
        void Update(List<DeviceMetricTelemetry> list);

        /// <summary>
        /// Atualiza o último state parameters da telemetry de cada recebida
        /// </summary>
        void Update(ObjectId id, List<DeviceMetricTelemetryParameter> parameters);

        /// <summary>
        /// Remove as telemetrias em um intervalo especificado.
        /// </summary>
        void Delete(string deviceId, Interval interval);

        /// <summary>
        /// Deletes one telemetry record by its id, unlike the interval delete above.
        /// </summary>
        void Delete(ObjectId id);

    }

}
