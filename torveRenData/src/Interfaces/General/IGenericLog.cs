/*
 * Declares retrieval of raw BsonDocument log entries by key; the field argument is optional and
 * defaults to null.
 */
using MongoDB.Bson;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface IGenericLog
    {
        List<BsonDocument> GetAllByKey(string id, string field = null);
    }
}
