/*
 * Saves and reads device macro-operation telemetry records through a MongoDB base repository.
 * Insert first fills each record's totals from its per-area operations, then writes the whole
 * batch; GetAllIn filters on start time.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.Device;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.Device
{
    public class DeviceMetricTelemetryMacroOperationProxy :
                           MongoBaseNew<DeviceMetricTelemetryMacroOperation>,
                           Interfaces.Device.IDeviceMetricTelemetryMacroOperation
    {
        public DeviceMetricTelemetryMacroOperationProxy() : base(true, true, true, true, false)
        {
        }

        public void Insert(List<DeviceMetricTelemetryMacroOperation> news)
        {
            // A null or empty list returns before any database write.
            if (news == null || news.Count == 0) return;

            news.ForEach(mo =>
            {
                // Sum skips null entries, so areas of 30, null and 15 give 45.
                mo.TotalWorkingElapsed = mo.AreaOperations.Sum(a => a.TotalWorkingElapsed).GetValueOrDefault();
                mo.TotalWorkingArea = mo.AreaOperations.Sum(a => a.TotalWorkingArea).GetValueOrDefault();
            });

            base.MongoInsert(news);
        }

        public List<DeviceMetricTelemetryMacroOperation> GetAllIn(Interval interval)
        {
            // Both bounds are inclusive, so a record beginning exactly at interval.End is
            // returned.
            return MongoList(
                mongoFilter.And
                (
                    mongoFilter.Gte(x => x.WhenBegin, interval.Start),
                    mongoFilter.Lte(x => x.WhenBegin, interval.End)
                )).ToList();
        }
    }
}
