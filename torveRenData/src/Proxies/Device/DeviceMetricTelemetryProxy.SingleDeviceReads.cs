/*
 * Reads one device's telemetry for a time interval from MongoDB and rolls it up into a single
 * summary record. GetAll filters by the device's ObjectId and an inclusive DateTime range, then
 * sorts the readings oldest first in memory. GetAllParameters builds on GetAll. It passes the
 * readings through SendSomeDataToParameters and flattens every reading's Parameters into one list.
 * From that list it derives hourmeter, distance, spray, fuel, area and weight totals; the engine
 * and worked hourmeters are summed over the readings themselves.
 */
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver.Builders;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceMetricTelemetryProxy : MongoBase<DeviceMetricTelemetry, MongoSecondary>, IDeviceMetricTelemetry
    {
        /// <summary>
        /// deviceId must be a valid ObjectId string, because ObjectId.Parse throws otherwise. Both
        /// interval bounds are inclusive, so a reading stamped exactly at Start or End is returned.
        /// Sorting by DateTime happens after the results are materialized, not in the query.
        /// </summary>
        public List<DeviceMetricTelemetry> GetAll(string deviceId, Interval interval)
        {
            return MongoSelect(
                Query.And(
                    Query.EQ(PropertyName(x => x.DeviceId, false),
                        ObjectId.Parse(deviceId)),
                    Query.And(Query.GTE(PropertyName(x => x.DateTime, false), interval.Start),
                        Query.LTE(PropertyName(x => x.DateTime, false), interval.End))))
                .ToArray().OrderBy(x => x.DateTime).ToList();
        }

        /// <summary>
        /// With no readings in the interval, every Sum gives 0 and the returned Parameters list is
        /// empty.
        /// </summary>
        public DeviceMetricTelemetry GetAllParameters(string deviceId, Interval interval)
        {
            var deviceMetricTelemetries = GetAll(deviceId, interval);

            // The result of SendSomeDataToParameters replaces the list, so the flattening and
            // totals below see its output rather than the raw query results.
            deviceMetricTelemetries = deviceMetricTelemetries.SendSomeDataToParameters();

            // Each status total sums TimeElapsed and divides by 60; for example, two DISPLACEMENT
            // entries of 90 and 30 give 120 / 60 = 2. Moving time counts every status except
            // STOPPED_OFF, STOPPED and SYRUP_SUPPLY. Displacement is split by whether AreaId is
            // set, so in-area plus out-area equals HourmeterDisplacement. Odometer, spray and fuel
            // skip non-positive values, while TotalArea and WeightTotal add every entry.
            var parameters = deviceMetricTelemetries.SelectMany(x => x.Parameters)
                .ToList();
            
            // Rpm and Speed are nullable, so Average gives null on an empty sequence: if no reading
            // is OPERATION with positive Rpm or Speed, RpmWorking or SpeedWorking is null.
            var response = new DeviceMetricTelemetry
            {
                Parameters = new List<DeviceMetricTelemetryParameter>(),
                HourmeterEngine = deviceMetricTelemetries.Sum(x => x.HourmeterEngine),
                HourmeterWorked = deviceMetricTelemetries.Sum(x => x.HourmeterWorked),
                HourmeterEngineMoving = parameters.Where(x =>
                        x.Status != EnumPositionStatus.STOPPED_OFF &&
                        x.Status != EnumPositionStatus.STOPPED &&
                        x.Status != EnumPositionStatus.SYRUP_SUPPLY)
                    .Sum(x => x.TimeElapsed) / 60,
                HourmeterEngineStopped = parameters.Where(x => x.Status == EnumPositionStatus.STOPPED)
                    .Sum(x => x.TimeElapsed) / 60,
                HourmeterDisplacement =
                    parameters.Where(x => x.Status == EnumPositionStatus.DISPLACEMENT).Sum(x => x.TimeElapsed) /
                    60,
                HourmeterDisplacementInArea = parameters.Where(x =>
                        x.Status == EnumPositionStatus.DISPLACEMENT && x.AreaId != null)
                    .Sum(x => x.TimeElapsed) / 60,
                HourmeterDisplacementOutArea = parameters.Where(x =>
                        x.Status == EnumPositionStatus.DISPLACEMENT && x.AreaId == null)
                    .Sum(x => x.TimeElapsed) / 60,
                HourmeterManeuver = parameters.Where(x => x.Status == EnumPositionStatus.MANEUVER)
                    .Sum(x => x.TimeElapsed) / 60,
                HourmeterStoppedOff = parameters.Where(x => x.Status == EnumPositionStatus.STOPPED_OFF)
                    .Sum(x => x.TimeElapsed) / 60,
                HourmeterSyrupSupply = parameters.Where(x => x.Status == EnumPositionStatus.SYRUP_SUPPLY)
                    .Sum(x => x.TimeElapsed) / 60,
                Odometer = parameters.Where(x => x.OdometerRelative > 0).Sum(x => x.OdometerRelative),
                RpmWorking = parameters.Where(x =>
                    x.Rpm > 0 && x.Status ==
                    EnumPositionStatus.OPERATION).Average(x => x.Rpm),
                SpeedWorking = parameters.Where(x =>
                    x.Speed > 0 && x.Status ==
                    EnumPositionStatus.OPERATION).Average(x => x.Speed),
                SprayTotal = parameters.Where(x => x.SprayTotalVolume > 0).Sum(x => x.SprayTotalVolume),
                FuelConsumption = parameters.Where(x => x.FuelConsumptionRelative > 0)
                    .Sum(x => x.FuelConsumptionRelative),
                TotalArea = parameters.Sum(x => x.TotalArea),
                WeightTotal = parameters.Sum(x => x.WeightTotalRelative)
            };
            
            // The flattened entries are attached after the totals are computed, so the response
            // carries both the summary and the detail it was derived from.
            response.Parameters.AddRange(parameters);
            
            return response;
        }
    }
}
