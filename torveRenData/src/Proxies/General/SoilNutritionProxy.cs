/*
 * Stores soil nutrition records per user, each linking an area, an optional image, a crop,
 * polygons and a description. Records are created with Insert, edited with Update, read per user
 * or by id, and removed by id. Every method parses its string ids into ObjectIds first, so a
 * malformed id throws FormatException before the database is touched. CreateIndexes adds the
 * UserId index that backs the per-user listing.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Collections.Generic;

namespace _torveRen.Data.Proxies.General
{
    public class SoilNutritionProxy : MongoBaseNew<SoilNutrition>, ISoilNutrition
    {
        #region Constructor
        public SoilNutritionProxy() : base(true, false, true, true, false)
        {
            doUseTempCollection48Hr = true;
        }
        #endregion

        #region Methods
        public SoilNutrition Insert(string userId, string areaId, string areaName, string imageId, EnumSoilNutritionType nutritionType, SoilNutritionCrop crop, List<SoilNutritionPolygon> polygons, string description)
        {
            // ImageId is optional: null or empty leaves it null, while any other value must be a
            // valid ObjectId.
            var item = new SoilNutrition()
            {
                UserId = ObjectId.Parse(userId),
                AreaId = ObjectId.Parse(areaId),
                AreaName = areaName,
                ImageId = (!string.IsNullOrEmpty(imageId) ? ObjectId.Parse(imageId) : null),
                NutritionType = nutritionType,
                Crop = crop,
                Polygons = polygons,
                Description = description,
                CreationTime = DateTimeUtil.UtcNow
            };

            MongoInsert(item);

            return item;
        }

        public void Update(string soilNutritionId, string areaId, string areaName, string imageId, SoilNutritionCrop crop, string description)
        {
            // NutritionType, Polygons and UserId are not part of this update, so they keep the
            // values written at insert.
            var update = mongoUpdate.Combine
            (
                mongoUpdate.Set(x => x.AreaId, ObjectId.Parse(areaId)),
                mongoUpdate.Set(x => x.AreaName, areaName),
                mongoUpdate.Set(x => x.ImageId, (!string.IsNullOrEmpty(imageId) ? ObjectId.Parse(imageId) : null)),
                mongoUpdate.Set(x => x.Crop, crop),
                mongoUpdate.Set(x => x.Description, description)
            );

            // The filter matches on the document id; when no document matches, nothing is
            // modified.
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(soilNutritionId)), update);
        }
        public void Delete(string soilNutritionId)
        {
            // A null id is ignored, but an empty string still reaches ObjectId.Parse and throws.
            if (soilNutritionId != null)
                MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(soilNutritionId)));
        }

        public List<SoilNutrition> GetAll(string userId)
        {
            return MongoList(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));
        }

        public SoilNutrition GetSoilNutrition(string soilNutritionId)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(soilNutritionId)));
        }
        #endregion

        #region Private Methods
        internal void CreateIndexes()
        {
            // The ascending UserId index matches the filter used by GetAll.
            MongoIndex(mongoIndexKeys.Ascending(x => x.UserId));
        }
        #endregion
    }
}
