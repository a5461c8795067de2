/*
 * Stores queued outgoing emails in MongoDB and reads them back through the inherited filter,
 * update and sort builders. A sender pulls due emails with GetAllToBeSent and reports each outcome
 * with UpdateSendingStatus. The attempt counter and next-try time written there decide whether an
 * email is picked up again. View tracking appends visitor records, and the other methods serve
 * per-user listings, single lookups and a daily fence-alert count.
 */
using MongoDB.Bson;
using MongoDB.Driver;

using _torveRen.Common.Domain;

using _torveRen.Common.Utilities;

using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;

using _torveRen.Data.Interfaces.General;

using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson.Serialization.Attributes;

#nullable disable

namespace _torveRen.Data.Proxies.General
{
    public class OutgoingEmailProxy : MongoBaseNew<OutgoingEmail>, IOutgoingEmail
    {
        public OutgoingEmailProxy() : base(true)
        {
        }

        public void Insert(List<OutgoingEmail> emails)
        {
            MongoInsert(emails);
        }

        /// <summary>
        /// Attempts is incremented by 1 or by 0, so the update has the same shape either way. A
        /// null nextTry clears NextTryTime, which keeps the email out of GetAllToBeSent, because
        /// that query requires a non-null value. ObjectId.Parse throws on a string that is not a
        /// valid ObjectId.
        /// </summary>
        public void UpdateSendingStatus(string itemId, OutgoingEmail.EmailStatus status, bool updateAttempt, DateTime? nextTry)
        {
            var update = mongoUpdate.Combine(
                                                mongoUpdate.Set(x => x.Status, status),
                                                mongoUpdate.Set(x => x.NextTryTime, nextTry),
                                                mongoUpdate.Inc(x => x.Attempts, updateAttempt ? 1 : 0)
                                           );
            
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(itemId)), update);
        }

        public void UpdateNumberViews(string itemId, string ip, DateTime dateTime)
        {
            // Every call appends a new entry, even for a repeated ip, so the array counts views
            // rather than distinct visitors.
            UpdateDefinition<OutgoingEmail> update = mongoUpdate.Push(x => x.Visitors, new OutgoingEmail.EmailVisitor
                                                            {
                                                                DateTime = DateTimeUtil.ToUtc(dateTime),
                                                                Ip = ip
                                                            });
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(itemId)), update);
        }

        public List<OutgoingEmail> GetAllToBeSent(int take = 500)
        {
            // Emails in ToBeSent and in Error are both retried once NextTryTime has passed, as
            // long as Attempts is at most 10. An email whose counter reaches 11 drops out.
            var filter1 = new List<FilterDefinition<OutgoingEmail>>();
                filter1.Add(mongoFilter.Eq(x => x.Status, OutgoingEmail.EmailStatus.ToBeSent));
                filter1.Add(mongoFilter.Ne(x => x.NextTryTime, null));
                filter1.Add(mongoFilter.Lte(x => x.NextTryTime, DateTimeUtil.UtcNow));
                filter1.Add(mongoFilter.Lte(x => x.Attempts, 10));

            var filter2 = new List<FilterDefinition<OutgoingEmail>>();
                filter2.Add(mongoFilter.Eq(x => x.Status, OutgoingEmail.EmailStatus.Error));
                filter2.Add(mongoFilter.Ne(x => x.NextTryTime, null));
                filter2.Add(mongoFilter.Lte(x => x.NextTryTime, DateTimeUtil.UtcNow));
                filter2.Add(mongoFilter.Lte(x => x.Attempts, 10));

            // Returns the oldest first by CreationTime, skipping none and returning at most take
            // items.
            return MongoList(mongoFilter.Or(mongoFilter.And(filter1), mongoFilter.And(filter2)), mongoSort.Ascending(x => x.CreationTime), 0, take).ToList();
        }
        
        /// <summary>
        /// Unlike GetAllToBeSent, this ignores NextTryTime. It also counts emails that are
        /// scheduled for later or have no next try, so the total can exceed what one fetch returns.
        /// </summary>
        public long GetTotalToBeSent()
        {
            var filter1 = new List<FilterDefinition<OutgoingEmail>>();
            filter1.Add(mongoFilter.Eq(x => x.Status, OutgoingEmail.EmailStatus.ToBeSent));
            filter1.Add(mongoFilter.Lte(x => x.Attempts, 10));

            var filter2 = new List<FilterDefinition<OutgoingEmail>>();
            filter2.Add(mongoFilter.Eq(x => x.Status, OutgoingEmail.EmailStatus.Error));
            filter2.Add(mongoFilter.Lte(x => x.Attempts, 10));

            return MongoCount(mongoFilter.Or(mongoFilter.And(filter1), mongoFilter.And(filter2)));
        }
        
        public int CountFenceAlertsSentToday(string deviceId)
        {
            // The window is the current UTC calendar day, half-open: created at or after midnight
            // and before the next midnight. Matching uses CreationTime only, whatever the email's
            // Status.
            var start = DateTime.UtcNow.Date;
            var end = start.AddDays(1);

            var filter = mongoFilter.And(mongoFilter.Eq(x => x.Mail.IsFenceAlert, true),
                                         mongoFilter.Eq(x => x.Mail.FenceAlertDeviceId, deviceId),
                                         mongoFilter.Gte(x => x.CreationTime, start),
                                         mongoFilter.Lt(x => x.CreationTime, end));

            return (int) MongoCount(filter);
        }

        public List<OutgoingEmail> GetAll(string userId, Paging paging)
        {
            // PageIndex is 1-based: page 3 with PageSize 20 skips 40 and returns up to 20 emails,
            // newest first.
            return MongoList(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)), mongoSort.Descending(x => x.CreationTime), (paging.PageIndex - 1) * paging.PageSize, paging.PageSize).ToList();
        }

        public OutgoingEmail Get(string emailId)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(emailId)));
        }
    }
}
