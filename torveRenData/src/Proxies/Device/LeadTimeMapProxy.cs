/*
 * Persists lead time map documents in MongoDB and reads them by id, by owning user or in full,
 * with each method building a driver filter that the inherited Mongo helpers run. Update rewrites
 * selected fields in place rather than replacing the whole document.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using System.Linq.Expressions;
using MongoDB.Bson;

namespace _torveRen.Data.Proxies.Device;

public class LeadTimeMapProxy : MongoBaseNew<LeadTimeMap>, ILeadTimeMap
{
    public string Add(LeadTimeMap data)
    {
        MongoInsert(data);

        // The id is read after the insert, so a value assigned during insertion is what the caller
        // gets.
        return data.Id.ToString();
    }

    public void Update(string id, LeadTimeMap leadTimeMap)
    {
        var filter = mongoFilter.Eq(x => x.Id, ObjectId.Parse(id));

        // Only these four fields change; UserId and any other stored field keep their current
        // values.
        var update = mongoUpdate.Combine(
            mongoUpdate.Set(x => x.MapTemplates, leadTimeMap.MapTemplates),
            mongoUpdate.Set(x => x.DeviceGroupId, leadTimeMap.DeviceGroupId),
            mongoUpdate.Set(x => x.Name, leadTimeMap.Name),
            mongoUpdate.Set(x => x.IgnoreDevicesInsideControlArea, leadTimeMap.IgnoreDevicesInsideControlArea));

        MongoUpdate(filter, update);
    }

    public void Delete(string leadTimeTemplateId)
    {
        var filter = mongoFilter.Eq(x => x.Id, ObjectId.Parse(leadTimeTemplateId));

        MongoDelete(filter);
    }

    public LeadTimeMap Get(string id)
    {
        var filter = mongoFilter.Eq(x => x.Id, ObjectId.Parse(id));

        return MongoFirstOrDefault(filter);
    }

    public List<LeadTimeMap> GetAll()
    {
        var filter = mongoFilter.Empty;

        return MongoList(filter);
    }

    public List<LeadTimeMap> GetAllByUser(string userId)
    {
        var filter = mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId));

        return MongoList(filter);
    }

    public long GetAllTotal(string userId)
    {
        // Uses the same filter as GetAllByUser, so for the same user the count matches the length
        // of that list.
        var filter = mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId));

        return MongoCount(filter);
    }

    public LeadTimeMapProxy() : base(true, true, true, true, false) { }
}
