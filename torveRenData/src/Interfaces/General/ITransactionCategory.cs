/*
 * Adds transaction categories per user with credit and do-not-account flags. Lookup by name takes
 * no user id.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.General;

public interface ITransactionCategory
{
    TransactionCategory Add(string userId, string name, bool isCredit, bool doNotAccount);
    TransactionCategory GetByName(string name);
    List<TransactionCategory> GetAll();
}
