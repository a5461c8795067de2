/*
 * Creates, edits, deletes and lists ProductSprayer documents that belong to a user, using the
 * MongoBaseNew filter, update and sort helpers. Insert and Update each have two overloads, and the
 * two differ only in whether Category is set. Both Update overloads change only the listed fields
 * on the document with the given id, so CreationTime and other fields stay as stored.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;
using MongoDB.Bson;
using System.Collections.Generic;

namespace _torveRen.Data.Proxies.General
{
    public class ProductSprayerProxy : MongoBaseNew<ProductSprayer>, IProductSprayer
    {
        public ProductSprayerProxy() : base(true, false, true, true, false)
        {
        }

        public ProductSprayer Insert(string userId, string name, EnumUnitMeasure unit, string activePrinciple)
        {
            // Category is not set here, so the new document keeps the default value of that
            // property.
            ProductSprayer product = new()
            {
                UserId = ObjectId.Parse(userId),
                Name = name,
                Unit = unit,
                ActivePrinciple = activePrinciple,
                CreationTime = DateTimeUtil.UtcNow
            };

            MongoInsert(product);

            // The caller gets back the same instance that was passed to MongoInsert.
            return product;
        }

        public ProductSprayer Insert(string userId, EnumProductCategory productCategory, string name, EnumUnitMeasure unit, string activePrinciple)
        {
            ProductSprayer product = new()
            {
                UserId = ObjectId.Parse(userId),
                Category = productCategory,
                Name = name,
                Unit = unit,
                ActivePrinciple = activePrinciple,
                CreationTime = DateTimeUtil.UtcNow
            };

            MongoInsert(product);
            return product;
        }

        public void Update(string id, string userId, string name, EnumUnitMeasure unit, string activePrinciple)
        {
            var filter = mongoFilter.Eq(x => x.Id, ObjectId.Parse(id));
            // Category is left untouched, so an existing category survives this update. UserId is
            // overwritten as well, so an update can move a product into another user's GetAll
            // list.
            var update = mongoUpdate.Combine(
                mongoUpdate.Set(x => x.UserId, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.Name, name),
                mongoUpdate.Set(x => x.Unit, unit),
                mongoUpdate.Set(x => x.ActivePrinciple, activePrinciple)
            );

            MongoUpdate(filter, update);
        }
        public bool Update(string id, string userId, EnumProductCategory productCategory, string name, EnumUnitMeasure unit, string activePrinciple)
        {
            var filter = mongoFilter.Eq(x => x.Id, ObjectId.Parse(id));
            var update = mongoUpdate.Combine(
                mongoUpdate.Set(x => x.UserId, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.Category, productCategory),
                mongoUpdate.Set(x => x.Name, name),
                mongoUpdate.Set(x => x.Unit, unit),
                mongoUpdate.Set(x => x.ActivePrinciple, activePrinciple)
            );

            MongoUpdate(filter, update);
            // The method always returns this constant true, so the result does not show whether
            // any document matched the id.
            return true;
        }

        public void Delete(string id)
        {
            // A null id is ignored instead of reaching ObjectId.Parse, which would throw.
            if (id != null)
                MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }

        public List<ProductSprayer> GetAll(string userId)
        {
            // Products are listed oldest first, by CreationTime.
            return MongoList(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),mongoSort.Ascending(x=> x.CreationTime));
        }

        public ProductSprayer Get(string id)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }
    }
}
