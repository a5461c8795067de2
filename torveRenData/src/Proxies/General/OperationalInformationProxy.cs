/*
 * Keeps monthly cost and revenue records in MongoDB through typed filter and update builders. Add
 * and Update both convert the supplied information date to UTC before storing it, so stored dates
 * are UTC. GetAll returns the records newest first, optionally limited to an inclusive date
 * interval.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.General;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.General
{
    public class OperationalInformationProxy : MongoBaseNew<OperationalInformation>, IOperationalInformation
    {
        public OperationalInformationProxy() : base(true, true, true, true, false)
        {
        }

        public void Add(string creatorId, DateTime informationDate, int monthlyCost, int monthlyRevenue, string updateUserId, string updateUserName)
        {
            var operationalInformation = new OperationalInformation()
            {
                Id = ObjectId.GenerateNewId(),
                MonthlyCost = monthlyCost,
                MonthlyRevenue = monthlyRevenue,
                InformationDate = informationDate.ToUtc(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME),
                CreatorId = ObjectId.Parse(creatorId),
                UpdateUserID = updateUserId,
                UpdateUserName = updateUserName
            };

            // Add converts informationDate from Brasilia time to UTC, the same as Update.
            MongoInsert(operationalInformation, (InsertOneOptions)null);
        }

        public void Update(string id, DateTime informationDate, int monthlyCost, int monthlyRevenue, string updateUserId, string updateUserName)
        {
            // Five Set operations are combined into one update so all fields change in a single
            // call; Id and CreatorId keep the values written by Add.
            var update = new List<UpdateDefinition<OperationalInformation>>
            {
                mongoUpdate.Set(x => x.InformationDate, informationDate.ToUtc(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME)),
                mongoUpdate.Set(x => x.MonthlyCost, monthlyCost),
                mongoUpdate.Set(x => x.MonthlyRevenue, monthlyRevenue),
                mongoUpdate.Set(x => x.UpdateUserID, updateUserId),
                mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
            };

            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)), mongoUpdate.Combine(update), null);
        }

        public void Delete(string id)
        {
            MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }

        public OperationalInformation Get(string id)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }
        public List<OperationalInformation> GetAll(Interval interval)
        {
            var filters = new List<FilterDefinition<OperationalInformation>>();
            // With a null interval the filter list stays empty, and an And over no filters matches
            // every document, so all records come back.
            if (interval != null)
            {
                // Both bounds are inclusive, and interval.Start and End are compared as given,
                // with no time zone conversion, against the stored UTC dates.
                filters.Add(mongoFilter.And(mongoFilter.Gte(x => x.InformationDate, interval.Start),
                                            mongoFilter.Lte(x => x.InformationDate, interval.End)));
            }
            // The newest-first order is applied to the list after the records are fetched.
            return MongoList(mongoFilter.And(filters)).OrderByDescending(x => x.InformationDate).ToList();
        }
    }
}
