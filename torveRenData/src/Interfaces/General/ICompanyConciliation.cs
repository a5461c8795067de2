/*
 * Declares the data-access contract for bank reconciliation entries. Entries are added per
 * statement line with bank, origin, lot, document, value and debit flag. The contract also
 * reassigns an entry's transaction and do-not-account flag, deletes by Interval, and reads one
 * entry, a report, or lists by interval or category id.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface ICompanyConciliation
    {
        /// <summary>
        /// The value is an int, and isDebit carries the direction separately from it.
        /// </summary>
        CompanyConciliation Add(EnumBank bank, string origin, string lot, string document, string code, string guid, string description, int value, bool isDebit, bool doNotAccount, string observation, string transactionId, string transactionName, System.DateTime date);
        /// <summary>
        /// Changes only the transaction id, transaction name and do-not-account flag of an existing
        /// entry.
        /// </summary>
        CompanyConciliation Update(string itemId, string transactionId, string transactionName, bool doNotAccount);
        void Delete(Interval interval);
        CompanyConciliation Get(string itemId);
        IEnumerable<ConciliationReportData> GetReport(Interval interval);
        List<CompanyConciliation> GetAll(Interval interval);
        List<CompanyConciliation> GetAll(string categoryId);
    }
}
