/*
 * Stores and queries user plan documents in a MongoDB collection through the filter, update,
 * insert, list and count helpers inherited from MongoBaseNew. Add creates a plan as ACTIVE, and
 * later changes are field-level Set updates matched by plan id, by a list of plan ids, or by
 * device id. Each update method also writes the updater id and name. Update, UpdateStatus and
 * UpdateReadjustPorcent read the plan with Get before writing, as a separate call, so they need
 * the plan to exist. String ids go through ObjectId.Parse, which throws on malformed input.
 * Sorting, grouping and picking the latest plan happen in memory after MongoList returns.
 */
using _torveRen.Common.Data.User;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.User;
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.User
{
    public class UserPlanProxy : MongoBaseNew<UserPlan>, IUserPlan
    {
        public UserPlanProxy() : base(true, true, true, true, false)
        {
        }

        /// <summary>
        /// Builds the document in memory with LastCheck equal to startIn and CreationTime taken
        /// from DateTimeUtil.UtcNow. startIn is stored as given, whereas Renew and the LastCheck
        /// updates pass dates through DateTimeUtil.ToUtc. A null or empty referencedPlanId is
        /// stored as null; the other three ids must parse.
        /// </summary>
        public UserPlan Add(string creatorId, string userId, string deviceId, DateTime startIn, int value, int validity, UserPlanContract contract,
            string referencedPlanId = null, EnumUserPlanType type = EnumUserPlanType.TELEMETRY)
        {
            var document = new UserPlan
            {
                ID_Creator = ObjectId.Parse(creatorId),
                ID_User = ObjectId.Parse(userId),
                ID_Device = ObjectId.Parse(deviceId),
                Type = type,
                StartedIn = startIn,
                LastCheck = startIn,
                CreationTime = DateTimeUtil.UtcNow,
                Status = EnumPlanStatus.ACTIVE,
                Value = value,
                Contract = contract,
                Validity = validity,
                ReferencedPlanId = string.IsNullOrEmpty(referencedPlanId) ? null : ObjectId.Parse(referencedPlanId)
            };

            // Every ObjectId.Parse runs while the initializer is built, so a malformed id throws
            // before anything is inserted.
            MongoInsert(document);

            return document;
        }

        /// <summary>
        /// When the device changes, the plan's previous device id is appended to LastDevicesId
        /// before the new one is written. For example, moving a plan from device A to B adds A to
        /// the history. Passing the current device adds nothing. A missing planId leaves plan null,
        /// and the comparison below then throws.
        /// </summary>
        public void Update(string planId, string deviceId, string updaterId, string updaterName, DateTime startIn, DateTime lastCheck, int value)
        {
            var plan = Get(planId);
            if (plan.ID_Device.ToString() != deviceId)
            {
                // The history list is created only when absent, so a plan's first device change
                // stores a one-element list.
                plan.LastDevicesId ??= new();
                plan.LastDevicesId.Add(plan.ID_Device.ToString());
            }

            // LastDevicesId is always written back, unchanged when the device did not change.
            // StartedIn and LastCheck are overwritten with the caller's values, without UTC
            // conversion.
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(planId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastDevicesId, plan.LastDevicesId),
                    mongoUpdate.Set(x => x.ID_Device, ObjectId.Parse(deviceId)),
                    mongoUpdate.Set(x => x.Value, value),
                    mongoUpdate.Set(x => x.StartedIn, startIn),
                    mongoUpdate.Set(x => x.LastCheck, lastCheck),
                    mongoUpdate.Set(x => x.UpdateUserId, updaterId),
                    mongoUpdate.Set(x => x.UpdateUserName, updaterName)));
        }

        /// <summary>
        /// Writes without reading first and flags the plan with IsRenew. That flag moves it
        /// permanently from GetAllInserted to GetAllRenewed. Status and LastCheck are left as they
        /// are, so renewing a cancelled plan does not reactivate it.
        /// </summary>
        public void Renew(string planId, string updaterId, string updaterName, DateTime startIn, int value, int validity, UserPlanContract contract)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(planId)),
                mongoUpdate
                    .Set(x => x.Value, value)
                    .Set(x => x.StartedIn, DateTimeUtil.ToUtc(startIn))
                    .Set(x => x.IsRenew, true)
                    .Set(x => x.Validity, validity)
                    .Set(x => x.Contract, contract)
                    .Set(x => x.UpdateUserId, updaterId)
                    .Set(x => x.UpdateUserName, updaterName));
        }

        public void UpdateStatus(string planId, string updaterId, string updaterName, EnumPlanStatus status)
        {
            // The plan is read first so that CancelledIn can be written unchanged for statuses
            // other than CANCELLED; a missing planId makes this throw on a null plan.
            var plan = Get(planId);
            // Reactivating a cancelled plan keeps its old CancelledIn. Cancelling it again
            // overwrites CancelledIn with the new time.
            if (status == EnumPlanStatus.CANCELLED)
                plan.CancelledIn = DateTimeUtil.UtcNow;

            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(planId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.UpdateUserId, updaterId),
                    mongoUpdate.Set(x => x.UpdateUserName, updaterName),
                    mongoUpdate.Set(x => x.Status, status),
                    mongoUpdate.Set(x => x.CancelledIn, plan.CancelledIn)));
        }

        /// <summary>
        /// Changes only the owning user. The device, status and dates stay, so the plan appears in
        /// the new user's queries from then on.
        /// </summary>
        public void Move(string planId, string updaterId, string updaterName, string newUserId)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(planId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.UpdateUserId, updaterId),
                    mongoUpdate.Set(x => x.UpdateUserName, updaterName),
                    mongoUpdate.Set(x => x.ID_User, ObjectId.Parse(newUserId))));
        }

        /// <summary>
        /// A batch update over the listed plan ids. An empty list gives an $in with no values,
        /// which matches no document.
        /// </summary>
        public void UpdateLastCheck(List<string> plansId, string updaterId, string updaterName, DateTime date)
        {
            MongoUpdate(
                mongoFilter.In(x => x.ID, plansId.Select(ObjectId.Parse)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.UpdateUserId, updaterId),
                    mongoUpdate.Set(x => x.UpdateUserName, updaterName),
                    mongoUpdate.Set(x => x.LastCheck, DateTimeUtil.ToUtc(date))));
        }

        /// <summary>
        /// Both Value and ValueNfe are set to the same pair of numbers on every listed plan, with
        /// no read of their previous values.
        /// </summary>
        public void UpdateValue(List<string> plansId, string updaterId, string updaterName, int newValue, int newValueNfe)
        {
            MongoUpdate(
                mongoFilter.In(x => x.ID, plansId.Select(ObjectId.Parse)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.UpdateUserId, updaterId),
                    mongoUpdate.Set(x => x.UpdateUserName, updaterName),
                    mongoUpdate.Set(x => x.Value, newValue),
                    mongoUpdate.Set(x => x.ValueNfe, newValueNfe)));
        }

        /// <summary>
        /// Matches on device only, so plans of any status and type on those devices get the new
        /// LastCheck.
        /// </summary>
        public void UpdateLastCheckByDevices(List<string> devicesId, string updaterId, string updaterName, DateTime date)
        {
            MongoUpdate(
                mongoFilter.In(x => x.ID_Device, devicesId.Select(ObjectId.Parse)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.UpdateUserId, updaterId),
                    mongoUpdate.Set(x => x.UpdateUserName, updaterName),
                    mongoUpdate.Set(x => x.LastCheck, DateTimeUtil.ToUtc(date))));
        }

        /// <summary>
        /// Update, UpdateStatus and UpdateReadjustPorcent use this result without a null check.
        /// </summary>
        public UserPlan Get(string planId)
        {
            return MongoFirstOrDefault(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(planId)));
        }

        /// <summary>
        /// Loads every matching ACTIVE plan and keeps the newest by CreationTime. For example, with
        /// active plans created on day 1 and day 5, the day-5 plan is returned. The result is null
        /// when none match.
        /// </summary>
        public UserPlan GetByDevice(string deviceId, EnumUserPlanType? type = null)
        {
            var filters = new List<FilterDefinition<UserPlan>>
            {
                mongoFilter.Eq(x => x.ID_Device, ObjectId.Parse(deviceId)),
                mongoFilter.Eq(x => x.Status, EnumPlanStatus.ACTIVE)
            };

            // A null type leaves plans of every type eligible.
            if (type != null)
                filters.Add(mongoFilter.Eq(x => x.Type, type));

            return MongoList(mongoFilter.And(filters))
                .OrderByDescending(x => x.CreationTime)
                .ToList()
                .FirstOrDefault();
        }

        /// <summary>
        /// No status filter, so the most recently created plan can be a cancelled one.
        /// </summary>
        public UserPlan GetLastByDevice(string deviceId)
        {
            return MongoList(
                    mongoFilter.Eq(x => x.ID_Device, ObjectId.Parse(deviceId)))
                .OrderByDescending(x => x.CreationTime)
                .ToList()
                .FirstOrDefault();
        }

        /// <summary>
        /// Returns every active plan, not one per device; a device with two active plans
        /// contributes both.
        /// </summary>
        public List<UserPlan> GetByDevice(List<string> devicesId)
        {
            return MongoList(
                mongoFilter.And(
                    mongoFilter.In(x => x.ID_Device, devicesId.Select(ObjectId.Parse)),
                    mongoFilter.Eq(x => x.Status, EnumPlanStatus.ACTIVE)));
        }

        /// <summary>
        /// True when at least one ACTIVE plan of that type is on the device.
        /// </summary>
        public bool HasPlan(string deviceId, EnumUserPlanType type)
        {
            return GetByDevice(deviceId, type) != null;
        }

        /// <summary>
        /// Ascending order, so this is the oldest active plan of the user.
        /// </summary>
        public UserPlan GetFirstActive(string userId)
        {
            return MongoList(
                    mongoFilter.And(
                        mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                        mongoFilter.Eq(x => x.Status, EnumPlanStatus.ACTIVE)))
                .OrderBy(x => x.CreationTime)
                .ToList()
                .FirstOrDefault();
        }

        /// <summary>
        /// Ne on IsRenew also matches documents where IsRenew is false or missing, which covers
        /// plans created by Add. Both interval bounds on StartedIn are inclusive.
        /// </summary>
        public List<UserPlan> GetAllInserted(Interval interval)
        {
            return MongoList(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.Status, EnumPlanStatus.ACTIVE),
                    mongoFilter.Ne(x => x.IsRenew, true),
                    mongoFilter.Gte(x => x.StartedIn, interval.Start),
                    mongoFilter.Lte(x => x.StartedIn, interval.End)));
        }

        /// <summary>
        /// Also lists readjusted plans, because UpdateReadjustPorcent sets IsRenew and resets
        /// StartedIn to the current time.
        /// </summary>
        public List<UserPlan> GetAllRenewed(Interval interval)
        {
            return MongoList(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.Status, EnumPlanStatus.ACTIVE),
                    mongoFilter.Eq(x => x.IsRenew, true),
                    mongoFilter.Gte(x => x.StartedIn, interval.Start),
                    mongoFilter.Lte(x => x.StartedIn, interval.End)));
        }

        public List<UserPlan> GetAllCancelled(Interval interval)
        {
            // Only plans currently CANCELLED are counted; a plan cancelled in the interval and
            // later reactivated is not listed.
            return MongoList(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.Status, EnumPlanStatus.CANCELLED),
                    mongoFilter.Gte(x => x.CancelledIn, interval.Start),
                    mongoFilter.Lte(x => x.CancelledIn, interval.End)));
        }

        /// <summary>
        /// Results come back oldest first by CreationTime.
        /// </summary>
        public List<UserPlan> GetAll(EnumPlanStatus status)
        {
            return MongoList(
                mongoFilter.Eq(x => x.Status, status))
                .OrderBy(x => x.CreationTime)
                .ToList();
        }

        /// <summary>
        /// Counts on the server; no documents are loaded.
        /// </summary>
        public long GetAllCount(EnumPlanStatus status)
        {
            return MongoCount(
                mongoFilter.Eq(x => x.Status, status));
        }

        /// <summary>
        /// A null status returns the user's plans of every status, in no particular order.
        /// </summary>
        public List<UserPlan> GetAll(string userId, EnumPlanStatus? status)
        {
            var filters = new List<FilterDefinition<UserPlan>>
            {
                mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId))
            };

            if (status != null)
            {
                filters.Add(mongoFilter.Eq(x => x.Status, status.Value));
            }

            return MongoList(mongoFilter.And(filters));
        }

        /// <summary>
        /// A null or empty list returns an empty list without querying. Duplicate ids are
        /// collapsed, so ["a","a","b"] becomes two $in values.
        /// </summary>
        public List<UserPlan> NewGetAllByUserIds(List<string> userIds, EnumPlanStatus? status)
        {
            if (userIds == null || userIds.Count == 0)
                return new List<UserPlan>();

            var filter = mongoFilter.In(x => x.ID_User, userIds.Select(ObjectId.Parse).Distinct());

            if (status != null)
                filter = mongoFilter.And(filter, mongoFilter.Eq(x => x.Status, status.Value));

            return MongoList(filter);
        }

        /// <summary>
        /// Same filter as GetAll(userId, ACTIVE). No date, LastCheck or Value condition narrows the
        /// result.
        /// </summary>
        public List<UserPlan> GetAllToBePaid(string userId)
        {
            return MongoList(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                    mongoFilter.Eq(x => x.Status, EnumPlanStatus.ACTIVE)));
        }

        /// <summary>
        /// The user filter names the field as the string "ID_User", so it depends on the stored
        /// element name rather than on the property expression used elsewhere.
        /// </summary>
        public List<UserPlanTotalData> GetTotal(List<string> usersId)
        {
            var filters = new List<FilterDefinition<UserPlan>>
            {
                mongoFilter.Eq(x => x.Status, EnumPlanStatus.ACTIVE),
                mongoFilter.In("ID_User", usersId.Select(ObjectId.Parse))
            };

            // Grouping runs in memory on the active plans. A user with two TELEMETRY plans worth 100
            // and 250 yields one row with SumOfPlans 350 and NumberOfPlans 2; users with no active
            // plans yield no row at all.
            return MongoList(mongoFilter.And(filters))
                .ToList()
                .GroupBy(x => new { x.ID_User, x.Type })
                .Select(g => new UserPlanTotalData
                {
                    UserId = g.Key.ID_User,
                    Type = g.Key.Type,
                    SumOfPlans = g.Sum(x => x.Value),
                    NumberOfPlans = g.Count()
                })
                .ToList();
        }

        /// <summary>
        /// Scales the stored Value by the percentage. For example, Value 1000 with 5.5 gives 1000 ×
        /// 1.055 = 1055. A percentage of -100 gives 0. The percentage itself is stored, StartedIn
        /// is reset to now, and IsRenew is set.
        /// </summary>
        public void UpdateReadjustPorcent(string planId, string updaterId, string updaterName, double adjustmentPercentage)
        {
            var plan = Get(planId);
            var porcentValue = 1 + (adjustmentPercentage / 100);

            // The cast truncates toward zero: 999 with 10 percent is 1098.9, stored as 1098.
            var valueCalculated = (int)(plan.Value * (porcentValue));

            var updates = new List<UpdateDefinition<UserPlan>>
                {
                    mongoUpdate.Set(x => x.UpdateUserId, updaterId),
                    mongoUpdate.Set(x => x.UpdateUserName, updaterName),
                    mongoUpdate.Set(x => x.AdjustmentPercentage, adjustmentPercentage),
                    mongoUpdate.Set(x => x.StartedIn, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.Value, valueCalculated),
                    mongoUpdate.Set(x => x.IsRenew, true),
                };

            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(planId)),
                mongoUpdate.Combine(updates)
            );
        }

        /// <summary>
        /// Binds the _id element of a result document to ID_User and reads its value element as a
        /// string.
        /// </summary>
        public class MapReducePlan
        {
            [BsonElement("_id")]
            public ObjectId ID_User { get; set; }

            [BsonElement("value")]
            public string Values { get; set; }
        }

        /// <summary>
        /// Moves every plan on the old device, of any status, to the new device. Unlike Update, it
        /// does not record the old device in LastDevicesId.
        /// </summary>
        internal void AssignPlan(string newDeviceId, string updaterId, string updaterName, string oldDeviceId)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID_Device, ObjectId.Parse(oldDeviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.UpdateUserId, updaterId),
                    mongoUpdate.Set(x => x.UpdateUserName, updaterName),
                    mongoUpdate.Set(x => x.ID_Device, ObjectId.Parse(newDeviceId))));
        }

        /// <summary>
        /// Maps a document whose _id is a date and whose value is a nested document, for example
        /// {_id: date, value: {value: 3}}.
        /// </summary>
        public class PlanMapReduceChart
        {
            [BsonElement("_id")]
            public DateTime Date { get; set; }
            [BsonElement("value")]
            public PlanMapReduceChartValue Value { get; set; }
        }

        /// <summary>
        /// Holds the int stored under the nested value element.
        /// </summary>
        public class PlanMapReduceChartValue
        {
            [BsonElement("value")]
            public int Value { get; set; }
        }

        internal void CreateIndexes()
        {
        }

    }
}
