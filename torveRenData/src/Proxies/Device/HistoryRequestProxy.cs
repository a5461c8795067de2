/*
 * Stores and queries history request records in MongoDB. Insert turns the string IMEI into a
 * number and the user id into an ObjectId before saving, and the delete and read methods each
 * build a driver filter on Id, Imei or RequestDateTime that the inherited Mongo helpers run.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;

namespace _torveRen.Data.Proxies.Device;

public class HistoryRequestProxy : MongoBaseNew<HistoryRequest>, IHistoryRequest
{
    public void Insert(string imei, DateTime requestDateTime, string description, string userRequestId, bool isCancel)
    {
        // long.Parse and ObjectId.Parse throw on malformed input, so a bad IMEI or user id stops
        // the call before anything is written.
        var historyRequest = new HistoryRequest
        {
            Imei = long.Parse(imei),
            RequestDateTime = requestDateTime,
            Description = description,
            UserRequest = ObjectId.Parse(userRequestId),
            IsCancel = isCancel
        };

        MongoInsert(historyRequest);
    }

    public void Delete(string id)
    {
        var filter = mongoFilter.Eq(x => x.Id, ObjectId.Parse(id));

        MongoDelete(filter);
    }

    public void DeleteFromImei(string imei)
    {
        // Matches every record for that IMEI, so all of its requests are removed, not just one.
        var filter = mongoFilter.Eq(x => x.Imei, long.Parse(imei));

        MongoDelete(filter);
    }

    public HistoryRequest Get(string id)
    {
        var filter = mongoFilter.Eq(x => x.Id, ObjectId.Parse(id));

        return MongoFirstOrDefault(filter);
    }

    public List<HistoryRequest> GetByImei(string imei)
    {
        var filter = mongoFilter.Eq(x => x.Imei, long.Parse(imei));

        return MongoList(filter);
    }

    public List<HistoryRequest> GetByInterval(Interval interval)
    {
        // Both bounds are inclusive: for an interval from 10:00 to 11:00, a request made at
        // exactly 11:00 is returned.
        var filter = mongoFilter.And(
            mongoFilter.Gte(x => x.RequestDateTime, interval.Start),
            mongoFilter.Lte(x => x.RequestDateTime, interval.End));

        return MongoList(filter);
    }

    public HistoryRequestProxy() : base(true, true, true, true, false) { }
}
