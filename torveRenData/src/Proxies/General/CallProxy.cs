/*
 * Stores and lists phone call records per user: Add builds a Call from its arguments, inserts it
 * and returns it, and GetAll returns one page of a user's calls, newest start time first.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.General;
using MongoDB.Bson;

namespace _torveRen.Data.Proxies.General
{

    public class CallProxy : MongoBase<Call, MongoSecondary>, ICall
    {

        public Call Add(string userId, bool isEntry, string line, string number, DateTime startTime, DateTime endTime)
        {
            var item = new Call()
            {
                ID_User = new ObjectId(userId),
                Line = line,
                Number = number,
                StartTime = startTime,
                EndTime = endTime,
                IsEntry = isEntry,
            };

            MongoAdd(item);
            return item;
        }

        public List<Call> GetAll(string userId, Paging paging)
        {
            // userId must parse as an ObjectId, and paging picks which slice of the list sorted by
            // StartTime comes back.
            return MongoSelect(x => x.ID_User == new ObjectId(userId), paging, new Sorting<Call>(x => x.StartTime, EnumSortOrder.DESC)).ToList();
        }

        #region Create Index

        internal void CreateIndexes() { }

        #endregion

    }
}
