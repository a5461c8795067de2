/*
 * Stores and queries expense types in MongoDB through the filter, update, sort and query helpers
 * inherited from MongoBaseNew. Ids arrive as strings and are parsed with ObjectId.Parse, which
 * throws on malformed text. Add inserts a new type, Update rewrites its editable fields and then
 * reads the document back, and the user-level queries filter by UserId.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.User;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Text.RegularExpressions;

namespace _torveRen.Data.Proxies.User
{
    public class ExpenseTypeProxy : MongoBaseNew<ExpenseType>, IExpenseType
    {
        public ExpenseTypeProxy() : base(true, true, true, true, false)
        {
        }

        public ExpenseType Add(string userId, string creatorId, string category, List<string> subCategory, EnumExpenseType type, EnumExpenseUnitOfMeasurement unitOfMeasurement, EnumExpenseCategory categoryType = EnumExpenseCategory.OTHERS)
        {
            // An empty or null creatorId leaves CreatorId null; userId must be a valid ObjectId
            // string.
            var expenseType = new ExpenseType
            {
                UserId = ObjectId.Parse(userId),
                CreatorId = !string.IsNullOrEmpty(creatorId) ? ObjectId.Parse(creatorId) : null,
                Category = category,
                CreationTime = DateTimeUtil.UtcNow,
                Type = type,
                SubCategory = subCategory,
                UnitOfMeasurement = unitOfMeasurement,
                CategoryType = categoryType
            };

            MongoInsert(expenseType);
            return expenseType;
        }

        public ExpenseType Update(string typeId, string category, List<string> subCategory, EnumExpenseType type, EnumExpenseUnitOfMeasurement unitOfMeasurement, EnumExpenseCategory categoryType = EnumExpenseCategory.OTHERS)
        {
            // Only these five fields are overwritten, so UserId, CreatorId and CreationTime keep
            // their stored values. The result comes from a fresh Get, so it reflects the document
            // as stored after the update.
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(typeId)), mongoUpdate.Combine(mongoUpdate.Set(x => x.Category, category), mongoUpdate.Set(x => x.SubCategory, subCategory), mongoUpdate.Set(x => x.Type, type), mongoUpdate.Set(x => x.UnitOfMeasurement, unitOfMeasurement), mongoUpdate.Set(x => x.CategoryType, categoryType)));
            return Get(typeId);
        }

        public void Delete(string typeId)
        {
            MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(typeId)));
        }

        public bool Exists(string userId, string name)
        {
            // Escaped case-insensitive regex anchored at both ends, so it matches only a category
            // equal to name ignoring case, e.g. "oil" matches "Oil" but not "Engine Oil".
            return MongoCount(mongoFilter.And(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)), mongoFilter.Regex(x => x.Category, BsonRegularExpression.Create(new Regex("^" + Regex.Escape(name) + "$", RegexOptions.IgnoreCase)))), false) > 0;
        }

        public ExpenseType GetByCategory(string userId, string category)
        {
            // Unlike Exists, this compares category exactly, including case, so "oil" does not
            // find "Oil".
            return MongoFirstOrDefault(mongoFilter.And(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)), mongoFilter.Eq(x => x.Category, category)));
        }

        public ExpenseType Get(string typeId)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(typeId)));
        }

        public List<ExpenseType> GetAll(string userId, EnumExpenseCategory? category)
        {
            var filters = new List<FilterDefinition<ExpenseType>>();
            filters.Add(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));
            // A null category returns all of the user's types; otherwise only those with that
            // CategoryType are returned. Results are sorted by category name, ascending.
            if (category != null)
            {
                filters.Add(mongoFilter.Eq(x => x.CategoryType, category));
            }
            return MongoList(mongoFilter.And(filters), mongoSort.Ascending(x => x.Category));
        }
    }
}
