/*
 * Stores, updates and reads ScheduleReport documents in MongoDB through the inherited MongoBaseNew
 * helpers. Callers pass string ids, which are parsed to ObjectId for filters. Update rewrites a
 * fixed set of fields on the document matching the report's Id, while UpdateLastSent changes only
 * LastSent.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Driver;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;
using _torveRen.Common.Domain;

namespace _torveRen.Data.Proxies.General
{

    public class ScheduleReportProxy : MongoBaseNew<ScheduleReport>, IScheduleReport
    {
        public ScheduleReportProxy() : base(true, true, true, true, false)
        {
        }

        public void Add(ScheduleReport scheduleReport)
        {
            MongoInsert(scheduleReport);
        }

        public void Update(ScheduleReport scheduleReport)
        {
            // Each listed field is overwritten with the passed value, so a null in the report
            // clears that stored field. Fields not listed keep their stored values.
            var update = mongoUpdate.Combine(
                mongoUpdate.Set(x => x.Id, scheduleReport.Id),
                mongoUpdate.Set(x => x.UserId, scheduleReport.UserId),
                mongoUpdate.Set(x => x.Recipient, scheduleReport.Recipient),
                mongoUpdate.Set(x => x.Model, scheduleReport.Model),
                mongoUpdate.Set(x => x.Periodicity, scheduleReport.Periodicity),
                mongoUpdate.Set(x => x.PeriodStartTime, scheduleReport.PeriodStartTime),
                mongoUpdate.Set(x => x.AllDevices, scheduleReport.AllDevices),
                mongoUpdate.Set(x => x.Devices, scheduleReport.Devices),
                mongoUpdate.Set(x => x.LastSent, scheduleReport.LastSent),
                mongoUpdate.Set(x => x.Updated, scheduleReport.Updated),
                mongoUpdate.Set(x => x.TimeZoneInfoId, scheduleReport.TimeZoneInfoId));

            MongoUpdate(mongoFilter.Eq(x => x.Id, scheduleReport.Id), update);
        }

        public void UpdateLastSent(string id, DateTime dateTime)
        {
            var update = mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LastSent, dateTime));

            // ObjectId.Parse throws FormatException for a string that is not a valid ObjectId,
            // before any database call is made.
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)), update);
        }

        public void Delete(string id)
        {
            MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }

        public ScheduleReport Get(string id)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }

        public List<ScheduleReport> GetAll(string userId)
        {
            // An And over a single Eq matches the same documents as the Eq alone.
            return MongoList(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId))));
        }

        public List<ScheduleReport> GetAll()
        {
            // The empty filter matches every document, so the whole collection is loaded into
            // memory.
            return MongoList(
                    mongoFilter.Empty
                    );
        }

        public List<ScheduleReport> GetAllByTimeZone(string timeZoneInfoId)
        {
            return MongoList(
                    mongoFilter.Eq(x => x.TimeZoneInfoId, timeZoneInfoId)
                    );
        }

        public TimeZoneInfo TimeZoneOrDefault(ScheduleReport rep)
        {
            // Only a null id is replaced by the fixed default; FindSystemTimeZoneById throws
            // TimeZoneNotFoundException if the id is not known on the host.
            return TimeZoneInfo.FindSystemTimeZoneById(rep.TimeZoneInfoId ?? "E. South America Standard Time");
        }

        internal void CreateIndexes()
        {
            // The ascending UserId index serves the per-user GetAll query.
            MongoIndex(mongoIndexKeys.Ascending(x => x.UserId));
        }
    }
}
