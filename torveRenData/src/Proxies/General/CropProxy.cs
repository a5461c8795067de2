/*
 * Persists crops, each owned by a user and holding a list of areas, through the shared Mongo base
 * class. Insert and AddArea stamp the current UTC time before writing. Update rewrites the listed
 * fields of the crop matched by Id. Reads and deletes address one crop by id, or all crops of one
 * user.
 */
using _torveRen.Data.Interfaces.General;
using System.Collections.Generic;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using MongoDB.Bson;

namespace _torveRen.Data.Proxies.General
{
    public class CropProxy : MongoBaseNew<Crop>, ICrop
    {
        public CropProxy() : base(true, true, true, true, false)
        {
        }

        public void Insert(Crop crop)
        {
            // Insert always overwrites CreationTime, so a value set by the caller is replaced.
            // Update, by contrast, writes back whatever CreationTime the caller passes.
            crop.CreationTime = DateTimeUtil.UtcNow;
            MongoInsert(crop);
        }

        public void Update(Crop crop)
        {
            // Areas is replaced here as a whole list, while AddArea appends a single element.
            var update = mongoUpdate.Combine(
                mongoUpdate.Set(x => x.Id               , crop.Id               ), 
                mongoUpdate.Set(x => x.UserId           , crop.UserId           ), 
                mongoUpdate.Set(x => x.Culture          , crop.Culture          ),
                mongoUpdate.Set(x => x.StartDate        , crop.StartDate        ),
                mongoUpdate.Set(x => x.EndDate          , crop.EndDate          ),
                mongoUpdate.Set(x => x.Areas            , crop.Areas            ),
                mongoUpdate.Set(x => x.CreationTime     , crop.CreationTime     ));

            MongoUpdate(filter: mongoFilter.Eq(x => x.Id, crop.Id), update: update);
        }

        public void AddArea(string cropId, CropArea area)
        {
            Crop crop = Get(cropId);
            if (crop.Areas == null)
                crop.Areas = new List<CropArea>();
            
            area.CreationTime = DateTimeUtil.UtcNow;
            crop.Areas.Add(area);

            // AddToSet adds the area to the stored Areas array only if an identical element is not
            // already there. The fresh CreationTime stamped above makes two otherwise equal areas
            // differ.
            MongoUpdate(filter: mongoFilter.Eq(x => x.Id, ObjectId.Parse(cropId)), 
                                update: mongoUpdate.AddToSet(x => x.Areas, area));
        }

        public void Delete(string id)
        {
            if (id != null)
                MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }

        public List<Crop> GetAll(string userId)
        {
            // Returns every crop whose UserId equals the ObjectId parsed from userId, so userId
            // must be a valid ObjectId string.
            return MongoList(filter: mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));
        }

        public Crop Get(string id)
        {
            return MongoFirstOrDefault(filter: mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }

    }
}
