/*
 * Stores and reads each user's monthly live-stream usage records in MongoDB, using the filter and
 * update builders inherited from MongoBaseNew. A record is found either by its ObjectId, parsed
 * from the given string, or by the user, year and month together. After insert, only the
 * accumulated seconds can be changed.
 */
namespace _torveRen.Data.Proxies.General;

using System.Collections.Generic;
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.General;

using MongoDB.Bson;
using MongoDB.Driver;

public class LiveStreamUsageProxy : MongoBaseNew<LiveStreamUsage>, ILiveStreamUsage
{
    public LiveStreamUsage Get(string id)
    {
        return MongoSingle(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
    }

    public LiveStreamUsage Get(string userId, int year, int month)
    {
        return MongoSingle(mongoFilter.And(mongoFilter.Eq(x => x.UserId, userId), mongoFilter.Eq(x => x.Year, year), mongoFilter.Eq(x => x.Month, month)));
    }

    /// <summary>
    /// With month null, only user and year are matched, so every month's record for that year is
    /// returned. For example, 2024 with no month could return up to twelve records, while 2024 with
    /// month 3 narrows the result to March.
    /// </summary>
    public List<LiveStreamUsage> GetAll(string userId, int year, int? month)
    {
        List<FilterDefinition<LiveStreamUsage>> mongoFilters =
        [
            mongoFilter.Eq(x => x.UserId, userId),
            mongoFilter.Eq(x => x.Year, year)
        ];

        if (month.HasValue)
        {
            mongoFilters.Add(mongoFilter.Eq(x => x.Month, month));
        }

        return MongoList(mongoFilter.And(mongoFilters));
    }

    public void Insert(LiveStreamUsage liveStreamUsage)
    {
        MongoInsert(liveStreamUsage);
    }

    public void Delete(string id)
    {
        MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
    }

    public void Update(string id, long totalTimeInSeconds)
    {
        // Replaces the stored total rather than adding to it, so the caller must pass the full
        // running total.
        MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)), mongoUpdate.Set(x => x.TotalTimeInSeconds, totalTimeInSeconds));
    }
}
