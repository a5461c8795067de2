/*
 * Stores and reads device metric telemetry in MongoDB. Records can be deleted by device and time
 * range or by id, inserted in a batch, upserted one by one, or have their parameter list replaced.
 * Batch writes first require every timestamp to be UTC. Reads are sent to one of two helpers
 * chosen by a flag.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TTelemetryDevice = _torveRen.Common.Domain.DeviceMetricTelemetry;
using TTelemetryDeviceData = _torveRen.Common.Domain.DeviceMetricTelemetryData;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using _torveRen.Common.Domain;
using _torveRen.Common.Linq;
using _torveRen.Common.Utilities;
using _torveRen.Data;
using _torveRen.Data.Framework.Context;
using _torveRen.Setup;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceMetricTelemetryProxy : MongoBase<TTelemetryDevice, MongoSecondary>, Interfaces.Device.IDeviceMetricTelemetry
    {
        public DeviceMetricTelemetryProxy()
            : base(true, true, true, false)
        {
            doUseTempCollection = true;
            doUseTempCollection48Hr = true;
        }
        public void Delete(string deviceId, Interval interval)
        {
            // Both ends of the interval are inclusive. The deviceId must parse as an ObjectId, or
            // the call throws before anything is deleted.
            MongoDelete(Query.And(
                Query.EQ(PropertyName(x => x.DeviceId), ObjectId.Parse(deviceId)),
                Query.GTE(PropertyName(x => x.DateTime), interval.Start),
                Query.LTE(PropertyName(x => x.DateTime), interval.End)
                ));
        }
        public void Delete(ObjectId id)
        {
            MongoDelete(Query.EQ(PropertyName(x => x.Id), id));
        }
        public void Insert(List<TTelemetryDevice> list)
        {
            // Controllo che tutte le date siano UTC.
            foreach(var telemetrie in list)
            {
                // Every item is checked before any insert, so one non-UTC timestamp rejects the
                // whole batch.
                if (telemetrie.DateTime.Kind != DateTimeKind.Utc)
                    throw new Exception("DateTime MUST be in UTC format.");
            }
            // Unacknowledged writes return no server errors. ContinueOnError keeps inserting the
            // remaining documents after one fails, for example on a duplicate key.
            MongoAddBatch(list, new MongoInsertOptions
            {
                WriteConcern = WriteConcern.Unacknowledged,
                Flags = InsertFlags.ContinueOnError
            });
        }
        public void Update(List<TTelemetryDevice> list)
        {
            // A null or empty list returns without touching the database.
            if (list == null || list.Count == 0)
                return;

            // Controllo che tutte le date siano UTC.
            foreach (var t in list)
            {
                // This check runs inside the write loop, so items before a non-UTC one are already
                // written when it throws.
                if (t.DateTime.Kind != DateTimeKind.Utc)
                    throw new Exception("DateTime MUST be in UTC format.");
                var noIdT = t.Cast<TTelemetryDeviceData>();
                // Each item is matched by device and exact timestamp and written with its own
                // round trip.
                FindAndModify(Query.And(
                        Query.EQ(PropertyName(x => x.DeviceId), t.DeviceId),
                        Query.EQ(PropertyName(x => x.DateTime), t.DateTime)
                    ),
                    MongoDB.Driver.Builders.Update.Replace(noIdT),
                    true
                );
            }
        }
        public void Update(ObjectId id, List<DeviceMetricTelemetryParameter> parameters)
        {
            // Replaces the entire Parameters list of the matched record rather than merging into
            // it.
            MongoUpdate(Query.EQ(PropertyName(x => x.Id), id),
                MongoDB.Driver.Builders.Update.SetWrapped<List<DeviceMetricTelemetryParameter>>(PropertyName(x => x.Parameters), parameters)
            );
        }
        public List<object> GetAll(List<string> devicesId, Interval interval, bool doSumHourData, bool isNorvelix, params Expression<Func<DeviceMetricTelemetryParameter, object>>[] parameters)
        {
            // Both branches receive the same arguments. Only the helper that builds the result
            // differs.
            if (!isNorvelix)
            {
                return GetAll3Sat(devicesId, interval, doSumHourData, parameters);
            }
            else
            {
                return GetAllNorvelix(devicesId, interval, doSumHourData, parameters);
            }
        }
    }
}
