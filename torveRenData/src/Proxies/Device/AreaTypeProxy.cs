/*
 * Keeps per-user area type records in MongoDB with an IsDeleted flag. The per-user getters and
 * GetByName skip documents whose IsDeleted is true, using a not-equal test that also matches
 * documents lacking the field. Add relies on GetByName to keep names unique per user among
 * non-deleted types. Each update method writes one combined set of fields that includes who made
 * the change.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Collections.Generic;

namespace _torveRen.Data.Proxies.Device
{
    public class AreaTypeProxy : MongoBaseNew<AreaType>, IAreaType
    {
        public IAsyncCursor<ChangeStreamDocument<AreaType>> Watch(ChangeStreamOptions? options = null)
            => MongoWatch(mongoChangeFilterFilter.Empty, options);

        /// <summary>
        /// First looks for a non-deleted type with the same owner and exact name and returns it
        /// unchanged. For example, calling Add twice with the name "Fence" yields one document, and
        /// the second call's color, information and segment are ignored.
        /// </summary>
        public AreaType Add(string userId, string creatorId, string name, string updateUserId, string updateUserName, string color, string additionalInformation, EnumAreaTypeSegment enumAreaType)
        {
            Asserter.Check(name, 1, 500);

            var doc = GetByName(userId, name);

            if (doc != null)
                return doc;

            doc = new AreaType
            {
                UserId = ObjectId.Parse(userId),
                CreatorId = ObjectId.Parse(creatorId),
                Name = name,
                Color = color,
                AdditionalInformation = additionalInformation,
                AreaTypeSegment = enumAreaType,
                UpdateUserId = updateUserId,
                UpdateUserName = updateUserName
            };

            MongoInsert(doc);

            return doc;
        }

        /// <summary>
        /// Overwrites the whole status list and the position in a single update. Top and Left
        /// default to 0, so a call that passes only the list and the user fields also moves the
        /// type to position 0,0.
        /// </summary>
        public void UpdateListStatus(string areaTypeId, List<AreaStatusTypeInOut> areaStatusTypeInOut, string updateUserId, string updateUserName, int top = 0, int left = 0)
            => MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(areaTypeId)),
                           mongoUpdate.Combine(mongoUpdate.Set(x => x.AreaStatusTypeInOut, areaStatusTypeInOut),
                                               mongoUpdate.Set(x => x.Top, top),
                                               mongoUpdate.Set(x => x.Left, left),
                                               mongoUpdate.Set(x => x.UpdateUserId, updateUserId),
                                               mongoUpdate.Set(x => x.UpdateUserName, updateUserName)));

        /// <summary>
        /// Unlike Add, no name check or duplicate-name lookup runs here; the fields are written as
        /// given.
        /// </summary>
        public void Update(string areatypeId, string name, string color, string additionalInformation, string updateUserId, string updateUserName, EnumAreaTypeSegment enumAreaType)
            => MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(areatypeId)),
                           mongoUpdate.Combine(mongoUpdate.Set(x => x.Name, name),
                                               mongoUpdate.Set(x => x.Color, color),
                                               mongoUpdate.Set(x => x.AdditionalInformation, additionalInformation),
                                               mongoUpdate.Set(x => x.AreaTypeSegment, enumAreaType),
                                               mongoUpdate.Set(x => x.UpdateUserId, updateUserId),
                                               mongoUpdate.Set(x => x.UpdateUserName, updateUserName)));

        /// <summary>
        /// Sorted by Name ascending in the query, with types flagged deleted left out.
        /// </summary>
        public List<AreaType> GetAll(string userId)
            => MongoList(mongoFilter.And(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
                         mongoFilter.Ne(x => x.IsDeleted, true)),
                         mongoSort.Ascending(x => x.Name));

        /// <summary>
        /// Unlike the per-user overload, this returns every document, including those with
        /// IsDeleted true, in no set order.
        /// </summary>
        public List<AreaType> GetAll() => MongoList(mongoFilter.Empty);

        /// <summary>
        /// A type flagged deleted matches nothing here, the same as an unknown id.
        /// </summary>
        public AreaType Get(string areaTypeId) => MongoFirstOrDefault(mongoFilter.And(mongoFilter.Eq(x => x.Id, ObjectId.Parse(areaTypeId)),
                                                                          mongoFilter.Ne(x => x.IsDeleted, true)));

        public AreaType GetByName(string userId, string name) => MongoFirstOrDefault(mongoFilter.And(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
                                                                                          mongoFilter.Eq(x => x.Name, name),
                                                                                          mongoFilter.Ne(x => x.IsDeleted, true)));

        public void Delete(string areaTypeId, string updateUserId, string updateUserName)
        {
            MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(areaTypeId)));
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(areaTypeId)), mongoUpdate.Combine(mongoUpdate.Set(x => x.IsDeleted, true), mongoUpdate.Set(x => x.UpdateUserId, updateUserId),
                        mongoUpdate.Set(x => x.UpdateUserName, updateUserName)));
        }
    }
}
