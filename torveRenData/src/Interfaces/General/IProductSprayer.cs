/*
 * Declares per-user sprayer products with a name, EnumUnitMeasure unit and active principle, in
 * overloads with and without an EnumProductCategory.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface IProductSprayer
    {
        ProductSprayer Insert(string userId, string name, EnumUnitMeasure unit, string activePrinciple);
        ProductSprayer Insert(string userId, EnumProductCategory productCategory, string name, EnumUnitMeasure unit, string activePrinciple);
        void Update(string id, string userId, string name, EnumUnitMeasure unit, string activePrinciple);
        /// <summary>
        /// Only the category-taking Update returns a bool; both Insert overloads return the
        /// ProductSprayer.
        /// </summary>
        bool Update(string id, string userId, EnumProductCategory productCategory, string name, EnumUnitMeasure unit, string activePrinciple);
        void Delete(string id);
        List<ProductSprayer> GetAll(string userId);
        ProductSprayer Get(string id);
    }
}
