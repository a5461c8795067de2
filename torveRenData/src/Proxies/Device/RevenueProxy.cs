/*
 * Stores and queries revenue entries in a MongoDB collection through the helpers of MongoBaseNew.
 * Add can expand one entry into extra dated copies through ProrateRevenue. These copies are tied
 * together by a shared AssignmentId and are inserted before the original. Delete uses that
 * AssignmentId to remove the other copies of an entry that reports IsProrated. Reads filter by
 * user and sort in memory after the query returns.
 */
using _torveRen.Common.Domain;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device
{
    public class RevenueProxy : MongoBaseNew<Common.Domain.Revenue>, IRevenue
    {
        public RevenueProxy() : base(true, true, true, true, false)
        {
        }

        public Common.Domain.Revenue Add(Common.Domain.Revenue revenue)
        {
            // A prorated entry is split into RepeatValue equal parts. For Value 300, RepeatValue 3
            // and ProratedMonths 30, Value becomes 100 and ProrateRevenue adds copies dated 30 and
            // 60 days after InputDate, while the original at day 0 is the third part.
            if (revenue.ProratedMonths != null && revenue.ProratedMonths != 0)
            {
                // RepeatValue must have a value here, since reading Value of an empty nullable
                // throws InvalidOperationException.
                revenue.Value = revenue.Value / revenue.RepeatValue.Value;
                // The id is set before ProrateRevenue clones the entry, so each clone is built
                // from an entry that already holds it.
                revenue.AssignmentId = ObjectId.GenerateNewId();
                ProrateRevenue(revenue, 0);
            }

            // Both branches can run for one entry; the repeat then keeps the split's AssignmentId, so
            // all copies share the original's id.
            if (revenue.RepeatMonths != null && revenue.RepeatMonths != 0)
            {
                if (revenue.ProratedMonths == null || revenue.ProratedMonths == 0)
                    revenue.AssignmentId = ObjectId.GenerateNewId();
                // When the split above also ran, the repeats are cloned from the already divided
                // Value.
                ProrateRevenue(revenue, 1);
            }

            // The original is inserted last, after ProrateRevenue has stored its copies.
            MongoInsert(revenue);

            return revenue;
        }

        /// <summary>
        /// Overwrites the listed fields of the one entry matching id. Fields not listed, such as
        /// UserId and AssignmentId, keep their stored values, and other entries sharing its
        /// AssignmentId are not changed.
        /// </summary>
        public void Update(string id, Common.Domain.Revenue revenue)
        {
            MongoUpdate(
                 mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                 mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.InputDate, revenue.InputDate),
                    mongoUpdate.Set(x => x.InputEndDate, revenue.InputEndDate),
                    mongoUpdate.Set(x => x.DeviceId, revenue.DeviceId),
                    mongoUpdate.Set(x => x.DeviceName, revenue.DeviceName),
                    mongoUpdate.Set(x => x.ProviderId, revenue.ProviderId),
                    mongoUpdate.Set(x => x.ProviderName, revenue.ProviderName),
                    mongoUpdate.Set(x => x.Types, revenue.Types),
                    mongoUpdate.Set(x => x.Value, revenue.Value),
                    mongoUpdate.Set(x => x.CommodityValue, revenue.CommodityValue),
                    mongoUpdate.Set(x => x.NetValue, revenue.NetValue),
                    mongoUpdate.Set(x => x.Quantity, revenue.Quantity),
                    mongoUpdate.Set(x => x.StipulatedFreight, revenue.StipulatedFreight),
                    mongoUpdate.Set(x => x.DriverCommission, revenue.DriverCommission),
                    mongoUpdate.Set(x => x.Weight, revenue.Weight),
                    mongoUpdate.Set(x => x.DriverId, revenue.DriverId),
                    mongoUpdate.Set(x => x.DriverName, revenue.DriverName),
                    mongoUpdate.Set(x => x.ReceiptNumber, revenue.ReceiptNumber),
                    mongoUpdate.Set(x => x.NetValueCalculationType, revenue.NetValueCalculationType),
                    mongoUpdate.Set(x => x.AreaId, revenue.AreaId),
                    mongoUpdate.Set(x => x.AreaName, revenue.AreaName),
                    mongoUpdate.Set(x => x.EndAreaId, revenue.EndAreaId),
                    mongoUpdate.Set(x => x.EndAreaName, revenue.EndAreaName),
                    mongoUpdate.Set(x => x.SumToGrossRevenue, revenue.SumToGrossRevenue),
                    mongoUpdate.Set(x => x.Odometer, revenue.Odometer),
                    mongoUpdate.Set(x => x.EndOdometer, revenue.EndOdometer),
                    mongoUpdate.Set(x => x.Attachments, revenue.Attachments),
                    mongoUpdate.Set(x => x.ValuePerLiter, revenue.ValuePerLiter),
                    mongoUpdate.Set(x => x.WeightedAverageCost, revenue.WeightedAverageCost)
                )
             );
        }

        public void Delete(string id)
        {
            var revenue = Get(id);

            // Other entries are matched by AssignmentId with this entry's own Id excluded, and the
            // entry itself is removed by id afterwards.
            if (revenue.IsProrated)
            {
                MongoDelete(mongoFilter.And(
                    mongoFilter.Eq(x => x.AssignmentId, revenue.AssignmentId),
                    mongoFilter.Ne(x => x.Id, revenue.Id)
                ));
            }

            MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }

        public Common.Domain.Revenue Get(string id)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }

        public List<Common.Domain.Revenue> GetAll(string userId)
        {
            // Sorting by InputDate happens in memory after all of the user's entries are loaded.
            return MongoList(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId))).OrderBy(x => x.InputDate).ToList();
        }


        /// <summary>
        /// Both interval ends are inclusive. An empty devices or providers list, or a null or empty
        /// drivers list, leaves that field unfiltered. Each id string goes through ObjectId.Parse,
        /// which throws FormatException on malformed input.
        /// </summary>
        public List<Common.Domain.Revenue> GetAll(string userId, List<string> devices, List<string> providers, Interval interval, bool onlyWithTrafficFine = false, List<string> drivers = null)
        {
            var filters = new List<FilterDefinition<Common.Domain.Revenue>>();
            filters.Add(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));
            filters.Add(mongoFilter.Gte(x => x.InputDate, interval.Start));
            filters.Add(mongoFilter.Lte(x => x.InputDate, interval.End));

            if (devices.Count > 0)
            {
                filters.Add(mongoFilter.In(x => x.DeviceId, devices.Select(ObjectId.Parse)));
            }

            if (providers.Count > 0)
            {
                filters.Add(mongoFilter.In(x => x.ProviderId, providers.Select(ObjectId.Parse)));
            }

            if (drivers?.Count > 0)
            {
                filters.Add(mongoFilter.In<ObjectId>("DriverId", drivers.Select(ObjectId.Parse)));
            }

            // Results come grouped by DeviceId, and ordered by InputDate within each device.
            return MongoList(mongoFilter.And(filters)).OrderBy(x => x.DeviceId).ThenBy(x => x.InputDate).ToList();
        }

        public void DeleteFile(string id, string url)
        {
            // Pull removes every element of Attachments equal to url, and an entry with no match
            // is left unchanged.
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)), mongoUpdate.Pull(x => x.Attachments, url));
        }

        /// <summary>
        /// Builds clones of revenue, each with a fresh Id and a shifted InputDate, and inserts them
        /// in one call. Type 0 adds RepeatValue minus one copies spaced ProratedMonths days apart,
        /// type 1 adds RepeatValue copies spaced RepeatMonths days apart, and any other type leaves
        /// the list empty.
        /// </summary>
        public void ProrateRevenue(Common.Domain.Revenue revenue, int type)
        {
            var revenues = new List<Common.Domain.Revenue>();

            switch (type)
            {
                case 0:

                    // Starts at 1 and stops below RepeatValue because the original entry counts as
                    // the first part of the split.
                    for (int i = 1; i < revenue.RepeatValue.Value; i++)
                    {
                        var item = revenue.Clone();
                        item.Id = ObjectId.GenerateNewId();
                        // The ProratedMonths value is used as a count of days for the offset.
                        item.InputDate = revenue.InputDate.AddDays(i * revenue.ProratedMonths.Value);
                        revenues.Add(item);
                    }
                    break;

                case 1:
                    // Runs up to RepeatValue inclusive, so the original is stored alongside
                    // RepeatValue repeats. For example, RepeatValue 2 and RepeatMonths 30 add
                    // copies at 30 and 60 days.
                    for (int i = 1; i <= revenue.RepeatValue.Value; i++)
                    {
                        var item = revenue.Clone();
                        item.Id = ObjectId.GenerateNewId();
                        item.InputDate = revenue.InputDate.AddDays(i * revenue.RepeatMonths.Value);
                        revenues.Add(item);
                    }

                    break;
            }

            MongoInsert(revenues);
        }
    }
}
