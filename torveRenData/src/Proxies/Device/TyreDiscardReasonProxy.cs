/*
 * Manages discard reasons that belong to a user. Add builds the whole document locally, generating
 * the ObjectId and stamping the UTC creation time, then inserts it. Update renames a reason by id
 * and then calls Get, so the caller receives the document as read after the write. GetAll, Get and
 * Delete select by owner or by id.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Collections.Generic;

namespace _torveRen.Data.Proxies.Device
{
    public class TyreDiscardReasonProxy : MongoBaseNew<TyreDiscardReason>, ITyreDiscardReason
    {
        public TyreDiscardReasonProxy() : base(true, true, true, true, false)
        {
        }

        #region Public Method(s)
        /// <summary>
        /// userId must be a valid 24-character hex ObjectId string; ObjectId.Parse throws
        /// otherwise, before the insert is attempted.
        /// </summary>
        public TyreDiscardReason Add(string userId, string name)
        {
            TyreDiscardReason result = new TyreDiscardReason
            {
                Id = ObjectId.GenerateNewId(),
                UserId = ObjectId.Parse(userId),
                Name = name,
                CreationTime = DateTimeUtil.UtcNow
            };

            MongoInsert(result);

            return result;
        }

        public TyreDiscardReason Update(string id, string name)
        {
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                        mongoUpdate.Set(x => x.Name, name));

            return Get(id);
        }

        public List<TyreDiscardReason> GetAll(string userId)
        {
            return MongoList(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)), null);
        }

        public TyreDiscardReason Get(string id)
        {
            return MongoSingle(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)), false);
        }

        public void Delete(string id)
        {
            MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }
        #endregion
    }
}
