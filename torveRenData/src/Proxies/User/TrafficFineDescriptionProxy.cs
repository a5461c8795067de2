/*
 * Bulk-loads traffic fine descriptions into MongoDB and reads the whole collection back sorted by
 * Code, through the filter-based MongoBaseNew helper.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.User;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.User
{
    public class TrafficFineDescriptionProxy : MongoBaseNew<TrafficFineDescription>, ITrafficFineDescription
    {
        public TrafficFineDescriptionProxy() : base(true, true, true, true, false)
        {
        }

        public void Insert(List<TrafficFineDescription> descriptions)
        {
            // An empty batch is skipped, so the insert call never receives zero documents; a null
            // list throws here.
            if (descriptions.Count > 0)
                MongoInsert(descriptions);
        }

        public List<TrafficFineDescription> GetAll()
        {
            return MongoList(mongoFilter.Empty).OrderBy(x => x.Code).ToList();
        }
    }
}
