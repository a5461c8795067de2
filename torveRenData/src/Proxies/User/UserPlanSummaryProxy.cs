/*
 * Stores and reads aggregate counts and values for user plans, one record per plan type and
 * timestamp. Insert upserts a record keyed on DateTime and Type, so writing the same pair again
 * overwrites it rather than adding a duplicate. Get returns the newest record of a type that lies
 * strictly before a given time.
 */
using System;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.User;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.User
{
    public class UserPlanSummaryProxy : MongoBaseNew<UserPlanSummary>, IUserPlanSummary
    {
        public void Insert(UserPlanSummary summary)
        {
            // Matching on both DateTime and Type makes that pair the record's key. With IsUpsert,
            // an unmatched pair inserts a new document, and a matched one has all its counters
            // replaced.
            MongoUpdate(
                filter: mongoFilter.And(
                    mongoFilter.Eq(x => x.DateTime, summary.DateTime), 
                    mongoFilter.Eq(x => x.Type, summary.Type)), 
                update: mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.DateTime, summary.DateTime), 
                    mongoUpdate.Set(x => x.TotalActive, summary.TotalActive), 
                    mongoUpdate.Set(x => x.ValueActive, summary.ValueActive), 
                    mongoUpdate.Set(x => x.TotalInserted, summary.TotalInserted),
                    mongoUpdate.Set(x => x.ValueInserted, summary.ValueInserted),
                    mongoUpdate.Set(x => x.TotalDeleted, summary.TotalDeleted),
                    mongoUpdate.Set(x => x.ValueDeleted, summary.ValueDeleted),
                    mongoUpdate.Set(x => x.TotalBlocked, summary.TotalBlocked),
                    mongoUpdate.Set(x => x.ValueBlocked, summary.ValueBlocked)
                    ),
                options: new UpdateOptions() { IsUpsert = true }
                );
        }

        public UserPlanSummary Get(EnumUserPlanType type, DateTime before)
        {
            // Lt is strict: with records at 1, 2 and 3 o'clock, passing 3 o'clock as before
            // returns the 2 o'clock record.
            return MongoFirstOrDefault(
                filter: mongoFilter.And(
                    mongoFilter.Eq(x => x.Type, type),
                    mongoFilter.Lt(x => x.DateTime, before)
                    ),
                sort: mongoSort.Descending(x => x.DateTime)
                );
        }
    }
}
