/*
 * Stores company expenses and answers the lookups that guard their editing. Add creates an expense
 * with an empty history, no receipt file and RecurringCode 0. Update loads the expense through
 * Get, appends a history entry built from its current state, overwrites every editable field and
 * saves it. DoesReceiptNumberExist, IsTypeBeingUsed and IsProviderBeingUsed are count queries that
 * report whether any matching expense exists. GetAll filters by purchase date and GetAllDue by
 * status, and both order by due date.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Gateway;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;
using MongoDB.Bson;
using MongoDB.Driver.Builders;
using System.Text.RegularExpressions;

namespace _torveRen.Data.Proxies.General
{

    public class CompanyExpenseProxy : MongoBase<CompanyExpense, MongoPrimary>, ICompanyExpense
    {

        public CompanyExpense Add(string userId, string providerId, string expenseTypeId, string receiptNumber, int value, int valueFixed, EnumPaymentType paymentType,int instalments, string description, DateTime? competenceNfDate, DateTime purchaseDate, DateTime dueDate, EnumExpenseStatus expenseStatus)
        {
            var item = new CompanyExpense()
            {
                ID_User = new ObjectId(userId),
                ID_ReceiptFile = null,
                ID_ExpenseType = new ObjectId(expenseTypeId),
                ID_Provider = new ObjectId(providerId),
                ReceiptNumber = receiptNumber,
                Value = value,
                Description = description,
                CompetenceReceiptDate = competenceNfDate,
                DueDate = dueDate,
                History = new List<CompanyExpenseHistory>(),
                Instalments = instalments,
                PaymentType = paymentType.ToInt(),
                PurchaseDate = purchaseDate,
                UpdateTime = DateTimeUtil.UtcNow,
                RecurringCode = 0,
                ValueFixed = valueFixed,
                Status = expenseStatus.ToInt(),
            };

            MongoAdd(item);
            return item;
        }

        public CompanyExpense Update(string userId, string expenseId, string providerId, string expenseTypeId, string receiptNumber, int value, int valueFixed, EnumPaymentType paymentType, int instalments, string description, DateTime? competenceNfDate, DateTime purchaseDate, DateTime dueDate, EnumExpenseStatus expenseStatus)
        {
            var item = Get(expenseId);
            // The history entry is built from the item before any field below changes, so it
            // records the loaded values, and moving this line after the assignments would record
            // the new values instead.
            item.History.Add(_torveRen.Common.Utilities.Convert.Cast<CompanyExpenseHistory>(item));

            item.ID_User = new ObjectId(userId);
            // Every update resets RecurringCode to 0, whatever it held before.
            item.ID_ExpenseType = new ObjectId(expenseTypeId);
            item.ID_Provider = new ObjectId(providerId);
            item.ReceiptNumber = receiptNumber;
            item.Value = value;
            item.Description = description;
            item.CompetenceReceiptDate = competenceNfDate;
            item.DueDate = dueDate;
            item.Instalments = instalments;
            item.PaymentType = paymentType.ToInt();
            item.PurchaseDate = purchaseDate;
            // UpdateTime is set to the current UTC time on every Update, as it is in Add.
            item.UpdateTime = DateTimeUtil.UtcNow;
            item.ValueFixed = valueFixed;
            item.RecurringCode = 0;
            item.Status = expenseStatus.ToInt();

            MongoSave(item);
            return item;
        }

        public void Delete(string expenseId)
        {
            MongoDelete(Query.EQ(PropertyName(x => x.ID), new ObjectId(expenseId)));
        }

        /// <summary>
        /// Compares the searched number with the stored numbers ignoring case. An empty expenseId
        /// becomes ObjectId.Empty, so a new expense is checked against every expense of the
        /// provider.
        /// </summary>
        public bool DoesReceiptNumberExist(string expenseId, string providerId, string receiptNumber)
        {
            var id = !string.IsNullOrEmpty(expenseId) ? new ObjectId(expenseId) : ObjectId.Empty;

            // Regex.Escape makes characters such as '.' or '+' match literally, and the ^ and $
            // anchors require the whole number to match, so "NF-12" matches a stored "nf-12" but
            // not "NF-123".
            return MongoCount(Query.And(
                Query.EQ(PropertyName(x => x.ID_Provider), new ObjectId(providerId)),
                Query.NE(PropertyName(x => x.ID), id),
                Query.Matches(PropertyName(x => x.ReceiptNumber), new BsonRegularExpression("^" + Regex.Escape(receiptNumber) + "$", "i")))) > 0;
        }

        /// <summary>
        /// The result is true when at least one expense of any status references the type, and the
        /// same holds for providers below.
        /// </summary>
        public bool IsTypeBeingUsed(string expenseTypeId)
        {
            return MongoCount(Query.EQ(PropertyName(x => x.ID_ExpenseType), new ObjectId(expenseTypeId))) > 0;
        }

        public bool IsProviderBeingUsed(string providerId)
        {
            return MongoCount(Query.EQ(PropertyName(x => x.ID_Provider), new ObjectId(providerId))) > 0;
        }

        public CompanyExpense Get(string expenseId)
        {
            return MongoSingle(Query.EQ(PropertyName(x => x.ID), new ObjectId(expenseId)));
        }

        public List<CompanyExpense> GetAll(Interval interval)
        {
            // The PurchaseDate bounds are inclusive, but the list is ordered by DueDate, so it
            // need not follow purchase order.
            return MongoSelect(x => x.PurchaseDate >= interval.Start && x.PurchaseDate <= interval.End).OrderBy(x => x.DueDate).ToList();
        }

        public List<CompanyExpense> GetAllDue()
        {
            // An expense counts as due only with status OPENED or PAID_WAITING_RECEIPT, and any
            // other status is left out whatever its DueDate.
            return MongoSelect(x => x.Status == EnumExpenseStatus.OPENED.ToInt() || x.Status == EnumExpenseStatus.PAID_WAITING_RECEIPT.ToInt()).OrderBy(x => x.DueDate).ToList();
        }

        #region Create Index

        internal void CreateIndexes() { }

        #endregion

    }
}
