/*
 * Summarizes a user's expenses per expense type from a start time onward. It drops older expenses
 * from the given list, groups the rest by type id, and builds one statistic per provided type with
 * a per-device breakdown. Expenses whose type id matches none of the provided types are pooled
 * into one extra "Outros" entry. After all entries exist, each entry gets its share of the overall
 * cost and each device its share of its entry's cost. The list is returned sorted by category
 * name.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using MongoDB.Bson;

namespace _torveRen.Data.Proxies.User
{
    public static class ExpenseExtension
    {
        /// <summary>
        /// Returns one entry per element of types, even for types without expenses, plus at most
        /// one pooled entry; duplicate ids in types yield duplicate entries.
        /// </summary>
        public static List<ExpenseStatistic> Statistics(this List<Expense> list, List<ExpenseType> types, DateTime startTime)
        {
            var statisticsList = new List<ExpenseStatistic>();
            // RemoveAll works on the caller's list in place, so after this call that list no
            // longer holds expenses dated before startTime converted to UTC.
            list.RemoveAll(x => x.DateOfExpense < startTime.ToUtc());

            var groupedExpenses = list.GroupBy(x => x.TypeId).ToList();

            foreach (var expenseType in types)
            {
                var typeGroup = groupedExpenses.FirstOrDefault(x => x.Key == expenseType.Id);

                if (typeGroup != null)
                {
                    // Value sums are divided by 100, e.g. values 1500 and 2550 give a TotalCost of
                    // 40.5; TotalDevices counts the distinct device ids in the group.
                    var statistics = new ExpenseStatistic
                    {
                        CategoryId = expenseType.Id,
                        Category = expenseType.Category,
                        Type = expenseType.Type,
                        TotalCost = (double)(typeGroup.Sum(x => x.Value) / 100f),
                        TotalDevices = typeGroup.GroupBy(x => x.DeviceId).Count(),
                        TotalKm = typeGroup.Sum(x => x.TotalDistance)
                    };
                    // Averages fall back to 0 instead of dividing when cost, device count or
                    // distance is zero or less.
                    statistics.AverageCost = (statistics.TotalCost > 0 && statistics.TotalDevices > 0) ? (statistics.TotalCost / statistics.TotalDevices) : 0;
                    statistics.AverageCostByKm = (statistics.TotalKm > 0 && statistics.TotalCost > 0) ? (statistics.TotalCost / statistics.TotalKm) : 0;

                    statistics.Devices = new List<ExpenseStatisticDevice>();
                    foreach (var deviceGroup in typeGroup.GroupBy(x => x.DeviceId))
                    {
                        var device = new ExpenseStatisticDevice
                        {
                            DeviceId = deviceGroup.Key.ToString(),
                            TotalCost = (double)(deviceGroup.Sum(x => x.Value) / 100f),
                            TotalKm = deviceGroup.Sum(x => x.TotalDistance)
                        };
                        device.AverageCostByKm = (device.TotalKm > 0) ? (device.TotalCost / device.TotalKm) : 0;
                        statistics.Devices.Add(device);
                    }
                    statisticsList.Add(statistics);
                }
                else
                {
                    // A type without expenses still appears, with zero totals and an empty device
                    // list, so every requested type is reported.
                    var statistics = new ExpenseStatistic
                    {
                        CategoryId = expenseType.Id,
                        Category = expenseType.Category,
                        Type = expenseType.Type,
                        Devices = new List<ExpenseStatisticDevice>()
                    };
                    statisticsList.Add(statistics);
                }
            }

            // Drops the groups that belong to provided types, leaving only expenses whose type id
            // matches none of them.
            groupedExpenses.RemoveAll(x => types.Any(y => x.Key == y.Id));

            if (groupedExpenses.Any())
            {
                var statistics = new ExpenseStatistic
                {
                    CategoryId = ObjectId.Empty,
                    Category = "Outros",
                    Type = Common.Enumerator.EnumExpenseType.VARIABLE
                };
                statistics.Devices = new List<ExpenseStatisticDevice>();
                foreach (var typeGroup in groupedExpenses)
                {
                    statistics.TotalCost += typeGroup.Sum(x => x.Value) / 100f;
                    statistics.TotalDevices += typeGroup.GroupBy(x => x.DeviceId).Count();
                    statistics.TotalKm += typeGroup.Sum(x => x.TotalDistance);
                    foreach (var deviceGroup in typeGroup.GroupBy(x => x.DeviceId))
                    {
                        var device = new ExpenseStatisticDevice
                        {
                            DeviceId = deviceGroup.Key.ToString(),
                            TotalCost = (double)(deviceGroup.Sum(x => x.Value) / 100f),
                            TotalKm = deviceGroup.Sum(x => x.TotalDistance)
                        };
                        device.AverageCostByKm = (device.TotalKm > 0) ? (device.TotalCost / device.TotalKm) : 0;
                        statistics.Devices.Add(device);
                    }
                }

                // No guard is needed here: at least one group remains and every group holds at
                // least one expense, so TotalDevices is at least 1.
                statistics.AverageCost = statistics.TotalCost / statistics.TotalDevices;
                statistics.AverageCostByKm = (statistics.TotalKm > 0) ? (statistics.AverageCost / statistics.TotalKm) : 0;
                statisticsList.Add(statistics);
            }

            // The overall total includes the pooled entry, and entries or devices without a
            // positive cost keep their default share. For example, entries costing 30 and 70 get
            // shares of 30 and 70, and devices costing 10 and 20 inside the first entry get about
            // 33.3 and 66.7.
            var totalExpenses = statisticsList.Sum(x => x.TotalCost);
            foreach (var statistics in statisticsList)
            {
                if (totalExpenses > 0 && statistics.TotalCost > 0)
                {
                    statistics.Share = ((statistics.TotalCost / totalExpenses) * 100);
                    foreach (var device in statistics.Devices)
                    {
                        if (device.TotalCost > 0)
                        {
                            device.Share = ((device.TotalCost / statistics.TotalCost) * 100);
                        }
                    }
                }
            }

            // Sorting by category name places the pooled entry according to its name, not
            // necessarily last.
            return statisticsList.OrderBy(x => x.Category).ToList();
        }
    }
}
