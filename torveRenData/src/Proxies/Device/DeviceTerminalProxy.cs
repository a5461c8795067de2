/*
 * Stores and queries DeviceTerminal records in MongoDB, one record per command sent to a device,
 * tracking the request text, the answer and two status fields. Records are created by Add or
 * AddHeir with RequisitionStatus CREATED and AnswerStatus UNKNOWN. Sent moves them to
 * SENT/WAITING, and Answered or UpdateAnswer records the reply. Updates find a record by DeviceId
 * plus CommandId. Answered and UpdateAnswer reset CommandId to 0, so that pair no longer finds the
 * record afterwards. Every method taking a string id converts it with ObjectId.Parse, which throws
 * a FormatException for text that is not a valid ObjectId.
 */
using System;
using System.Collections.Generic;
using MongoDB.Driver;
using MongoDB.Bson;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Common.Enumerator;

namespace _torveRen.Data.Proxies.Device
{
    /// <summary>
    /// Filter, update and sort builders (mongoFilter, mongoUpdate, mongoSort) and the Mongo*
    /// helpers come from the MongoBaseNew base class.
    /// </summary>
    public class DeviceTerminalProxy : MongoBaseNew<DeviceTerminal>, IDeviceTerminal
    {
        public DeviceTerminalProxy() : base(true, true, true, true, false) { }

        /// <summary>
        /// Stores the given record as is: no timestamps or statuses are filled in, unlike Add.
        /// </summary>
        public void Insert(DeviceTerminal TerminalData)
        {
            MongoInsert(TerminalData);
        }

        /// <summary>
        /// Builds a new record stamped with the current UTC time and the initial CREATED/UNKNOWN
        /// statuses, then inserts it. CommandId is what Sent, Answered, UpdateAnswer and
        /// UpdateStatus later match on, together with DeviceId.
        /// </summary>
        public void Add(string DeviceId, string UserId, string UserName, int CommandId, string RequisitionText, bool Queued, bool CabinAlertEnabled = false)
        {
            DateTime TerminalCreationDateTime = DateTimeUtil.UtcNow;

            DeviceTerminal Terminal = new DeviceTerminal()
            {
                DeviceId = ObjectId.Parse(DeviceId),
                UserId = ObjectId.Parse(UserId),
                UserName = UserName,
                CommandId = CommandId,
                TerminalCreationDateTime = TerminalCreationDateTime,
                Requisition = RequisitionText,
                Queued = Queued,
                RequisitionStatus = EnumTerminalStatus.CREATED,
                AnswerStatus = EnumTerminalStatus.UNKNOWN,
                isCabinAlertEnabled = CabinAlertEnabled
            };

            MongoInsert(Terminal);
        }

        /// <summary>
        /// Creates a follow-up record that takes device, user id and user name from an existing
        /// record but has its own CommandId, text and creation time. isCabinAlertEnabled is not
        /// assigned here, so it keeps whatever value a new DeviceTerminal starts with.
        /// </summary>
        public void AddHeir(DeviceTerminal CommandToBeHeirded, int CommandId, string RequisitionText, bool Queued)
        {
            DateTime TerminalCreationDateTime = DateTimeUtil.UtcNow;

            DeviceTerminal Terminal = new DeviceTerminal()
            {
                DeviceId = CommandToBeHeirded.DeviceId,
                UserId = CommandToBeHeirded.UserId,
                UserName = CommandToBeHeirded.UserName,
                CommandId = CommandId,
                TerminalCreationDateTime = TerminalCreationDateTime,
                Requisition = RequisitionText,
                Queued = Queued,
                RequisitionStatus = EnumTerminalStatus.CREATED,
                AnswerStatus = EnumTerminalStatus.UNKNOWN,
            };

            MongoInsert(Terminal);
        }

        /// <summary>
        /// Marks the record as sent. RequestDateTime is taken from the server clock here, not from
        /// the caller, and is the field GetLastByRequisitionTime sorts on.
        /// </summary>
        public void Sent(string DeviceId, int CommandId)
        {
            DateTime dt = DateTimeUtil.UtcNow;

            MongoUpdate(
                filter: mongoFilter.And(
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(DeviceId)),
                    mongoFilter.Eq(x => x.CommandId, CommandId)
                ),
                mongoUpdate.Combine(new UpdateDefinition<DeviceTerminal>[] {
                    mongoUpdate.Set(x => x.RequestDateTime, dt),
                    mongoUpdate.Set(x => x.RequisitionStatus, EnumTerminalStatus.SENT),
                    mongoUpdate.Set(x => x.AnswerStatus, EnumTerminalStatus.WAITING) })
            );
        }

        /// <summary>
        /// Records a successful reply and sets both statuses to SUCCEEDED. CommandId is also set to
        /// 0. After this, a call with the same DeviceId and the old CommandId, such as
        /// GetByCommandId, Sent or UpdateStatus, no longer finds the record.
        /// </summary>
        public void Answered(string DeviceId, int CommandId, DateTime AnswerDateTime, string AnswerText)
        {
            MongoUpdate(
                filter: mongoFilter.And(
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(DeviceId)),
                    mongoFilter.Eq(x => x.CommandId, CommandId)
                ),
                mongoUpdate.Combine(new UpdateDefinition<DeviceTerminal>[] {
                    mongoUpdate.Set(x => x.CommandId, 0),
                    mongoUpdate.Set(x => x.Answer, AnswerText),
                    mongoUpdate.Set(x => x.AnswerDateTime, AnswerDateTime),
                    mongoUpdate.Set(x => x.RequisitionStatus, EnumTerminalStatus.SUCCEEDED),
                    mongoUpdate.Set(x => x.AnswerStatus, EnumTerminalStatus.SUCCEEDED) })
            );
        }

        /// <summary>
        /// Works like Answered, except that the caller supplies both statuses, for example a failed
        /// answer. CommandId is also reset to 0 here.
        /// </summary>
        public void UpdateAnswer(string DeviceId, int CommandId, EnumTerminalStatus RequisitionStatus, DateTime AnswerDateTime, string AnswerText, EnumTerminalStatus AnswerStatus)
        {
            MongoUpdate(
                filter: mongoFilter.And(
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(DeviceId)),
                    mongoFilter.Eq(x => x.CommandId, CommandId)
                ),
                mongoUpdate.Combine(new UpdateDefinition<DeviceTerminal>[] {
                    mongoUpdate.Set(x => x.CommandId, 0),
                    mongoUpdate.Set(x => x.Answer, AnswerText),
                    mongoUpdate.Set(x => x.AnswerDateTime, AnswerDateTime),
                    mongoUpdate.Set(x => x.RequisitionStatus, RequisitionStatus),
                    mongoUpdate.Set(x => x.AnswerStatus, AnswerStatus) })
            );
        }

        /// <summary>
        /// Changes only the two statuses and keeps CommandId. The record can therefore still be
        /// found and answered later with the same DeviceId and CommandId.
        /// </summary>
        public void UpdateStatus(string DeviceId, int CommandId, EnumTerminalStatus RequisitionStatus, EnumTerminalStatus AnswerStatus)
        {
            MongoUpdate(
                filter: mongoFilter.And(
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(DeviceId)),
                    mongoFilter.Eq(x => x.CommandId, CommandId)
                ),
                mongoUpdate.Combine(new UpdateDefinition<DeviceTerminal>[] {
                    mongoUpdate.Set(x => x.RequisitionStatus, RequisitionStatus),
                    mongoUpdate.Set(x => x.AnswerStatus, AnswerStatus) })
            );
        }

        /// <summary>
        /// Looks the record up by its own Id, not by the device. Returns null when nothing matches.
        /// </summary>
        public DeviceTerminal Get(string terminalId)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(terminalId)));
        }

        /// <summary>
        /// Returns any record of the device. No sort is passed, so it is not guaranteed to be the
        /// oldest one, unlike GetLast, which sorts by creation time.
        /// </summary>
        public DeviceTerminal GetFirst(string DeviceId)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(DeviceId)));
        }

        /// <summary>
        /// Returns the newest record created strictly before the given time. For example, with
        /// records created at 10:00 and 11:00 and before = 11:00, the 10:00 record is returned
        /// because Lt excludes the equal value.
        /// </summary>
        public DeviceTerminal GetLast(string DeviceId, DateTime before)
        {
            return MongoFirstOrDefault(
                filter: mongoFilter.And(
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(DeviceId)),
                    mongoFilter.Lt(x => x.TerminalCreationDateTime, before)
                ),
                sort: mongoSort.Descending(x => x.TerminalCreationDateTime)
            );
        }

        /// <summary>
        /// Same as GetLast, but it filters and sorts on RequestDateTime, the time Sent stored,
        /// instead of creation time.
        /// </summary>
        public DeviceTerminal GetLastByRequisitionTime(string DeviceId, DateTime before)
        {
            return MongoFirstOrDefault(
                filter: mongoFilter.And(
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(DeviceId)),
                    mongoFilter.Lt(x => x.RequestDateTime, before)
                ),
                sort: mongoSort.Descending(x => x.RequestDateTime)
            );
        }

        /// <summary>
        /// Filters and sorts on AnswerDateTime. That value is the time the caller passed to
        /// Answered or UpdateAnswer, not the time of the update.
        /// </summary>
        public DeviceTerminal GetLastByAnswerTime(string DeviceId, DateTime before)
        {
            return MongoFirstOrDefault(
                filter: mongoFilter.And(
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(DeviceId)),
                    mongoFilter.Lt(x => x.AnswerDateTime, before)
                ),
                sort: mongoSort.Descending(x => x.AnswerDateTime)
            );
        }

        /// <summary>
        /// Only finds records that have not yet been answered, because answering resets CommandId
        /// to 0. Passing 0 matches any answered record of the device.
        /// </summary>
        public DeviceTerminal GetByCommandId(string DeviceId, int CommandId)
        {
            return MongoFirstOrDefault(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(DeviceId)),
                    mongoFilter.Eq(x => x.CommandId, CommandId)
                )
            );
        }

        public List<DeviceTerminal> GetAll(string DeviceId)
        {
            return MongoList(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(DeviceId)));
        }

        /// <summary>
        /// Both ends of the interval are inclusive on creation time. For example, Start 08:00 and
        /// End 09:00 include records created at exactly 08:00 and exactly 09:00. DeleteByDevice
        /// uses the same bounds.
        /// </summary>
        public List<DeviceTerminal> GetAllBetween(string DeviceId, Interval interval)
        {
            return MongoList(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(DeviceId)),
                    mongoFilter.Gte(x => x.TerminalCreationDateTime, interval.Start),
                    mongoFilter.Lte(x => x.TerminalCreationDateTime, interval.End)
                )
            );
        }

        /// <summary>
        /// No sort is given, so which of several matching records comes back is left to the
        /// database. Use GetLastByRequisitionStatus for the newest one.
        /// </summary>
        public DeviceTerminal GetFirstByRequisitionStatus(string DeviceId, EnumTerminalStatus RequisitionStatus)
        {
            return MongoFirstOrDefault(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(DeviceId)),
                    mongoFilter.Eq(x => x.RequisitionStatus, RequisitionStatus)
                )
            );
        }

        /// <summary>
        /// Newest by creation time, not by RequestDateTime or AnswerDateTime, among the device's
        /// records with this RequisitionStatus.
        /// </summary>
        public DeviceTerminal GetLastByRequisitionStatus(string DeviceId, EnumTerminalStatus RequisitionStatus)
        {
            return MongoFirstOrDefault(
                filter: mongoFilter.And(
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(DeviceId)),
                    mongoFilter.Eq(x => x.RequisitionStatus, RequisitionStatus)
                ),
                sort: mongoSort.Descending(x => x.TerminalCreationDateTime)
            );
        }

        public List<DeviceTerminal> GetAllByRequisitionStatus(string DeviceId, EnumTerminalStatus RequisitionStatus)
        {
            return MongoList(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(DeviceId)),
                    mongoFilter.Eq(x => x.RequisitionStatus, RequisitionStatus)
                )
            );
        }

        /// <summary>
        /// No sort is given here either. With several matches, the record returned is not defined
        /// by this query.
        /// </summary>
        public DeviceTerminal GetFirstByAnswerStatus(string DeviceId, EnumTerminalStatus AnswerStatus)
        {
            return MongoFirstOrDefault(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(DeviceId)),
                    mongoFilter.Eq(x => x.AnswerStatus, AnswerStatus)
                )
            );
        }

        /// <summary>
        /// Picks the most recently created record with the given AnswerStatus. For example, with
        /// AnswerStatus WAITING this is the latest sent record that has not been answered yet.
        /// </summary>
        public DeviceTerminal GetLastByAnswerStatus(string DeviceId, EnumTerminalStatus AnswerStatus)
        {
            return MongoFirstOrDefault(
                filter: mongoFilter.And(
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(DeviceId)),
                    mongoFilter.Eq(x => x.AnswerStatus, AnswerStatus)
                ),
                sort: mongoSort.Descending(x => x.TerminalCreationDateTime)
            );
        }

        public List<DeviceTerminal> GetAllByAnswerStatus(string DeviceId, EnumTerminalStatus AnswerStatus)
        {
            return MongoList(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(DeviceId)),
                    mongoFilter.Eq(x => x.AnswerStatus, AnswerStatus)
                )
            );
        }

        /// <summary>
        /// Filters on the Queued flag set at creation. Neither Sent nor the answer methods change
        /// this flag.
        /// </summary>
        public DeviceTerminal GetFirstByQueuedFlag(string DeviceId, bool Queued)
        {
            return MongoFirstOrDefault(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(DeviceId)),
                    mongoFilter.Eq(x => x.Queued, Queued)
                )
            );
        }

        /// <summary>
        /// Returns the most recently created record with the given Queued value.
        /// </summary>
        public DeviceTerminal GetLastByQueuedFlag(string DeviceId, bool Queued)
        {
            return MongoFirstOrDefault(
                filter: mongoFilter.And(
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(DeviceId)),
                    mongoFilter.Eq(x => x.Queued, Queued)
                ),
                sort: mongoSort.Descending(x => x.TerminalCreationDateTime)
            );
        }

        public List<DeviceTerminal> GetAllByQueuedFlag(string DeviceId, bool Queued)
        {
            return MongoList(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(DeviceId)),
                    mongoFilter.Eq(x => x.Queued, Queued)
                )
            );
        }

        /// <summary>
        /// Deletes every record whose Id is in the list. An empty list builds an $in with no
        /// values, which matches and deletes nothing.
        /// </summary>
        public void Delete(List<ObjectId> terminalId)
        {
            MongoDelete(
                mongoFilter.In(x => x.Id, terminalId)
            );
        }

        /// <summary>
        /// Removes the whole history of one device, whatever the statuses are.
        /// </summary>
        public void DeleteAllByDevice(string DeviceId)
        {
            MongoDelete(
                mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(DeviceId))
            );
        }

        /// <summary>
        /// Deletes exactly the set GetAllBetween would return for the same device and interval,
        /// with both bounds inclusive on creation time.
        /// </summary>
        public void DeleteByDevice(string DeviceId, Interval interval)
        {
            MongoDelete(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(DeviceId)),
                    mongoFilter.Gte(x => x.TerminalCreationDateTime, interval.Start),
                    mongoFilter.Lte(x => x.TerminalCreationDateTime, interval.End)
                )
            );
        }

    }
}
