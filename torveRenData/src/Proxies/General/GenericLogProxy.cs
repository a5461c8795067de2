using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;
using MongoDB.Driver;
using MongoDB.Bson;
using MongoDB.Driver.Core.Operations;
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Driver.Linq;

namespace _torveRen.Data.Proxies.General
{
    public class GenericLogProxy : MongoBaseNew<BsonDocument>, IGenericLog
    {
        private readonly IMongoDatabase database;

        public GenericLogProxy() : base(true, true, true, true, false)
        {
            // OBTAIN THE DATABASE FROM THE MONGOCONNECTION KLAS WITH SESSION
            database = MongoConnectionNew.Instance.sessionHandle.Client.GetDatabase(MongoConnectionNew.Instance.mongoManager.Database);

            // MONGODB COMMAND COMPONENT
            database = database.WithReadPreference(ReadPreference.PrimaryPreferred);
            // Reads return only majority-committed log entries. PrimaryPreferred falls back to a
            // secondary when the primary is unavailable.
            database = database.WithReadConcern(ReadConcern.Majority);
            database = database.WithWriteConcern(WriteConcern.Unacknowledged);
        }

        /// <summary>
        /// id is matched against documentKey._id of each log entry. A null or empty field returns
        /// every entry for the record. Otherwise only entries whose updateDescription.UpdatedFields
        /// contains that field are returned, so inserts and deletes without that path are excluded.
        /// </summary>
        public List<BsonDocument> GetAllByKey(string id, string field = null)
        {
            /// GET THE GENERIC LOG COLLECTION
            IMongoCollection<BsonDocument> collection = database.GetCollection<BsonDocument>("GenericLog");

            /// QUERY PROJECTIONS
            /// SPECIFY THE CRITERIONS TO BE IGNORED FROM THE QUERY
            var projection = Builders<BsonDocument>.Projection.Exclude("_id");

            /// BY DEFAULT SET NO. OF RECORDS TO RETURN
            int limit = 200;

            /// FILTER BEING SUPPLIED BY THE RECORD IDS
            List<FilterDefinition<BsonDocument>> criteria = new() { mongoFilter.Eq<ObjectId>("documentKey._id", ObjectId.Parse(id)) };
            if (!String.IsNullOrEmpty(field))
            {
                /// CHECK FOR THE RECORD WITH THE SPECIFIED FIELD KEY
                criteria.Add(mongoFilter.Exists("updateDescription.UpdatedFields." + field, true));
            }


            /// FETCH ALL THE LOGS TO BE DISPLAYED BY IMPLEMENTING CRITERIA AND PROJECTIONS
            return collection.Find(Builders<BsonDocument>.Filter.And(criteria)).Project(projection).Sort(Builders<BsonDocument>.Sort.Descending("_id")).Limit(limit).ToList();
        }
    }
}
