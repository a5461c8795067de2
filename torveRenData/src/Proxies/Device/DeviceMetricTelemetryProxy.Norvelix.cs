/*
 * Loads telemetry documents for a set of devices over a time interval and builds one aggregate
 * object per device from them. A single projected MongoDB query fetches the documents, which are
 * grouped by device in memory. Each group is reduced to sums, averages, fuel split by position
 * status and worked area. Depending on doSumHourData, each object also carries either the
 * flattened parameter list or hour-by-hour buckets. The results are anonymous objects, so callers
 * read them through dynamic binding, reflection or serialization.
 */
using MongoDB.Bson;
using _torveRen.Common.Linq;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Driver.Builders;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceMetricTelemetryProxy : MongoBase<DeviceMetricTelemetry, MongoSecondary>,
                                                      IDeviceMetricTelemetry
    {
        /// <summary>
        /// Returns one entry per device that has at least one document in the interval, so devices
        /// with no data are left out. Each entry is an anonymous object whose shape depends on
        /// doSumHourData. Each expression in parameters names an extra member of the parameter
        /// entries to load.
        /// </summary>
        private List<object> GetAllNorvelix(List<string> devicesId, Interval interval, bool doSumHourData, params Expression<Func<DeviceMetricTelemetryParameter, object>>[] parameters)
        {
            // Fixed projection of the fields the aggregation below reads. Fields left out of the
            // projection come back from the query with default values.
            List<string> values = new List<String> { "DeviceId", "DateTime", "SpeedWorking", "RpmWorking", "Odometer", "FuelConsumption", "HourmeterEngine", "HourmeterEngineMoving", "HourmeterEngineStopped", "HourmeterWorked", "WeightTotal", "Parameters.DateTime", "Parameters.Path", "Parameters.Odometer", "Parameters.Status", "Parameters.FuelConsumptionRelative", "Parameters.TotalArea", "Parameters.EngineTemperature" };

            // Each selector becomes a dotted path such as "Parameters.X", so the extra member is
            // loaded inside each parameter entry as well.
            foreach (var item in parameters)
            {
                values.Add(string.Concat("Parameters.", MemberExtractor.GetMemberName(item)));
            }


            // Filters on DeviceId in the given ids and DateTime inclusively between interval.Start
            // and interval.End. Every id string is converted with ObjectId.Parse, which throws on
            // a malformed id. The whole result is materialized with ToList before it is grouped in
            // memory by DeviceId.
            var grouped = MongoSelect(
                Query.And(
                    Query.In(PropertyName(x => x.DeviceId, false), devicesId.Select(x => BsonValue.Create(ObjectId.Parse(x)))),
                    Query.And(
                        Query.GTE(PropertyName(x => x.DateTime, false), interval.Start),
                        Query.LTE(PropertyName(x => x.DateTime, false), interval.End)
                    )
                ),
                Fields.Include(values.ToArray()),
                false
            )
            .ToList()
            .GroupBy(x => x.DeviceId)
            .ToList();

            // Holds anonymous objects, so the list is typed as object.
            var result = new List<Object>();

            // Every aggregate below is computed from the documents of one device only. The
            // Parameters arrays of those documents are flattened and filtered again for each
            // figure.
            foreach (var group in grouped)
            {
                // In this branch each result keeps the full flattened parameter list instead of
                // hourly buckets. It has no TotalArea field.
                if (doSumHourData)
                {
                    // The averaged values are nullable, so an empty working or moving subset gives
                    // null rather than zero or an exception. FuelByHectare is the average working area
                    // in hectares divided by the average working relative fuel. For example, an
                    // average area of 20000 m² and an average fuel of 4 gives 2 / 4 = 0.5.
                    result.Add(new
                    {
                        DeviceId = group.Key,
                        SpeedWorking = group
                                        .Average(x => x.SpeedWorking),
                        RpmWorking = group
                                        .Average(x => x.RpmWorking),
                        Odometer = group.Sum(x => x.Odometer),
                        FuelConsumption = group.Sum(x => x.FuelConsumption),
                        HourmeterEngine = group.Sum(x => x.HourmeterEngine),
                        HourmeterWorked = group.Sum(x => x.HourmeterWorked),
                        HourmeterEngineMoving = group.Sum(x => x.HourmeterEngineMoving),
                        HourmeterEngineStopped = group.Sum(x => x.HourmeterEngineStopped),
                        FuelWorked = group.SelectMany(x => x.Parameters)
                                          .Where(x => x.Status == EnumPositionStatus.OPERATION)
                                          .Sum(x => x.FuelConsumptionRelative),
                        FuelMoving = group.SelectMany(x => x.Parameters)
                                               .Where(x => x.Status == EnumPositionStatus.DISPLACEMENT)
                                               .Sum(x => x.FuelConsumptionRelative),
                        FuelStopped = group.SelectMany(x => x.Parameters)
                                          .Where(x => x.Status == EnumPositionStatus.STOPPED_OFF || x.Status == EnumPositionStatus.STOPPED)
                                          .Sum(x => x.FuelConsumptionRelative),
                        CoverArea = (group.SelectMany(x => x.Parameters)
                                          .Where(x => x.Status == EnumPositionStatus.OPERATION)
                                          .Sum(x => x.TotalArea)) / 10000,
                        FuelByHectare = ((group.SelectMany(x => x.Parameters)
                                               .Where(x => x.Status == EnumPositionStatus.OPERATION)
                                               .Average(x => x.TotalArea)) / 10000) /
                                        group.SelectMany(x => x.Parameters)
                                             .Where(x => x.Status == EnumPositionStatus.OPERATION)
                                             .Average(x => x.FuelConsumptionRelative),
                        AverageSpeed = group.SelectMany(x => x.Parameters).Average(x => x.Speed),
                        AverageSpeedWorked = group.SelectMany(x => x.Parameters)
                                                  .Where(x => x.Status == EnumPositionStatus.OPERATION)
                                                  .Average(x => x.Speed),
                        AverageSpeedMoving = group.SelectMany(x => x.Parameters)
                                                  .Where(x => x.Status == EnumPositionStatus.DISPLACEMENT)
                                                  .Average(x => x.Speed),
                        Parameters = group.SelectMany(x => x.Parameters)
                    });
                }
                else
                {
                    // Declared dynamic so the loop below can call Add on its Data list without
                    // naming the anonymous type. This shape adds TotalArea, which is area over all
                    // statuses in hectares, while CoverArea counts only OPERATION entries.
                    dynamic parameter = new
                    {
                        DeviceId = group.Key,
                        SpeedWorking = group
                                        .Average(x => x.SpeedWorking),
                        RpmWorking = group
                                        .Average(x => x.RpmWorking),
                        Odometer = group.Sum(x => x.Odometer),
                        FuelConsumption = group.Sum(x => x.FuelConsumption),
                        HourmeterEngine = group.Sum(x => x.HourmeterEngine),
                        HourmeterWorked = group.Sum(x => x.HourmeterWorked),
                        HourmeterEngineMoving = group.Sum(x => x.HourmeterEngineMoving),
                        HourmeterEngineStopped = group.Sum(x => x.HourmeterEngineStopped),
                        FuelWorked = group.SelectMany(x => x.Parameters)
                                          .Where(x => x.Status == EnumPositionStatus.OPERATION)
                                          .Sum(x => x.FuelConsumptionRelative),
                        FuelMoving = group.SelectMany(x => x.Parameters)
                                               .Where(x => x.Status == EnumPositionStatus.DISPLACEMENT)
                                               .Sum(x => x.FuelConsumptionRelative),
                        FuelStopped = group.SelectMany(x => x.Parameters)
                                          .Where(x => x.Status == EnumPositionStatus.STOPPED_OFF || x.Status == EnumPositionStatus.STOPPED)
                                          .Sum(x => x.FuelConsumptionRelative),
                        CoverArea = (group.SelectMany(x => x.Parameters)
                                          .Where(x => x.Status == EnumPositionStatus.OPERATION)
                                          .Sum(x => x.TotalArea)) / 10000,
                        TotalArea = (group.SelectMany(x => x.Parameters)
                                          .Sum(x => x.TotalArea)) / 10000,
                        FuelByHectare = ((group.SelectMany(x => x.Parameters)
                                               .Where(x => x.Status == EnumPositionStatus.OPERATION)
                                               .Average(x => x.TotalArea)) / 10000) /
                                        group.SelectMany(x => x.Parameters)
                                             .Where(x => x.Status == EnumPositionStatus.OPERATION)
                                             .Average(x => x.FuelConsumptionRelative),
                        AverageSpeed = group.SelectMany(x => x.Parameters).Average(x => x.Speed),
                        AverageSpeedWorked = group.SelectMany(x => x.Parameters)
                                                  .Where(x => x.Status == EnumPositionStatus.OPERATION)
                                                  .Average(x => x.Speed),
                        AverageSpeedMoving = group.SelectMany(x => x.Parameters)
                                                  .Where(x => x.Status == EnumPositionStatus.DISPLACEMENT)
                                                  .Average(x => x.Speed),
                        Data = new List<object>()
                    };

                    // Buckets the device's documents by local hour in the South America standard
                    // time zone. The format string zeroes minutes and seconds, so 14:05 and 14:52
                    // local time both fall under "yyyy/MM/dd 14:00:00". Buckets appear in the
                    // order their first document was returned by the query.
                    foreach (var g in group.GroupBy(x => DateTimeUtil.ToLocal(x.DateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME).ToString("yyyy/MM/dd HH:00:00")).ToList())
                    {
                        // The hour key is parsed back into a DateTime. FuelConsumption here is the
                        // sum of the parameters' relative fuel, not the documents' own
                        // FuelConsumption field that the device-level total uses.
                        parameter.Data.Add(new
                        {
                            DateTime = DateTime.Parse(g.Key),
                            Odometer = g.Sum(x => x.Odometer),
                            FuelConsumption = g.Sum(x => x.Parameters.Sum(y => y.FuelConsumptionRelative)),
                            HourmeterEngine = g.Sum(x => x.HourmeterEngine),
                            HourmeterWorked = g.Sum(x => x.HourmeterWorked),
                            Parameters = g.SelectMany(x => x.Parameters)
                        });
                    }

                    // The entry is added only after its Data list is filled.
                    result.Add(parameter);
                }
            }

            // An empty list is returned when no document matches the filter.
            return result;
        }
    }
}
