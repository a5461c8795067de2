/*
 * Declares the contract for DeviceMetricNew records: batch insert, removal and reading for one
 * device within an Interval, alert events filtered by devices and event types, and a multi-device
 * query whose rows are untyped.
 */
namespace _torveRen.Data.Interfaces.Device
{

    using System.Collections.Generic;
    using System.Linq.Expressions;
    using global::_torveRen.Common.Domain;
    using global::_torveRen.Common.Enumerator;
    using global::_torveRen.Common.Utilities;
    using global::_torveRen.Data.Proxies.Device;

    public interface IDeviceMetricNew
    {

        void Insert(List<DeviceMetricNew> data);
        void Remove(string deviceId, Interval interval);
        List<DeviceMetricNew> GetAll(string deviceId, Interval interval);

        /// <summary>
        /// Retorna apenas os registros de telemetria que são informados ao dispositivo.
        /// </summary>
        List<DeviceMetricNewAlert> GetEvents(List<string> devices, List<EnumEventLogType> types, Interval interval);

        /// <summary>
        /// Rows come back as object, so callers must cast each element; each params expression is a
        /// selector over DeviceMetricParameter.
        /// </summary>
        List<object> GetAllDevices(List<string> devicesId, Interval interval, bool doSumHourData, params Expression<System.Func<DeviceMetricParameter, object>>[] parameters);

    }

}
