/*
 * Stores and queries per-user messages and system message types in MongoDB through the legacy
 * query builders. MessageProxy writes messages in batches without waiting for acknowledgement. It
 * sets status or notification flags by id, deletes by id or by user and status, and reads a user's
 * messages by status, newest first, with optional paging and a matching count. Every id argument
 * goes through ObjectId.Parse, so a string that isn't a valid ObjectId throws before any database
 * call. MessageTypeProxy checks and inserts type records and returns them ordered by TypeName,
 * then Title.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.General;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.General
{

    public class MessageProxy : MongoBase<Message, MongoPrimary>, IMessage
    {
        public MessageProxy() : base(true, true, true, false)
        {
        }

        #region Methods

        #region Export

        public void Add(List<Message> messages)
        {
            // Unacknowledged means the call returns without waiting for the server, so insert
            // errors such as duplicate keys are not reported here; ContinueOnError keeps the rest
            // of the batch going after one document fails.
            MongoAddBatch(messages, new MongoInsertOptions
            {
                WriteConcern = WriteConcern.Unacknowledged,
                Flags = InsertFlags.ContinueOnError
            });
        }

        public void Add(List<string> usersId, string title, string content, DateTime dateTime, EnumMessageType type, EnumMessageStatus status, string deviceGpsId, EnumEventLogType eventType)
        {
            // Builds one Message per entry in usersId, all sharing the same title, content, status
            // and times, so three ids give three documents. An empty or null deviceGpsId is stored
            // as null, and InsertionTime is taken now while CreationTime comes from the caller.
            var list = usersId.Select(userId => new Message
            {
                ID_User = userId,
                Title = title,
                Content = content,
                Status = status,
                Type = type,
                CreationTime = dateTime,
                InsertionTime = DateTimeUtil.UtcNow,
                DeviceGpsId = !string.IsNullOrEmpty(deviceGpsId) ? deviceGpsId : null,
                EventType = eventType
            }).ToList();

            MongoAddBatch(list, new MongoInsertOptions
            {
                WriteConcern = WriteConcern.Unacknowledged,
                Flags = InsertFlags.ContinueOnError
            });
        }

        public void NotificationShowed(string messageId)
        {
            // Sets NotificationShowed on one message; without a multi flag the update touches at
            // most the first match, which is enough for a unique id.
            var query = Query.EQ(PropertyName<Message>(x => x.Id), MongoDB.Bson.ObjectId.Parse(messageId));
            var update = Update.Set(PropertyName<Message>(x => x.NotificationShowed), true);
            MongoUpdate(query, update);
        }

        public void UpdateStatus(string messageId, EnumMessageStatus messageStatus)
        {
            var query = Query.EQ(PropertyName<Message>(x => x.Id), MongoDB.Bson.ObjectId.Parse(messageId));
            // Status is written as its integer value, the same form every status filter in this
            // class compares against.
            var update = Update.Set(PropertyName<Message>(x => x.Status), messageStatus.ToInt());
            MongoUpdate(query, update);
        }

        public void UpdateStatus(List<string> messagesId, EnumMessageStatus messageStatus)
        {
            // Matches any of the given ids with an OR of equality tests; UpdateFlags.Multi is what
            // makes every match change rather than only the first.
            var query = Query.Or(messagesId.Select(id => Query.EQ(PropertyName<Message>(x => x.Id), MongoDB.Bson.ObjectId.Parse(id))));
            var update = Update.Set(PropertyName<Message>(x => x.Status), messageStatus.ToInt());
            MongoUpdate(query, update, UpdateFlags.Multi);
        }

        public void UpdateNotification(List<string> messagesId)
        {
            var query = Query.Or(messagesId.Select(id => Query.EQ(PropertyName<Message>(x => x.Id), MongoDB.Bson.ObjectId.Parse(id))));
            var update = Update.Set(PropertyName<Message>(x => x.NotificationShowed), true);
            MongoUpdate(query, update, UpdateFlags.Multi);
        }

        public void Delete(List<string> messagesId)
        {
            // Removes every message whose id is in the list, matched with the same OR of equality
            // tests as the bulk updates.
            MongoDelete(Query.Or(messagesId.Select(id => Query.EQ(PropertyName<Message>(x => x.Id), MongoDB.Bson.ObjectId.Parse(id)))));
        }

        public void Delete(string messageId)
        {
            MongoDelete(Query.EQ(PropertyName<Message>(x => x.Id), MongoDB.Bson.ObjectId.Parse(messageId)));
        }

        public void DeleteAll(string userId, EnumMessageStatus status)
        {
            // Removes all of one user's messages that are in the given status in a single delete.
            MongoDelete(Query.And(
                Query.EQ(PropertyName<Message>(x => x.ID_User), MongoDB.Bson.ObjectId.Parse(userId)),
                Query.EQ(PropertyName<Message>(x => x.Status), status.ToInt())
            ));
        }

        #endregion Export

        #region Get

        public List<Message> GetAll(string userId, EnumMessageStatus messageStatus)
        {
            // Newest first by CreationTime; the paged overload below applies the same filter and
            // order, so its pages line up with this full list.
            return MongoSelect(
                Query.And(
                    Query.EQ(PropertyName<Message>(x => x.ID_User), MongoDB.Bson.ObjectId.Parse(userId)),
                    Query.EQ(PropertyName<Message>(x => x.Status), messageStatus.ToInt())
                ),
                SortBy.Descending(PropertyName<Message>(x => x.CreationTime))).ToList();
        }

        public List<Message> GetAll(string userId, EnumMessageStatus messageStatus, Paging paging)
        {
            return MongoSelect(
                Query.And(
                    Query.EQ(PropertyName<Message>(x => x.ID_User), MongoDB.Bson.ObjectId.Parse(userId)),
                    Query.EQ(PropertyName<Message>(x => x.Status), messageStatus.ToInt())
                ),
                SortBy.Descending(PropertyName<Message>(x => x.CreationTime)), paging).ToList();
        }

        /// <summary>
        /// Returns unread messages created at or after utcStartTime, inclusive. CreationTime is
        /// compared as is, so the caller must pass a UTC time, and no sort order is applied.
        /// </summary>
        public List<Message> GetAllNotification(string userId, DateTime utcStartTime)
        {
            return MongoSelect(
                Query.And(
                    Query.EQ(PropertyName<Message>(x => x.ID_User), MongoDB.Bson.ObjectId.Parse(userId)),
                    Query.EQ(PropertyName<Message>(x => x.Status), EnumMessageStatus.UNREAD.ToInt()),
                    Query.GTE(PropertyName<Message>(x => x.CreationTime), utcStartTime)
                )).ToList();
        }

        /// <summary>
        /// Counts with exactly the filter of GetAll, so it gives the total needed when paging
        /// through that result.
        /// </summary>
        public long GetAllTotal(string userId, EnumMessageStatus messageStatus)
        {
            return MongoCount(
                Query.And(
                    Query.EQ(PropertyName<Message>(x => x.ID_User), MongoDB.Bson.ObjectId.Parse(userId)),
                    Query.EQ(PropertyName<Message>(x => x.Status), messageStatus.ToInt())
                ));
        }

        public Message Get(string messageId)
        {
            return MongoSingle(
                Query.EQ(PropertyName<Message>(x => x.Id), MongoDB.Bson.ObjectId.Parse(messageId)), true);
        }

        #endregion Get

        #endregion Methods

        #region Indexs

        internal void CreateIndexes()
        {
            // Indexes CreationTime, the field GetAll sorts on and GetAllNotification filters by,
            // handing MongoCreateIndex a 40-day span along with it.
            MongoCreateIndex(false, true, new TimeSpan(40, 0, 0, 0), new System.Linq.Expressions.Expression<Func<Message, object>>[] { (x) => x.CreationTime });
        }

        #endregion

    }

    public class MessageTypeProxy : MongoBase<MessageType, MongoSecondary>, IMessageType
    {
        public MessageTypeProxy() : base(true, true, true, false)
        {
        }

        #region Methods

        #region Export

        public MessageType Add(string userId, string title, string message, EnumMessageSystemType type)
        {
            // Both checks run before the record is built, so a title or message outside these
            // bounds stops the call with nothing inserted.
            Asserter.Check(title, 1, 500);
            Asserter.Check(message, 1, 10000);

            var messageType = new MessageType
            {
                ID_Creator = MongoDB.Bson.ObjectId.Parse(userId),
                Title = title,
                Message = message,
                Type = type.ToInt(),
                CreationTime = DateTimeUtil.UtcNow
            };
            MongoAdd(messageType);

            // Returns the same object that was passed to MongoAdd.
            return messageType;
        }

        public void Delete(string messageId)
        {
            MongoDelete(Query.EQ(PropertyName<MessageType>(x => x.ID), MongoDB.Bson.ObjectId.Parse(messageId)));
        }

        #endregion Export

        #region Get

        public MessageType Get(string messageId)
        {
            return MongoSingle(Query.EQ(PropertyName<MessageType>(x => x.ID), MongoDB.Bson.ObjectId.Parse(messageId)), true);
        }

        public List<MessageType> GetAll()
        {
            // Orders by TypeName, then Title, which breaks ties between types sharing a name.
            return MongoSelect().OrderBy(x => x.TypeName).ThenBy(x => x.Title).ToList();
        }

        public List<MessageType> GetAll(EnumMessageSystemType type)
        {
            // Uses the same ordering as GetAll, limited to records whose stored integer Type
            // equals the requested enum's value.
            return MongoSelect().Where(x => x.Type == type.ToInt()).OrderBy(x => x.TypeName).ThenBy(x => x.Title).ToList();
        }

        #endregion Get

        #endregion Methods

        #region Indexs

        internal void CreateIndexes()
        {
        }

        #endregion Indexs
    }
}
