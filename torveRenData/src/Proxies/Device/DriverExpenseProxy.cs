/*
 * Stores driver expense records in a MongoDB collection and queries or counts them by user,
 * device, driver, branch, status and creation period. Each record holds one list of credit and
 * debit entries. On insert and in the value-changing Update, ComputeAlerts compares the debits
 * against the credits, and the resulting messages are saved with the record, where GetAllByPeriod
 * can filter on them. New records start as OPENED, and within this class only the status overload
 * of Update changes Status. Id arguments are strings parsed with ObjectId.Parse, which throws on
 * text that is not a valid ObjectId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device
{
    public class DriverExpenseProxy : MongoBaseNew<DriverExpense>, IDriverExpense
    {
        public DriverExpenseProxy() : base(true, true, true, true, false)
        {
        }

        /// <summary>
        /// Alerts are computed from the same value list before the insert, so a new record is
        /// stored with its alerts already set. value must not be null, because ComputeAlerts
        /// enumerates it.
        /// </summary>
        public void Add(string branchId, string branchName, string userId, string driverId, string deviceId, string observation, List<DriverExpenseValue> value)
        {
            var expense = new DriverExpense()
            {
                BranchId = ObjectId.Parse(branchId),
                BranchName = branchName,
                UserId = ObjectId.Parse(userId),
                DriverId = ObjectId.Parse(driverId),
                DeviceId = ObjectId.Parse(deviceId),
                Observation = observation,
                Value = value,
                Status = EnumDriverExpenseStatus.OPENED,
                CreationTime = DateTimeUtil.UtcNow
            };
            expense.Alerts = ComputeAlerts(value);
            MongoInsert(expense);
        }

        /// <summary>
        /// Unlike Update, this overload also receives an alert list from the caller, which it
        /// writes to Alerts along with the new observation and entries.
        /// </summary>
        public void UpdateTask(string driverExpenseId, string observation, List<DriverExpenseValue> value, List<string> alertList)
        {
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(driverExpenseId)),
                    mongoUpdate
                    .Set(x => x.Observation, observation)
                    .Set(x => x.Alerts, ComputeAlerts(value))
                    .Set(x => x.Alerts, alertList)
                    .Set(x => x.Value, value));
        }

        /// <summary>
        /// Recomputes Alerts from the new value list in the same update, so the stored alerts match
        /// the stored entries. Status and CreationTime keep their old values.
        /// </summary>
        public void Update(string driverExpenseId, string observation, List<DriverExpenseValue> value)
        {
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(driverExpenseId)),
                    mongoUpdate
                    .Set(x => x.Observation, observation)
                    .Set(x => x.Alerts, ComputeAlerts(value))
                    .Set(x => x.Value, value));
        }

        /// <summary>
        /// Changes only Status; the entries and Alerts stay as they were.
        /// </summary>
        public void Update(string driverExpenseId, EnumDriverExpenseStatus status)
        {
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(driverExpenseId)),
                    mongoUpdate
                    .Set(x => x.Status, status));
        }

        public bool IsTypeBeingUsed(string driverExpenseTypeId)
        {
            // ElemMatch matches a record if any entry in its Value list has this expense type id.
            // Records of every user and status are counted, and true means at least one exists.
            return MongoCount(mongoFilter.ElemMatch(x => x.Value, v => v.Expense.DriverExpenseId == driverExpenseTypeId)) > 0;
        }

        public DriverExpense Get(string expenseId)
        {
            // Returns null (the default) when no record has this id.
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(expenseId)));
        }

        public List<DriverExpense> GetAll(string userId, EnumDriverExpenseStatus status)
        {
            return MongoList(mongoFilter.And(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId))
                                                , mongoFilter.Eq(x => x.Status, status)));
        }

        public List<DriverExpense> GetAllByDevice(string deviceId, EnumDriverExpenseStatus status)
        {
            return MongoList(mongoFilter.And(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId))
                                                , mongoFilter.Eq(x => x.Status, status)));
        }

        public List<DriverExpense> GetAllByPeriod(string userId, string deviceId, string driverId, bool onlyAlerts, EnumDriverExpenseStatus status, Interval interval)
        {
            // Start and End are both inclusive, and the status filter always applies.
            var filter = new List<FilterDefinition<DriverExpense>>()
            {
                mongoFilter.Gte(x => x.CreationTime, interval.Start),
                mongoFilter.Lte(x => x.CreationTime, interval.End),
                mongoFilter.Eq(x => x.Status, status)
            };
            // Each of userId, deviceId and driverId narrows the result only when non-empty. With
            // all three empty, every record of that status in the period is returned.
            if (!string.IsNullOrEmpty(userId))
            {
                filter.Add(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));
            }

            if (!string.IsNullOrEmpty(deviceId))
            {
                filter.Add(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)));
            }

            if (!string.IsNullOrEmpty(driverId))
            {
                filter.Add(mongoFilter.Eq(x => x.DriverId, ObjectId.Parse(driverId)));
            }

            if (onlyAlerts)
            {
                // Keeps only records whose Alerts array has at least one element.
                filter.Add(mongoFilter.SizeGt(x => x.Alerts, 0));
            }

            return MongoList(mongoFilter.And(filter));
        }

        public long GetAllTotal(string userId, EnumDriverExpenseStatus status)
        {
            // Uses the same filter as GetAll(userId, status) but only counts, without loading
            // documents.
            return MongoCount(mongoFilter.And(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId))
                                                , mongoFilter.Eq(x => x.Status, status)));
        }

        public List<DriverExpense> GetAll(EnumDriverExpenseStatus status)
        {
            // There is no user filter here, so matching records of all users are returned.
            return MongoList(mongoFilter.Eq(x => x.Status, status));
        }

        public List<DriverExpense> GetAllByBranch(string userId, string branchId)
        {
            // GetAllByBranch and GetAllByDriver fix the status to OPENED, whatever the caller
            // holds.
            return MongoList(mongoFilter.And(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId))
                                                , mongoFilter.Eq(x => x.BranchId, ObjectId.Parse(branchId))
                                                , mongoFilter.Eq(x => x.Status, EnumDriverExpenseStatus.OPENED)));
        }

        public List<DriverExpense> GetAllByDriver(string userId, string driverId)
        {
            return MongoList(mongoFilter.And(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId))
                                                , mongoFilter.Eq(x => x.DriverId, ObjectId.Parse(driverId))
                                                , mongoFilter.Eq(x => x.Status, EnumDriverExpenseStatus.OPENED)));
        }

        internal void CreateIndexes()
        {
            // The UserId+Status compound index serves the user-and-status lookups and counts. A
            // query on Status alone cannot use it, because UserId is its leading key, so Status
            // gets its own index.
            MongoIndex(mongoIndexKeys
                                     .Ascending(x => x.UserId)
                                    .Ascending(x => x.Status));
            MongoIndex(mongoIndexKeys
                        .Ascending(x => x.Status)
                        );
        }

        /// <summary>
        /// Builds alert messages in Portuguese by comparing debit entries (IsCredit false) with
        /// credit entries (IsCredit true) from the same list. An empty list yields no alerts, and
        /// messages can repeat.
        /// </summary>
        private List<string> ComputeAlerts(List<DriverExpenseValue> value)
        {
            var alerts = new List<string>();
            var credits = new List<DriverExpenseValue>();
            foreach (var expense in value.Where(x => x.IsCredit))
            {
                credits.Add(expense);
            }

            var debits = new List<DriverExpenseValue>();
            foreach (var expense in value.Where(x => !x.IsCredit))
            {
                debits.Add(expense);
            }

            // Groups keep the order in which each expense type first appears among the debits, and
            // the running total below depends on that order.
            var debitGrouped = debits.GroupBy(x => x.Expense.DriverExpenseId).ToList();
            foreach (var expense in debits)
            {
                // This check runs per debit entry, not per type, so two debits of a type with no
                // credit give two identical alerts.
                if (credits.All(x => x.Expense.DriverExpenseId != expense.Expense.DriverExpenseId))
                {
                    alerts.Add($"Despesa '{expense.Expense.Name}' não informada no adiantamento");
                }
            }

            // This balance runs across groups. Each group adds its type's credited quantity×value,
            // is compared with its debits, and then subtracts them. Example: type A has credit
            // 2×50 and debits 1×30 and 1×40, leaving 30. Type B has credit 1×20 and debit 1×45, so
            // 45 is compared with 50 and no alert is raised, leaving 5.
            var total = 0;
            foreach (var expense in debitGrouped)
            {
                // totalQnt counts debit entries, not their quantities, and is compared with the
                // summed credit quantity.
                var totalQnt = expense.Count();
                var totalValue = expense.Sum(x => x.Expense.Value);
                var qntTotal = 0;
                var qntValue = 0;
                var extra = 0;
                foreach (var expenseExtra in value.Where(x => x.IsCredit && x.Expense.DriverExpenseId == expense.Key))
                {
                    qntTotal += expenseExtra.Expense.Quantity;
                    qntValue += expenseExtra.Expense.Quantity * expenseExtra.Expense.Value;
                    total += expenseExtra.Expense.Quantity * expenseExtra.Expense.Value;
                }

                foreach (var expenseExtra in value.Where(x => !x.IsCredit && x.Expense.DriverExpenseId == expense.Key))
                {
                    extra += expenseExtra.Expense.Quantity * expenseExtra.Expense.Value;
                }

                // The condition qntTotal > 0 skips types with no credit, which the earlier loop
                // already reported.
                if (totalQnt > qntTotal && qntTotal > 0)
                {
                    alerts.Add($"Total de despesas '{expense.Max(x => x.Expense.Name)}' diferente do informado no adiantamento");
                }

                if (extra > total)
                {
                    alerts.Add($"Valor total de despesas superior ao informado no adiantamento");
                }

                // A negative balance after an overspend lowers the allowance of the next type.
                total -= extra;
            }

            var validation = value.Where(x => !x.IsCredit).ToList();
            // Each credit area needs at least one debit entry that lists the same AreaId. Credit
            // entries without Areas are skipped.
            foreach (var expense in value.Where(x => x.IsCredit).ToList())
            {
                if (expense?.Areas != null)
                {
                    foreach (var area in expense?.Areas)
                    {
                        // Debit entries without an Areas list do not count as a match.
                        if (!validation.Any(x => x.Areas != null && x.Areas.Any(y => y.AreaId == area.AreaId)))
                        {
                            alerts.Add($"Veículo não entrou na área '{area.AreaName}' informado no adiantamento");
                        }
                    }
                }
            }

            foreach (var expense in value.Where(x => !x.IsCredit))
            {
                if (expense?.Areas != null)
                {
                    foreach (var area in expense.Areas)
                    {
                        // An area listed on a debit with TimeIn below 60 is reported as not
                        // entered.
                        if (area.TimeIn < 60)
                        {
                            alerts.Add($"Veículo não entrou na área '{area.AreaName}' informada");
                        }

                        // Each debit area must also appear, matched by AreaId, in the Areas of
                        // some credit entry.
                        if (!value.Where(x => x.IsCredit).Any(x => x.Areas != null && x.Areas.Any(y => y.AreaId == area.AreaId)))
                        {
                            alerts.Add($"Área '{area.AreaName}' não informada no adiantamento");
                        }
                    }
                }
            }

            return alerts;
        }
    }
}
