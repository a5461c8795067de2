/*
 * Declares an outgoing email queue. It supports batch insert, fetching pending items up to take
 * (500 by default), and status updates with an optional next-try time. Views are counted with IP
 * and time.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Criteria;
using System;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface IOutgoingEmail
    {
        void Insert(List<OutgoingEmail> emails);
        void UpdateSendingStatus(string itemId, OutgoingEmail.EmailStatus status, bool updateAttempt, DateTime? nextTry);
        void UpdateNumberViews(string itemId, string ip, DateTime dateTime);
        List<OutgoingEmail> GetAllToBeSent(int take = 500);
        List<OutgoingEmail> GetAll(string userId, Paging paging);
        /// <summary>
        /// Counts per device id only, taking no date argument.
        /// </summary>
        int CountFenceAlertsSentToday(string deviceId);
        OutgoingEmail Get(string emailId);
        long GetTotalToBeSent();
    }
}
