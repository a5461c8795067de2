/*
 * Declares the contract for sending state per EnumBank: saving the bulk number, send count and
 * last sending time, and reading them back.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;

namespace _torveRen.Data.Interfaces.General
{
    public interface IBank
    {
        void Save(EnumBank bank, int bulkNumber, int numberOfSends, System.DateTime lastSendingTime);
        Bank Get(EnumBank bank);
    }
}
