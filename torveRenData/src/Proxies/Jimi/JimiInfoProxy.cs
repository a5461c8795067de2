/*
 * Keeps bookkeeping Ids for the Jimi data: the last position and the last alarm insertion Ids.
 * Unlike the Jimi history proxies, it uses the parameterless base constructor and never calls
 * UseJimiDatabase.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Jimi;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Jimi
{
    public class JimiInfoProxy : MongoBaseNew<JimiInfo>, IJimiInfo
    {
        /// <summary>
        /// Get reads the first document that matches an empty filter.
        /// </summary>
        public JimiInfo Get() =>
            MongoFirstOrDefault(mongoFilter.Empty);

        public void Insert(JimiInfo jimiInfo)
        {
            MongoInsert(jimiInfo);
        }

        public void UpdateLastPositionInsertionId(ObjectId lastPositionInsertionId)
        {
            // The filter is empty, so the update is not narrowed by any field.
            MongoUpdate(mongoFilter.Empty, mongoUpdate.Set(x => x.PositionInsertionId, lastPositionInsertionId));
        }

        public void UpdateLastAlarmInsertionId(ObjectId lastAlarmInsertionId)
        {
            MongoUpdate(mongoFilter.Empty, mongoUpdate.Set(x => x.AlarmInsertionId, lastAlarmInsertionId));
        }
    }
}
