/*
 * Declares the user message store. Messages are added either as prepared Message objects or fanned
 * out from one title and content to many user ids. Status can be changed singly or in bulk, and
 * messages can be deleted and listed by user and EnumMessageStatus.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Framework.Criteria;
using System;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface IMessage
    {
        void Add(List<Message> messages);
        void Add(List<string> usersId, string title, string content, DateTime dateTime, EnumMessageType type, EnumMessageStatus status, string deviceGpsId, EnumEventLogType eventType);
        void UpdateStatus(string messageId, EnumMessageStatus messageStatus);
        void UpdateStatus(List<string> messages, EnumMessageStatus messageStatus);
        void NotificationShowed(string messageId);
        void Delete(string messageId);
        void Delete(List<string> messages);
        void DeleteAll(string userId, EnumMessageStatus status);
        List<Message> GetAll(string userId, EnumMessageStatus messageStatus);
        List<Message> GetAll(string userId, EnumMessageStatus messageStatus, Paging paging);
        /// <summary>
        /// GetAllNotification filters by a start time instead of a status, and NotificationShowed
        /// takes a single message id.
        /// </summary>
        List<Message> GetAllNotification(string userId, DateTime startTime);
        Message Get(string messageId);
        /// <summary>
        /// Counts with the same user and status filter that both GetAll overloads take, so it pairs
        /// with the paged one.
        /// </summary>
        long GetAllTotal(string userId, EnumMessageStatus messageStatus);
    }
}
