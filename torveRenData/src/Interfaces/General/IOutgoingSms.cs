/*
 * Declares an outgoing SMS queue. Add creates an entry and GetAllToBeSent pulls pending ones, 500
 * by default. Each outcome is reported through MarkAsSent, MarkAsNotSent or MarkAsError.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Criteria;
using System;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface IOutgoingSms
    {
        /// <summary>
        /// doCheckCredit has no default; isCommandSMS, provider and isEseye are optional,
        /// defaulting to false, null and false.
        /// </summary>
        OutgoingSms Add(string userId, string number, string message, bool doCheckCredit, bool isCommandSMS = false, string provider = null, bool isEseye = false);
        void MarkAsSent(string itemId, string messageId);
        void MarkAsNotSent(string itemId, string messageError);
        void MarkAsError(string itemId, string messageError);
        OutgoingSms Get(string messageId);
        List<OutgoingSms> GetAll(string userId, Paging paging);
        List<OutgoingSms> GetAfterDate(DateTime dateAfter, DateTime dateNow);
        void UpdateProvider(string id, string iccid);
        List<OutgoingSms> GetAllToBeSent(int take = 500);
        long GetTotalToBeSent();
    }
}
