/*
 * Reads telemetry documents for a device and time window from MongoDB and folds them into
 * aggregates. Get collapses every matching document into one DeviceMetricTelemetry: it takes the
 * max of identity fields, averages speed and rpm, sums counters and flattens all parameters into
 * one list. The two hourmeter summary methods run the same device-and-interval filter over
 * hourmeter fields only. They emit a flat list of SummaryHourmeterLevel nodes linked by Id and
 * Parent strings into a three-level tree, grouped either by operation state first or by area
 * first. Each query method returns null rather than an empty result when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Linq;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceMetricTelemetryProxy : MongoBase<DeviceMetricTelemetry, MongoSecondary>, IDeviceMetricTelemetry
    {
        /// <summary>
        /// Builds the projection from the fixed field list plus the caller's parameter selectors,
        /// filters by the optional device and area and the interval, then aggregates the loaded
        /// documents in memory. Passing no selectors still loads the four parameter subfields
        /// listed below.
        /// </summary>
        public DeviceMetricTelemetry Get(string deviceId, string areaId, Interval interval,
            params Expression<Func<DeviceMetricTelemetryParameter, object>>[] parameters)
        {
            var lstFields = new List<string>
            {
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.DeviceId),
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.DateTime),
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.AreaId),
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.AreaName),
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.SpeedWorking),
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.RpmWorking),
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.Odometer),
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.FuelConsumption),
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.HourmeterEngine),
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.HourmeterWorked),
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.HourmeterEngineMoving),
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.HourmeterEngineStopped),
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.WeightTotal),
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.SprayTotal),
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.TotalArea),
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.Weather),
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.Altitude),
                // The odometer and area totals below are summed from these parameter subfields;
                // DateTime and Path are required to read a parameter back.
                string.Format("Parameters.{0}", MemberExtractor.GetMemberName<DeviceMetricTelemetryParameter, object>(x => x.DateTime)),
                string.Format("Parameters.{0}", MemberExtractor.GetMemberName<DeviceMetricTelemetryParameter, object>(x => x.Path)),
                string.Format("Parameters.{0}", MemberExtractor.GetMemberName<DeviceMetricTelemetryParameter, object>(x => x.OdometerRelative)),
                string.Format("Parameters.{0}", MemberExtractor.GetMemberName<DeviceMetricTelemetryParameter, object>(x => x.TotalArea))
            };

            // Requested parameter fields are projected as "Parameters.<name>" paths, so only those
            // subfields and the four above are loaded.
            if (parameters != null)
                foreach (var param in parameters)
                    lstFields.Add(string.Format("Parameters.{0}", MemberExtractor.GetMemberName<DeviceMetricTelemetryParameter, object>(param)));

            // The device and area filters are each added only for a non-empty id, so an empty
            // areaId spans all areas. A non-empty id that is not a valid ObjectId makes
            // ObjectId.Parse throw before any query runs.
            var lstQueries = new List<IMongoQuery>();

            if (!string.IsNullOrEmpty(deviceId))
                lstQueries.Add(Query.EQ(PropertyName(x => x.DeviceId), ObjectId.Parse(deviceId)));

            if (!string.IsNullOrEmpty(areaId))
                lstQueries.Add(Query.EQ(PropertyName(x => x.AreaId), ObjectId.Parse(areaId)));

            // Both bounds are inclusive, so a document stamped exactly at interval.End is counted.
            lstQueries.Add(Query.GTE(PropertyName(x => x.DateTime), interval.Start));
            lstQueries.Add(Query.LTE(PropertyName(x => x.DateTime), interval.End));

            // The result is materialized once because the aggregation below enumerates it many
            // times.
            var lResult = MongoSelect(Query.And(lstQueries), Fields.Include(lstFields.ToArray())).ToList();

            // Callers get null, not a zeroed record, when the window holds no documents.
            if (lResult.Count == 0)
                return null;

            // The Max calls on DeviceId, AreaId and AreaName do not merge anything: when several
            // devices or areas match, the largest value is kept. Odometer comes from the
            // parameters' OdometerRelative values, not from the top-level Odometer field. A
            // document with null Parameters contributes null, which the nullable Sum skips. For
            // TotalArea, each document's parameter areas are summed, then converted by
            // Calculator.SquareMeterToHectare, and only then added across documents.
            var lDeviceMetricTelemetry = new DeviceMetricTelemetry
            {
                DateTime = lResult.Max(x => x.DateTime),
                DeviceId = lResult.Max(x => x.DeviceId),
                AreaId = lResult.Max(x => x.AreaId),
                AreaName = lResult.Max(x => x.AreaName),
                SpeedWorking = lResult.Average(x => x.SpeedWorking),
                RpmWorking = lResult.Average(x => x.RpmWorking),
                Odometer = lResult.Sum(x => x.Parameters?.Sum(y => y.OdometerRelative)),
                FuelConsumption = lResult.Sum(x => x.FuelConsumption),
                HourmeterEngine = lResult.Sum(x => x.HourmeterEngine),
                HourmeterEngineMoving = lResult.Sum(x => x.HourmeterEngineMoving),
                HourmeterEngineStopped = lResult.Sum(x => x.HourmeterEngineStopped),
                HourmeterWorked = lResult.Sum(x => x.HourmeterWorked),
                WeightTotal = lResult.Sum(x => x.WeightTotal),
                SprayTotal = lResult.Sum(x => x.SprayTotal),
                TotalArea = lResult.Sum(x => Calculator.SquareMeterToHectare(x.Parameters?.Sum(y => y.TotalArea))),
                Parameters = new List<DeviceMetricTelemetryParameter>()
            };

            // Parameters from every document are appended in document order. The parameter objects
            // are the loaded ones, modified in place, not copies.
            foreach (var lMetricTelemetry in lResult)
            {
                if (lMetricTelemetry.Parameters != null)
                    foreach (var param in lMetricTelemetry.Parameters)
                    {
                        // Each parameter receives its parent document's weather readings so they
                        // survive the flattening. A parameter whose document has no Weather keeps
                        // whatever weather values it already had.
                        if (lMetricTelemetry.Weather != null)
                        {
                            param.WeatherHumidity = lMetricTelemetry.Weather.Humidity;
                            param.WeatherTemperature = lMetricTelemetry.Weather.Temperature;
                            param.WeatherWind = lMetricTelemetry.Weather.WindVelocity;
                        }

                        lDeviceMetricTelemetry.Parameters.Add(param);
                    }
            }

            return lDeviceMetricTelemetry;
        }

        /// <summary>
        /// Returns the newest document for the device by DateTime, with no interval filter and no
        /// projection.
        /// </summary>
        [Obsolete]
        public DeviceMetricTelemetry GetLast(string deviceId)
        {
            return MongoSingle(
                Query.EQ(PropertyName(x => x.DeviceId), ObjectId.Parse(deviceId)),
                SortBy.Descending(PropertyName(x => x.DateTime)));
        }

        /// <summary>
        /// Builds the tree Total (0.0), then the three states Parado (1.1), Deslocando (1.2) and
        /// Trabalhando (1.3), then one leaf per area under each state. Value is set only on the
        /// leaves.
        /// </summary>
        public List<SummaryHourmeterLevel> GetSummaryHourmeterByOperation(string deviceId, Interval interval)
        {
            var cLstFields = new List<string>
            {
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.DeviceId),
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.DateTime),
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.AreaId),
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.AreaName),
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.HourmeterWorked),
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.HourmeterEngineStopped),
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.HourmeterEngineMoving)
            };

            // Unlike Get, deviceId is required here because it is parsed without a check.
            var lstQueries = new List<IMongoQuery>();
            lstQueries.Add(Query.EQ(PropertyName(x => x.DeviceId), ObjectId.Parse(deviceId)));
            lstQueries.Add(Query.GTE(PropertyName(x => x.DateTime), interval.Start));
            lstQueries.Add(Query.LTE(PropertyName(x => x.DateTime), interval.End));

            var lResult = MongoSelect(Query.And(lstQueries), Fields.Include(cLstFields.ToArray())).ToList();

            if (lResult.Count == 0)
                return null;

            // Grouping uses both AreaId and AreaName, so one area id that appears with two names
            // gives two groups. GroupBy keeps groups in order of their first appearance.
            var lMetricAreas = lResult.GroupBy(x => new { x.AreaId, x.AreaName }).ToList();

            var lSummaryLevel = new List<SummaryHourmeterLevel>();

            // This leaf counter is shared across all areas so leaf ids stay unique. The first area
            // gets 2.1 (stopped, under 1.1), 2.2 (worked, under 1.3) and 2.3 (moving, under 1.2).
            // The second area gets 2.4 to 2.6.
            var sum = 1;

            lSummaryLevel.Add(new SummaryHourmeterLevel
            {
                Id = "0.0",
                Name = "Total"
            });

            lSummaryLevel.Add(new SummaryHourmeterLevel
            {
                Id = "1.1",
                Parent = "0.0",
                Name = "Parado"
            });

            lSummaryLevel.Add(new SummaryHourmeterLevel
            {
                Id = "1.2",
                Parent = "0.0",
                Name = "Deslocando"
            });

            lSummaryLevel.Add(new SummaryHourmeterLevel
            {
                Id = "1.3",
                Parent = "0.0",
                Name = "Trabalhando"
            });

            foreach (var lMetricArea in lMetricAreas)
            {                
                // A null area name is shown as a fixed label. Groups with a null name but
                // different AreaIds still produce separate leaves carrying the same label.
                lSummaryLevel.Add(new SummaryHourmeterLevel
                {
                    Id = $"2.{sum++}",
                    Parent = "1.1",
                    Name = lMetricArea.Key.AreaName ?? "Área não cadastrada",
                    Value = lMetricArea.Sum(x => x.HourmeterEngineStopped),
                });

                lSummaryLevel.Add(new SummaryHourmeterLevel
                {
                    Id = $"2.{sum++}",
                    Parent = "1.3",
                    Name = lMetricArea.Key.AreaName ?? "Área não cadastrada",
                    Value = lMetricArea.Sum(x => x.HourmeterWorked),
                });

                // The Deslocando value is the moving total minus the worked total. For example,
                // moving 5.0 and worked 3.0 give 2.0, and the result is negative if worked exceeds
                // moving.
                lSummaryLevel.Add(new SummaryHourmeterLevel
                {
                    Id = $"2.{sum++}",
                    Parent = $"1.2",
                    Name = lMetricArea.Key.AreaName ?? "Área não cadastrada",
                    Value = lMetricArea.Sum(x => x.HourmeterEngineMoving) - lMetricArea.Sum(x => x.HourmeterWorked)
                });
            }

            return lSummaryLevel;
        }

        /// <summary>
        /// Inverts the tree built by GetSummaryHourmeterByOperation. Under Total (0.0), each area
        /// gets a node 1.n, and each area node has three leaves, Parado, Trabalhando and
        /// Deslocando, with the same values as before.
        /// </summary>
        public List<SummaryHourmeterLevel> GetSummaryHourmeterByArea(string deviceId, Interval interval)
        {
            var cLstFields = new List<string>
            {
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.DeviceId),
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.DateTime),
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.AreaId),
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.AreaName),
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.HourmeterWorked),
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.HourmeterEngineStopped),
                MemberExtractor.GetMemberName<DeviceMetricTelemetry, object>(x => x.HourmeterEngineMoving)
            };

            var lstQueries = new List<IMongoQuery>();
            lstQueries.Add(Query.EQ(PropertyName(x => x.DeviceId), ObjectId.Parse(deviceId)));
            lstQueries.Add(Query.GTE(PropertyName(x => x.DateTime), interval.Start));
            lstQueries.Add(Query.LTE(PropertyName(x => x.DateTime), interval.End));

            var lResult = MongoSelect(Query.And(lstQueries), Fields.Include(cLstFields.ToArray())).ToList();

            if (lResult.Count == 0)
                return null;

            var lMetricAreas = lResult.GroupBy(x => new { x.AreaId, x.AreaName }).ToList();

            var lSummaryLevel = new List<SummaryHourmeterLevel>();

            // sum numbers the area nodes and cas numbers the leaves globally. The first area is
            // 1.1 with leaves 2.1 to 2.3, and the second area is 1.2 with leaves 2.4 to 2.6.
            var sum = 1;
            var cas = 1;

            lSummaryLevel.Add(new SummaryHourmeterLevel
            {
                Id = "0.0",
                Name = "Total"
            });

            foreach (var lMetricArea in lMetricAreas)
            {
                // The area node is added without incrementing sum, so its three leaves below can
                // still reference the same 1.{sum} parent.
                lSummaryLevel.Add(new SummaryHourmeterLevel
                {
                    Id = $"1.{sum}",
                    Parent = "0.0",
                    Name = lMetricArea.Key.AreaName ?? "Área não cadastrada"
                });

                lSummaryLevel.Add(new SummaryHourmeterLevel
                {
                    Id = $"2.{cas++}",
                    Parent = $"1.{sum}",
                    Name = "Parado",
                    Value = lMetricArea.Sum(x => x.HourmeterEngineStopped),
                });

                lSummaryLevel.Add(new SummaryHourmeterLevel
                {
                    Id = $"2.{cas++}",
                    Parent = $"1.{sum}",
                    Name = "Trabalhando",
                    Value = lMetricArea.Sum(x => x.HourmeterWorked),
                });

                // This post-increment inside Parent is the only place sum advances, and it must
                // stay on the last leaf of the group. Moving it to an earlier leaf would attach
                // the remaining leaves to the next area's id.
                lSummaryLevel.Add(new SummaryHourmeterLevel
                {
                    Id = $"2.{cas++}",
                    Parent = $"1.{sum++}",
                    Name = "Deslocando",
                    Value = lMetricArea.Sum(x => x.HourmeterEngineMoving) - lMetricArea.Sum(x => x.HourmeterWorked)
                });
            }

            return lSummaryLevel;
        }
    }
}
