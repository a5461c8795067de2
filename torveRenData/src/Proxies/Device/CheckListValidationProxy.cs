/*
 * Stores checklist validation records in MongoDB and reads them back by user, device, driver or
 * checklist, building each query from typed filter definitions passed to the base class helpers.
 * Deletion is soft: Delete and DeleteBulk only set the Deleted status, a UTC deletion time and the
 * acting user, so removed records stay in the collection and appear in any read that does not
 * filter on status. The two methods that return CheckListValidationData copy each record into that
 * type, sort the results in memory by the timestamp inside the ObjectId, and drop records that
 * have no items.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.Device
{
    public class CheckListValidationProxy : MongoBaseNew<CheckListValidation>, ICheckListValidation
    {
        public CheckListValidationProxy() : base(true, true, true, true) { }

        public CheckListValidation Add(CheckListValidation checkListValidation)
        {
            MongoInsert(checkListValidation);
            return checkListValidation;
        }

        /// <summary>
        /// Swaps the whole stored document matched by Id for the given object, so any field not set
        /// on it is lost rather than merged from the stored copy.
        /// </summary>
        public void Update(string id, CheckListValidation checkListValidation)
        {
            MongoReplace(mongoFilter.Eq(x => x.Id, id), checkListValidation);
        }

        /// <summary>
        /// Null user arguments are written as null and overwrite any previous UpdateUserID and
        /// UpdateUserName on the record.
        /// </summary>
        public void Delete(string id, string updateUserID = null, string updateUserName = null)
        {
            MongoUpdate(mongoFilter.Eq(x => x.Id, id),
              mongoUpdate.Combine(
                mongoUpdate.Set(x => x.Status, EnumStatusCheckList.Deleted),
                mongoUpdate.Set(x => x.DeletedDate, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
              )
            );
        }

        /// <summary>
        /// Same soft delete as Delete, with the filter widened to every Id in the list; an empty
        /// list matches nothing.
        /// </summary>
        public void DeleteBulk(List<string> ids, string updateUserID = null, string updateUserName = null)
        {
            MongoUpdate(mongoFilter.In(x => x.Id, ids),
              mongoUpdate.Combine(
                mongoUpdate.Set(x => x.Status, EnumStatusCheckList.Deleted),
                mongoUpdate.Set(x => x.DeletedDate, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
              )
            );
        }

        public CheckListValidation Get(string id)
        {
            var checkListValidation = MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, id));
            return checkListValidation;
        }

        /// <summary>
        /// All filters are combined with AND, and only the user condition is required. A null or
        /// empty device or driver list, or a null interval, leaves that field unrestricted. Both
        /// interval bounds are inclusive. With no status given, soft-deleted records are returned
        /// as well.
        /// </summary>
        public List<CheckListValidationData> GetAll(string userId, EnumStatusCheckList? status, List<string> devicesId, List<string> driversId, Interval interval, Interval intervalFinish, bool onlyItemsWithProblem)
        {
            var filters = new List<FilterDefinition<CheckListValidation>>();
            filters.Add(mongoFilter.Eq(x => x.UserId, userId));

            if (status.HasValue)
            {
                filters.Add(mongoFilter.Eq(x => x.Status, status));
            }

            if (interval != null)
            {
                filters.Add(mongoFilter.Gte(x => x.CreationTime, interval.Start));
                filters.Add(mongoFilter.Lte(x => x.CreationTime, interval.End));
            }

            if (intervalFinish != null)
            {
                filters.Add(mongoFilter.Gte(x => x.EndDate, intervalFinish.Start));
                filters.Add(mongoFilter.Lte(x => x.EndDate, intervalFinish.End));
            }

            if (devicesId != null && devicesId.Any())
            {
                filters.Add(mongoFilter.In(x => x.DeviceId, devicesId));
            }

            if (driversId != null && driversId.Any())
            {
                filters.Add(mongoFilter.In(x => x.DriverId, driversId));
            }

            // Sorting happens after the fetch, by the creation time encoded in each ObjectId Id,
            // so an Id that is not a valid ObjectId string throws here. When onlyItemsWithProblem
            // is set, an item is kept only if HasProblem is true or Observation is non-empty, and
            // the final Where then drops records left with no items: a checklist with 3 items,
            // none flagged and none with an observation, ends with 0 items and is omitted.
            var checkLists = MongoList(mongoFilter.And(filters)).OrderBy(u => ObjectId.Parse(u.Id).CreationTime).Select(x => new CheckListValidationData
            {
                Id = x.Id,
                DriverId = x.DriverId,
                CreationTime = x.CreationTime,
                Items = onlyItemsWithProblem && x.Items != null ? x.Items.Where(i => i.HasProblem || !string.IsNullOrEmpty(i.Observation)).ToList() : x.Items,
                DeviceId = x.DeviceId,
                Status = x.Status,
                CheckListId = x.CheckListId,
                UserId = x.UserId,
                RejectionObservation = x.RejectionObservation,
                RejectionDate = x.RejectionDate,
                DeadlineDate = x.DeadlineDate,
                EndDate = x.EndDate,
                ReviewDate = x.ReviewDate,
                PhotoIsRequired = x.PhotoIsRequired,
                OdometerIsRequired = x.OdometerIsRequired,
                CanHaveMultiChecklist = x.CanHaveMultiChecklist,
                BoolDeletedOldChecklist = x.BoolDeletedOldChecklist,
                BoolAutomaticCompletion = x.BoolAutomaticCompletion,
                BoolAutomaticOdometer = x.BoolAutomaticOdometer,
                AlertForAutomaticOdometer = x.AlertForAutomaticOdometer,
                Odometer = x.Odometer
            }).Where(x => x.Items != null && x.Items.Count > 0);

            return checkLists.ToList();
        }

        /// <summary>
        /// Unlike GetAll, the non-empty Items check runs in the query through SizeGt, and items are
        /// returned unfiltered; the in-memory Where repeats the same check.
        /// </summary>
        public List<CheckListValidationData> GetAllByStatus(string userId, EnumStatusCheckList status)
        {
            var filters = new List<FilterDefinition<CheckListValidation>>();
            filters.Add(mongoFilter.Eq(x => x.UserId, userId));
            filters.Add(mongoFilter.Eq(x => x.Status, status));
            filters.Add(mongoFilter.SizeGt(x => x.Items, 0));

            var checkLists = MongoList(mongoFilter.And(filters)).OrderBy(u => ObjectId.Parse(u.Id).CreationTime).Select(x => new CheckListValidationData
            {
                Id = x.Id,
                DriverId = x.DriverId,
                CreationTime = x.CreationTime,
                Items = x.Items,
                DeviceId = x.DeviceId,
                Status = x.Status,
                CheckListId = x.CheckListId,
                UserId = x.UserId,
                RejectionObservation = x.RejectionObservation,
                RejectionDate = x.RejectionDate,
                DeadlineDate = x.DeadlineDate,
                EndDate = x.EndDate,
                ReviewDate = x.ReviewDate,
                PhotoIsRequired = x.PhotoIsRequired,
                OdometerIsRequired = x.OdometerIsRequired,
                CanHaveMultiChecklist = x.CanHaveMultiChecklist,
                BoolAutomaticCompletion = x.BoolAutomaticCompletion,
                BoolDeletedOldChecklist = x.BoolDeletedOldChecklist,
                BoolAutomaticOdometer = x.BoolAutomaticOdometer,
                AlertForAutomaticOdometer = x.AlertForAutomaticOdometer,
                Odometer = x.Odometer
            }).Where(x => x.Items != null && x.Items.Count > 0);

            return checkLists.ToList();
        }

        /// <summary>
        /// True when at least one record for this device, driver and checklist has a ReviewDate at
        /// or after the given date. Status is not checked, so soft-deleted records also count.
        /// </summary>
        public bool HasChecklistById(string deviceId, string checkListId, string driverId, DateTime date)
        {
            var filters = new List<FilterDefinition<CheckListValidation>>();

            filters.Add(mongoFilter.Eq(x => x.DeviceId, deviceId));
            filters.Add(mongoFilter.Eq(x => x.DriverId, driverId));
            filters.Add(mongoFilter.Eq(x => x.CheckListId, checkListId));
            filters.Add(mongoFilter.Gte(x => x.ReviewDate, date));

            long count = MongoCount(mongoFilter.And(filters));

            return (count > 0);
        }

        /// <summary>
        /// Uses the same three conditions as GetAllByStatus but counts on the server instead of
        /// loading the documents.
        /// </summary>
        public long GetTotalByStatus(string userId, EnumStatusCheckList status)
        {
            var filters = new List<FilterDefinition<CheckListValidation>>();

            filters.Add(mongoFilter.Eq(x => x.UserId, userId));
            filters.Add(mongoFilter.Eq(x => x.Status, status));
            filters.Add(mongoFilter.SizeGt(x => x.Items, 0));

            long count = MongoCount(mongoFilter.And(filters));

            return count;
        }

        /// <summary>
        /// The empty filter returns every record in the collection, including deleted ones, with no
        /// ordering applied.
        /// </summary>
        public List<CheckListValidation> GetAll()
        {
            return MongoList(mongoFilter.Empty).ToList();
        }

        public List<CheckListValidation> GetAllByChecklistId(string checklistId)
        {
            return MongoList(mongoFilter.And(
                mongoFilter.Eq(x => x.CheckListId, checklistId)));
        }

        /// <summary>
        /// Limited to one device, this returns only records with status Opened or Rejected and
        /// skips those with no items.
        /// </summary>
        public List<CheckListValidation> GetAllOpened(string deviceId)
        {
            return MongoList(mongoFilter.And(
                mongoFilter.Eq(x => x.DeviceId, deviceId),
                mongoFilter.Or(
                    mongoFilter.Eq(x => x.Status, EnumStatusCheckList.Opened),
                    mongoFilter.Eq(x => x.Status, EnumStatusCheckList.Rejected)),
                mongoFilter.SizeGt(x => x.Items, 0)));
        }


    }
}
