/*
 * Declares the data-access contract for company expenses. Expenses are added and updated with
 * provider, type, receipt number, two int values, payment type, instalments and dates, and deleted
 * by id. The contract checks whether a receipt number exists and whether a type or provider is in
 * use, and lists expenses by Interval or as due.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Gateway;
using _torveRen.Common.Utilities;
using System;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface ICompanyExpense
    {
        /// <summary>
        /// competenceNfDate is nullable, while the purchase and due dates are required.
        /// </summary>
        CompanyExpense Add(string userId, string providerId, string expenseTypeId, string receiptNumber, int value, int valueFixed, EnumPaymentType paymentType, int instalments, string description, DateTime? competenceNfDate, DateTime purchaseDate, DateTime dueDate, EnumExpenseStatus expenseStatus);
        /// <summary>
        /// Takes the same fields as Add, plus the expenseId of the record to change.
        /// </summary>
        CompanyExpense Update(string userId, string expenseId, string providerId, string expenseTypeId, string receiptNumber, int value, int valueFixed, EnumPaymentType paymentType, int instalments, string description, DateTime? competenceNfDate, DateTime purchaseDate, DateTime dueDate, EnumExpenseStatus expenseStatus);
        void Delete(string expenseId);
        /// <summary>
        /// Takes the expense id together with the provider and receipt number.
        /// </summary>
        bool DoesReceiptNumberExist(string expenseId, string providerId, string receiptNumber);
        bool IsTypeBeingUsed(string expenseTypeId);
        bool IsProviderBeingUsed(string providerId);
        CompanyExpense Get(string expenseId);
        List<CompanyExpense> GetAll(Interval interval);
        List<CompanyExpense> GetAllDue();
    }
}
