/*
 * Declares the payment ledger. It records a payment with gross, net and fee amounts, instalments,
 * card and date fields, and moves it through EnumPaymentStatus. It reads payments by interval or
 * user, search results, and income history as ChartData.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Gateway;
using _torveRen.Common.Utilities;
using System;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface IPayment
    {
        /// <summary>
        /// New payments default to SUBMITTED with an empty transaction id.
        /// </summary>
        Payment Add(string userId, string itemId, string code, int value, int netValue, int feeValue, int numberInstalments, double discount, string cardNumber, string description, EnumCurrency currency, EnumPaymentFlag paymentFlag, EnumPaymentType paymentType, EnumPaymentSection paymentSection, DateTime paymentDate, DateTime? dueDate, DateTime? referDate, EnumPaymentStatus status = EnumPaymentStatus.SUBMITTED, string tId = "", string branchDocument = null);
        void UpdateStatus(string paymentId, EnumPaymentStatus messageStatus);
        /// <summary>
        /// The UpdateStatus overloads add, in turn, a transaction id and then a pan alongside the
        /// new status, which is named messageStatus in each.
        /// </summary>
        void UpdateStatus(string paymentId, string tId, EnumPaymentStatus messageStatus);
        void UpdateStatus(string paymentId, string tId, string pan, EnumPaymentStatus messageStatus);
        void Remove(string paymentId);
        Payment Get(string paymentId);
        /// <summary>
        /// Both GetAll overloads default to ACCEPTED (paid) payments only.
        /// </summary>
        List<Payment> GetAll(Interval interval, EnumPaymentStatus status = EnumPaymentStatus.ACCEPTED);
        List<Payment> GetAll(string userId, EnumPaymentStatus status = EnumPaymentStatus.ACCEPTED);
        List<SearchData> Search(string query);
        /// <summary>
        /// GetIncomeHistory takes no status argument, unlike GetAll.
        /// </summary>
        List<ChartData> GetIncomeHistory(Interval interval);
    }
}
