/*
 * Creates, edits, deletes and lists ProductItem documents through the older MongoBase helpers,
 * building id filters with the legacy Query builder. Update loads the stored item with Get,
 * overwrites its editable fields on that object and saves the whole document back. Fields that
 * Update does not set, such as CreationTime, therefore keep their stored values.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;
using MongoDB.Bson;
using MongoDB.Driver.Builders;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.General
{
    public class ProductItemProxy : MongoBase<ProductItem, MongoPrimary>, IProductItem
    {
        public ProductItemProxy() : base(true, true, true, false)
        {
        }

        public void Add(int code, string name, int value, string ncm, List<EnumProductOptional> optional, bool alwaysSell, EnumProductType? type, bool isImmobilized)
        {
            ProductItem product = new ProductItem()
            {
                Code = code,
                CreationTime = DateTimeUtil.UtcNow,
                Name = name,
                Value = value,
                Ncm = ncm,
                Optional = optional,
                AlwaysSell = alwaysSell,
                Type = type,
                IsImmobilized = isImmobilized
            };

            MongoAdd(product);
        }

        public ProductItem Update(string productId, int code, string name, int value, string ncm, List<EnumProductOptional> optional, bool alwaysSell, EnumProductType? type, bool isImmobilized)
        {
            ProductItem product = Get(productId);

            product.Code = code;
            product.Name = name;
            product.Value = value;
            product.Ncm = ncm;
            product.Optional = optional;
            product.AlwaysSell = alwaysSell;
            product.Type = type;
            product.IsImmobilized = isImmobilized;

            // MongoSave writes back the whole loaded object, and the same updated instance is then
            // returned to the caller.
            MongoSave(product);

            return product;
        }

        public void Delete(string productId)
        {
            // The id string must be a valid ObjectId, or ObjectId.Parse throws before any query
            // runs.
            MongoDelete(Query.EQ(PropertyName(x => x.Id), ObjectId.Parse(productId)));
        }

        public ProductItem Get(string productId)
        {
            return MongoSingle(Query.EQ(PropertyName(x => x.Id), ObjectId.Parse(productId)));
        }

        public List<ProductItem> GetAll()
        {
            // Products are ordered by Code, and Name breaks ties between equal codes.
            return MongoSelect().OrderBy(x => x.Code).ThenBy(x => x.Name).ToList();
        }

        internal void CreateIndexes()
        {
        }
    }
}
