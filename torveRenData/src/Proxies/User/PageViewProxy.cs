/*
 * Records page views as MongoDB documents and answers per-user questions about them: earliest and
 * latest visits, raw views in a time window, and daily visit counts and time totals. PageViewProxy
 * builds filters, sorts and aggregation stages with the base class's mongoFilter and mongoSort
 * helpers and runs them through its MongoInsert, MongoList, MongoFirstOrDefault and MongoAggregate
 * methods. Group results are rendered to JSON and deserialized into the small key and activity
 * classes below. Those classes only bind because their element and property names match the
 * grouping keys built in the queries.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Driver;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.User;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Helpers;

namespace _torveRen.Data.Proxies.User
{
    public class PageViewProxy : MongoBaseNew<PageView>, IPageView
    {
        /// <summary>
        /// The five flags go unchanged to MongoBaseNew, which decides what they configure.
        /// </summary>
        public PageViewProxy() : base(true, true, true, true, false)
        {
        }

        /// <summary>
        /// A null or empty userId or simulationUserId is stored as null. Any other value must be a
        /// valid ObjectId string, or ObjectId.Parse throws before anything is inserted.
        /// </summary>
        public void Add(
            string userId,
            string userEmail,
            long code,
            string ip,
            string area,
            string controller,
            string action,
            DateTime start,
            DateTime end,
            int elapsedTime,
            string userAgent,
            string branchId,
            string branchName,
            string context = null,
            string simulationUserId = null)
        {
            PageView old = new PageView
            {
                ID_User = string.IsNullOrEmpty(userId) ? null : new ObjectId?(ObjectId.Parse(userId)),
                SimulationUserId = string.IsNullOrEmpty(simulationUserId) ? null : new ObjectId?(ObjectId.Parse(simulationUserId)),
                Email = userEmail,
                UserAgent = userAgent,
                Ip = ip,
                Area = area,
                Action = action,
                Controller = controller,
                StartTime = start,
                Code = code,
                EndTime = end,
                ElapsedTime = elapsedTime,
                Context = context,
                BranchId = branchId,
                BranchName = branchName
            };

            MongoInsert(old);
        }

        /// <summary>
        /// Only non-simulated views count, because SimulationUserId must be absent from the
        /// document. Unlike GetLastAccess, no sort is passed, so the base method decides which
        /// match comes back.
        /// </summary>
        public PageView GetFirstAccess(string userId)
        {
            return MongoFirstOrDefault(mongoFilter.And(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                mongoFilter.Exists(x => x.SimulationUserId, false)));
        }

        /// <summary>
        /// Sorting by ID descending with skip 0 and limit 1 returns the single non-simulated view
        /// with the highest ID. It returns null if the user has none.
        /// </summary>
        public PageView GetLastAccess(string userId)
        {
            return
                MongoList(mongoFilter.And(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                    mongoFilter.Exists(x => x.SimulationUserId, false)),
                    mongoSort.Descending(x => x.ID), 0, 1, false).FirstOrDefault();
        }

        public Dictionary<string, (DateTime? FirstAccess, DateTime? LastAccess)> NewGetFirstAndLastAccess(
            IEnumerable<string> userIds)
        {
            // Ids that are not valid ObjectIds are dropped silently rather than throwing, and
            // duplicates are removed so each user is queried once.
            List<ObjectId> usersObjectId = (userIds ?? Enumerable.Empty<string>())
                .Where(id => ObjectId.TryParse(id, out _))
                .Select(ObjectId.Parse)
                .Distinct()
                .ToList();

            // No usable id means no query at all, so callers get an empty dictionary rather than
            // an error.
            if (usersObjectId.Count == 0)
                return new Dictionary<string, (DateTime?, DateTime?)>();

            FilterDefinition<PageView> filter = mongoFilter.And(
                mongoFilter.In("ID_User", usersObjectId),
                mongoFilter.Exists(x => x.SimulationUserId, false));

            // $first and $last take StartTime from the first and last documents of each user
            // group. They depend on the ascending sort by ID_User then ID applied before the group
            // stage.
            BsonDocument group = new BsonDocument
            {
                { "_id", "$ID_User" },
                { "firstAccess", new BsonDocument("$first", "$StartTime") },
                { "lastAccess", new BsonDocument("$last", "$StartTime") }
            };

            // For a user whose views have IDs 1, 5 and 9, the sort makes firstAccess the StartTime
            // of ID 1 and lastAccess the StartTime of ID 9.
            List<BsonDocument> grouped = MongoAggregate(filter)
                .Sort(mongoSort.Ascending(x => x.ID_User).Ascending(x => x.ID))
                .Group(group)
                .ToList();

            // Users with no matching view have no entry. Keys come from ObjectId.ToString, so look
            // them up in that form rather than by the raw input string.
            return grouped.ToDictionary(
                document => document["_id"].AsObjectId.ToString(),
                document => (
                    PageViewAccessHelper.NewGetAccessTime(document.GetValue("firstAccess", BsonNull.Value)),
                    PageViewAccessHelper.NewGetAccessTime(document.GetValue("lastAccess", BsonNull.Value))
                )
            );
        }

        /// <summary>
        /// Both interval bounds are inclusive. Simulated views are included here, and an invalid id
        /// makes ObjectId.Parse throw.
        /// </summary>
        public List<PageView> GetAll(List<string> usersId, Interval interval)
        {
            List<FilterDefinition<PageView>> filters = new List<FilterDefinition<PageView>>
            {
                mongoFilter.In("ID_User", usersId.Select(ObjectId.Parse)),
                mongoFilter.Gte(x => x.StartTime, interval.Start),
                mongoFilter.Lte(x => x.StartTime, interval.End)
            };

            return MongoList(mongoFilter.And(filters)).ToList();
        }

        public List<PageViewActivityData> GetActivity(string userId, Interval interval)
        {
            // The group key is the calendar day of StartTime. "total" counts views and "time" sums
            // ElapsedTime, so three views with ElapsedTime 100, 250 and 50 on one day give total 3
            // and time 400.
            BsonDocument group = new BsonDocument
            {
                { "_id", new BsonDocument
                    {
                        { "Year", new BsonDocument{{ "$year", "$StartTime" }}},
                        { "Month", new BsonDocument{{"$month", "$StartTime"}}},
                        { "Day", new BsonDocument{{"$dayOfMonth", "$StartTime"}}}
                    }
                },
                {"total", new BsonDocument { { "$sum", 1 } } },
                {"time", new BsonDocument { { "$sum", "$ElapsedTime" } } }
            };

            // The grouped documents are turned into JSON and read back, so property names in
            // PageViewActivity and KeyData must match "_id", "total", "time", "Year", "Month" and
            // "Day".
            IEnumerable<PageViewActivity> result = BsonSerializer.Deserialize<List<PageViewActivity>>(MongoAggregate(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.ID_User,
                        ObjectId.Parse(userId)),
                    mongoFilter.Gte(x => x.StartTime, interval.Start),
                    mongoFilter.Lte(x => x.StartTime, interval.End)
                ))
                .Group(group)
                .ToList()
                .ToJson());

            // Each day becomes midnight with Kind set to Utc, and the list is sorted by day
            // because the group stage returns no set order.
            return result.Select(x => new PageViewActivityData
            {
                DateTime = DateTime.SpecifyKind(
                    new DateTime(x.Key.Year, x.Key.Month, x.Key.Day),
                    DateTimeKind.Utc),
                Total = x.Total,
                Time = x.Time
            })
                .OrderBy(x => x.DateTime)
                .ToList();
        }

        public List<PageViewUserActivity> GetActivity(List<string> usersId, Interval interval)
        {
            // Adding UserId, BranchId and BranchName to the key yields one row per user, day and
            // branch combination. A user seen under two branches on one day gets two rows.
            BsonDocument group = new BsonDocument
            {
                {
                    "_id", new BsonDocument
                    {
                        {"UserId", "$ID_User"},
                        {"Year", new BsonDocument{{ "$year", "$StartTime" }}},
                        {"Month", new BsonDocument{{"$month", "$StartTime"}}},
                        {"Day", new BsonDocument{{"$dayOfMonth", "$StartTime"}}},
                        {"BranchId", "$BranchId"},
                        {"BranchName", "$BranchName"}
                    }
                },
                {"total", new BsonDocument { { "$sum", 1 } } },
                {"time", new BsonDocument { { "$sum", "$ElapsedTime" } } }
            };

            List<PageViewUserActivity> result = BsonSerializer.Deserialize<List<PageViewUserActivity>>(MongoAggregate(
                mongoFilter.And(
                    mongoFilter.In("ID_User",
                        usersId.Select(ObjectId.Parse)),
                    mongoFilter.Gte(x => x.StartTime, interval.Start),
                    mongoFilter.Lte(x => x.StartTime, interval.End)
                ))
                .Group(group)
                .ToList()
                .ToJson());

            // Rows are returned in the group stage's order, and UserName is left unset for the
            // caller.
            return result;
        }

        public List<PageViewActivityData> GetActivityIncludingSubUsers(List<string> usersId, Interval interval)
        {
            // There is no "time" accumulator here, so every result's Time stays 0. Simulated views
            // are excluded, unlike in the other GetActivity overloads.
            BsonDocument group = new BsonDocument
            {
                {
                    "_id", new BsonDocument
                    {
                        {"Year", new BsonDocument{{ "$year", "$StartTime" }}},
                        {"Month", new BsonDocument{{"$month", "$StartTime"}}},
                        {"Day", new BsonDocument{{"$dayOfMonth", "$StartTime"}}},
                    }
                },
                {"total", new BsonDocument { { "$sum", 1 } } }
            };

            IEnumerable<PageViewActivity> result = BsonSerializer.Deserialize<List<PageViewActivity>>(MongoAggregate(
                    mongoFilter.And(
                        mongoFilter.In("ID_User",
                            usersId.Select(ObjectId.Parse)),
                        mongoFilter.Exists(x => x.SimulationUserId, false),
                        mongoFilter.Gte(x => x.StartTime, interval.Start),
                        mongoFilter.Lte(x => x.StartTime, interval.End)
                    ))
                .Group(group)
                .ToList()
                .ToJson());

            return result.Select(x => new PageViewActivityData
                {
                    DateTime = DateTime.SpecifyKind(
                        new DateTime(x.Key.Year, x.Key.Month, x.Key.Day),
                        DateTimeKind.Utc),
                    Total = x.Total,
                    Time = x.Time
                })
                .OrderBy(x => x.DateTime)
                .ToList();
        }
    }

    /// <summary>
    /// One day of activity: the day at midnight UTC, the view count and the summed elapsed time.
    /// </summary>
    public class PageViewActivityData
    {
        public DateTime DateTime { get; set; }
        public int Total { get; set; }
        public long Time { get; set; }
    }

    /// <summary>
    /// Binds one document produced by the day-level group stages. Its "_id" subdocument becomes
    /// Key.
    /// </summary>
    public class PageViewActivity
    {
        [BsonElement("_id"), BsonIgnoreIfNull()]
        public KeyData Key { get; set; }

        [BsonElement("total"), BsonIgnoreIfNull()]
        public int Total { get; set; }

        [BsonElement("time"), BsonIgnoreIfNull()]
        public long Time { get; set; }
    }

    /// <summary>
    /// Property names must equal the "_id" subfield names in the group stages for deserialization
    /// to fill them.
    /// </summary>
    public class KeyData
    {
        public int Year { get; set; }

        public int Month { get; set; }

        public int Day { get; set; }
    }

    /// <summary>
    /// Binds one user-day-branch group row. UserName is not read from the database.
    /// </summary>
    public class PageViewUserActivity
    {
        [BsonElement("_id"), BsonIgnoreIfNull()]
        public KeyUserData Key { get; set; }

        [BsonElement("total"), BsonIgnoreIfNull()]
        public int Total { get; set; }

        [BsonElement("time"), BsonIgnoreIfNull()]
        public long Time { get; set; }

        [BsonIgnore]
        public string UserName { get; set; }
    }

    /// <summary>
    /// Mirrors the "_id" subdocument built in the multi-user GetActivity, one property per key
    /// field.
    /// </summary>
    public class KeyUserData
    {
        [BsonIgnoreIfNull()] public ObjectId UserId { get; set; }

        public int Year { get; set; }

        public int Month { get; set; }

        public int Day { get; set; }

        public string BranchName { get; set; }

        public string BranchId { get; set; }

        /// <summary>
        /// Built from the key parts with no Kind set, unlike the Utc dates produced in GetActivity.
        /// </summary>
        [BsonIgnore]
        public DateTime Date
        {
            get { return new DateTime(Year, Month, Day); }
        }
    }

    /// <summary>
    /// Maps elements named groupName, groupId and groupListData onto shorter property names.
    /// </summary>
    public class PageViewGroupedActivity
    {
        [BsonElement("groupName")] public string Name { get; set; }

        [BsonElement("groupId")] public string Id { get; set; }

        [BsonElement("groupListData")] public List<KeyGroupData> ListData { get; set; }
    }

    /// <summary>
    /// With no BsonElement attributes, any Bson binding relies on these property names matching the
    /// element names exactly.
    /// </summary>
    public class KeyGroupData
    {
        public DateTime GroupDate { get; set; }

        public int Total { get; set; }

        public long Time { get; set; }

        public int Year { get; set; }

        public int Month { get; set; }

        public int Day { get; set; }
    }
}
