/*
 * Declares the catalogue of product solutions, each bundling a list of ProductItem objects with a
 * code, name, features text and SolutionType.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface IProductSolution
    {
        void Add(int code, string name, List<ProductItem> products, string features, SolutionType type);
        void Update(string productId, int code, string name, List<ProductItem> products, string features, SolutionType solutionType);
        /// <summary>
        /// UpdateProductItem takes a single ProductItem and no solution id.
        /// </summary>
        void UpdateProductItem(ProductItem product);
        void Delete(string productId);
        ProductSolution Get(string productId);
        List<ProductSolution> GetAll();
    }
}
