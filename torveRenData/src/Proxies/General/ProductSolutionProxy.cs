/*
 * Creates, edits, deletes and lists ProductSolution documents, and each solution holds its own
 * embedded list of ProductItem objects. Update loads a solution by id, overwrites its fields and
 * saves the whole document. UpdateProductItem copies a changed ProductItem into every solution
 * that embeds an item with the same Id.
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
    public class ProductSolutionProxy : MongoBase<ProductSolution, MongoPrimary>, IProductSolution
    {
        public ProductSolutionProxy() : base(true, true, true, false)
        {
        }

        public void Add(int code, string name, List<ProductItem> products, string features, SolutionType solutionType)
        {
            ProductSolution product = new ProductSolution()
            {
                Code = code,
                CreationTime = DateTimeUtil.UtcNow,
                Name = name,
                Products = products,
                Features = features,
                Type = solutionType
            };

            MongoAdd(product);
        }

        public void Update(string productId, int code, string name, List<ProductItem> products, string features, SolutionType solutionType)
        {
            ProductSolution product = Get(productId);

            product.Code = code;
            product.Name = name;
            product.Products = products;
            product.Features = features;
            product.Type = solutionType;

            MongoSave(product);
        }

        public void UpdateProductItem(ProductItem product)
        {
            List<ProductSolution> solutions = GetAll();

            foreach (ProductSolution solution in solutions)
            {
                // Items match by Id, not by reference. If a solution lists the same item twice,
                // only the first copy is replaced in this call.
                ProductItem productDB = solution.Products.FirstOrDefault(x => x.Id == product.Id);

                if (productDB != null)
                {
                    solution.Products.Remove(productDB);
                    // The new copy is appended, so the item moves to the end of the solution's
                    // Products list.
                    solution.Products.Add(product);
                }

                // The save runs for every solution, including those without a match, so each
                // solution is written back once per call.
                MongoSave(solution);
            }
        }

        public void Delete(string productId)
        {
            MongoDelete(Query.EQ(PropertyName(x => x.Id), ObjectId.Parse(productId)));
        }

        public ProductSolution Get(string productId)
        {
            return MongoSingle(Query.EQ(PropertyName(x => x.Id), ObjectId.Parse(productId)));
        }

        public List<ProductSolution> GetAll()
        {
            // Solutions are sorted by Name only. UpdateProductItem relies on this list holding
            // every solution.
            return MongoSelect().OrderBy(x => x.Name).ToList();
        }

        internal void CreateIndexes()
        {
        }
    }
}
