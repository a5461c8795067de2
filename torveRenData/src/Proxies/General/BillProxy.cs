/*
 * Stores and queries bill documents in MongoDB. It creates bills, changes fields on existing ones,
 * and runs filtered, sorted and map-reduce reads over the collection. Most write methods follow
 * the same order: load the bill with Get(billId), append a BillHistory snapshot of its current
 * state, change fields, then save the whole document with MongoSave, so History keeps the states
 * from before those changes. The counter methods and AddPartialPayment instead send a field update
 * by id and never load-and-save the full document. UpdateType relies on GetLastCode to pick the
 * next code for the bank and flag combination it sets on the bill.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Data.User;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Gateway;
using _torveRen.Common.Text;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.General;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace _torveRen.Data.Proxies.General
{
    /// <summary>
    /// Data access for Bill documents behind IBill. Most queries build their filters from
    /// PropertyName lambdas, so the stored field names follow the Bill members.
    /// </summary>
    public class BillProxy : MongoBase<Bill, MongoPrimary>, IBill
    {
        public BillProxy() : base(true, true, true, false)
        {
        }

        /// <summary>
        /// Builds a new bill from the arguments, inserts it and returns that same instance. userId
        /// and updaterId must be valid ObjectId strings or ObjectId.Parse throws. Status defaults
        /// to PENDING, CreationTime is taken from DateTimeUtil.UtcNow and History starts as an
        /// empty list.
        /// </summary>
        public Bill Add(
            string userId, 
            string updaterId, 
            string branchId,
            List<ObjectId> plans, 
            bool allowInstallments, 
            int numberOfInstallments,
            long code, 
            int value,
            int valueNfse,
            double discount,
            string description,
            DateTime dueTime,
            DateTime? referTime,
            EnumCurrency currency,
            EnumBillType type,
            EnumBillPaymentType paymentType,
            int maxDaysToPay,
            EnumBank bank,
            bool isBulkEmission,
            bool isProduction,
            Dictionary<string, string> billing,
            List<BillDevice> devices,
            bool doIncludeProtestInformation,
            int numerOfDaysToProtest,
            string walletCode,
            EnumBillStatus billStatus = EnumBillStatus.PENDING)
        {
            // Several flags are derived rather than copied. IsRegistered is true only for BILLET
            // payment. isBulkEmission false stores BankEmission true, and isProduction true stores
            // IsTest false. A null or empty branchId stores ObjectId.Empty instead of failing to
            // parse.
            var bill = new Bill
            {
                ID_User = ObjectId.Parse(userId),
                UpdaterId = ObjectId.Parse(updaterId),
                BranchId = !string.IsNullOrEmpty(branchId)? 
                    ObjectId.Parse(branchId) : 
                    ObjectId.Empty,
                Plans = plans,
                Code = code,
                AllowInstallments = allowInstallments,
                Value = value,
                ValueNfse = valueNfse,
                CreationTime = DateTimeUtil.UtcNow,
                Description = description,
                Discount = discount,
                PaymentCurrency = currency.ToInt(),
                Status = billStatus,
                DueTime = dueTime,
                ReferTime = referTime,
                History = new List<BillHistory>(),
                NumberOfInstallments = numberOfInstallments,
                Type = type,
                PaymentType = paymentType,
                IsRegistered = paymentType == EnumBillPaymentType.BILLET,
                MaxDaysToPay = maxDaysToPay,
                Bank = bank.ToInt(),
                BankEmission = !isBulkEmission,
                IsTest = !isProduction,
                Billing = billing,
                Devices = devices,
                DoIncludeProtestInformation = doIncludeProtestInformation,
                BillingWalletCode = walletCode,
                NumberOfDaysToProtest = numerOfDaysToProtest
            };

            MongoAdd(bill);

            return bill;
        }

        /// <summary>
        /// Edits the amounts, description, type and due time of an existing bill after snapshotting
        /// it. discountValue goes to DiscountValue, not to the Discount field that Add sets, and
        /// registry is stored as DoIncludeProtestInformation.
        /// </summary>
        public Bill Update(
            string billId, 
            string updaterId, 
            int value, 
            int valueNfse,
            int? discountValue, 
            string description, 
            EnumBillType type, 
            DateTime dueTime,
            bool registry)
        {
            // billId must name an existing bill, because here and in the other load-modify-save
            // methods the result is used without a null check.
            var bill = this.Get(billId);
            // Documents may lack History, so the list is created before the snapshot is appended.
            if (bill.History == null)
            {
                bill.History = new List<BillHistory>();
            }

            // The snapshot is taken before any field changes, so this entry records the bill as it
            // was. The new state lives only in the top-level fields.
            bill.History.Add(Common.Utilities.Convert.Cast<BillHistory>(bill));
            bill.UpdaterId = ObjectId.Parse(updaterId);
            bill.Value = value;
            bill.DiscountValue = discountValue;
            bill.ValueNfse = valueNfse;
            bill.Description = description;
            bill.DueTime = dueTime;
            bill.Type = type;
            bill.DoIncludeProtestInformation = registry;

            MongoSave(bill);

            return bill;
        }

        /// <summary>
        /// Moves the bill to another bank with a caller-supplied code and puts it back to PENDING,
        /// whatever its status was.
        /// </summary>
        public Bill UpdateBank(string updaterId, string billId, EnumBank bank, long code)
        {
            var bill = this.Get(billId);
            if(bill.History == null)
            {
                bill.History = new List<BillHistory>();
            }

            bill.History.Add(Common.Utilities.Convert.Cast<BillHistory>(bill));
            bill.UpdaterId = ObjectId.Parse(updaterId);
            bill.Bank = bank.ToInt();
            bill.Code = code;
            bill.Status = EnumBillStatus.PENDING;

            MongoSave(bill);
            
            return bill;
        }

        /// <summary>
        /// Switches payment type and bank, clears IsRegistered, IsTest and BankEmission, and
        /// assigns the next code in the sequence for that combination.
        /// </summary>
        public Bill UpdateType(string updaterId, string billId, EnumBillPaymentType type, EnumBank bank)
        {
            var bill = this.Get(billId);
            if (bill.History == null)
            {
                bill.History = new List<BillHistory>();
            }

            bill.History.Add(Common.Utilities.Convert.Cast<BillHistory>(bill));
            bill.UpdaterId = ObjectId.Parse(updaterId);
            bill.PaymentType = type;
            bill.Bank = bank.ToInt();
            bill.IsRegistered = false;
            bill.IsTest = false;
            bill.BankEmission = false;
            // GetLastCode(bank, true, true, false) searches BankEmission false, IsTest false and
            // IsRegistered false, the same flags set just above, so the code continues that
            // sequence. Example: if the highest such code is 1041 the bill gets 1042, and if none
            // exist GetLastCode returns 0 and the bill gets 1.
            bill.Code = this.GetLastCode(bank, true, true, false) + 1;

            MongoSave(bill);

            return bill;
        }

        /// <summary>
        /// Stores kobanaId only. Unlike the other updates it neither appends History nor changes
        /// UpdaterId.
        /// </summary>
        public Bill UpdateKobanaId(string billId, int kobanaId)
        {
            var bill = this.Get(billId);
            bill.KobanaId = kobanaId;

            MongoSave(bill);

            return bill;
        }

        /// <summary>
        /// Sets the DoNotSend flag after snapshotting. GetAllAwaitingToBeSent skips bills where it
        /// is true. UpdaterId is left unchanged.
        /// </summary>
        public void DoNotSend(string billId, bool doNotSend)
        {
            var bill = this.Get(billId);
            if(bill.History == null)
            {
                bill.History = new List<BillHistory>();
            }

            bill.History.Add(Common.Utilities.Convert.Cast<BillHistory>(bill));
            bill.DoNotSend = doNotSend;

            MongoSave(bill);
        }

        /// <summary>
        /// Sets a new status after snapshotting, with two side effects that depend on the payment
        /// type and the target status.
        /// </summary>
        public Bill UpdateStatus(string billId, string updaterId, EnumBillStatus status)
        {
            var bill = this.Get(billId);
            if (bill.History == null)
            {
                bill.History = new List<BillHistory>();
            }

            bill.History.Add(Common.Utilities.Convert.Cast<BillHistory>(bill));
            bill.UpdaterId = ObjectId.Parse(updaterId);
            bill.Status = status;

            // IsBilletAlreadyRegistered becomes true the first time a BILLET bill is put into
            // PENDING. This method never clears it, so later status changes keep it true.
            if(bill.PaymentType == EnumBillPaymentType.BILLET && !bill.IsBilletAlreadyRegistered && status == EnumBillStatus.PENDING)
            {
                bill.IsBilletAlreadyRegistered = true;
            }

            // Only CANCELLED stamps CancellationTime. Moving a bill out of CANCELLED leaves the
            // earlier time in place.
            if(status == EnumBillStatus.CANCELLED)
            {
                bill.CancellationTime = DateTimeUtil.UtcNow;
            }

            MongoSave(bill);

            return bill;
        }

        /// <summary>
        /// Sets status ACCEPTED and the given paid time. The GetAllPaid queries select bills by
        /// exactly this status and PaidTime.
        /// </summary>
        public void MarkAsPaid(string billId, string updaterId, int? paidValue, DateTime time)
        {
            var bill = this.Get(billId);
            if(bill.History == null)
            {
                bill.History = new List<BillHistory>();
            }

            bill.History.Add(Common.Utilities.Convert.Cast<BillHistory>(bill));
            bill.UpdaterId = ObjectId.Parse(updaterId);
            bill.Status = EnumBillStatus.ACCEPTED;
            bill.PaidTime = time;
            // A null paidValue records the bill's NetValue as the paid amount, and a non-null
            // value overrides it.
            bill.PaidValue = paidValue ?? bill.NetValue;

            MongoSave(bill);
        }

        /// <summary>
        /// The passed billing map and device list replace the stored ones entirely rather than
        /// being merged with them.
        /// </summary>
        public void Update(string billId, string updaterId, string description, Dictionary<string, string> billing, List<BillDevice> devices)
        {
            var bill = this.Get(billId);
            if(bill.History == null)
            {
                bill.History = new List<BillHistory>();
            }

            bill.History.Add(Common.Utilities.Convert.Cast<BillHistory>(bill));
            bill.UpdaterId = ObjectId.Parse(updaterId);
            bill.Description = description;
            bill.Billing = billing;
            bill.Devices = devices;

            MongoSave(bill);
        }

        /// <summary>
        /// Appends one operation and keeps the earlier ones. The Operations list is created for
        /// documents that lack it.
        /// </summary>
        public void UpdateOperation(string billId, string updaterId, BillOperation operation)
        {
            var bill = this.Get(billId);
            if(bill.History == null)
            {
                bill.History = new List<BillHistory>();
            }

            bill.History.Add(Common.Utilities.Convert.Cast<BillHistory>(bill));

            if(bill.Operations == null)
            {
                bill.Operations = new List<BillOperation>();
            }

            bill.UpdaterId = ObjectId.Parse(updaterId);
            bill.Operations.Add(operation);

            MongoSave(bill);
        }

        /// <summary>
        /// Uses an atomic $inc on the stored document instead of load-modify-save, so concurrent
        /// calls each count and no History entry is written. An absent field starts at 1.
        /// GetAllAwaitingToBeSent stops returning the bill once this counter leaves 0.
        /// </summary>
        public void IncrementNumberSentEmail(string billId)
        {
            MongoUpdate(
                Query.EQ(PropertyName((Bill x) => x.ID), ObjectId.Parse(billId)),
                MongoDB.Driver.Builders.Update.Inc(PropertyName((Bill x) => x.NumberSentEmails), 1)
                    );
        }

        /// <summary>
        /// Same atomic increment as the email counter, applied to NumberSentSms.
        /// </summary>
        public void IncrementNumberSentSms(string billId)
        {
            MongoUpdate(
                Query.EQ(PropertyName((Bill x) => x.ID), ObjectId.Parse(billId)),
                MongoDB.Driver.Builders.Update.Inc(PropertyName((Bill x) => x.NumberSentSms), 1)
                    );
        }

        /// <summary>
        /// Links a file to the bill and optionally stores its invoice details, creating either list
        /// for documents that lack it.
        /// </summary>
        public Bill AddInvoice(string billId, string fileId, string updaterId, BillInvoice invoice)
        {
            var bill = this.Get(billId);
            if (bill.History == null)
            {
                bill.History = new List<BillHistory>();
            }

            bill.History.Add(Common.Utilities.Convert.Cast<BillHistory>(bill));

            if (bill.InvoicesId == null)
            {
                bill.InvoicesId = new List<ObjectId>();
            }

            if(bill.BillInvoices == null)
            {
                bill.BillInvoices = new List<BillInvoice>();
            }

            // The file id is always recorded in InvoicesId, but the invoice details are kept only
            // when an invoice is given and not flagged IgnoreOnInsertion, so the two lists can
            // differ in length.
            if(invoice != null && !invoice.IgnoreOnInsertion)
            {
                bill.BillInvoices.Add(invoice);
            }

            bill.UpdaterId = ObjectId.Parse(updaterId);
            // Duplicates are not checked, so adding the same fileId twice stores it twice.
            bill.InvoicesId.Add(ObjectId.Parse(fileId));

            MongoSave(bill);

            return bill;
        }

        public void CancelInvoice(string billId, string fileId, string updaterId)
        {
            var bill = this.Get(billId);
            if (bill.History == null)
            {
                bill.History = new List<BillHistory>();
            }

            bill.History.Add(Common.Utilities.Convert.Cast<BillHistory>(bill));

            bill.UpdaterId = ObjectId.Parse(updaterId);

            // List.Remove drops only the first matching id, while RemoveAll drops every invoice
            // whose string Id equals fileId. The null-conditional calls skip bills that have no
            // such lists.
            bill.InvoicesId?.Remove(ObjectId.Parse(fileId));
            bill.BillInvoices?.RemoveAll(x => x.Id == fileId);

            MongoSave(bill);
        }

        /// <summary>
        /// Fetches one bill by its ObjectId. An id string that is not a valid 24-hex-digit ObjectId
        /// makes ObjectId.Parse throw FormatException.
        /// </summary>
        public Bill Get(string billId)
        {
            return this.MongoSingle(
                Query.EQ(PropertyName((Bill x) => x.ID), ObjectId.Parse(billId)),
                true
                );
        }

        /// <summary>
        /// Finds a bill by bank and code and accepts three document shapes. Documents with Bank and
        /// BankEmission match when BankEmission equals !isBulkEmission. Documents with Bank but no
        /// BankEmission match on bank and code. Documents with no Bank match on code alone.
        /// Example: with code 500 and isBulkEmission false, {Bank matching, Code 500, BankEmission
        /// true} matches the first branch, and any document with Code 500 and no Bank matches the
        /// third.
        /// </summary>
        public Bill Get(EnumBank bank, long code, bool isBulkEmission)
        {
            return this.MongoSingle(
                Query.Or(
                    // com emission
                    Query.And(
                        Query.Exists(PropertyName((Bill x) => x.Bank)),
                        Query.EQ(PropertyName((Bill x) => x.Bank), bank.ToInt()),
                        Query.EQ(PropertyName((Bill x) => x.Code), code),
                        Query.Exists(PropertyName((Bill x) => x.BankEmission)),
                        Query.EQ(PropertyName((Bill x) => x.BankEmission), BsonValue.Create(!isBulkEmission))
                        ),
                    // sem emission (anteriores)
                    Query.And(
                        Query.Exists(PropertyName((Bill x) => x.Bank)),
                        Query.EQ(PropertyName((Bill x) => x.Bank), bank.ToInt()),
                        Query.EQ(PropertyName((Bill x) => x.Code), code),
                        Query.NotExists(PropertyName((Bill x) => x.BankEmission))
                        ),
                    // sem bank (anteriores)
                    Query.And(
                        Query.NotExists(PropertyName((Bill x) => x.Bank)),
                        Query.EQ(PropertyName((Bill x) => x.Code), code)
                        )
                    ),
                true
                );
        }

        /// <summary>
        /// True when the user has a non-cancelled bill that contains planId and whose DueTime
        /// equals date exactly, time of day included. A DueTime that differs by any amount does not
        /// match.
        /// </summary>
        public bool IsPlanInAnyBill(string userId, string planId, DateTime date)
        {
            var list = this.MongoSelect(x => 
                        x.ID_User == ObjectId.Parse(userId) && 
                        x.Status != EnumBillStatus.CANCELLED && 
                        x.DueTime == date && x.Plans.Contains(ObjectId.Parse(planId)));

            return list.Any();
        }

        /// <summary>
        /// Returns the user's pending bill that sorts first by ascending DueTime, that is the
        /// earliest due.
        /// </summary>
        public Bill GetFirstDueTime(string userId)
        {
            return this.MongoSingle(
                Query.And(
                    Query.EQ(PropertyName((Bill x) => x.ID_User), ObjectId.Parse(userId)),
                    Query.EQ(PropertyName((Bill x) => x.Status), EnumBillStatus.PENDING.ToInt())
                    ),
                SortBy.Ascending(PropertyName((Bill x) => x.DueTime)),
                true
                );
        }

        /// <summary>
        /// Among the user's PENDING or ACCEPTED tracking-service bills, returns the one with the
        /// latest DueTime. Cancelled and other statuses are ignored.
        /// </summary>
        public Bill GetLastDueTimeOfTrackingService(string userId)
        {
            return this.MongoSingle(
                Query.And(
                    Query.EQ(PropertyName((Bill x) => x.ID_User), ObjectId.Parse(userId)),
                    Query.Or(
                        Query.EQ(PropertyName((Bill x) => x.Status), EnumBillStatus.PENDING.ToInt()),
                        Query.EQ(PropertyName((Bill x) => x.Status), EnumBillStatus.ACCEPTED.ToInt())
                        ),
                    Query.EQ(PropertyName((Bill x) => x.Type), EnumBillType.TRACKING_SERVICE.ToInt())
                    ),
                SortBy.Descending(PropertyName((Bill x) => x.DueTime)),
                true
                );
        }

        /// <summary>
        /// Checks for the user's other bills, billId itself excluded, whose DueTime lies in the
        /// interval with both ends inclusive. Status is not filtered, so cancelled bills count too.
        /// </summary>
        public bool AnyWithSomeDueDate(string userId, string billId, Interval interval)
        {
            var exp = Query.And(
                    Query.EQ(PropertyName((Bill x) => x.ID_User), ObjectId.Parse(userId)),
                    Query.NE(PropertyName((Bill x) => x.ID), ObjectId.Parse(billId)),
                    Query.And(
                        Query.GTE(PropertyName((Bill x) => x.DueTime), interval.Start),
                        Query.LTE(PropertyName((Bill x) => x.DueTime), interval.End)
                        )
                    );

            return this.MongoCount(exp) > 0;
        }

        /// <summary>
        /// Selects pending bills that are more than 20 days past due, judged either by their
        /// current DueTime or by any earlier version kept in History. Example: a bill first due 25
        /// days ago and later moved to next week still matches through its History snapshot.
        /// Results are grouped by user, oldest creation first.
        /// </summary>
        public List<Bill> GetAllExpired()
        {
            var exp = Query.And(
                    Query.EQ(PropertyName((Bill x) => x.Status), EnumBillStatus.PENDING.ToInt()),
                    Query.Or(
                        Query.LT(PropertyName((Bill x) => x.DueTime), DateTimeUtil.UtcNow.AddDays(-20)),
                        Query.ElemMatch(PropertyName((Bill x) => x.History), 
                            Query.LT(PropertyName((Bill x) => x.DueTime), DateTimeUtil.UtcNow.AddDays(-20))
                            )
                        )
                    );

            return this.MongoSelect(exp, 
                SortBy.Ascending(PropertyName((Bill x) => x.ID_User), PropertyName((Bill x) => x.CreationTime))
                ).ToList();
        }

        /// <summary>
        /// All bills of one bank in ascending code order, any status.
        /// </summary>
        public List<Bill> GetAll(EnumBank bank)
        {
            return this.MongoSelect(Query.EQ(PropertyName((Bill x) => x.Bank), bank.ToInt()),
                SortBy.Ascending(PropertyName((Bill x) => x.Code))
                ).ToList();
        }

        /// <summary>
        /// Same as the bank overload, narrowed to one status.
        /// </summary>
        public List<Bill> GetAll(EnumBank bank, EnumBillStatus status)
        {
            return this.MongoSelect(
                Query.And(
                    Query.EQ(PropertyName((Bill x) => x.Bank), bank.ToInt()),
                    Query.EQ(PropertyName((Bill x) => x.Status), status.ToInt())
                    ),
                SortBy.Ascending(PropertyName((Bill x) => x.Code))
                ).ToList();
        }

        /// <summary>
        /// The user's bills in one status, PENDING by default, ordered by ascending DueTime.
        /// </summary>
        public List<Bill> GetAll(string userId, EnumBillStatus status = EnumBillStatus.PENDING)
        {
            return this.MongoSelect(x => 
                        x.ID_User == ObjectId.Parse(userId) && 
                        (int)x.Status == (int)status
                        ).OrderBy(x => x.DueTime).ToList();
        }

        /// <summary>
        /// Same filter as the overload above, with paging and sort order supplied by the caller.
        /// </summary>
        public List<Bill> GetAll(string userId, Paging paging, Sorting<Bill> sorting, EnumBillStatus status = EnumBillStatus.PENDING)
        {
            return this.MongoSelect(x => 
                        x.ID_User == ObjectId.Parse(userId) &&
                        (int)x.Status == (int)status, 
                        paging, 
                        sorting, 
                        false
                        ).ToList();
        }

        /// <summary>
        /// Bills in one status whose DueTime lies in the inclusive interval, with an optional
        /// condition on attached invoices.
        /// </summary>
        public List<Bill> GetAll(Interval interval, EnumBillStatus status = EnumBillStatus.PENDING, bool? onlyWithInvoice = null)
        {
            var expressions = new List<IMongoQuery>
            {
                Query.EQ(PropertyName((Bill x) => x.Status), status.ToInt()),
                Query.GTE(PropertyName((Bill x) => x.DueTime), interval.Start),
                Query.LTE(PropertyName((Bill x) => x.DueTime), interval.End)
            };

            // true keeps bills where InvoicesId or BillInvoices has at least one element.
            if(onlyWithInvoice != null && (bool)onlyWithInvoice)
            {
                expressions.Add(
                    Query.Or(
                        Query.SizeGreaterThan(PropertyName((Bill x) => x.InvoicesId), 0),
                        Query.SizeGreaterThan(PropertyName((Bill x) => x.BillInvoices), 0)
                        )
                    );
            }

            // false requires both arrays to have size 0. MongoDB's $size does not match a missing
            // field, so bills lacking either array are left out. null adds no invoice condition.
            if (onlyWithInvoice != null && !(bool)onlyWithInvoice)
            {
                expressions.Add(
                    Query.Size(PropertyName((Bill x) => x.InvoicesId), 0)
                    );

                expressions.Add(
                    Query.Size(PropertyName((Bill x) => x.BillInvoices), 0)
                    );
            }

            return this.MongoSelect(
                Query.And(expressions),
                SortBy.Ascending(PropertyName((Bill x) => x.DueTime))
                ).ToList();
        }

        /// <summary>
        /// Candidates for a first sending: pending, due inside the inclusive interval, DoNotSend
        /// false and NumberSentEmails still 0. No paging is applied, and results are ordered by
        /// ascending DueTime.
        /// </summary>
        public List<Bill> GetAllAwaitingToBeSent(Interval interval)
        {
            return this.MongoSelect(x =>
                x.Status == EnumBillStatus.PENDING &&
                x.DueTime >= interval.Start && x.DueTime <= interval.End &&
                x.DoNotSend == false &&
                x.NumberSentEmails == 0,
                null,
                new Sorting<Bill>(x => x.DueTime, EnumSortOrder.ASC),
                false
                ).ToList();
        }

        /// <summary>
        /// Paid bills of the listed users whose PaidTime lies in the interval, sorted by DueTime
        /// rather than PaidTime. An empty usersId list gives $in with no values, which matches
        /// nothing.
        /// </summary>
        public List<Bill> GetAllPaid(Interval interval, List<string> usersId)
        {
            return this.MongoSelect(
                Query.And(
                    Query.In(PropertyName((Bill x) => x.ID_User), usersId.Select(x => BsonValue.Create(ObjectId.Parse(x)))),
                    Query.EQ(PropertyName((Bill x) => x.Status), EnumBillStatus.ACCEPTED.ToInt()),
                    Query.GTE(PropertyName((Bill x) => x.PaidTime), interval.Start),
                    Query.LTE(PropertyName((Bill x) => x.PaidTime), interval.End)
                    ),
                SortBy.Ascending(PropertyName((Bill x) => x.DueTime))
                ).ToList();
        }

        /// <summary>
        /// Single-user form of the paid query, with the same PaidTime window and DueTime order.
        /// </summary>
        public List<Bill> GetAllPaid(string userId, Interval interval)
        {
            return this.MongoSelect(
                Query.And(
                    Query.EQ(PropertyName((Bill x) => x.ID_User), ObjectId.Parse(userId)),
                    Query.EQ(PropertyName((Bill x) => x.Status), EnumBillStatus.ACCEPTED.ToInt()),
                    Query.GTE(PropertyName((Bill x) => x.PaidTime), interval.Start),
                    Query.LTE(PropertyName((Bill x) => x.PaidTime), interval.End)
                    ),
                SortBy.Ascending(PropertyName((Bill x) => x.DueTime))
                ).ToList();
        }

        /// <summary>
        /// Paid bills of all users whose PaidTime lies in the interval.
        /// </summary>
        public List<Bill> GetAllPaid(Interval interval)
        {
            return this.MongoSelect(
                Query.And(
                    Query.EQ(PropertyName((Bill x) => x.Status), EnumBillStatus.ACCEPTED.ToInt()),
                    Query.GTE(PropertyName((Bill x) => x.PaidTime), interval.Start),
                    Query.LTE(PropertyName((Bill x) => x.PaidTime), interval.End)
                    ),
                SortBy.Ascending(PropertyName((Bill x) => x.DueTime))
                ).ToList();
        }

        /// <summary>
        /// All bills in one status, earliest due first.
        /// </summary>
        public List<Bill> GetAll(EnumBillStatus status)
        {
            return this.MongoSelect(
                Query.EQ(PropertyName((Bill x) => x.Status), status.ToInt()),
                SortBy.Ascending(PropertyName((Bill x) => x.DueTime))
                ).ToList();
        }

        /// <summary>
        /// Bills in either bulk state, awaiting sending or awaiting return, earliest due first.
        /// </summary>
        public List<Bill> GetAllBulk()
        {
            return this.MongoSelect(
                Query.Or(
                    Query.EQ(PropertyName((Bill x) => x.Status), EnumBillStatus.AWAITING_BULK_RETURN.ToInt()),
                    Query.EQ(PropertyName((Bill x) => x.Status), EnumBillStatus.AWAITING_BULK_SENDING.ToInt())
                    ), 
                SortBy.Ascending(PropertyName((Bill x) => x.DueTime))
                ).ToList();
        }

        /// <summary>
        /// $in against the InvoicesId array matches a bill when any element equals the file id, so
        /// every bill that references the file is returned.
        /// </summary>
        public List<Bill> GetByFileId(string fileId)
        {
            return this.MongoSelect(
                Query.In(
                    PropertyName((Bill x) => x.InvoicesId),
                    new List<BsonValue> { BsonValue.Create(ObjectId.Parse(fileId)) }
                    ),
                SortBy.Ascending(PropertyName((Bill x) => x.DueTime))
                ).ToList();
        }

        /// <summary>
        /// Pending bills whose Plans list is empty, that is bills tied to no plan.
        /// </summary>
        public List<Bill> GetAllToBePaidExcludingSubscription()
        {
            return this.MongoSelect(x => x.Status == EnumBillStatus.PENDING && !x.Plans.Any()).ToList();
        }

        /// <summary>
        /// Returns the highest Code among bills with this bank and exactly the derived
        /// BankEmission, IsTest and IsRegistered values, or 0 when none match. As in Add, the flags
        /// are inverted from the arguments: isBulkEmission true looks for BankEmission false, and
        /// isProduction true looks for IsTest false. Codes of 828000000 and above are excluded from
        /// the search.
        /// </summary>
        public long GetLastCode(EnumBank bank, bool isBulkEmission, bool isProduction, bool isRegistered = true)
        {
            return this.MongoSingle(
                Query.And(
                    Query.EQ(PropertyName((Bill x) => x.Bank), bank.ToInt()),
                    Query.EQ(PropertyName((Bill x) => x.BankEmission), BsonValue.Create(!isBulkEmission)),
                    Query.EQ(PropertyName((Bill x) => x.IsTest), BsonValue.Create(!isProduction)),
                    Query.EQ(PropertyName((Bill x) => x.IsRegistered), BsonValue.Create(isRegistered)),
                    Query.LT(PropertyName((Bill x) => x.Code), BsonValue.Create(828000000))
                    ),
                SortBy.Descending(PropertyName((Bill x) => x.Code)),
                true
                )?.Code ?? 0;
        }

        public List<SearchData> Search(string query)
        {
            // The text is first passed through MapCharsForRegex. The mapped string then serves
            // both the numeric code test and the description pattern.
            query = Common.Text.Text.MapCharsForRegex(query);
            BsonValue code = query;
            // If the mapped text parses as a long, Code is compared as Int64, so text 1042 finds
            // the bill with code 1042 as well as descriptions containing 1042. Otherwise Code is
            // compared to the string.
            if (long.TryParse(query, out long intValue))
            {
                code = BsonValue.Create(intValue).AsInt64;
            }

            // The description pattern is case-insensitive and unanchored, so it matches the text
            // anywhere in the description.
            var exp = Query.Or(
                Query.EQ(PropertyName((Bill x) => x.Code), code),
                Query.Matches(PropertyName((Bill x) => x.Description),
                    BsonRegularExpression.Create(new System.Text.RegularExpressions.Regex(query, System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                )
            );

            // Each hit becomes a SearchData. ID is the bill id, ID_Item the user id, Value the
            // formatted amount and Value2 the code, and the two times are creation and due time.
            return this.MongoSelect(exp)
                .Select(x =>
                    new SearchData
                    {
                        ID = x.ID.ToString(),
                        ID_Item = x.ID_User.ToString(),
                        Value = x.ValueFormatted,
                        Value2 = x.Code.ToString(),
                        Content = x.Description,
                        CreationTime = x.CreationTime,
                        CreationTime2 = x.DueTime,
                        SearchType = EnumSearchType.BILL
                    }
                ).ToList();
        }

        /// <summary>
        /// Forecasts pending income per user and month from the start date onward, for bills of
        /// every type except TRACKING_SERVICE.
        /// </summary>
        public List<IncomeData> GetIncomingPrevisionProducts(DateTime start)
        {
            var map = new StringBuilder();
            map.Append("function() { ");
            // JavaScript getMonth is zero-based, hence the +1. A bill due in March gives a key of
            // 3/ followed by the four-digit year.
            map.Append("var key = (this.DueTime.getMonth() + 1) + '/' + this.DueTime.getFullYear(); ");
            map.Append("var item = {}; ");
            map.Append("item[key] = this.Value; ");
            // Each bill emits its user id with a one-entry object that maps the month key to
            // Value.
            map.Append("emit(this.ID_User, item); ");
            map.Append("};");

            // The reduce merges those objects by summing per month key with parseInt. MongoDB may
            // feed earlier reduce output back in, and already-merged objects are handled the same
            // way. Example: a user with March bills of 100 and 250 and an April bill of 80 ends as
            // {March key: 350, April key: 80}.
            var reduce = new StringBuilder();
            reduce.Append("function(key, values) { ");
            reduce.Append("var list = {}; ");
            reduce.Append("for (var i = 0; i < values.length; i++) { ");
            reduce.Append("var value = values[i]; ");
            reduce.Append("for (var keyItem in value) { ");
            reduce.Append("if (value.hasOwnProperty(keyItem)) { ");
            reduce.Append("var valueItem = parseInt(value[keyItem]); ");
            reduce.Append("if (list[keyItem] != null) { ");
            reduce.Append("list[keyItem] = parseInt(list[keyItem]) + valueItem; ");
            reduce.Append("} else { ");
            reduce.Append("list[keyItem] = valueItem; ");
            reduce.Append("} ");
            reduce.Append("} ");
            reduce.Append("} ");
            reduce.Append("} ");
            reduce.Append("return list; ");
            reduce.Append("};");

            // Users are ordered by how many month keys they have, then by their total across those
            // months, both descending.
            return this.MongoMapReduce(
                new BsonJavaScript(map.ToString()),
                new BsonJavaScript(reduce.ToString()),
                Query.And(
                        Query.EQ(PropertyName((Bill x) => x.Status), EnumBillStatus.PENDING.ToInt()),
                        Query.GTE(PropertyName((Bill x) => x.DueTime), start),
                        Query.NE(PropertyName((Bill x) => x.Type), EnumBillType.TRACKING_SERVICE.ToInt())
                     )
                     ).GetResultsAs<IncomeData>()
                      .OrderByDescending(x => x.Values.Count)
                      .ThenByDescending(x => x.Values.Sum(y => y.Value))
                      .ToList();
        }

        /// <summary>
        /// Same map, reduce and ordering as the products forecast, restricted to TRACKING_SERVICE
        /// bills.
        /// </summary>
        public List<IncomeData> GetIncomingPrevisionServices(DateTime start)
        {
            var map = new StringBuilder();
            map.Append("function() { ");
            map.Append("var key = (this.DueTime.getMonth() + 1) + '/' + this.DueTime.getFullYear(); ");
            map.Append("var item = {}; ");
            map.Append("item[key] = this.Value; ");
            map.Append("emit(this.ID_User, item); ");
            map.Append("};");

            var reduce = new StringBuilder();
            reduce.Append("function(key, values) { ");
            reduce.Append("var list = {}; ");
            reduce.Append("for (var i = 0; i < values.length; i++) { ");
            reduce.Append("var value = values[i]; ");
            reduce.Append("for (var keyItem in value) { ");
            reduce.Append("if (value.hasOwnProperty(keyItem)) { ");
            reduce.Append("var valueItem = parseInt(value[keyItem]); ");
            reduce.Append("if (list[keyItem] != null) { ");
            reduce.Append("list[keyItem] = parseInt(list[keyItem]) + valueItem; ");
            reduce.Append("} else { ");
            reduce.Append("list[keyItem] = valueItem; ");
            reduce.Append("} ");
            reduce.Append("} ");
            reduce.Append("} ");
            reduce.Append("} ");
            reduce.Append("return list; ");
            reduce.Append("};");

            return this.MongoMapReduce(
                new BsonJavaScript(map.ToString()),
                new BsonJavaScript(reduce.ToString()),
                Query.And(
                        Query.EQ(PropertyName((Bill x) => x.Status), EnumBillStatus.PENDING.ToInt()),
                        Query.GTE(PropertyName((Bill x) => x.DueTime), start),
                        Query.EQ(PropertyName((Bill x) => x.Type), EnumBillType.TRACKING_SERVICE.ToInt())
                     )
                     ).GetResultsAs<IncomeData>()
                      .OrderByDescending(x => x.Values.Count)
                      .ThenByDescending(x => x.Values.Sum(y => y.Value))
                      .ToList();
        }

        /// <summary>
        /// Same forecast over pending bills whose IsDiscounted field exists and is true, with no
        /// type filter.
        /// </summary>
        public List<IncomeData> GetIncomingPrevisionDiscounted(DateTime start)
        {
            var map = new StringBuilder();
            map.Append("function() { ");
            map.Append("var key = (this.DueTime.getMonth() + 1) + '/' + this.DueTime.getFullYear(); ");
            map.Append("var item = {}; ");
            map.Append("item[key] = this.Value; ");
            map.Append("emit(this.ID_User, item); ");
            map.Append("};");

            var reduce = new StringBuilder();
            reduce.Append("function(key, values) { ");
            reduce.Append("var list = {}; ");
            reduce.Append("for (var i = 0; i < values.length; i++) { ");
            reduce.Append("var value = values[i]; ");
            reduce.Append("for (var keyItem in value) { ");
            reduce.Append("if (value.hasOwnProperty(keyItem)) { ");
            reduce.Append("var valueItem = parseInt(value[keyItem]); ");
            reduce.Append("if (list[keyItem] != null) { ");
            reduce.Append("list[keyItem] = parseInt(list[keyItem]) + valueItem; ");
            reduce.Append("} else { ");
            reduce.Append("list[keyItem] = valueItem; ");
            reduce.Append("} ");
            reduce.Append("} ");
            reduce.Append("} ");
            reduce.Append("} ");
            reduce.Append("return list; ");
            reduce.Append("};");

            return this.MongoMapReduce(
                new BsonJavaScript(map.ToString()),
                new BsonJavaScript(reduce.ToString()),
                Query.And(
                        Query.EQ(PropertyName((Bill x) => x.Status), EnumBillStatus.PENDING.ToInt()),
                        Query.GTE(PropertyName((Bill x) => x.DueTime), start),
                        Query.And(
                            Query.Exists(PropertyName((Bill x) => x.IsDiscounted)),
                            Query.EQ(PropertyName((Bill x) => x.IsDiscounted), true)
                            )
                         )
                     ).GetResultsAs<IncomeData>()
                      .OrderByDescending(x => x.Values.Count)
                      .ThenByDescending(x => x.Values.Sum(y => y.Value))
                      .ToList();
        }
        internal void CreateIndexes()
        {
        }

        /// <summary>
        /// Bills whose DueTime lies in the inclusive interval, optionally narrowed by user and by
        /// paid time, earliest due first.
        /// </summary>
        public List<Bill> GetAllForChanging(List<string> userids, Interval intervalDueTime, Interval intervalPaidTime = null)
        {
            // A null list is treated as empty. An empty list adds no user condition, so bills of
            // all users in the due interval are returned.
            if (userids == null)
            {
                userids = new List<string>();
            }

            var expression = new List<IMongoQuery>();
            expression.Add(
                Query.GTE(PropertyName((Bill x) => x.DueTime), intervalDueTime.Start)
                );

            expression.Add(
                Query.LTE(PropertyName((Bill x) => x.DueTime), intervalDueTime.End)
                );

            if (userids.Count > 0)
            {
                expression.Add(Query.In(PropertyName((Bill x) => x.ID_User), userids.Select(x => BsonValue.Create(ObjectId.Parse(x)))));
            }

            // When a paid-time interval is given, PaidTime must also lie inside it, which leaves
            // out bills that have no PaidTime.
            if (intervalPaidTime != null)
            {
                expression.Add(
                    Query.GTE(PropertyName((Bill x) => x.PaidTime), intervalPaidTime.Start)
                    );

                expression.Add(
                    Query.LTE(PropertyName((Bill x) => x.PaidTime), intervalPaidTime.End)
                    );
            }

            return this.MongoSelect(
                Query.And(expression),
                SortBy.Ascending(PropertyName((Bill x) => x.DueTime))
                ).ToList();
        }

        /// <summary>
        /// Records a partial payment by adding its amount to DiscountValue and putting a note
        /// before the description. It writes a field update by id rather than calling MongoSave, so
        /// no History entry or UpdaterId change is stored.
        /// </summary>
        public void AddPartialPayment(string id, string value, string updaterUserName)
        {
            var bill = this.Get(id);
            // A null DiscountValue counts as 0. The assignment touches only the loaded object, and
            // the stored value is written by the update below. Example: a stored 1000 plus a
            // ToMoney result of 500 writes 1500.
            var discountValue = bill.DiscountValue ?? (bill.DiscountValue = 0).Value;
            discountValue += Common.Utilities.Convert.ToMoney(value);

            // The note carries the caller's amount string and the user name, then two newlines and
            // the previous description, so repeated payments stack their notes above the original
            // text.
            var description = $"Pagamento parcial de R$ {value} realizado pelo usuário \"{updaterUserName}\"\n\n{bill.Description}";
            MongoUpdate(
                Query.EQ(PropertyName((Bill x) => x.ID), ObjectId.Parse(id)),
                MongoDB.Driver.Builders.Update
                    .Set(PropertyName((Bill x) => x.Description), description)
                    .Set(PropertyName((Bill x) => x.DiscountValue), discountValue)
                );
        }
    }
}
