/*
 * Stores, updates, queries and searches payment records through the MongoBase helpers, using the
 * legacy Query and SortBy builders along with LINQ-style MongoSelect. Enum fields are kept as
 * integers through ToInt, so every status filter compares against status.ToInt(). Add builds and
 * inserts a record, and each UpdateStatus overload loads the whole document with Get, changes
 * fields and writes it back with MongoSave. GetIncomeHistory runs a server-side map-reduce that
 * groups accepted payments by calendar day and totals gross and net values, read back through the
 * two nested result classes.
 */
using _torveRen.Common.Data;
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Gateway;
using _torveRen.Common.Text;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace _torveRen.Data.Proxies.General
{
    public class PaymentProxy : MongoBase<Payment, MongoPrimary>, IPayment
    {
        public Payment Add(
            string userId,
            string itemId,
            string code,
            Int32 value,
            Int32 netValue,
            Int32 feeValue,
            Int32 numberInstalments,
            Double discount,
            String cardNumber,
            String description,
            EnumCurrency currency,
            EnumPaymentFlag paymentFlag,
            EnumPaymentType paymentType,
            EnumPaymentSection paymentSection,
            DateTime paymentDate,
            DateTime? dueDate,
            DateTime? referDate,
            EnumPaymentStatus status = EnumPaymentStatus.SUBMITTED,
            String tId = "",
            String? branchDocument = null)
        {
            // Dates whose Kind is already UTC are stored as given, while Local or Unspecified
            // values are converted from the South America standard zone. A null dueDate or
            // referDate stays null, and tId and branchDocument default to an empty string and
            // null.
            var item = new Payment()
            {
                ID_User = ObjectId.Parse(userId),
                ID_Item = itemId,
                Code = code,
                Value = value,
                NetValue = netValue,
                FeeValue = feeValue,
                NumberInstalments = numberInstalments,
                Description = description,
                Discount = discount,
                PaymentCurrency = currency.ToInt(),
                PaymentFlag = paymentFlag.ToInt(),
                PaymentType = paymentType.ToInt(),
                PaymentSection = paymentSection.ToInt(),
                DueTime = dueDate.HasValue ? (dueDate.Value.Kind == DateTimeKind.Utc ? dueDate : DateTimeUtil.ToUtc(dueDate.Value, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME)) : null,
                ReferTime = referDate.HasValue ? (referDate.Value.Kind == DateTimeKind.Utc ? referDate : DateTimeUtil.ToUtc(referDate.Value, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME)) : null,
                CreationTime = paymentDate.Kind == DateTimeKind.Utc ? paymentDate : DateTimeUtil.ToUtc(paymentDate, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME),
                Status = status.ToInt(),
                CardNumber = cardNumber,
                TID = tId,
                BranchDocument = branchDocument
            };

            // The same instance passed to MongoAdd is returned to the caller.
            MongoAdd(item);

            return item;
        }

        public void UpdateStatus(string paymentId, EnumPaymentStatus messageStatus)
        {
            // The record is saved whole with MongoSave rather than through a field update, so
            // every field is written back as Get read it.
            var item = Get(paymentId);
            item.Status = messageStatus.ToInt();
            MongoSave(item);
        }

        public void UpdateStatus(string paymentId, string tId, EnumPaymentStatus messageStatus)
        {
            var item = Get(paymentId);
            item.TID = tId;
            item.Status = messageStatus.ToInt();
            MongoSave(item);
        }

        public void UpdateStatus(string paymentId, string tId, string pan, EnumPaymentStatus messageStatus)
        {
            var item = Get(paymentId);
            item.TID = tId;
            item.Pan = pan;
            item.Status = messageStatus.ToInt();
            MongoSave(item);
        }

        public void Remove(string paymentId)
        {
            MongoDelete(Query.EQ(PropertyName(x => x.ID), ObjectId.Parse(paymentId)));
        }

        public Payment Get(string paymentId)
        {
            return MongoSingle(Query.EQ(PropertyName(x => x.ID), ObjectId.Parse(paymentId)), true);
        }

        public List<Payment> GetAll(Interval interval, EnumPaymentStatus status = EnumPaymentStatus.ACCEPTED)
        {
            // Both interval bounds are inclusive and results come back newest first; without a
            // status argument only ACCEPTED payments are returned.
            var result = MongoSelect(c =>
                c.CreationTime >= interval.Start &&
                c.CreationTime <= interval.End &&
                c.Status == status.ToInt()).OrderByDescending(x => x.CreationTime);

            return result.ToList();
        }

        public List<Payment> GetAll(string userId, EnumPaymentStatus status = EnumPaymentStatus.ACCEPTED)
        {
            // userId is parsed into an ObjectId for the comparison, so an invalid id throws.
            var result = MongoSelect(c =>
                c.ID_User == ObjectId.Parse(userId) &&
                c.Status == status.ToInt()).OrderByDescending(x => x.CreationTime);

            return result.ToList();
        }

        public List<ChartData> GetIncomeHistory(Interval interval)
        {
            var atualDate = DateTimeUtil.UtcNow;

            var map = new StringBuilder();
            map.Append("function() { ");
            map.AppendFormat("var today = new Date({0}, {1}, {2});", atualDate.Year, atualDate.Month, atualDate.Day);
            // The emit key is the payment's calendar day with the time of day dropped, so every
            // payment on one day lands under the same key.
            map.Append("var date = new Date(this.CreationTime.getFullYear(), this.CreationTime.getMonth(), this.CreationTime.getDate());");
            // Records without a positive NetValue use the gross value here, as the reduce does,
            // since a day with a single value is not reduced.
            map.Append("var netValue = this.NetValue !== undefined && this.NetValue > 0 ? this.NetValue : this.Value;");
            map.Append("emit(date, { value: this.Value, netValue: netValue }); ");
            map.Append("}");

            var reduce = new StringBuilder();
            reduce.Append("function(key, values) { ");
            reduce.Append("var result = { value: 0, netValue: 0 }; ");
            reduce.Append("values.forEach(function (v) { ");
            reduce.Append("result.value += v.value; ");
            // The reduce may run again over its own outputs, whose netValue is already a sum, so
            // the fallback to value applies only when that sum is zero. Example: one day with
            // Value 1000 / NetValue 900 and Value 500 / NetValue 0 gives value 1500 and netValue
            // 1400.
            reduce.Append("result.netValue += v.netValue > 0 ? v.netValue : v.value; ");
            reduce.Append(" }); ");
            reduce.Append("return result; ");
            reduce.Append("}");

            // The query limits the input to ACCEPTED payments created within the inclusive
            // interval, and the sort feeds them to the map in ascending creation order.
            var items = MongoMapReduce(
                BsonJavaScript.Create(map.ToString()),
                BsonJavaScript.Create(reduce.ToString()),
                Query.And(
                    Query.EQ(PropertyName(x => x.Status), EnumPaymentStatus.ACCEPTED.ToInt()),
                    Query.GTE(PropertyName(x => x.CreationTime), interval.Start),
                    Query.LTE(PropertyName(x => x.CreationTime), interval.End)),
                SortBy.Ascending(PropertyName(x => x.CreationTime)))
                .GetResultsAs<PaymentMapReduceChart>();

            // x.Value is the reduced object, so x.Value.Value is the gross total for the day held
            // in Date.
            return items.Select(x => new ChartData()
            {
                Date = x.Date,
                Value = x.Value.Value,
                NetValue = x.Value.NetValue
            }).ToList();
        }

        public List<SearchData> Search(string query)
        {
            // The raw query is passed through MapCharsForRegex before it is used as a pattern.
            query = Text.MapCharsForRegex(query, false);

            // One case-insensitive regex is applied to Code, TID, CardNumber and Description, and
            // the Or below returns a payment if any of the four fields matches.
            var criterias = new IMongoQuery[]
            {
                Query.Matches(PropertyName(x => x.Code), new BsonRegularExpression(new System.Text.RegularExpressions.Regex(query, System.Text.RegularExpressions.RegexOptions.IgnoreCase))),
                Query.Matches(PropertyName(x => x.TID), new BsonRegularExpression(new System.Text.RegularExpressions.Regex(query, System.Text.RegularExpressions.RegexOptions.IgnoreCase))),
                Query.Matches(PropertyName(x => x.CardNumber), new BsonRegularExpression(new System.Text.RegularExpressions.Regex(query, System.Text.RegularExpressions.RegexOptions.IgnoreCase))),
                Query.Matches(PropertyName(x => x.Description), new BsonRegularExpression(new System.Text.RegularExpressions.Regex(query, System.Text.RegularExpressions.RegexOptions.IgnoreCase))),
            };

            var search = Query.Or(criterias);

            // Each match is projected into the shared SearchData shape: ID_Item carries the
            // payer's user id, Value the formatted amount, Value2 the code and Value3 the TID.
            var items = MongoSelect(search)
                .Select(x => new SearchData
                {
                    ID = x.ID.ToString(),
                    ID_Item = x.ID_User.ToString(),
                    Value = x.ValueFormatted,
                    Value2 = x.Code.ToString(),
                    Value3 = x.TID,
                    Content = x.Description,
                    CreationTime = x.CreationTime,
                    SearchType = EnumSearchType.PAYMENT,
                });

            return items.ToList();
        }

        internal void CreateIndexes()
        {
            // nothing to do
        }

        /// <summary>
        /// Matches each map-reduce output document, whose _id is the day key emitted by the map and
        /// whose value is the reduce result.
        /// </summary>
        public class PaymentMapReduceChart
        {
            [BsonElement("_id")]
            public DateTime Date { get; set; }

            [BsonElement("value")]
            public PaymentMapReduceChartValue Value { get; set; }
        }

        /// <summary>
        /// Mirrors the object built by the map and reduce functions, so the BsonElement names must
        /// stay equal to the value and netValue keys in that JavaScript.
        /// </summary>
        public class PaymentMapReduceChartValue
        {
            [BsonElement("value")]
            public Int32 Value { get; set; }

            [BsonElement("netValue")]
            public Int32 NetValue { get; set; }
        }
    }
}
