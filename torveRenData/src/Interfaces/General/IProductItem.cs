/*
 * Declares the product item catalogue: each item has a code, name, value, ncm string,
 * EnumProductOptional list, always-sell flag, nullable type and immobilized flag.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface IProductItem
    {
        void Add(int code, string name, int value, string ncm, List<EnumProductOptional> optional, bool alwaysSell, EnumProductType? type, bool isImmobilized);
        /// <summary>
        /// Unlike Add, Update returns the ProductItem.
        /// </summary>
        ProductItem Update(string productId, int code, string name, int value, string ncm, List<EnumProductOptional> optional, bool alwaysSell, EnumProductType? type, bool isImmobilized);
        void Delete(string productId);
        ProductItem Get(string productId);
        List<ProductItem> GetAll();
    }
}
