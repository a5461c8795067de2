/*
 * Stores user-owned transaction categories and looks them up by name or all at once through the
 * Mongo base class. Add stamps the creation time itself. GetByName matches one name with an
 * escaped, anchored, case-insensitive regex.
 */
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;

using MongoDB.Bson;
using MongoDB.Driver.Builders;

namespace _torveRen.Data.Proxies.General
{
    public class TransactionCategoryProxy : MongoBase<TransactionCategory, MongoSecondary>, ITransactionCategory
    {
        public TransactionCategoryProxy() : base(true, true, true) { }

        public TransactionCategory Add(string userId, string name, bool isCredit, bool doNotAccount)
        {
            // CreationTime comes from DateTimeUtil.UtcNow, not from the caller. A userId that is
            // not a valid ObjectId throws before anything is stored.
            var data = new TransactionCategory()
            {
                ID_User = ObjectId.Parse(userId),
                Name = name,
                IsCredit = isCredit,
                DoNotAccount = doNotAccount,
                CreationTime = DateTimeUtil.UtcNow
            };

            MongoAdd(data);

            return data;
        }

        /// <summary>
        /// The name is regex-escaped, so characters like "." match literally, and matched ignoring
        /// case. The pattern is anchored to the whole name, so "Food" does not match "Fast Food".
        /// </summary>
        public TransactionCategory GetByName(string name)
        {
            // Because case is ignored, names that differ only in case all match the same filter,
            // for example "food" and "Food".
            return MongoSingle(Query.Matches(PropertyName(x => x.Name), BsonRegularExpression.Create(new Regex("^" + Regex.Escape(name) + "$", RegexOptions.IgnoreCase))));
        }

        public List<TransactionCategory> GetAll()
        {
            // No filter is applied, so categories from every ID_User come back together, ordered
            // by Name.
            return MongoSelect()
                .OrderBy(x => x.Name)
                .ToList();
        }

        internal void CreateIndexes()
        {
        }
	}
}
