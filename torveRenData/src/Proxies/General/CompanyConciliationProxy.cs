/*
 * Stores bank conciliation entries and turns them into monthly totals. An entry is added with an
 * optional category, and a missing category is stored as ObjectId.Empty. The Update overloads load
 * an entry by id with Get, change a few fields and save the whole document back. GetReport runs a
 * match, project and group pipeline on the server, leaves uncategorized entries out, reads the
 * result back through ConciliationAggregation and KeyData, and turns each group into one
 * ConciliationReportData dated on the first day of its month.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Driver.Builders;

namespace _torveRen.Data.Proxies.General
{

    public class CompanyConciliationProxy : MongoBase<CompanyConciliation, MongoPrimary>, ICompanyConciliation
    {

        public CompanyConciliation Add(EnumBank bank, string origin, string lot, string document, string code, string guid, string description, int value, bool isDebit, bool doNotAccount, string observation, string transactionId, string transactionName, DateTime date)
        {
            var item = new CompanyConciliation()
            {
                Value = value,
                Description = description,
                Bank = bank.ToInt(),
                CategoryName = transactionName,
                ID_Category = !string.IsNullOrEmpty(transactionId) ? new ObjectId(transactionId) : ObjectId.Empty,
                Code = code,
                Date = date,
                Document = document,
                Guid = guid,
                IsDebit = isDebit,
                DoNotAccount = doNotAccount,
                Lot = lot,
                Observation = observation,
                Origin = origin,
            };

            MongoAdd(item);
            return item;
        }

        public CompanyConciliation Update(string itemId, string transactionId, string transactionName, bool doNotAccount)
        {
            // Both Update overloads read the full entry and write it back with MongoSave, so the
            // fields they don't set keep their loaded values.
            var item = Get(itemId);
            item.CategoryName = transactionName;
            item.DoNotAccount = doNotAccount;
            item.ID_Category = !string.IsNullOrEmpty(transactionId) ? new ObjectId(transactionId) : ObjectId.Empty;
            MongoSave(item);

            return item;
        }

        public void Update(string itemId, bool isDebit, bool doNotAccount)
        {
            var item = Get(itemId);
            item.IsDebit = isDebit;
            item.DoNotAccount = doNotAccount;
            MongoSave(item);
        }

        public void Delete(Interval interval)
        {
            // Both bounds are inclusive, so entries dated exactly at interval.Start or at
            // interval.End are removed too.
            MongoDelete(Query.And(
                Query.GTE(PropertyName(x => x.Date), interval.Start),
                Query.LTE(PropertyName(x => x.Date), interval.End)));
        }

        public CompanyConciliation Get(string itemId)
        {
            return MongoSingle(Query.EQ(PropertyName(x => x.ID), new ObjectId(itemId)));
        }

        public List<CompanyConciliation> GetAll(Interval interval)
        {
            // These are the same inclusive bounds as Delete, and entries with equal dates are
            // ordered by CategoryName.
            return MongoSelect(x => x.Date >= interval.Start && x.Date <= interval.End)
                .OrderBy(x => x.Date)
                .ThenBy(x => x.CategoryName)
                .ToList();
        }

        public List<CompanyConciliation> GetAll(string categoryId)
        {
            return MongoSelect(Query.EQ(PropertyName(x => x.ID_Category), new ObjectId(categoryId))).ToList();
        }

        public IEnumerable<ConciliationReportData> GetReport(Interval interval)
        {
            // Keeps only entries inside the inclusive interval that have a category.
            var filter = new BsonDocument
            {
                { "$match", new BsonDocument
                    {
                        { nameof(CompanyConciliation.Date), new BsonDocument { {"$gte", interval.Start}, {"$lte", interval.End} } },
                        { nameof(CompanyConciliation.ID_Category), new BsonDocument { {"$ne", ObjectId.Empty} } },
                    }
                }
            };

            // Shifts each date by the UTC offset in milliseconds before $year and $month group it,
            // so months follow local time. For an offset of -3 this adds -10,800,000 ms, i.e.
            // takes three hours off.
            var project = new BsonDocument
            {
                { "$project", new BsonDocument
                    {
                        { nameof(CompanyConciliation.Value), $"${nameof(CompanyConciliation.Value)}" }, { nameof(CompanyConciliation.ID_Category), $"${nameof(CompanyConciliation.ID_Category)}" },  { nameof(CompanyConciliation.IsDebit), $"${nameof(CompanyConciliation.IsDebit)}" }, { nameof(CompanyConciliation.DoNotAccount), $"${nameof(CompanyConciliation.DoNotAccount)}" }, { nameof(CompanyConciliation.Date), new BsonDocument { {"$add", BsonValue.Create(new object[] { $"${nameof(CompanyConciliation.Date)}", DateTimeUtil.GetUtcOffSet(interval.Start) * 1000 * 60 * 60 })}}},
                    }
                }
            };

            // Groups by debit flag, do-not-account flag, category, year and month, and sums Value.
            // Two credit entries of one category in March, worth 100 and 250, give one group worth
            // 350, while a debit entry of the same category and month forms a group of its own.
            var group = new BsonDocument()
            {
                { "$group", new BsonDocument
                    {
                        { "_id", new BsonDocument
                            {
                                { nameof(CompanyConciliation.IsDebit), $"${nameof(CompanyConciliation.IsDebit)}" },
                                { nameof(CompanyConciliation.DoNotAccount), $"${nameof(CompanyConciliation.DoNotAccount)}" },
                                { nameof(CompanyConciliation.ID_Category), $"${nameof(CompanyConciliation.ID_Category)}" },
                                { "Year", new BsonDocument{ { "$year", $"${nameof(CompanyConciliation.Date)}" } } },
                                { "Month", new BsonDocument{ { "$month", $"${nameof(CompanyConciliation.Date)}" } } }
                            }
                        },
                        { "value", new BsonDocument { { "$sum", $"${nameof(CompanyConciliation.Value)}" } } },
                    }
                }
            };


            // The aggregation output is turned into JSON and deserialized as a list of
            // ConciliationAggregation, so the field names built above must match that class and
            // KeyData.
            var aggregations = MongoAggregate(filter, project, group).ToJson();
            var bsonData = BsonSerializer.Deserialize<List<ConciliationAggregation>>(aggregations);

            return bsonData
                .Select(x => new ConciliationReportData()
                {
                    IsDebit = x.Key.IsDebit,
                    DoNotAccount = x.Key.DoNotAccount,
                    CategoryId = x.Key.ID_Category.ToString(),
                    Date = new DateTime(x.Key.Year, x.Key.Month, 1),
                    Value = x.Value,
                })
                .OrderBy(x => x.CategoryId);
        }

        #region Create Index

        internal void CreateIndexes() { }

        #endregion

    }

    /// <summary>
    /// Holds one $group result: Key receives the _id document and Value the summed "value" field,
    /// both named by BsonElement to match the group stage.
    /// </summary>
    public class ConciliationAggregation
    {
        [BsonElement("_id")]
        public KeyData Key;

        [BsonElement("value")]
        public int Value;
    }
    /// <summary>
    /// Holds the fields of the group _id, and each property name must equal a key set in the group
    /// stage of GetReport for deserialization to fill it.
    /// </summary>
    public class KeyData
    {
        public bool DoNotAccount { get; set; }
        public bool IsDebit { get; set; }
        public ObjectId ID_Category { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
    }
}
