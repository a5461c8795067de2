/*
 * Declares the data-access contract for bills. Bills are created with plans, installments, bank,
 * payment type, protest and billing data. They are then changed in value, bank, payment type,
 * status, invoices, operations and payments, and their e-mail and SMS sends are counted. Bills are
 * queried by id, bank code, due and payment intervals, user, paging and sorting, and users' search
 * queries. Monetary values such as value and valueNfse are ints, while Add takes discount as a
 * double. Several overloads default status to EnumBillStatus.PENDING, so omitting it passes
 * PENDING.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Gateway;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Criteria;
using System;
using System.Collections.Generic;
using _torveRen.Common.Data.User;
using _torveRen.Common.Data.General;
using MongoDB.Bson;

namespace _torveRen.Data.Interfaces.General
{
    public interface IBill
    {
        /// <summary>
        /// The status defaults to PENDING when omitted. The long code goes together with bank and
        /// isBulkEmission, the same trio that Get(bank, code, isBulkEmission) and GetLastCode use.
        /// </summary>
        Bill Add(string userId, string updaterId, string branchId, List<ObjectId> plans, bool allowInstallments, int numberOfInstallments, long code, int value, int valueNfse, double discount, string description, DateTime dueTime, DateTime? referTime,
            EnumCurrency currency, EnumBillType type, EnumBillPaymentType paymentType, int maxDaysToPay, EnumBank bank, bool isBulkEmission, bool isProduction, Dictionary<string, string> billing, List<BillDevice> devices, bool doIncludeProtestInformation, int numerOfDaysToProtest, string walletCode, EnumBillStatus billStatus = EnumBillStatus.PENDING);
        /// <summary>
        /// discountValue is a nullable int here, while Add takes discount as a double.
        /// </summary>
        Bill Update(string billId, string updaterId, int value, int valueNfse, int? discountValue, string description, EnumBillType type, DateTime dueTime, bool registry);
        /// <summary>
        /// Changes the bank and the long code together.
        /// </summary>
        Bill UpdateBank(string updaterId, string billId, EnumBank bank, long code);
        Bill UpdateType(string updaterId, string billId, EnumBillPaymentType type, EnumBank bank);
        Bill UpdateKobanaId(string billId, int kobanaId);
        void DoNotSend(string billId, bool doNotSend);
        void IncrementNumberSentEmail(string billId);
        void IncrementNumberSentSms(string billId);
        /// <summary>
        /// This void overload edits only the description, billing map and device list, unlike the
        /// Bill-returning Update above.
        /// </summary>
        void Update(string billId, string updaterId, string description, Dictionary<string, string> billing, List<BillDevice> devices);
        Bill UpdateStatus(string billId, string updaterId, EnumBillStatus status);
        /// <summary>
        /// paidValue is nullable, so a payment can be recorded with no amount given.
        /// </summary>
        void MarkAsPaid(string billId, string updaterId, int? paidValue, DateTime time);
        void UpdateOperation(string billId, string updaterId, BillOperation operation);
        Bill AddInvoice(string billId, string fileId, string updaterId, BillInvoice invoice);
        Bill Get(string billId);
        /// <summary>
        /// Looks a bill up by bank, code and bulk-emission flag together.
        /// </summary>
        Bill Get(EnumBank bank, long code, bool isBulkEmission);
        Bill GetFirstDueTime(string userId);
        Bill GetLastDueTimeOfTrackingService(string userId);
        void CancelInvoice(string billId, string fileId, string updaterId);
        bool IsPlanInAnyBill(string userId, string planId, DateTime date);
        List<Bill> GetAllExpired();
        List<Bill> GetAll(EnumBillStatus status);
        List<Bill> GetAllBulk();
        List<Bill> GetAllPaid(Interval interval);
        List<Bill> GetAllPaid(string userId, Interval interval);
        List<Bill> GetAllPaid(Interval interval, List<string> usersId);
        List<Bill> GetAllAwaitingToBeSent(Interval interval);
        /// <summary>
        /// Status defaults to PENDING (open) when not given.
        /// </summary>
        List<Bill> GetAll(string userId, EnumBillStatus status = EnumBillStatus.PENDING);
        /// <summary>
        /// Adds Paging and Sorting&lt;Bill&gt; to the per-user query; the status still defaults to
        /// PENDING.
        /// </summary>
        List<Bill> GetAll(string userId, Paging paging, Sorting<Bill> sorting, EnumBillStatus status = EnumBillStatus.PENDING);
        /// <summary>
        /// onlyWithInvoice is a nullable bool defaulting to null, giving a third value besides true
        /// and false.
        /// </summary>
        List<Bill> GetAll(Interval interval, EnumBillStatus status = EnumBillStatus.PENDING, bool? onlyWithInvoice = null);
        List<Bill> GetAllToBePaidExcludingSubscription();
        List<IncomeData> GetIncomingPrevisionDiscounted(DateTime start);
        List<IncomeData> GetIncomingPrevisionProducts(DateTime start);
        List<SearchData> Search(string query);
        List<IncomeData> GetIncomingPrevisionServices(DateTime start);
        List<Bill> GetAll(EnumBank bank);
        List<Bill> GetAll(EnumBank bank, EnumBillStatus status);
        List<Bill> GetByFileId(string fileId);
        /// <summary>
        /// Takes the bank and bulk-emission flag used by Add, plus isProduction and isRegistered;
        /// isRegistered defaults to true.
        /// </summary>
        long GetLastCode(EnumBank bank, bool isBulkEmission, bool isProduction, bool isRegistered = true);
        /// <summary>
        /// intervalPaidTime defaults to null, so callers can pass only the due-time interval.
        /// </summary>
        List<Bill> GetAllForChanging(List<string> userids, Interval intervalDueTime, Interval intervalPaidTime = null);
        /// <summary>
        /// The value arrives as a string, unlike the int amounts used elsewhere in this interface.
        /// </summary>
        void AddPartialPayment(string id, string value, string updaterUserName);

    }
}
