/*
 * Declares storage for a user's stock entries. Each entry carries a status, product, provider,
 * device, receipt number, optional liters, an int value and an optional purchase date. Every write
 * after creation takes the updater's id and name.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Domain;
using System.Collections.Generic;
using System;

namespace _torveRen.Data.Interfaces.User
{
    public interface IUserStock
    {
        void Add(string userId, string creatorId, string creatorName, EnumUserStockStatus status,
            string userProductId, string userProductName, EnumUserProductsType? productType,
            string providerId, string providerName, string deviceId, string deviceName, string receiptNumber,
            int? liters, int value, DateTime? dateOfPurchase);

        /// <summary>
        /// Takes an already built UserStock, plus the updater's id and name and a separately passed
        /// device name.
        /// </summary>
        void AddByExpense(UserStock userStock, string updatedId, string updatedName, string deviceName);

        void Update(string id, string updatedId, string updatedName, EnumUserStockStatus status, string userProductId,
            string userProductName, string providerId, string providerName, string deviceId, string deviceName,
            string receiptNumber, int? liters, int value, DateTime? dateOfPurchase);


        void UpdateLiters(string id, string updatedId, string updatedName, string description, int? liters);


        UserStock Get(string id);

        /// <summary>
        /// Every filter after userId defaults to null, so callers pass only the filters they need.
        /// </summary>
        List<UserStock> GetAll(string userId, EnumUserStockStatus? status = null, string userProductId = null,
            string providerId = null, string deviceId = null, string receiptNumber = null, EnumUserProductsType? productType = null);

        void Delete(string id, string updatedId, string updatedName);

        void Insert(List<UserStock> userStockList);
    }
}
