/*
 * Stores, changes and reports on sales leads kept as MongoDB documents through the MongoBase
 * helpers. Most writes load the whole lead with Get, change its fields, append a LeadHistory entry
 * and save the full document back; UpdateReminderAsSent instead sets one field with a targeted
 * update. A user's leads are those whose ID_User matches or whose Watchers dictionary has the
 * user's id as a key. Reminder times must arrive in local or unspecified kind and are stored after
 * ToUtc, and update paths clear IsReminderAlertSent so GetAllReminderExpired finds the lead again.
 * The reports build JavaScript map/reduce functions as strings that walk each lead's History
 * array.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Text;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;
using System;
using System.Collections.Generic;
using System.Text;
using Builders = MongoDB.Driver.Builders;
using System.Linq;
using System.Text.RegularExpressions;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;

namespace _torveRen.Data.Proxies.General
{
    /// <summary>
    /// Implements ILead on the Lead collection; every id argument goes through ObjectId.Parse, so a
    /// malformed id throws before any database call.
    /// </summary>
    public class LeadProxy : MongoBase<Lead, MongoPrimary>, ILead
    {
        public LeadProxy() : base(true, true, true, false)
        {
        }

        /// <summary>
        /// Creates and inserts a lead whose first history entry records the comment and status
        /// under userId. Watchers becomes a dictionary keyed by user id, so a null list throws and
        /// a repeated id makes ToDictionary throw before anything is saved.
        /// </summary>
        public Lead Add(string userId, EnumOriginType origin, string name, string document, string email, string contactName, int numberOfVehicles, string mobile, string landline, string website, string postcode, string street, string county, string city, string state, string comment, EnumLeadStatus status, DateTime? reminder, List<string> watchers)
        {
            // reminder can't be in UTC
            if (reminder.HasValue)
                if (reminder.Value.Kind == DateTimeKind.Utc)
                    throw new Exception("Reminder cannot be in UTC time");

            // new lead
            var lead = new Lead
            {
                ID_User = ObjectId.Parse(userId),

                Status = status.ToInt(),
                City = city,
                County = county,
                CreationTime = DateTimeUtil.UtcNow,
                Document = !string.IsNullOrEmpty(document) ? Text.OnlyNumbers(document) : string.Empty,
                IsCompany = Validate.IsCnpj(document),
                Email = email,
                History = new List<LeadHistory>() { new LeadHistory() { Comment = comment, DateTime = DateTimeUtil.UtcNow, ID_User = ObjectId.Parse(userId), Status = status.ToInt() } },
                Landline = landline,
                Mobile = mobile,
                Name = name,
                Postcode = postcode,
                State = state,
                Street = street,
                UpdatedTime = DateTimeUtil.UtcNow,
                Website = website,
                Origin = origin.ToInt(),
                ReminderTime = reminder.HasValue ? reminder.GetValueOrDefault().ToUtc() : (DateTime?)null,
                Watchers = watchers.ToDictionary(x => x, x => x),
                ContactName = contactName,
                NumberOfVehicles = numberOfVehicles,
            };

            // save
            MongoAdd(lead);

            // return lead
            return lead;
        }

        /// <summary>
        /// userId is recorded as the actor in the new history entry, while responsableId becomes
        /// the lead's owner; the two may differ.
        /// </summary>
        public Lead Update(string leadId, string userId, EnumOriginType origin, string name, string document, string email, string contactName, int numberOfVehicles, string mobile, string landline, string website, string postcode, string street, string county, string city, string state, string comment, EnumLeadStatus status, DateTime? reminder, List<string> watchers, string responsableId)
        {
            // reminder can't be in UTC
            if (reminder.HasValue)
                if (reminder.Value.Kind == DateTimeKind.Utc)
                    throw new Exception("Reminder cannot be in UTC time");

            // The loaded document is saved back whole, so fields not assigned below, such as
            // CreationTime and earlier History entries, keep their stored values.
            var lead = Get(leadId);

            lead.ID_User = ObjectId.Parse(responsableId);
            lead.Name = name;
            // Only digits are stored; an empty or null document is stored as an empty string.
            lead.Document = !string.IsNullOrEmpty(document) ? Text.OnlyNumbers(document) : string.Empty;
            // IsCompany is decided from the raw input, not from the digit-only value stored above.
            lead.IsCompany = Validate.IsCnpj(document);
            lead.Email = email;
            lead.Mobile = mobile;
            lead.Landline = landline;
            lead.Website = website;
            lead.Postcode = postcode;
            lead.Street = street;
            lead.County = county;
            lead.City = city;
            lead.State = state;
            lead.Status = status.ToInt();
            lead.UpdatedTime = DateTimeUtil.UtcNow;
            lead.Origin = origin.ToInt();
            lead.ReminderTime = reminder.HasValue ? reminder.GetValueOrDefault().ToUtc() : (DateTime?)null;

            // The history grows by one entry per update and is never trimmed here; the funnel and
            // activity reports read these entries.
            lead.History.Add(new LeadHistory() { Comment = comment, DateTime = DateTimeUtil.UtcNow, ID_User = ObjectId.Parse(userId), Status = status.ToInt() });

            // The watcher set is replaced, not merged, so any watcher left out of the list loses
            // access through the Watchers branch of the queries.
            lead.Watchers = watchers.ToDictionary(x => x, x => x);

            lead.ContactName = contactName;
            lead.NumberOfVehicles = numberOfVehicles;
            // Cleared so that GetAllReminderExpired returns the lead again once its possibly new
            // ReminderTime is due.
            lead.IsReminderAlertSent = false;

            // save
            MongoSave(lead);

            // return lead
            return lead;
        }

        /// <summary>
        /// Changes only the status, leaving ReminderTime and owner as they are, and logs a history
        /// entry with an empty comment.
        /// </summary>
        public void Update(string leadId, string userId, EnumLeadStatus status)
        {
            // get lead
            var lead = Get(leadId);

            // update
            lead.Status = status.ToInt();
            // UpdatedTime drives the ascending sort of both GetAll overloads.
            lead.UpdatedTime = DateTimeUtil.UtcNow;
            lead.IsReminderAlertSent = false;

            // add to history
            lead.History.Add(new LeadHistory() { Comment = string.Empty, DateTime = DateTimeUtil.UtcNow, ID_User = ObjectId.Parse(userId), Status = status.ToInt() });

            // save to mongo
            MongoSave(lead);
        }

        /// <summary>
        /// A null dateTime removes the reminder; a value is converted with ToUtc before it is
        /// stored.
        /// </summary>
        public void UpdateReminder(string leadId, DateTime? dateTime)
        {
            // datetime can't be in utc
            if (dateTime.HasValue)
            {
                if (dateTime.Value.Kind == DateTimeKind.Utc)
                    throw new Exception("Datetime cannot be in UTC format");
            }

            // get lead
            var lead = Get(leadId);

            // update reminder
            lead.ReminderTime = dateTime.HasValue ? dateTime.GetValueOrDefault().ToUtc() : (DateTime?)null;
            // Reset so a rescheduled reminder can raise a new alert.
            lead.IsReminderAlertSent = false;

            // save to mongo
            MongoSave(lead);
        }

        /// <summary>
        /// Sets only IsReminderAlertSent on the stored document, without loading it, so UpdatedTime
        /// and History are untouched; after this, GetAllReminderExpired skips the lead until an
        /// update clears the flag.
        /// </summary>
        public void UpdateReminderAsSent(string leadId)
        {
            // ref query
            var _query = Query.EQ(PropertyName<Lead>(x => x.ID), ObjectId.Parse(leadId));

            // build update
            var _update = Builders.Update.Set(PropertyName<Lead>(x => x.IsReminderAlertSent), true);

            // execute update
            MongoUpdate(_query, _update);
        }

        /// <summary>
        /// Hands the lead to userId and sets its status to OPENNED, whatever it was before; the
        /// history entry credits the new owner.
        /// </summary>
        public void Assign(string leadId, string userId)
        {
            // get lead
            var lead = Get(leadId);

            // update
            lead.ID_User = ObjectId.Parse(userId);
            // Reopening means an assigned lead also counts as OPENNED in the status statistics and
            // funnels.
            lead.Status = EnumLeadStatus.OPENNED.ToInt();
            lead.UpdatedTime = DateTimeUtil.UtcNow;
            lead.IsReminderAlertSent = false;

            // add to history
            lead.History.Add(new LeadHistory() { Comment = string.Empty, DateTime = DateTimeUtil.UtcNow, ID_User = ObjectId.Parse(userId), Status = EnumLeadStatus.OPENNED.ToInt() });

            // save to mongo
            MongoSave(lead);
        }

        /// <summary>
        /// Each id is a separate read and save with no transaction, so if one id fails to parse,
        /// leads earlier in the list stay reassigned; an empty list does nothing.
        /// </summary>
        public void AssignBulk(string userId, List<string> leads)
        {
            foreach (var item in leads)
            {
                // assign
                Assign(item, userId);
            }
        }

        /// <summary>
        /// Looks the lead up by its _id; every load-and-save method above starts here.
        /// </summary>
        public Lead Get(string leadId)
        {
            // ref query
            var _query = Query.EQ(PropertyName<Lead>(x => x.ID), ObjectId.Parse(leadId));

            // select lead
            return MongoSingle(_query, true);
        }

        /// <summary>
        /// Returns leads owned or watched by the user that have exactly this status, oldest
        /// UpdatedTime first.
        /// </summary>
        public List<Lead> GetAll(string userId, EnumLeadStatus status)
        {
            // ref query
            var _query1 = Query.EQ(PropertyName<Lead>(x => x.ID_User), ObjectId.Parse(userId));
            // Matching a field path "Watchers.<id>" works because Add and Update store watchers as
            // a dictionary whose keys are the user ids.
            var _query2 = Query.Exists(PropertyName<Lead>(x => x.Watchers) + "." + userId);
            var _query = Query.And(Query.Or(_query1, _query2), Query.EQ(PropertyName<Lead>(x => x.Status), status.ToInt()));

            // select all
            return MongoSelect(_query, Builders.SortBy.Ascending(PropertyName<Lead>(x => x.UpdatedTime))).ToList();
        }

        /// <summary>
        /// Spans all users: leads whose reminder is set, is due at or before now in UTC, and whose
        /// alert flag is not true.
        /// </summary>
        public List<Lead> GetAllReminderExpired()
        {
            // ref query
            var _notNull = Query.NE(PropertyName<Lead>(x => x.ReminderTime), BsonNull.Value);
            var _lessThenNow = Query.LTE(PropertyName<Lead>(x => x.ReminderTime), DateTimeUtil.UtcNow);
            // Together with the next condition this matches leads whose flag is missing, null or
            // false.
            var _reminderIsNull = Query.EQ(PropertyName<Lead>(x => x.IsReminderAlertSent), BsonNull.Value);
            var _reminderIsFalse = Query.NE(PropertyName<Lead>(x => x.IsReminderAlertSent), true);

            // build query
            var _query = Query.And(_notNull, _lessThenNow, Query.Or(_reminderIsNull, _reminderIsFalse));

            // select all
            return MongoSelect(_query).ToList();
        }

        /// <summary>
        /// Returns the user's owned or watched leads with a reminder due up to two days from now,
        /// soonest first; there is no lower bound, so overdue and already-alerted reminders are
        /// included.
        /// </summary>
        public List<Lead> GetAllReminder(string userId)
        {
            // ref query
            var _query1 = Query.EQ(PropertyName<Lead>(x => x.ID_User), ObjectId.Parse(userId));
            var _query2 = Query.Exists(PropertyName<Lead>(x => x.Watchers) + "." + userId);

            var _user = Query.Or(_query1, _query2);

            var _notNull = Query.NE(PropertyName<Lead>(x => x.ReminderTime), BsonNull.Value);
            // For example, called at noon UTC on one day, this keeps reminders up to noon two days
            // later.
            var _greaterToday = Query.LTE(PropertyName<Lead>(x => x.ReminderTime), DateTimeUtil.UtcNow.AddDays(2));

            // build query
            var _query = Query.And(_user, _notNull, _greaterToday);

            // select all
            return MongoSelect(_query, Builders.SortBy.Ascending(PropertyName<Lead>(x => x.ReminderTime))).ToList();
        }

        /// <summary>
        /// Counts the user's owned or watched leads whose reminder is strictly before now; unlike
        /// GetAllReminderExpired it ignores IsReminderAlertSent.
        /// </summary>
        public long GetTotalExpired(string userId)
        {
            // ref query
            var _query1 = Query.EQ(PropertyName<Lead>(x => x.ID_User), ObjectId.Parse(userId));
            var _query2 = Query.Exists(PropertyName<Lead>(x => x.Watchers) + "." + userId);

            var _user = Query.Or(_query1, _query2);

            var _notNull = Query.NE(PropertyName<Lead>(x => x.ReminderTime), BsonNull.Value);
            var _lessThenToday = Query.LT(PropertyName<Lead>(x => x.ReminderTime), DateTimeUtil.UtcNow);

            // build query
            var _query = Query.And(_user, _notNull, _lessThenToday);

            // select all
            return MongoCount(_query);
        }

        /// <summary>
        /// Collects, per lead, the history entries the user wrote inside the interval. The query
        /// below only narrows which documents the map function sees; the map re-checks each entry.
        /// </summary>
        public List<MapReduceActivity> GetActivity(string userId, Interval interval)
        {
            // ref history
            var _history = PropertyName<Lead>(x => x.History);

            // build map script
            var _map = new StringBuilder();
            _map.Append("function() { ");
            _map.Append("if (this.History != null && this.History.length > 0) { ");
            // JavaScript months are zero-based, so March (3) is written as 2; the JavaScript Date
            // constructor reads these components in the local time zone of the server running the
            // script.
            _map.AppendFormat("var start = new Date({0}, {1}, {2}, {3}, {4}, {5}, 0); ", interval.Start.Year, (interval.Start.Month - 1), interval.Start.Day, interval.Start.Hour, interval.Start.Minute, interval.Start.Second);
            _map.AppendFormat("var end = new Date({0}, {1}, {2}, {3}, {4}, {5}, 0); ", interval.End.Year, (interval.End.Month - 1), interval.End.Day, interval.End.Hour, interval.End.Minute, interval.End.Second);
            _map.Append("var activity = []; ");
            // The id is inserted into the script as a quoted string and compared with == to each
            // entry's ID_User.
            _map.Append("var userId = '" + ObjectId.Parse(userId) + "'; ");
            _map.Append("for (var i = 0; i < this.History.length; i++) { ");
            _map.Append("var history =  this.History[i]; ");
            _map.Append("if (history.ID_User == userId && history.DateTime >= start && history.DateTime <= end) { ");
            _map.Append("activity.push(history); ");
            _map.Append("} ");
            _map.Append("} ");
            // Every document with any history emits once, keyed by its own _id, even when no entry
            // matched; the lead's _id is placed under UserId.
            _map.Append("emit(this._id, { UserId: this._id, Name: this.Name, Activity: activity }); ");
            _map.Append("} ");
            _map.Append("} ");

            // build reduce script
            var _reduce = new StringBuilder();
            // Keys are document ids and each document emits at most once, so MongoDB returns each
            // mapped value as is without calling this function.
            _reduce.Append("function(key, values) { ");
            _reduce.Append("var activity = []; ");
            _reduce.Append("for (var i = 0; i < values.Activity.length; i++) { ");
            _reduce.Append("activity.push(values.Activity[i]); ");
            _reduce.Append("} ");
            _reduce.Append("return { UserId: values.UserId, Name: values.Name, Activity: activity }; ");
            _reduce.Append("}");

            // build query
            var _qUser = Query.EQ(_history + ".ID_User", ObjectId.Parse(userId));
            // A lead passes if some history entry has the user and some entry lies in the range;
            // on an array these need not be the same entry.
            var _qStart = Query.GTE(_history + ".DateTime", interval.Start);
            var _qEnd = Query.LTE(_history + ".DateTime", interval.End);
            var _qDate = Query.And(_qStart, _qEnd);
            var _query = Query.And(_qUser, _qDate);

            // execute query
            return MongoMapReduce(new BsonJavaScript(_map.ToString()), new BsonJavaScript(_reduce.ToString()), _query).GetResultsAs<MapReduceActivity>().ToList();
        }

        /// <summary>
        /// Counts the leads the user owns, not watches, grouped by current status, limited to the
        /// six listed statuses. For example, three OPENNED leads and one CONVERTED lead give
        /// OPENNED = 3 and CONVERTED = 1.
        /// </summary>
        public List<LeadStatData> GetUserCurrentStatistics(string userId)
        {
            // build map script
            var _map = new StringBuilder();
            _map.Append("function() { ");
            _map.Append("emit(this.Status, 1); ");
            _map.Append("}");

            // build reduce script
            var _reduce = new StringBuilder();
            _reduce.Append("function(key, values) { ");
            _reduce.Append("var sum = 0; ");
            // Summing the values, not counting them, keeps the result right when MongoDB
            // re-reduces partial sums.
            _reduce.Append("for(var i in values) sum += values[i]; ");
            _reduce.Append("return sum; ");
            _reduce.Append("}");

            // build query
            var _query = Query.And(Query.EQ(PropertyName<Lead>(x => x.ID_User), ObjectId.Parse(userId)), Query.In(PropertyName<Lead>(x => x.Status), new List<BsonValue> { EnumLeadStatus.OPENNED.ToInt(), EnumLeadStatus.CONTACTED.ToInt(), EnumLeadStatus.PROPOSAL_SENT.ToInt(), EnumLeadStatus.STAND_BY.ToInt(), EnumLeadStatus.PROPOSAL_NOT_ACCEPTED.ToInt(), EnumLeadStatus.CONVERTED.ToInt() }));

            // execute query
            return MongoMapReduce(BsonJavaScript.Create(_map.ToString()), BsonJavaScript.Create(_reduce.ToString()), _query).GetResultsAs<LeadStatData>().ToList();
        }

        /// <summary>
        /// For each lead with a history entry by the user, counts each distinct status the user
        /// recorded once. A lead the user moved OPENNED, CONTACTED, then OPENNED again adds one to
        /// OPENNED and one to CONTACTED.
        /// </summary>
        public List<LeadStatData> GetUserFunnel(string userId)
        {
            // ref history
            var _history = PropertyName<Lead>(x => x.History);

            // build map script
            var _map = new StringBuilder();
            _map.Append("function() { ");
            _map.Append("if (this.History != null && this.History.length > 0) { ");
            _map.Append("var userId = '" + ObjectId.Parse(userId) + "'; ");
            _map.Append("var status = []; ");
            _map.Append("for (var i = 0; i < this.History.length; i++) { ");
            _map.Append("var history =  this.History[i]; ");
            // The per-document status array blocks repeat emits for the same status within one
            // lead.
            _map.Append("if (history.ID_User == userId && status.indexOf(history.Status) == -1) { ");
            _map.Append("status.push(history.Status); ");
            _map.Append("emit(history.Status, 1); ");
            // Closes the if, the loop, the outer if and the function in one go.
            _map.Append("}}}} ");

            // build reduce script
            var _reduce = new StringBuilder();
            _reduce.Append("function(key, values) { ");
            _reduce.Append("var sum = 0; ");
            _reduce.Append("for(var i in values) sum += values[i]; ");
            _reduce.Append("return sum; ");
            _reduce.Append("}");

            // build query
            var _query = Query.EQ(_history + ".ID_User", ObjectId.Parse(userId));

            // execute query
            return MongoMapReduce(new BsonJavaScript(_map.ToString()), new BsonJavaScript(_reduce.ToString()), _query).GetResultsAs<LeadStatData>().ToList();
        }

        /// <summary>
        /// Same distinct-status funnel as GetUserFunnel but over every lead and every user; with no
        /// query, map/reduce runs over the whole collection.
        /// </summary>
        public List<LeadStatData> GetSalesFunnel()
        {
            // build map script
            var _map = new StringBuilder();
            _map.Append("function() { ");
            _map.Append("if (this.History != null && this.History.length > 0) { ");
            _map.Append("var status = []; ");
            _map.Append("for (var i = 0; i < this.History.length; i++) { ");
            _map.Append("var history =  this.History[i]; ");
            _map.Append("if (status.indexOf(history.Status) == -1) { ");
            _map.Append("status.push(history.Status); ");
            _map.Append("emit(history.Status, 1); ");
            _map.Append("}}}} ");

            // build reduce script
            var _reduce = new StringBuilder();
            _reduce.Append("function(key, values) { ");
            _reduce.Append("var sum = 0; ");
            _reduce.Append("for(var i in values) sum += values[i]; ");
            _reduce.Append("return sum; ");
            _reduce.Append("}");

            // execute query
            return MongoMapReduce(new BsonJavaScript(_map.ToString()), new BsonJavaScript(_reduce.ToString())).GetResultsAs<LeadStatData>().ToList();
        }

        /// <summary>
        /// Leads of one status for all users, oldest UpdatedTime first.
        /// </summary>
        public List<Lead> GetAll(EnumLeadStatus status)
        {
            // select all
            return MongoSelect(x => x.Status == status.ToInt()).OrderBy(x => x.UpdatedTime).ToList();
        }

        /// <summary>
        /// Matches the adjusted text as a case-insensitive regular expression against name,
        /// document, mobile, landline and email, excluding converted leads, and returns search rows
        /// sorted by title. Documents are stored digits-only, so the pattern must match that form
        /// to hit on Document.
        /// </summary>
        public List<SearchData> Search(string query)
        {
            // correct text
            query = Text.MapCharsForRegex(query);

            // build query
            var _name = Query.Matches(PropertyName<Lead>(x => x.Name), BsonRegularExpression.Create(new Regex(query, RegexOptions.IgnoreCase)));
            // Each field gets its own regex object built from the same pattern.
            var _document = Query.Matches(PropertyName<Lead>(x => x.Document), BsonRegularExpression.Create(new Regex(query, RegexOptions.IgnoreCase)));
            var _mobile = Query.Matches(PropertyName<Lead>(x => x.Mobile), BsonRegularExpression.Create(new Regex(query, RegexOptions.IgnoreCase)));
            var _landline = Query.Matches(PropertyName<Lead>(x => x.Landline), BsonRegularExpression.Create(new Regex(query, RegexOptions.IgnoreCase)));
            var _email = Query.Matches(PropertyName<Lead>(x => x.Email), BsonRegularExpression.Create(new Regex(query, RegexOptions.IgnoreCase)));
            // Converted leads never appear in search results.
            var _status = Query.NE(PropertyName<Lead>(x => x.Status), EnumLeadStatus.CONVERTED.ToInt());

            // Any one field matching is enough; the status condition applies to all of them.
            var _query = Query.And(Query.Or(_name, _document, _mobile, _landline, _email), _status);

            // execute query and return
            return MongoSelect(_query).Select(x => new SearchData
            {
                ID = x.ID.ToString(),
                Title = x.Name,
                Document = x.Document,
                Email = x.Email,
                CreationTime = x.CreationTime,
                SearchType = EnumSearchType.Lead,
                ID_User = x.ID_User.ToString(),
                Value2 = x.StatusString
            }).OrderBy(x => x.Title).ToList();
        }

        internal void CreateIndexes()
        {
        }
    }
}
