/*
 * Keeps one record per token and device pair that points at the device's latest GPS entry. Update
 * upserts that record and stamps the current UTC time. GetAll lists the records for a token, and
 * CreateIndexes makes the pair unique.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;
using System.Collections.Generic;

namespace _torveRen.Data.Proxies.General
{
    public class ApiLastPositionProxy : MongoBaseNew<ApiLastPosition>, IApiLastPosition
    {
        public void Update(string token, string deviceId, string deviceGpsId)
        {
            // ObjectId.Parse throws on a malformed string before any write. With IsUpsert a
            // missing pair is inserted, and the Set of Token and DeviceId writes both keys into
            // the new document.
            MongoUpdate(mongoFilter.And(mongoFilter.Eq(x => x.Token, ObjectId.Parse(token)), mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId))),
                mongoUpdate.Combine(mongoUpdate.Set(x => x.Token, ObjectId.Parse(token)),
                    mongoUpdate.Set(x => x.DeviceId, ObjectId.Parse(deviceId)),
                    mongoUpdate.Set(x => x.DeviceGpsId, ObjectId.Parse(deviceGpsId)),
                    mongoUpdate.Set(x => x.UpdateTime, DateTimeUtil.UtcNow)), new UpdateOptions() { IsUpsert = true });
        }

        public List<ApiLastPosition> GetAll(string token)
        {
            return MongoList(mongoFilter.Eq(x => x.Token, ObjectId.Parse(token)));
        }

        public void CreateIndexes()
        {
            // The unique compound index rejects a second document for the same token and device,
            // so each pair keeps a single record.
            MongoIndex(mongoIndexKeys.Ascending(x => x.Token).Ascending(x => x.DeviceId), new CreateIndexOptions { Unique = true, Background = true });
        }
    }
}
