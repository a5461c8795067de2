/*
 * Persists outgoing SMS records in MongoDB and drives their send lifecycle. Add queues a message
 * as TO_BE_SENT, unless isEseye marks it SENT at once. A sender then reads the queue with
 * GetAllToBeSent and reports each try with MarkAsSent, MarkAsNotSent or MarkAsError, and each of
 * these increments Attempts. Only TO_BE_SENT records with at most 3 attempts are queued or
 * counted, so the counter caps retries.
 */
using MongoDB.Bson;
using MongoDB.Driver;

using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;

using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;

using _torveRen.Data.Interfaces.General;

using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Utilities;
using _torveRen.Common.Text;

#nullable disable

namespace _torveRen.Data.Proxies.General
{
    public class OutgoingSmsProxy : MongoBaseNew<OutgoingSms>, IOutgoingSms
    {
        public OutgoingSmsProxy() : base()
        {
        }

        public OutgoingSms Add(string userId, string number, string message, bool doCheckCredit, bool isCommandSMS = false, string provider = null, bool isEseye = false)
        {
            // A null or empty userId is stored as ObjectId.Empty instead of being parsed. The
            // number passes through Text.OnlyNumbers before it is stored. The method returns the
            // same instance that was handed to MongoInsert.
            var outgoingMessage = new OutgoingSms
                                  {
                                      UserId = !string.IsNullOrEmpty(userId) ? ObjectId.Parse(userId) : ObjectId.Empty,
                                      CreationTime = DateTimeUtil.UtcNow,
                                      UpdateTime = DateTimeUtil.UtcNow,
                                      Message = message,
                                      Number = Text.OnlyNumbers(number),
                                      Status = isEseye ? EnumSmsStatus.SENT : EnumSmsStatus.TO_BE_SENT,
                                      Attempts = 0,
                                      DoCheckCredit = doCheckCredit,
                                      IsCommandSMS = isCommandSMS,
                                      Provider = provider
                                  };

            MongoInsert(outgoingMessage);
            return outgoingMessage;
        }

        public void MarkAsSent(string itemId, string messageId)
        {
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(itemId)),
                        mongoUpdate.Combine(mongoUpdate.Set(x => x.Status, EnumSmsStatus.SENT),
                                            mongoUpdate.Inc(x => x.Attempts, 1),
                                            mongoUpdate.Set(x => x.MessageId, messageId)));
        }

        /// <summary>
        /// Setting the status back to TO_BE_SENT requeues the message. Together with the increment,
        /// a message that starts at 0 attempts gets at most four tries before the Attempts filter
        /// drops it, because counts 0 through 3 still qualify.
        /// </summary>
        public void MarkAsNotSent(string itemId, string messageError)
        {
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(itemId)),
                        mongoUpdate.Combine(mongoUpdate.Set(x => x.Status, EnumSmsStatus.TO_BE_SENT),
                                            mongoUpdate.Inc(x => x.Attempts, 1),
                                            mongoUpdate.Set(x => x.MessageError, messageError)));
        }

        /// <summary>
        /// ERROR is not selected by GetAllToBeSent or GetTotalToBeSent, so unlike MarkAsNotSent
        /// this takes the message out of the retry queue.
        /// </summary>
        public void MarkAsError(string itemId, string messageError)
        {
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(itemId)),
                        mongoUpdate.Combine(mongoUpdate.Set(x => x.Status, EnumSmsStatus.ERROR),
                                            mongoUpdate.Inc(x => x.Attempts, 1),
                                            mongoUpdate.Set(x => x.MessageError, messageError)));
        }

        public OutgoingSms Get(string messageId)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(messageId)));
        }

        public long GetTotalToBeSent()
        {
            return MongoCount(mongoFilter.And(mongoFilter.Eq(x => x.Status, EnumSmsStatus.TO_BE_SENT), mongoFilter.Lte(x => x.Attempts, 3)));
        }

        public List<OutgoingSms> GetAllToBeSent(int take = 500)
        {
            return MongoList(mongoFilter.And(mongoFilter.Eq(x => x.Status, EnumSmsStatus.TO_BE_SENT), mongoFilter.Lte(x => x.Attempts, 3)),
                             mongoSort.Ascending(x => x.CreationTime), 0, take).ToList();
        }

        public List<OutgoingSms> GetAll(string userId, Paging paging)
        {
            // Paging is 1-based: PageIndex 2 with PageSize 50 skips 50. The order is oldest first.
            return MongoList(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)), mongoSort.Ascending(x => x.CreationTime), (paging.PageIndex - 1) * paging.PageSize, paging.PageSize).ToList();
        }

        internal void CreateIndexes()
        {

        }

        public List<OutgoingSms> GetAfterDate(DateTime dateAfter, DateTime dateNow)
        {
            // Both bounds are inclusive, and no sort or limit is applied.
            return MongoList(mongoFilter.And(mongoFilter.Gte(x => x.CreationTime, dateAfter), mongoFilter.Lte(x => x.CreationTime, dateNow)));
        }

        public void UpdateProvider(string id, string iccid)
        {
            // Replaces whatever Provider was given to Add with the name ProviderTelecom derives
            // from the iccid.
            var providerName = ProviderTelecom.GetName(iccid);

            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                        mongoUpdate.Set(x => x.Provider, providerName));

        }
    }
}
