/*
 * Loads telemetry documents from MongoDB for the given devices inside an interval and builds one
 * anonymous summary object per device. The query projects a fixed field set plus any Parameters
 * members the caller names, sorts the documents by DateTime in memory, groups them by DeviceId and
 * orders the groups by the key's CreationTime. The doSumHourData flag picks between two summary
 * shapes: one with Sum/Avg names and the flattened Parameters as Positions, the other with plain
 * names and a Data list holding one entry per stored document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using MongoDB.Bson;
using MongoDB.Driver.Builders;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Linq;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceMetricTelemetryProxy : MongoBase<DeviceMetricTelemetry, MongoSecondary>, IDeviceMetricTelemetry
    {
        /// <summary>
        /// Each string in devicesId goes through ObjectId.Parse, so a malformed id throws before
        /// the query runs. The returned list holds anonymous objects, so callers read their members
        /// through dynamic or reflection. When no documents match, the list is empty.
        /// </summary>
        public List<object> GetAll3Sat(List<string> devicesId, Interval interval, bool doSumHourData,  params Expression<Func<DeviceMetricTelemetryParameter, object>>[] parameters)
        {
            
            // This list is the projection passed to Fields.Include, so only these paths are filled
            // on the loaded documents. Any property read below must be in this list or in the
            // caller's parameters, or it stays at its default value.
            var fields = new List<string> 
            {
                nameof(DeviceMetricTelemetry.DeviceId),
                nameof(DeviceMetricTelemetry.DateTime),
                nameof(DeviceMetricTelemetry.SpeedWorking),
                nameof(DeviceMetricTelemetry.RpmWorking),
                nameof(DeviceMetricTelemetry.Odometer),
                nameof(DeviceMetricTelemetry.FuelConsumption),
                nameof(DeviceMetricTelemetry.HourmeterEngine),
                nameof(DeviceMetricTelemetry.HourmeterEngineMoving),
                nameof(DeviceMetricTelemetry.HourmeterEngineStopped),
                nameof(DeviceMetricTelemetry.HourmeterWorked),
                nameof(DeviceMetricTelemetry.WeightTotal),
                $"{nameof(DeviceMetricTelemetry.Parameters)}.{nameof(DeviceMetricTelemetryParameter.DateTime)}",
                $"{nameof(DeviceMetricTelemetry.Parameters)}.{nameof(DeviceMetricTelemetryParameter.Path)}",
                $"{nameof(DeviceMetricTelemetry.Parameters)}.{nameof(DeviceMetricTelemetryParameter.Odometer)}",
                $"{nameof(DeviceMetricTelemetry.Parameters)}.{nameof(DeviceMetricTelemetryParameter.Status)}",
                $"{nameof(DeviceMetricTelemetry.Parameters)}.{nameof(DeviceMetricTelemetryParameter.FuelConsumptionRelative)}",
                $"{nameof(DeviceMetricTelemetry.Parameters)}.{nameof(DeviceMetricTelemetryParameter.TotalArea)}",
                $"{nameof(DeviceMetricTelemetry.Parameters)}.{nameof(DeviceMetricTelemetryParameter.EngineTemperature)}",
                $"{nameof(DeviceMetricTelemetry.Parameters)}.{nameof(DeviceMetricTelemetryParameter.AceleratorPedalPositionAverage)}",
                $"{nameof(DeviceMetricTelemetry.Parameters)}.{nameof(DeviceMetricTelemetryParameter.Rpm)}",
                $"{nameof(DeviceMetricTelemetry.Parameters)}.{nameof(DeviceMetricTelemetryParameter.Speed)}",
            };
            // Each expression adds one nested path; for example, a parameter selecting a member
            // named Foo adds "Parameters.Foo" to the projection.
            foreach (var parameter in parameters)
                fields.Add($"{nameof(DeviceMetricTelemetry.Parameters)}.{MemberExtractor.GetMemberName(parameter)}");
            
            // The filter requires DeviceId to be in the parsed id list and DateTime to fall
            // between interval.Start and interval.End, with both ends inclusive. The documents are
            // sorted by DateTime before GroupBy, which keeps source order inside each group, so
            // every device's documents stay chronological. The groups are then ordered by the
            // CreationTime of their ObjectId key.
            var grouped = MongoSelect(Query.And(Query.In(PropertyName(x => x.DeviceId, false), devicesId.Select(x => BsonValue.Create(ObjectId.Parse(x)))),Query.And(Query.GTE(PropertyName(x => x.DateTime, false), interval.Start), Query.LTE(PropertyName(x => x.DateTime, false), interval.End))),
                Fields.Include(fields.ToArray()), false).ToList()
                .OrderBy(x => x.DateTime)
                .GroupBy(x => x.DeviceId)
                .ToList()
                .OrderBy(x => x.Key.CreationTime);

            // The result has one entry per device group, in group order.
            var result = new List<object>();

            // GroupBy never yields an empty group, so averages over a group's own fields have
            // data. Averages over Parameters filtered by Status may run on an empty sequence,
            // however. LINQ Average throws on an empty sequence of a non-nullable type and returns
            // null for a nullable one.
            foreach (var deviceGroup in grouped)
            {
                // Both branches split the FuelConsumptionRelative readings the same way:
                // OPERATION, STOPPED, and null or STOPPED_OFF. Only the member names and the
                // per-position payload differ.
                if (doSumHourData)
                {
                    // TotalArea sums are divided by 10000; a summed area of 25000 gives 2.5 under
                    // floating-point division or 2 under integer division. The productive ratio is
                    // the mean OPERATION TotalArea divided by 10000, then divided by the mean
                    // OPERATION FuelConsumptionRelative; for example, 20000 and 0.5 give 2 / 0.5 =
                    // 4. Positions is a deferred OrderBy over every Parameters entry, so it is
                    // evaluated when the result is enumerated.
                    result.Add(new
                    {
                        DeviceId = deviceGroup.Key,
                        AvgSpeedWorking = deviceGroup.Average(x => x.SpeedWorking),
                        AvgRpmWorking = deviceGroup.Average(x => x.RpmWorking),
                        SumOdometer = deviceGroup.Sum(x => x.Odometer),
                        SumFuelConsumption = deviceGroup.Sum(x => x.FuelConsumption),
                        SumHourmeterEngine = deviceGroup.Sum(x => x.HourmeterEngine),
                        SumHourmeterWorked = deviceGroup.Sum(x => x.HourmeterWorked),
                        SumHourmeterEngineMoving = deviceGroup.Sum(x => x.HourmeterEngineMoving),
                        SumHourmeterEngineStopped = deviceGroup.Sum(x => x.HourmeterEngineStopped),
                        SumHourmeterWorking = deviceGroup.SelectMany(x => x.Parameters).Where(x => x.Status == EnumPositionStatus.OPERATION).Sum(x => x.FuelConsumptionRelative),
                        SumHourmeterStopped = deviceGroup.SelectMany(x => x.Parameters).Where(x => x.Status == EnumPositionStatus.STOPPED).Sum(x => x.FuelConsumptionRelative),
                        SumHourmeterIgnition = deviceGroup.SelectMany(x => x.Parameters).Where(x => x.Status == null || x.Status == EnumPositionStatus.STOPPED_OFF).Sum(x => x.FuelConsumptionRelative),
                        SumConsumptionProductive = deviceGroup.SelectMany(x => x.Parameters).Where(x => x.Status == EnumPositionStatus.OPERATION).Sum(x => x.TotalArea)/10000,
                        AvgConsumptionProductiveLitersPerHour = deviceGroup.SelectMany(x=>x.Parameters).Where(x => x.Status == EnumPositionStatus.OPERATION).Average(x => x.TotalArea)/10000 / deviceGroup.SelectMany(x=>x.Parameters).Where(x => x.Status == EnumPositionStatus.OPERATION).Average(x => x.FuelConsumptionRelative),



                        GpsAvgSpeed = deviceGroup.SelectMany(x => x.Parameters).Average(x => x.Speed),
                        GpsAvgMotionSpeed = deviceGroup.SelectMany(x => x.Parameters).Where(x => x.Status == EnumPositionStatus.OPERATION).Average(x => x.Speed),
                        GpsAvgIgnitionSpeed = deviceGroup.SelectMany(x => x.Parameters).Where(x => x.Status == EnumPositionStatus.STOPPED).Average(x => x.Speed),
                        

                        Positions = deviceGroup.SelectMany(x=>x.Parameters).OrderBy(x=>x.DateTime)
                        
                    });
                }
                else
                {
                    // Declared dynamic so the Data list inside the anonymous object can be reached
                    // and appended to below. HourmeterWorking and HourmeterIgnition come from
                    // HourmeterEngineMoving and HourmeterEngineStopped. SumConsumptionUnproductive
                    // sums TotalArea over all Parameters regardless of Status.
                    dynamic deviceData = new
                    {
                        DeviceId = deviceGroup.Key,
                        SpeedWorking = deviceGroup.Average(x => x.SpeedWorking),
                        RpmWorking = deviceGroup.Average(x => x.RpmWorking),
                        Odometer = deviceGroup.Sum(x => x.Odometer),
                        FuelConsumption = deviceGroup.Sum(x => x.FuelConsumption),
                        HourmeterEngine = deviceGroup.Sum(x => x.HourmeterEngine),
                        HourmeterWorked = deviceGroup.Sum(x => x.HourmeterWorked),
                        HourmeterWorking = deviceGroup.Sum(x => x.HourmeterEngineMoving),
                        HourmeterIgnition = deviceGroup.Sum(x => x.HourmeterEngineStopped),
                        HourmeterMoving = deviceGroup.SelectMany(x => x.Parameters).Where(x => x.Status == EnumPositionStatus.OPERATION).Sum(x => x.FuelConsumptionRelative),
                        HourmeterStopped = deviceGroup.SelectMany(x => x.Parameters).Where(x => x.Status == EnumPositionStatus.STOPPED).Sum(x => x.FuelConsumptionRelative),
                        HourmeterNoStatused = deviceGroup.SelectMany(x => x.Parameters).Where(x => x.Status == null || x.Status == EnumPositionStatus.STOPPED_OFF).Sum(x => x.FuelConsumptionRelative),
                        SumConsumptionProdutive = deviceGroup.SelectMany(x => x.Parameters).Where(x => x.Status == EnumPositionStatus.OPERATION).Sum(x => x.TotalArea) / 10000,
                        SumConsumptionUnproductive = deviceGroup.SelectMany(x => x.Parameters).Sum(x => x.TotalArea) / 10000,
                        AvgConsumptionLittersHour = deviceGroup.SelectMany(x => x.Parameters).Where(x => x.Status == EnumPositionStatus.OPERATION).Average(x => x.TotalArea) / 10000 / deviceGroup.SelectMany(x => x.Parameters).Where(x => x.Status == EnumPositionStatus.OPERATION).Average(x => x.FuelConsumptionRelative),

                        AvgSpeed = deviceGroup.SelectMany(x=>x.Parameters).Average(x => x.Speed),
                        AvgMoveSpeed = deviceGroup.SelectMany(x => x.Parameters).Where(x => x.Status == EnumPositionStatus.OPERATION).Average(x => x.Speed),
                        AvgIgnitionSpeed =deviceGroup.SelectMany(x => x.Parameters).Where(x => x.Status == EnumPositionStatus.STOPPED).Average(x => x.Speed),

                        Data = new List<object>()
                    };

                    // The group is already in DateTime order from the earlier sort, so Data
                    // follows the same chronological order. Each entry passes the document's
                    // Parameters list through unchanged.
                    foreach (var position in deviceGroup.ToList())
                    {
                        // Only DateTime is converted with ToLocal for EnumTimeZone.Italy; the
                        // Parameters readings keep their stored timestamps.
                        deviceData.Data.Add(new
                        {
                            DateTime = position.DateTime.ToLocal(EnumTimeZone.Italy),
                            position.Odometer,
                            position.FuelConsumption,
                            position.HourmeterEngine,
                            position.HourmeterWorked,
                            position.Parameters
                        });
                    }

                    // The object is added after Data is filled; because Data is a reference,
                    // appending earlier or later would give the same contents.
                    result.Add(deviceData);

                }
            }

            // The list holds summaries of the shape chosen by doSumHourData, in the CreationTime
            // order of the device ids.
            return result;

        }
    }
}
