/*
 * Reads a device's metric telemetry records from MongoDB by device id and time, and turns them
 * into a series of parameter values clipped to an interval. GetAll and GetAllIn filter on DeviceId
 * and an inclusive DateTime range. GetPrior and GetNext return the nearest record strictly before
 * or after a moment. GetAllParametersIn combines GetPrior, GetAll and GetNext to flatten
 * parameters, carry the value in force at the interval start and trim the last value's duration at
 * the interval end.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Linq;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System.Linq.Expressions;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceMetricTelemetryProxy : MongoBase<DeviceMetricTelemetry, MongoSecondary>, IDeviceMetricTelemetry
    {
        #region Queries
        public List<DeviceMetricTelemetry> GetAll(ObjectId deviceId, Common.Utilities.Interval interval, List<Expression<Func<DeviceMetricTelemetry, object>>> telemetriesFields = null, List<Expression<Func<DeviceMetricTelemetryParameter, object>>> parametersFields = null)
        {
            // Projection paths use telemetry members by their own name and parameter members as
            // paths into the Parameters array, so a parameter member DateTime becomes
            // Parameters.DateTime.
            List<string> fields = [];

            if (telemetriesFields != null)
            {
                foreach (var field in telemetriesFields)
                {
                    fields.Add($"{field.GetMemberName()}");
                }
            }

            if (parametersFields != null)
            {
                foreach (var field in parametersFields)
                {
                    fields.Add($"Parameters.{field.GetMemberName()}");
                }
            }

            var queries =
                new List<IMongoQuery>
                {
                    Query.EQ(PropertyName(x => x.DeviceId), deviceId),
                    Query.GTE(PropertyName(x => x.DateTime), interval.Start),
                    Query.LTE(PropertyName(x => x.DateTime), interval.End)
                };

            // A projection is applied as soon as either field list is passed; with neither, whole
            // documents are returned.
            return telemetriesFields != null || parametersFields != null ?
                MongoSelect(Query.And(queries), Fields.Include([.. fields])).ToList() :
                MongoSelect(Query.And(queries)).ToList();
        }
        public List<DeviceMetricTelemetry> GetAllIn(ObjectId deviceId, Common.Utilities.Interval interval)
        {
            var telemetries = new List<DeviceMetricTelemetry>();

            var priorQueries =
                new List<IMongoQuery>
                {
                    Query.EQ(PropertyName(x => x.DeviceId), deviceId),
                    Query.LTE(PropertyName(x => x.DateTime), interval.Start)
                };

            // The latest record dated at or before Start comes first, giving the value already in
            // force when the interval opens; the in-range records follow it.
            telemetries.Add(MongoSingle(Query.And(priorQueries), SortBy.Descending(PropertyName(x => x.DateTime))));

            var queries =
                new List<IMongoQuery>
                {
                    Query.EQ(PropertyName(x => x.DeviceId), deviceId),
                    Query.GTE(PropertyName(x => x.DateTime), interval.Start),
                    Query.LTE(PropertyName(x => x.DateTime), interval.End)
                };

            telemetries.AddRange(MongoSelect(Query.And(queries)));

            return telemetries.ToList();
        }
        public DeviceMetricTelemetry GetPrior(ObjectId deviceId, DateTime dateTime)
        {
            var queries =
                new List<IMongoQuery>
                {
                    Query.EQ(PropertyName(x => x.DeviceId), deviceId),
                    Query.LT(PropertyName(x => x.DateTime), dateTime)
                };

            // The descending sort makes the single result the latest record strictly before
            // dateTime.
            return MongoSingle(Query.And(queries), SortBy.Descending(PropertyName(x => x.DateTime)));
        }
        public DeviceMetricTelemetry GetNext(ObjectId deviceId, DateTime dateTime)
        {
            var queries =
                new List<IMongoQuery>
                {
                    Query.EQ(PropertyName(x => x.DeviceId), deviceId),
                    Query.GT(PropertyName(x => x.DateTime), dateTime)
                };

            // The ascending sort makes the single result the earliest record strictly after
            // dateTime.
            return MongoSingle(Query.And(queries), SortBy.Ascending(PropertyName(x => x.DateTime)));
        }
        public List<DeviceMetricTelemetryParameter> GetAllParametersIn(ObjectId deviceId, Common.Utilities.Interval interval, List<Expression<Func<DeviceMetricTelemetryParameter, object>>> parametersFields = null)
        {
            // DeviceId and DateTime are always projected; parameter fields reach the query through
            // GetAll.
            List<Expression<Func<DeviceMetricTelemetry, object>>> telemetryFields =
                [
                    x => x.DeviceId,
                    x => x.DateTime
                ];
            // Without a field list every parameter field is read.
            if (parametersFields == null)
                telemetryFields.Add(x => x.Parameters);

            var parameters = new List<DeviceMetricTelemetryParameter>();

            // This is the value in force at Start: the last parameter dated before Start in the
            // closest earlier record, or null when there is no such record or parameter.
            var prior = GetPrior(deviceId, interval.Start)?.Parameters.LastOrDefault(x => x.DateTime < interval.Start);
            var telemetries = GetAll(deviceId, interval, telemetryFields, parametersFields);
            var unfilteredParameters = telemetries.SelectMany(x => x.Parameters).OrderBy(x => x.DateTime).ToList();
            // This is the first parameter of the closest later record, used here only to tell
            // whether the series continues past End.
            var next = GetNext(deviceId, interval.End)?.Parameters.FirstOrDefault();

            var parametersIn = new List<DeviceMetricTelemetryParameter>();

            // Keeps the first parameter for each timestamp and drops those after End; only the
            // upper bound is checked here.
            foreach (var item in unfilteredParameters)
            {
                if (parametersIn.Count(x => x.DateTime == item.DateTime) == 0
                    && item.DateTime <= interval.End)
                {
                    parametersIn.Add(item);
                }
            }

            unfilteredParameters = parametersIn;

            // With nothing in range and nothing after it, the result is empty even if a prior
            // value exists.
            if (unfilteredParameters.Count == 0 && next == null)
            {
                return [];
            }

            // Because && binds before ||, the prior value is added when the first value in range
            // starts after Start, or whenever a following record exists. Example: Start 10:00 and
            // first value 10:15 give TimeElapsed 900; with no values in range, it spans the whole
            // interval.
            if (prior != null && unfilteredParameters.Count > 0 && unfilteredParameters.First().DateTime != interval.Start && prior.DateTime < interval.Start ||
                prior != null && next != null)
            {

                // Re-stamping the prior value to Start keeps the carried value inside the
                // interval.
                prior.DateTime = interval.Start;
                prior.TimeElapsed = unfilteredParameters.Count > 0 ? (unfilteredParameters.First().DateTime - interval.Start).TotalSeconds : (interval.End - interval.Start).TotalSeconds;
                parameters.Add(prior);
            }

            parameters.AddRange(unfilteredParameters);

            // Caps the last value so it ends at interval.End; with a following record it is always
            // stretched or cut to the end. Example: starts 10:59:00, End 11:00:00, TimeElapsed 120
            // gives 60. The check casts TimeElapsed to whole seconds and takes a missing one as 0,
            // so a value without a duration is only capped when a following record exists.
            if (parameters.Count > 0 && (parameters.Last().DateTime.AddSeconds((int)(parameters.Last().TimeElapsed ?? 0)) > interval.End || next != null))
            {
                parameters.Last().TimeElapsed = interval.End.Subtract(parameters.Last().DateTime).TotalSeconds;
            }

            return parameters;
        }
        #endregion
    }
}
