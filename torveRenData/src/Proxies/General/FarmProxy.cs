/*
 * Stores and reads Farm documents through the Mongo base class, using typed filter and update
 * builders. Insert stamps the creation time before writing. Update overwrites a fixed set of
 * fields on the document whose Id matches the farm's. Delete, Get and GetAll turn string ids into
 * ObjectIds with ObjectId.Parse, which throws on a malformed id; only Delete guards against a null
 * id.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.General;
using _torveRen.Resources;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Collections.Generic;
using System.Web;
using static MongoDB.Driver.WriteConcern;

namespace _torveRen.Data.Proxies.General
{
    public class FarmProxy : MongoBaseNew<Farm>, IFarm
    {
        public FarmProxy() : base(true, true, true, true, false)
        {
        }

        public void Insert(Farm farm)
        {
            // The creation time is set here, and Update never writes it, so it keeps its first
            // value.
            farm.CreationTime = DateTimeUtil.UtcNow;

            base.MongoInsert(farm, null);
        }

        public void Update(Farm farm)
        {
            // Only these six fields are written, so fields such as UserId and CreationTime keep
            // their stored values.
            var update = mongoUpdate.Combine(
                mongoUpdate.Set(x => x.Id, farm.Id),
                mongoUpdate.Set(x => x.Name, farm.Name),
                mongoUpdate.Set(x => x.IsActive, farm.IsActive),
                mongoUpdate.Set(x => x.Location, farm.Location),
                mongoUpdate.Set(x => x.Points, farm.Points),
                mongoUpdate.Set(x => x.Size, farm.Size));

            MongoUpdate(mongoFilter.Eq(x => x.Id, farm.Id), update);
        }

        public void Delete(string id)
        {
            if (id != null)
            {
                MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
            }
        }

        public List<Farm> GetAll(string userId)
        {            

            return MongoList(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));
        }

        public Farm Get(string id)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }
    }
}
