/*
 * Stores and queries expense documents in MongoDB through the MongoBaseNew helpers, and keeps each
 * expense's stored links to its neighbouring expenses current. Add and the full Update normalise
 * input: optional ids become ObjectId.Empty, receipt numbers are lowercased and a zero quantity
 * becomes 1. When apportionment or repetition is asked for, ProrateExpense writes dated copies
 * sharing an AssignmentId and records a reprocess entry for each copy through
 * ExpenseProrateReprocessProxy. After Add (unless imported), the full Update, both single-expense
 * deletes and UpdateOdometer, CheckPreviousNext walks outward from the changed expense, asks
 * GetPreviousNext for the neighbours an aggregation finds for the same device and type, and saves
 * them with UpdatePreviousNext. The Exists overloads and Get variants serve duplicate checks and
 * lookups by receipt, provider, category and date.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.User;
using _torveRen.Data.Proxies.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace _torveRen.Data.Proxies.User
{
    /// <summary>
    /// Wraps the expense collection; the mongoFilter, mongoUpdate and mongoSort builders and the
    /// Mongo* calls used throughout come from the MongoBaseNew&lt;Expense&gt; base. The multi-step
    /// methods such as Add, Update, Delete and LinkExpenses issue their writes as separate calls in
    /// the order shown.
    /// </summary>
    public class ExpenseProxy : MongoBaseNew<Expense>, IExpense
    {
        Dictionary<string, PreviousNextExpenseData> _cache = new Dictionary<string, PreviousNextExpenseData>();

        /// <summary>
        /// Used only by ProrateExpense, to record one reprocess entry per generated copy.
        /// </summary>
        ExpenseProrateReprocessProxy expenseProrateReprocessProxy = new ExpenseProrateReprocessProxy();

        public ExpenseProxy() : base(true, false, true, true, false)
        {

        }

        /// <summary>
        /// Writes the given expenses as they are, with none of the normalisation, prorating or
        /// neighbour linking that Add performs; an empty list makes no insert call, while a null
        /// list throws on Count.
        /// </summary>
        public void InsertBulk(List<Expense> expenses)
        {
            if (expenses.Count > 0)
            {
                MongoInsert(expenses);
            }
        }

        /// <summary>
        /// Single-document counterpart of InsertBulk; the expense is stored unchanged and
        /// CheckPreviousNext is not run.
        /// </summary>
        public void Insert(Expense expense)
        {
            MongoInsert(expense);
        }

        /// <summary>
        /// Builds and stores a new expense, optionally with prorated or repeated copies, and
        /// returns the in-memory object carrying its generated Id. userId, creatorId, deviceId and
        /// typeId are parsed without a guard, so they must be valid ObjectId strings. Pass
        /// fromImport true to skip the neighbour recomputation.
        /// </summary>
        public Expense Add(string userId, string creatorId, string deviceId, string deviceName, string deviceGroupId, string deviceGroupName, uint deviceShortId, string typeId, EnumExpenseType type, EnumExpenseCategory categoryType, string category, string subCategory, string providerId, string providerName, string receiptNumber, int value, int? expectedAverageConsumption, int? apportionment, int? repeatForMonth, int? repeatValue, int? costPerLiter, int quantity, int odometer, int hourmeter, string description, DateTime dateOfExpense, string driverId, string driverName, string branchId, string userProductId, List<string> attachments = null, int? importedOdometer = null, string deviceCostCenter = null, string driverCostCenter = null, TrafficFine trafficFine = null, Claim claim = null, bool fromImport = false, bool IsInconsistentFuelExpense = false, PreviousNextExpense previous = null,
            double? latitude = null, double? longitude = null, EnumPartnerIntegration? partner = null, bool isUnderAnalysis = false)

        {
            // Empty group, provider and branch ids become ObjectId.Empty, and so does a driver id
            // of two characters or fewer. Receipt numbers are lowercased so the Exists, Get and
            // Delete lookups, which also lowercase, find them. A quantity of 0 is stored as 1 and
            // the date passes through ToUtc.
            Expense expense = new Expense()
            {
                Id = ObjectId.GenerateNewId(),
                UserId = ObjectId.Parse(userId),

                DeviceId = ObjectId.Parse(deviceId),
                DeviceShortId = deviceShortId,
                DeviceName = deviceName,

                DeviceGroupId = !string.IsNullOrEmpty(deviceGroupId) ? ObjectId.Parse(deviceGroupId) : ObjectId.Empty,
                DeviceGroupName = deviceGroupName,

                TypeId = ObjectId.Parse(typeId),

                ProviderId = !string.IsNullOrEmpty(providerId) ? ObjectId.Parse(providerId) : ObjectId.Empty,
                ProviderName = providerName,

                DriverId = (!string.IsNullOrEmpty(driverId) && driverId.Length > 2) ? ObjectId.Parse(driverId) : ObjectId.Empty,
                DriverName = driverName,

                BranchId = !string.IsNullOrEmpty(branchId) ? ObjectId.Parse(branchId) : ObjectId.Empty,

                DateOfExpense = dateOfExpense.ToUtc(),
                Odometer = odometer,
                Hourmeter = hourmeter,
                Quantity = quantity != 0 ? quantity : 1,
                ReceiptNumber = receiptNumber?.ToLower(),
                Value = value,
                ExpectedAverageConsumption = expectedAverageConsumption,
                CostPerLiter = costPerLiter,
                Description = description,
                CreationTime = DateTimeUtil.UtcNow,
                Category = category,
                SubCategory = subCategory,
                CreatorId = ObjectId.Parse(creatorId),
                Type = type,
                CategoryType = categoryType,
                ImportedOdometer = importedOdometer,
                Attachments = attachments,
                DeviceCostCenter = deviceCostCenter,
                DriverCostCenter = driverCostCenter,
                IsInconsistentFuelExpense = IsInconsistentFuelExpense,
                Previous = previous,
                Latitude = latitude,
                Longitude = longitude,
                UserProductId = userProductId,
                Partner = partner,
                IsUnderAnalysis = isUnderAnalysis,
            };
            // A traffic-fine expense must carry its TrafficFine details; the exception is thrown
            // before anything is written.
            if (categoryType == EnumExpenseCategory.TRAFFIC_FINE)
            {
                if (trafficFine == null)
                {
                    throw new Exception("TrafficFine object can not be null.");
                }
                expense.TrafficFine = trafficFine;
            }
            // The claim is stored as given, without a null check, and only for the CLAIM category.
            if (categoryType == EnumExpenseCategory.CLAIM)
            {
                expense.Claim = claim;
            }
            // Apportionment splits the value across repeatValue records with integer division:
            // 1000 over 3 stores 333 on each and drops the remainder 1. repeatValue must then be
            // non-null and non-zero, or .Value or the division throws. The original keeps
            // ProratedMonths = apportionment, and ProrateExpense adds repeatValue - 1 copies
            // spaced apportionment days apart.
            if (apportionment != null && apportionment != 0)
            {
                var proratedValue = expense.Value / repeatValue.Value;
                expense.Value = proratedValue;
                expense.ProratedMonths = apportionment;
                expense.RepeatValue = repeatValue;
                // Groups this expense with its copies; ProrateExpense puts it on the expense
                // before cloning, and Delete removes the group by it.
                var assignmentId = ObjectId.GenerateNewId();
                ProrateExpense(expense, apportionment.Value, 0, repeatValue.Value, assignmentId);
            }
            // Repetition copies the full value rather than splitting it: repeatForMonth 30 and
            // repeatValue 2 add copies dated 30 and 60 days after the original, three records in
            // all. If apportionment also ran, this call replaces the expense's AssignmentId, so
            // the original is grouped with these copies.
            if (repeatForMonth != null && repeatForMonth != 0 && repeatValue != null && repeatValue != 0)
            {
                var assignmentId = ObjectId.GenerateNewId();
                expense.RepeatForMonth = repeatForMonth;
                expense.RepeatValue = repeatValue;
                ProrateExpense(expense, repeatForMonth.Value, 1, repeatValue.Value, assignmentId);
            }
            // The original is written after ProrateExpense has inserted its copies, so it is saved
            // with the AssignmentId, ProratedMonths and RepeatValue set above.
            MongoInsert(expense);

            // CheckPreviousNext reads the new expense back from the collection, so it has to run
            // after the insert.
            if (!fromImport)
                CheckPreviousNext(deviceId, typeId, new HashSet<string> { expense.Id.ToString() }, new HashSet<string>());

            return expense;
        }

        /// <summary>
        /// Replaces every editable field of an existing expense in one combined update and then
        /// re-chains its neighbours. Creator, user, import and under-analysis fields, and
        /// AssignmentId unless prorating runs, are left as stored because they are not in the $set
        /// list.
        /// </summary>
        public void Update(string expenseId, string deviceId, string deviceName, string deviceGroupId, string deviceGroupName, uint deviceShortId, string typeId, EnumExpenseType type, EnumExpenseCategory categoryType, string category, string subCategory, string providerId, string providerName, string receiptNumber, int value, int? expectedAverageConsumption, int? apportionment, int? repeatForMonth, int? repeatValue, int? costPerLiter, int quantity, int odometer, int hourmeter, string description, DateTime dateOfExpense, string driverId, string driverName, string branchId, string userProductId, double? latitude = null, double? longitude = null, List<string> attachments = null, string deviceCostCenter = null, string driverCostCenter = null, TrafficFine trafficFine = null, Claim claim = null)
        {
            // Same integer split as in Add, applied before the value is written; repeatValue must
            // be non-null and non-zero when apportionment is set.
            var flagApportionmentAssign = apportionment != null && apportionment != 0;
            if (flagApportionmentAssign)
            {
                value = value / repeatValue.Value;
            }

            // Optional ids, the receipt number and a zero quantity are normalised exactly as in
            // Add, so edited and new expenses compare alike in the Exists checks. RepeatValue is
            // written even when neither prorating nor repetition applies.
            List<UpdateDefinition<Expense>> listUpdate = new List<UpdateDefinition<Expense>>{
                mongoUpdate.Set(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoUpdate.Set(x=> x.DeviceName, deviceName),
                mongoUpdate.Set(x=> x.DeviceShortId, deviceShortId),

                mongoUpdate.Set(x=> x.DeviceGroupId, !string.IsNullOrEmpty(deviceGroupId) ? ObjectId.Parse(deviceGroupId) : ObjectId.Empty),
                mongoUpdate.Set(x=> x.DeviceGroupName, deviceGroupName),

                mongoUpdate.Set(x=> x.TypeId, ObjectId.Parse(typeId)),
                mongoUpdate.Set(x=> x.Type, type),
                mongoUpdate.Set(x=> x.CategoryType, categoryType),
                mongoUpdate.Set(x=> x.Category, category),
                mongoUpdate.Set(x=> x.SubCategory, subCategory),

                mongoUpdate.Set(x => x.ProviderId, !string.IsNullOrEmpty(providerId) ? ObjectId.Parse(providerId) : ObjectId.Empty),
                mongoUpdate.Set(x=> x.ProviderName, providerName),

                mongoUpdate.Set(x=> x.ReceiptNumber, receiptNumber?.ToLower()),
                mongoUpdate.Set(x=> x.Value, value),
                mongoUpdate.Set(x=> x.ExpectedAverageConsumption, expectedAverageConsumption),
                mongoUpdate.Set(x=> x.CostPerLiter, costPerLiter),
                mongoUpdate.Set(x=> x.Quantity, quantity != 0 ? quantity : 1),
                mongoUpdate.Set(x=> x.Odometer, odometer),
                mongoUpdate.Set(x=> x.Hourmeter, hourmeter),
                mongoUpdate.Set(x=> x.Description, description),
                mongoUpdate.Set(x=> x.DateOfExpense, dateOfExpense.ToUtc()),
                mongoUpdate.Set(x=> x.DriverId, (!string.IsNullOrEmpty(driverId) && driverId.Length > 2) ? ObjectId.Parse(driverId) : ObjectId.Empty),
                mongoUpdate.Set(x=> x.DriverName, driverName),
                mongoUpdate.Set(x=> x.BranchId, !string.IsNullOrEmpty(branchId) ? ObjectId.Parse(branchId) : ObjectId.Empty),
                mongoUpdate.Set(x=> x.Attachments, attachments),
                mongoUpdate.Set(x=> x.DeviceCostCenter, deviceCostCenter),
                mongoUpdate.Set(x=> x.DriverCostCenter, driverCostCenter),
                mongoUpdate.Set(x=> x.RepeatValue, repeatValue),
                mongoUpdate.Set(x=> x.UserProductId, userProductId),
                mongoUpdate.Set(x=> x.Latitude, latitude),
                mongoUpdate.Set(x=> x.Longitude, longitude),

            };
            // Category-specific details are set when the category needs them and unset otherwise,
            // so moving an expense away from TRAFFIC_FINE or CLAIM removes the old sub-document; a
            // missing TrafficFine throws before any update runs.
            if (categoryType == EnumExpenseCategory.TRAFFIC_FINE)
            {
                if (trafficFine == null)
                {
                    throw new Exception("TrafficFine object can not be null.");
                }
                listUpdate.Add(mongoUpdate.Set(x => x.TrafficFine, trafficFine));
            }
            else
            {
                listUpdate.Add(mongoUpdate.Unset(x => x.TrafficFine));
            }
            // Unlike Add, a CLAIM expense must come with a Claim object here.
            if (categoryType == EnumExpenseCategory.CLAIM)
            {
                if (claim == null)
                {
                    throw new Exception("Claim object can not be null.");
                }
                listUpdate.Add(mongoUpdate.Set(x => x.Claim, claim));
            }
            else
            {
                listUpdate.Add(mongoUpdate.Unset(x => x.Claim));
            }
            // The neighbour check that follows reads the stored document, so this update has to be
            // written first.
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(expenseId)), mongoUpdate.Combine(listUpdate));

            CheckPreviousNext(deviceId, typeId, new HashSet<string> { expenseId }, new HashSet<string>());
            // The expense is read back so the copies take the values just written, including the
            // divided value. ProrateExpense only sets AssignmentId on that in-memory object, which
            // is why the follow-up update saves AssignmentId and ProratedMonths on the original.
            if (flagApportionmentAssign)
            {
                var assignmentId = ObjectId.GenerateNewId();
                ProrateExpense(Get(expenseId), apportionment.Value, 0, repeatValue.Value, assignmentId);
                MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(expenseId)), mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.AssignmentId, assignmentId),
                    mongoUpdate.Set(x => x.ProratedMonths, apportionment)
                ));
            }
            // Same pattern for repetition with a fresh group id; when both blocks run, the
            // original ends up with assignmentId2.
            if (repeatForMonth != null && repeatForMonth != 0 && repeatValue != null && repeatValue != 0)
            {
                var assignmentId2 = ObjectId.GenerateNewId();
                ProrateExpense(Get(expenseId), repeatForMonth.Value, 1, repeatValue.Value, assignmentId2);
                MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(expenseId)), mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.AssignmentId, assignmentId2),
                    mongoUpdate.Set(x => x.RepeatForMonth, repeatForMonth)
                ));
            }
        }

        /// <summary>
        /// Reclassifies an expense only: type id, type, category type, category and subcategory.
        /// TrafficFine and Claim are neither set nor removed, and neighbours are not re-chained.
        /// </summary>
        public void Update(string expenseId, string typeId, EnumExpenseType type, EnumExpenseCategory categoryType, string category, string subCategory)
        {
            List<UpdateDefinition<Expense>> listUpdate = new List<UpdateDefinition<Expense>>{

                mongoUpdate.Set(x=> x.TypeId, ObjectId.Parse(typeId)),
                mongoUpdate.Set(x=> x.Type, type),
                mongoUpdate.Set(x=> x.CategoryType, categoryType),
                mongoUpdate.Set(x=> x.Category, category),
                mongoUpdate.Set(x=> x.SubCategory, subCategory),

            };
            
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(expenseId)), mongoUpdate.Combine(listUpdate));
        }

        /// <summary>
        /// Unlike Add, groupId is parsed without a guard, so it must be a valid ObjectId string.
        /// </summary>
        public void UpdateGroup(string expenseId, string groupId, string groupName)
        {
            List<UpdateDefinition<Expense>> listUpdate = new List<UpdateDefinition<Expense>>{
                mongoUpdate.Set(x=> x.DeviceGroupId, ObjectId.Parse(groupId)),
                mongoUpdate.Set(x=> x.DeviceGroupName, groupName),
            };
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(expenseId)), mongoUpdate.Combine(listUpdate));
        }

        /// <summary>
        /// Matches on DeviceId, not on an expense id, so it targets the expenses of that device;
        /// how many documents change depends on MongoUpdate.
        /// </summary>
        public void UpdateShortId(string deviceId, uint deviceShortId)
        {
            MongoUpdate(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)), mongoUpdate.Set(x => x.DeviceShortId, deviceShortId));
        }

        /// <summary>
        /// Changes the subcategory alone, with no re-chaining, although GetPreviousNext leaves out
        /// subcategories containing arla.
        /// </summary>
        public void UpdateSubCategory(string expenseId, string subCategory)
        {
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(expenseId)), mongoUpdate.Set(x => x.SubCategory, subCategory));
        }
      
        /// <summary>
        /// $pull removes every entry in Attachments equal to url; if none matches, the document
        /// stays as it is.
        /// </summary>
        public void DeleteFile(string id, string url)
        {
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)), mongoUpdate.Pull(x => x.Attachments, url));
        }

        /// <summary>
        /// Both interval bounds are inclusive, and interval must not be null. Prorate groups,
        /// linked expenses and neighbour links are not handled, unlike the single-expense Delete.
        /// </summary>
        public void Delete(string userId, Interval interval)
        {
            MongoDelete(mongoFilter.And(
                mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
                mongoFilter.Gte(x => x.DateOfExpense, interval.Start),
                mongoFilter.Lte(x => x.DateOfExpense, interval.End)
            ));
        }

        /// <summary>
        /// Same as the overload above, narrowed to one expense type.
        /// </summary>
        public void Delete(string userId, Interval interval, string typeId)
        {
            MongoDelete(mongoFilter.And(
                mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
                mongoFilter.Eq(x => x.TypeId, ObjectId.Parse(typeId)),
                mongoFilter.Gte(x => x.DateOfExpense, interval.Start),
                mongoFilter.Lte(x => x.DateOfExpense, interval.End)
            ));
        }

        /// <summary>
        /// Removes one expense and its dependents in a fixed order: the rest of its prorate group,
        /// then the link held by its partner, then the expense itself, and last the links of its
        /// former neighbours. The expense must exist, because a null from Get fails at IsProrated.
        /// </summary>
        public void Delete(string expenseId)
        {
            var expense = Get(expenseId);
            if (expense.IsProrated)
            {
                // Ne on Id keeps this expense out of the group delete; it is deleted below by its
                // own id.
                MongoDelete(mongoFilter.And(
                    mongoFilter.Eq(x => x.AssignmentId, expense.AssignmentId),
                    mongoFilter.Ne(x => x.Id, expense.Id)
                ));
            }
            // Clears LinkedExpenseId on both sides, so the surviving partner no longer points at a
            // deleted document.
            if (expense.LinkedExpenseId != null && expense.LinkedExpenseId != ObjectId.Empty)
            {
                RemoveLinkedExpenses(expenseId, expense.LinkedExpenseId.ToString());
            }
            MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(expenseId)));

            // Re-chaining runs only after the delete, so GetPreviousNext no longer sees this
            // expense and its former neighbours become each other's. With A, B, C by date and B
            // deleted, A and C are queued and A's Next becomes C.
            if (expense.Previous != null || expense.Next != null)
            {
                HashSet<string> expensesId = new HashSet<string>();
                if (expense.Previous != null)
                {
                    expensesId.Add(expense.Previous.Id.ToString());
                }
                if (expense.Next != null)
                {
                    expensesId.Add(expense.Next.Id.ToString());
                }
                CheckPreviousNext(expense.DeviceId.ToString(), expense.TypeId.ToString(), expensesId, new HashSet<string>());
            }
        }

        /// <summary>
        /// Deletes only the first expense found for this provider and lowercased receipt number,
        /// and does nothing when none matches. Its prorate group and partner are left alone, while
        /// its neighbours are re-chained as in Delete(expenseId). providerId must be a valid
        /// ObjectId string.
        /// </summary>
        public void Delete(string providerId, string receiptNumber)
        {
            Expense expense = MongoFirstOrDefault(mongoFilter.And(mongoFilter.Eq(x => x.ProviderId, ObjectId.Parse(providerId)), mongoFilter.Eq(x => x.ReceiptNumber, receiptNumber?.ToLower())));
            if (expense == null) return;
            MongoDelete(mongoFilter.Eq(x => x.Id, expense.Id));

            if (expense.Previous != null || expense.Next != null)
            {
                HashSet<string> expensesId = new HashSet<string>();
                if (expense.Previous != null)
                {
                    expensesId.Add(expense.Previous.Id.ToString());
                }
                if (expense.Next != null)
                {
                    expensesId.Add(expense.Next.Id.ToString());
                }
                CheckPreviousNext(expense.DeviceId.ToString(), expense.TypeId.ToString(), expensesId, new HashSet<string>());
            }
        }

        /// <summary>
        /// Duplicate check on provider, receipt, category and subcategory. An empty providerId
        /// becomes ObjectId.Empty, the value Add and Update store for an expense with no provider,
        /// so it matches such expenses.
        /// </summary>
        public bool Exists(string providerId, string receiptNumber, string category, string subcategory)
        {
            ObjectId providerObjectId = string.IsNullOrEmpty(providerId) ? ObjectId.Empty : ObjectId.Parse(providerId);
            return MongoCount(mongoFilter.And(mongoFilter.Eq(x => x.ProviderId, providerObjectId), mongoFilter.Eq(x => x.ReceiptNumber, receiptNumber?.ToLower()), mongoFilter.Eq(x => x.Category, category), mongoFilter.Eq(x => x.SubCategory, subcategory))) > 0;
        }

        /// <summary>
        /// Same check while editing: Ne on Id stops the expense being edited from counting as its
        /// own duplicate.
        /// </summary>
        public bool Exists(string expenseId, string providerId, string receiptNumber, string category, string subcategory)
        {
            ObjectId providerObjectId = string.IsNullOrEmpty(providerId) ? ObjectId.Empty : ObjectId.Parse(providerId);
            return MongoCount(mongoFilter.And(
                    mongoFilter.Ne(x => x.Id, ObjectId.Parse(expenseId)),
                    mongoFilter.Eq(x => x.ProviderId, providerObjectId),
                    mongoFilter.Eq(x => x.ReceiptNumber, receiptNumber?.ToLower()),
                    mongoFilter.Eq(x => x.Category, category),
                    mongoFilter.Eq(x => x.SubCategory, subcategory))) > 0;
        }

        /// <summary>
        /// Matches DateOfExpense exactly, with no ToUtc conversion and no day range, so only an
        /// identical stored timestamp counts.
        /// </summary>
        public bool Exists(string providerId, string deviceId, string category, DateTime date)
        {
            ObjectId providerObjectId = string.IsNullOrEmpty(providerId) ? ObjectId.Empty : ObjectId.Parse(providerId);
            return MongoCount(mongoFilter.And(mongoFilter.Eq(x => x.ProviderId, providerObjectId), mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)), mongoFilter.Eq(x => x.Category, category), mongoFilter.Eq(x => x.DateOfExpense, date))) > 0;
        }

        /// <summary>
        /// No provider filter here. receiptNumber is lowercased without a null guard, so a null
        /// receipt throws, and the date and value must match exactly.
        /// </summary>
        public bool Exists(string receiptNumber, DateTime dateOfExpense, string category, string subcategory, int value)
        {
            return MongoCount(mongoFilter.And(mongoFilter.Eq(x => x.ReceiptNumber, receiptNumber.ToLower()), mongoFilter.Eq(x => x.DateOfExpense, dateOfExpense), mongoFilter.Eq(x => x.Category, category), mongoFilter.Eq(x => x.SubCategory, subcategory), mongoFilter.Eq(x => x.Value, value))) > 0;
        }

        /// <summary>
        /// Looks for an expense on the calendar day of dateOfExpense as given, with no UTC
        /// conversion: a time of 14:30 gives a range from 00:00 to 23:59:59.9999999 of that day,
        /// both ends inclusive. Quantity, driver and value become filters only when supplied.
        /// </summary>
        public bool Exists(DateTime dateOfExpense, string category, string subcategory, int? value, int? quantity, string driverId)
        {
            DateTime start = dateOfExpense.Date;
            var end = start.AddDays(1).AddTicks(-1);

            var filters = new List<FilterDefinition<Expense>> {
                mongoFilter.Gte(x => x.DateOfExpense, start),
                mongoFilter.Lte(x => x.DateOfExpense, end),
                mongoFilter.Eq(x => x.Category, category),
                mongoFilter.Eq(x => x.SubCategory, subcategory),
            };

            if (quantity.HasValue)
            {
                filters.Add(mongoFilter.Eq(x => x.Quantity, quantity));
            }

            if (!string.IsNullOrEmpty(driverId))
            {
                filters.Add(mongoFilter.Eq(x => x.DriverId, ObjectId.Parse(driverId)));
            }

            if (value.HasValue)
            {
                filters.Add(mongoFilter.Eq(x => x.Value, value));
            }

            return MongoCount(mongoFilter.And(filters)) > 0;
        }

        /// <summary>
        /// Exact-match date check keyed on driver and device; both ids must be valid ObjectId
        /// strings.
        /// </summary>
        public bool ExistsWithDriver(string driverId, string deviceId, string category, DateTime date)
        {
            return MongoCount(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.DriverId, ObjectId.Parse(driverId)),
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                    mongoFilter.Eq(x => x.Category, category), mongoFilter.Eq(x => x.DateOfExpense, date)
                )) > 0;
        }

        /// <summary>
        /// Returns the first expense with this user and lowercased receipt number, or null. Each
        /// optional filter is added only when its argument is not null, so an empty providerId is
        /// still parsed, unlike in Exists.
        /// </summary>
        public Expense Get(string userId, string receiptNumber, string providerId = null, string category = null, string subcategory = null)
        {
            var filters = new List<FilterDefinition<Expense>> {
                mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
                mongoFilter.Eq(x => x.ReceiptNumber, receiptNumber?.ToLower())
            };

            if (providerId != null)
            {
                filters.Add(mongoFilter.Eq(x => x.ProviderId, ObjectId.Parse(providerId)));
            }
            if (category != null)
            {
                filters.Add(mongoFilter.Eq(x => x.Category, category));
            }
            if (subcategory != null)
            {
                filters.Add(mongoFilter.Eq(x => x.SubCategory, subcategory));
            }

            return MongoFirstOrDefault(mongoFilter.And(filters));
        }

        /// <summary>
        /// Returns null when no expense has this id; a string that is not a valid ObjectId throws.
        /// </summary>
        public Expense Get(string expenseId)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(expenseId)));
        }

        /// <summary>
        /// Finds one expense's neighbours by date among the expenses of the same device and type
        /// with a $setWindowFields aggregation. Fuel-category expenses and those whose subcategory
        /// contains arla in any case are removed before the window runs. They therefore never
        /// appear as neighbours here, and for such an expense the result is null.
        /// </summary>
        public PreviousNextExpenseData GetPreviousNext(string deviceId, string typeId, string expenseId)
        {
            // The window sorts by date and, through the one-document windows [-1,-1] and [1,1],
            // collects the id, odometer and hourmeter of the expense just before and just after
            // into single-element arrays. Each $unwind turns an array into one object and keeps
            // documents whose array is empty, that is the first and last by date. $mergeObjects
            // lists $$ROOT last so root fields win. The _id $match comes last so the window sees
            // the whole device and type set.
            PipelineDefinition<Expense, PreviousNextExpenseData> queueFilter = new BsonDocument[]{
                new BsonDocument {
                    { "$match", new BsonDocument {
                        { "DeviceId", new ObjectId(deviceId??"") },
                        { "TypeId", new ObjectId(typeId??"") }, { "$nor", new BsonArray{
                            new BsonDocument("CategoryType", EnumExpenseCategory.FUEL.ToInt()),
                            new BsonDocument("SubCategory", new BsonRegularExpression("arla","i")) }
                        }}
                    }
                },
                new BsonDocument {
                    { "$setWindowFields", new BsonDocument{
                        {"partitionBy", "$TypeId"},
                        {"sortBy", new BsonDocument("DateOfExpense", 1)},
                        {"output", new BsonDocument {
                            { "Previous", new BsonDocument{
                                {"$addToSet", new BsonDocument("_id","$_id")
                                    .Add("Odometer", "$Odometer")
                                    .Add("Hourmeter", "$Hourmeter")},
                                {"window", new BsonDocument{
                                    {"documents",new BsonArray{-1,-1}}
                                }}
                            }},
                            { "Next", new BsonDocument{
                                {"$addToSet", new BsonDocument("_id","$_id")
                                    .Add("Odometer", "$Odometer")
                                    .Add("Hourmeter", "$Hourmeter")},
                                {"window", new BsonDocument{
                                    {"documents",new BsonArray{1,1}}
                                }}
                            }}
                        }}
                    }}
                },
                new BsonDocument("$unwind", new BsonDocument {
                        { "path", "$Previous" }, { "preserveNullAndEmptyArrays", true }
                    }),
                new BsonDocument {
                    { "$replaceRoot", new BsonDocument("newRoot",
                            new BsonDocument("$mergeObjects", new BsonArray{ "$Previous", "$$ROOT" })
                        )
                    },
                },
                new BsonDocument("$unwind", new BsonDocument {
                        { "path", "$Next" }, { "preserveNullAndEmptyArrays", true }
                    }),
                new BsonDocument {
                    { "$replaceRoot", new BsonDocument("newRoot",
                            new BsonDocument("$mergeObjects", new BsonArray{ "$Next", "$$ROOT" })
                        )
                    },
                },
                new BsonDocument {
                    { "$project", new BsonDocument{
                        { "_id",1 },
                        { "Odometer",1 },
                        { "Hourmeter",1 },
                        { "Previous",1 },
                        { "Next",1 },
                    }},
                },
                new BsonDocument("$match", new BsonDocument("_id", new ObjectId(expenseId??""))),
            };

            // FirstOrDefault gives null when the expense was removed by the first $match or does
            // not exist.
            return MongoAggregate(queueFilter).FirstOrDefault();
        }

        /// <summary>
        /// Latest expense of the same device and type dated strictly before dateOfExpense after
        /// ToUtc, or null. Unlike GetPreviousNext it keeps fuel and arla expenses.
        /// </summary>
        public Expense GetPreviousExpense(string deviceId, string typeId, DateTime dateOfExpense)
        {
            PipelineDefinition<Expense, Expense> queueFilter = new BsonDocument[]{
                new BsonDocument()
                {
                    { "$match", new BsonDocument()
                        {
                            { "DeviceId", new ObjectId(deviceId) },
                            { "TypeId", new ObjectId(typeId) },
                            { "DateOfExpense", new BsonDocument("$lt" , dateOfExpense.ToUtc()) }
                        }
                    }
                },
                new BsonDocument {
                    {
                        "$sort", new BsonDocument(){
                            { "DateOfExpense", -1}
                        }
                    }
                },
                new BsonDocument("$limit", 1)
            };

            return MongoAggregate(queueFilter).FirstOrDefault();
        }

        /// <summary>
        /// Latest expense of a device in a category dated strictly before before, or null.
        /// withPositiveAverage keeps only expenses with AverageConsumption above 0; null and false
        /// both skip that filter, and the same holds for ignoreArla.
        /// </summary>
        public Expense GetLast(string deviceId, EnumExpenseCategory category, DateTime before, bool? withPositiveAverage = false, bool? ignoreArla = false)
        {
            var filters = new List<FilterDefinition<Expense>> {
                mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoFilter.Eq(x => x.CategoryType, category),
                mongoFilter.Lt(x => x.DateOfExpense, before.ToUtc()),
            };
            if (withPositiveAverage == true)
            {
                filters.Add(mongoFilter.Gt(x => x.AverageConsumption, 0));
            }
            if (ignoreArla == true)
            {
                // The negative lookahead rejects any subcategory containing arla anywhere, and
                // (?i) makes it case-insensitive.
                filters.Add(mongoFilter.Regex(x => x.SubCategory, new BsonRegularExpression("^(?i)(?!.*arla).*$")));

            }
            return MongoFirstOrDefault(mongoFilter.And(filters), mongoSort.Descending(x => x.DateOfExpense));
        }

        /// <summary>
        /// Lists a user's expenses with optional filters. Each list filter is applied only when its
        /// list has entries, so null and empty lists both mean no restriction.
        /// </summary>
        public List<Expense> GetAll(string userId, List<string> devicesId, List<string> providersId, List<string> typesId, List<string> driversId, List<string> branchesId, EnumExpenseCategory? category, Interval interval, EnumExpenseDateFilter dateFilter, string expenseNumber = null, string expenseDescription = null)
        {
            var filters = new List<FilterDefinition<Expense>> {
                mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId))
            };
            if (category != null)
            {
                filters.Add(mongoFilter.Eq(x => x.CategoryType, category));
            }
            if (devicesId?.Count > 0)
            {
                filters.Add(mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)));
            }
            if (typesId?.Count > 0)
            {
                filters.Add(mongoFilter.In(x => x.TypeId, typesId.Select(ObjectId.Parse)));
            }
            if (providersId?.Count > 0)
            {
                // Uses the field name as a string rather than an expression; it is the same In
                // filter on ProviderId.
                filters.Add(mongoFilter.In<ObjectId>("ProviderId", providersId.Select(ObjectId.Parse)));
            }
            if (branchesId?.Count > 0)
            {
                filters.Add(mongoFilter.In(x => x.BranchId, branchesId.Select(ObjectId.Parse)));
            }
            if (driversId?.Count > 0)
            {
                filters.Add(mongoFilter.In(x => x.DriverId, driversId.Select(ObjectId.Parse)));
            }

            // The date filter applies only when an interval is given; dateFilter then picks the
            // date field for the inclusive range, and an unlisted value throws.
            if (interval != null)
            {
                switch (dateFilter)
                {
                    case EnumExpenseDateFilter.REGISTRATION_DATE:
                        {
                            filters.Add(
                                mongoFilter.And(
                                    mongoFilter.Gte(x => x.DateOfExpense, interval.Start),
                                    mongoFilter.Lte(x => x.DateOfExpense, interval.End)
                                )
                            );
                            break;
                        }
                    // The traffic-fine date filters read nested TrafficFine fields, so expenses
                    // without a TrafficFine do not match them.
                    case EnumExpenseDateFilter.APPEAL_DATE:
                        {
                            filters.Add(
                                mongoFilter.And(
                                    mongoFilter.Gte(x => x.TrafficFine.AppelDate, interval.Start),
                                    mongoFilter.Lte(x => x.TrafficFine.AppelDate, interval.End)
                                )
                            );
                            break;
                        }
                    case EnumExpenseDateFilter.DRIVER_CHARGED_DATE:
                        {
                            filters.Add(
                                mongoFilter.And(
                                    mongoFilter.Gte(x => x.TrafficFine.DriverChargedDate, interval.Start),
                                    mongoFilter.Lte(x => x.TrafficFine.DriverChargedDate, interval.End)
                                )
                            );
                            break;
                        }
                    case EnumExpenseDateFilter.DRIVER_PRESENTED_DATE:
                        {
                            filters.Add(
                                mongoFilter.And(
                                    mongoFilter.Gte(x => x.TrafficFine.DriverPresentedDate, interval.Start),
                                    mongoFilter.Lte(x => x.TrafficFine.DriverPresentedDate, interval.End)
                                )
                            );
                            break;
                        }
                    case EnumExpenseDateFilter.PAYMENT_DATE:
                        {
                            filters.Add(
                                mongoFilter.And(
                                    mongoFilter.Gte(x => x.TrafficFine.PaymentDate, interval.Start),
                                    mongoFilter.Lte(x => x.TrafficFine.PaymentDate, interval.End)
                                )
                            );
                            break;
                        }
                    case EnumExpenseDateFilter.DUE_DATE:
                        {
                            filters.Add(
                                mongoFilter.And(
                                    mongoFilter.Gte(x => x.TrafficFine.DueDate, interval.Start),
                                    mongoFilter.Lte(x => x.TrafficFine.DueDate, interval.End)
                                )
                            );
                            break;
                        }
                    case EnumExpenseDateFilter.CREATION_TIME:
                        {
                            filters.Add(
                                mongoFilter.And(
                                    mongoFilter.Gte(x => x.CreationTime, interval.Start),
                                    mongoFilter.Lte(x => x.CreationTime, interval.End)
                                )
                            );
                            break;
                        }
                    default:
                        throw new Exception($"EnumExpenseDateFilter.{dateFilter} not found!");
                }

            }

            // Regex.Escape makes the search text literal, so characters such as . or * match
            // themselves; the match is case-insensitive and may occur anywhere in the receipt
            // number.
            if (!string.IsNullOrEmpty(expenseNumber))
            {
                filters.Add(mongoFilter.Regex(x => x.ReceiptNumber, new BsonRegularExpression(new Regex(Regex.Escape(expenseNumber), RegexOptions.IgnoreCase))));
            }

            if (!string.IsNullOrEmpty(expenseDescription))
            {
                filters.Add(mongoFilter.Regex(x => x.Description, new BsonRegularExpression(new Regex(Regex.Escape(expenseDescription), RegexOptions.IgnoreCase))));
            }

            // Sorting by device and then date happens after MongoList returns, so the whole
            // filtered set is loaded into memory first.
            return MongoList(mongoFilter.And(filters)).OrderBy(x => x.DeviceId).ThenBy(x => x.DateOfExpense).ToList();
        }

        /// <summary>
        /// Exact match on receipt number for one user, ordered by receipt number. query is not
        /// lowercased here, while Add and Update store receipt numbers lowercased, so a query has
        /// to be lowercase to match.
        /// </summary>
        public List<Expense> Search(string userId, string query)
        {
            var searchQuery = from x in MongoList(mongoFilter.And(mongoFilter.Eq(x => x.ReceiptNumber, query), mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId))))
                              orderby x.ReceiptNumber
                              select x;
            return searchQuery.ToList();

        }

        /// <summary>
        /// Links two expenses to each other and returns a description of the linked one, or "erro"
        /// when some expense already points at expenseToLinkId. Links pointing at expenseId are
        /// cleared first, so its former partner no longer refers to it.
        /// </summary>
        public string LinkExpenses(string expenseId, string expenseToLinkId)
        {
            Get(expenseId);
            var expense = Get(expenseToLinkId);
            // The check runs before any write, so a rejected link changes nothing.
            if (MongoFirstOrDefault(mongoFilter.Eq(x => x.LinkedExpenseId, ObjectId.Parse(expenseToLinkId))) != null)
            {
                return "erro";
            }
            MongoUpdate(mongoFilter.Eq(x => x.LinkedExpenseId, ObjectId.Parse(expenseToLinkId)), mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LinkedExpenseId, new ObjectId())
                )
            );
            MongoUpdate(mongoFilter.Eq(x => x.LinkedExpenseId, ObjectId.Parse(expenseId)), mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LinkedExpenseId, new ObjectId())
                )
            );
            // Receipt abc, device Truck 1, category Fuel and subcategory Diesel give abc - Truck 1
            // - Fuel//Diesel; an empty or null subcategory drops the // part. expense must exist
            // here or this line throws, after the clearing updates above have already run.
            string linkedExpenseInfo = expense.ReceiptNumber + " - " + expense.DeviceName + " - " + expense.Category + ((expense.SubCategory != null && expense.SubCategory != "") ? ("//" + expense.SubCategory) : "");
            // The link is written on both expenses so each points at the other.
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(expenseId)), mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LinkedExpenseId, new ObjectId(expenseToLinkId))
                    )
            );
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(expenseToLinkId)), mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LinkedExpenseId, new ObjectId(expenseId))
                    )
            );

            return linkedExpenseInfo;
        }

        /// <summary>
        /// Resets LinkedExpenseId on both expenses to a default ObjectId; neither is checked for
        /// existence, and a missing one simply matches nothing.
        /// </summary>
        public void RemoveLinkedExpenses(string expenseId, string linkedExpenseId)
        {
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(expenseId)), mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LinkedExpenseId, new ObjectId())
                )
            );
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(linkedExpenseId)), mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LinkedExpenseId, new ObjectId())
                )
            );
        }

        /// <summary>
        /// Walks outward from the first id in expensesId and stores fresh Previous and Next links
        /// on each expense it visits. expensesId is the work queue and excludeExpensesId the
        /// visited set; both change in place. expensesId must not be empty, because First throws on
        /// an empty set, and which id comes first follows HashSet order.
        /// </summary>
        public void CheckPreviousNext(string deviceId, string typeId, HashSet<string> expensesId, HashSet<string> excludeExpensesId)
        {
            string currentExpenseId = expensesId.First();
            expensesId.Remove(currentExpenseId);
            Expense current = Get(currentExpenseId);
            PreviousNextExpenseData previousNext = GetPreviousNext(deviceId, typeId, currentExpenseId);
            // Links are rewritten when the aggregation found at least one neighbour and its ids or
            // odometers differ from the stored ones; an hourmeter change alone does not trigger
            // this branch. New neighbours are queued unless already visited.
            if (previousNext != null && current != null && (previousNext.Previous != null || previousNext.Next != null) && (current.Previous?.Id != previousNext?.Previous?.Id || current.Next?.Id != previousNext?.Next?.Id || current.Previous?.Odometer != previousNext?.Previous?.Odometer || current.Next?.Odometer != previousNext?.Next?.Odometer))
            {
                if (previousNext?.Previous != null && !(excludeExpensesId.Contains(previousNext.Previous.Id.ToString())))
                {
                    expensesId.Add(previousNext.Previous.Id.ToString());
                }
                if (previousNext?.Next != null && !(excludeExpensesId.Contains(previousNext.Next.Id.ToString())))
                {
                    expensesId.Add(previousNext.Next.Id.ToString());
                }
                current.Previous = previousNext.Previous;
                current.Next = previousNext.Next;
                UpdatePreviousNext(current);
            }
            else if (current?.Previous != null || current?.Next != null && previousNext?.Previous == null && previousNext?.Next == null)
            {
                // By operator precedence this branch runs when the stored Previous exists, or when
                // the stored Next exists and no neighbour was computed. Stored neighbours are
                // queued and the expense is written back with its existing links, which still
                // applies UpdatePreviousNext's quantity rule.
                if (current.Previous != null && !excludeExpensesId.Contains(current.Previous.Id.ToString()))
                {
                    expensesId.Add(current.Previous.Id.ToString());
                }
                if (current.Next != null && !excludeExpensesId.Contains(current.Next.Id.ToString()))
                {
                    expensesId.Add(current.Next.Id.ToString());
                }
                UpdatePreviousNext(current);
            }

            // The current id is marked visited before recursing, and recursion stops after three
            // expenses: the visited count goes 1, 2, 3, and 3 fails the <= 2 test. Starting from A
            // with neighbours B and C, the walk visits A, B and C and then stops.
            excludeExpensesId.Add(currentExpenseId);
            if (expensesId.Count > 0 && excludeExpensesId.Count <= 2)
                CheckPreviousNext(deviceId, typeId, expensesId, excludeExpensesId);
        }

        /// <summary>
        /// All members of one prorate or repeat group; when date is given, only those dated
        /// strictly after it.
        /// </summary>
        public List<Expense> GetAllByAssignmentId(string assignmentId, DateTime? date)
        {
            var filters = new List<FilterDefinition<Expense>>{
                mongoFilter.Eq(x => x.AssignmentId, ObjectId.Parse(assignmentId)),
            };

            if (date != null)
            {
                filters.Add(mongoFilter.Gt(x => x.DateOfExpense, date));
            }

            return MongoList(mongoFilter.And(filters));
        }

        /// <summary>
        /// Odometer is one of the values CheckPreviousNext compares, so the write is followed by
        /// re-chaining from this expense.
        /// </summary>
        public void UpdateOdometer(Expense expense, int odometer)
        {
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(expense.Id.ToString())), mongoUpdate.Set(x => x.Odometer, odometer));
            CheckPreviousNext(expense.DeviceId.ToString(), expense.TypeId.ToString(), new HashSet<string> { expense.Id.ToString() }, new HashSet<string>());
        }

        /// <summary>
        /// Replaces the traffic-fine details alone, with no category check and no re-chaining.
        /// </summary>
        public void UpdateTrafficFine(string expenseId, TrafficFine trafficFine)
        {
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(expenseId)), mongoUpdate.Set(x => x.TrafficFine, trafficFine));
        }

        /// <summary>
        /// Writes the value as given; no prorating split is applied and neighbours are not
        /// re-chained.
        /// </summary>
        public void UpdateValue(string expenseId, int value)
        {
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(expenseId)), mongoUpdate.Set(x => x.Value, value));
        }

        /// <summary>
        /// Saves the neighbour links together with the distance, hour and cost figures the Expense
        /// object carries; this class does not compute those figures. A quantity of 0 is stored as
        /// 100, and the object passed in is changed too.
        /// </summary>
        public void UpdatePreviousNext(Expense expense)
        {
            if (expense.Quantity == 0)
                expense.Quantity = 100;

            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(expense.Id.ToString())), mongoUpdate.Combine(
                mongoUpdate.Set(x => x.Quantity, expense.Quantity),
                mongoUpdate.Set(x => x.Previous, expense.Previous),
                mongoUpdate.Set(x => x.Next, expense.Next),
                mongoUpdate.Set(x => x.TotalDistance, expense.TotalDistance),
                mongoUpdate.Set(x => x.TotalHour, expense.TotalHour),
                mongoUpdate.Set(x => x.CostPerKm, expense.CostPerKm),
                mongoUpdate.Set(x => x.CostPerHour, expense.CostPerHour),
                mongoUpdate.Set(x => x.CostPerUnit, expense.CostPerUnit),
                mongoUpdate.Set(x => x.AverageConsumption, expense.AverageConsumption)
            ));
        }

        /// <summary>
        /// Creates dated copies for apportionment (type 0) or repetition (type 1) and inserts them
        /// in one batch, plus one ExpenseProrateReprocess entry per copy with its id and date.
        /// value is the spacing in days and repeat the count. The source expense is not inserted
        /// here; it only receives the AssignmentId.
        /// </summary>
        public void ProrateExpense(Expense expense, int value, int type, int repeat, ObjectId assignmentId)
        {
            List<Expense> expenses = new List<Expense>();
            List<ExpenseProrateReprocess> reprocesses = new List<ExpenseProrateReprocess>();
            // Set before cloning so every copy is made from an expense that already carries the
            // group id.
            expense.AssignmentId = assignmentId;

            switch (type)
            {
                // Type 0 makes repeat - 1 copies because the source is the first share: repeat 3
                // and value 30 give copies at +30 and +60 days, each with ProratedMonths = repeat.
                case 0:
                    for (int i = 1; i < repeat; i++)
                    {
                        var cloned = expense.Clone();
                        cloned.Id = ObjectId.GenerateNewId();
                        cloned.DateOfExpense = expense.DateOfExpense.AddDays(i * value);
                        cloned.ProratedMonths = repeat;
                        expenses.Add(cloned);
                        reprocesses.Add(new ExpenseProrateReprocess()
                        {
                            ExpenseId = cloned.Id.ToString(),
                            Date = cloned.DateOfExpense
                        });
                    }
                    break;
                // Type 1 makes repeat copies besides the source, each keeping the full value and
                // recording RepeatForMonth and RepeatValue. Any other type adds nothing.
                case 1:
                    for (int i = 1; i <= repeat; i++)
                    {
                        var cloned = expense.Clone();
                        cloned.Id = ObjectId.GenerateNewId();
                        cloned.DateOfExpense = expense.DateOfExpense.AddDays(i * value);
                        cloned.RepeatForMonth = value;
                        cloned.RepeatValue = repeat;
                        expenses.Add(cloned);
                        reprocesses.Add(new ExpenseProrateReprocess()
                        {
                            ExpenseId = cloned.Id.ToString(),
                            Date = cloned.DateOfExpense
                        });
                    }
                    break;
            }
            // The reprocess entries are written after the copies they refer to.
            MongoInsert(expenses);
            expenseProrateReprocessProxy.InsertBulk(reprocesses);
        }

        /// <summary>
        /// Removes the listed expenses only; prorate groups, links and neighbour chains are not
        /// updated. Every id must be a valid ObjectId string.
        /// </summary>
        public void DeleteBulk(List<string> expensesId)
        {
            MongoDelete(mongoFilter.In(x => x.Id, expensesId.Select(ObjectId.Parse)));
        }

        /// <summary>
        /// Sets IsUnderAnalysis to status on the listed expenses, matched with an In filter on Id.
        /// </summary>
        public void UpdateExpenseUnderAnalysisFlagBulk(List<string> expensesId, bool status)
        {
            MongoUpdate(mongoFilter.In(x => x.Id, expensesId.Select(ObjectId.Parse)), mongoUpdate.Set(x => x.IsUnderAnalysis, status));
        }
    }
}
