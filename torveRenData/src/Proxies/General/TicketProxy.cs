using System;
using System.Linq;
using _torveRen.Common.Domain;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using System.Collections.Generic;
using _torveRen.Data.Interfaces.General;
using System.Text;

namespace _torveRen.Data.Proxies.General
{
	/// <summary>
	/// Ticket storage over the MongoDB driver's legacy Query/Update builders; its methods turn
	/// string ids into ObjectId values with ObjectId.Parse, which throws on malformed input.
	/// </summary>
	public class TicketProxy : MongoBase<Ticket, MongoPrimary>, ITicket
	{
		/// <summary>
		/// Builds and stores a new ticket. The message is not kept in Message, which is set empty;
		/// it becomes the first entry of Comments, attributed to the creator.
		/// </summary>
		public Ticket Add(string userId, string userName, HashSet<string> watchersId, string creatorId, string creatorName, string typeId, string subjectId, string typeName, string subjectName, string protocolNumber, string title, string message, DateTime? reminderTime, bool isOpen, string device, string deviceName, string branch, string branchName, string subjectComplement, bool isPublic = false, TicketDeviceDiagnosticData deviceDiagnostic = null, bool isFromApi = false)
		{
			// Null watchers is accepted and treated as an empty set, so the two fixed ids below
			// still get added.
			if (watchersId == null)
			{
				watchersId = new HashSet<string>();
			}

			// Every ticket gets these two fixed watcher ids. The HashSet drops them if the caller
			// already passed them.
			watchersId.Add("4f6e36571bef410b20e4095d");
			watchersId.Add("4f3e67131bef41075c8b9703");

			// ID_Updater and UpdaterName start out as the creator, and the creation and update
			// times both come from DateTimeUtil.UtcNow.
			var ticket = new Ticket
			{
				ID_User = ObjectId.Parse(userId),
				ID_Creator = ObjectId.Parse(creatorId),
				ID_Updater = ObjectId.Parse(creatorId),
				ID_Type = ObjectId.Parse(typeId),
				ID_Subject = ObjectId.Parse(subjectId),
				CreatorName = creatorName,
				UpdaterName = creatorName,
				UserName = userName,
				TypeName = typeName,
				SubjectName = subjectName,
				ProtocolNumber = protocolNumber,
				IsOpen = isOpen,
				Message = string.Empty,
				ReminderTime = reminderTime,
				CreationTime = DateTimeUtil.UtcNow,
				UpdateTime = DateTimeUtil.UtcNow,
				Watchers = watchersId.ToDictionary(x => x)
			};

			ticket.Title = title;
			ticket.IsPublic = isPublic;
			ticket.IsFromApi = isFromApi;
			// Device and branch names are kept only when the matching id is non-empty, so a name
			// is never stored without its id.
			ticket.DeviceName = !string.IsNullOrEmpty(device) ? deviceName : null;
			ticket.DeviceId = string.IsNullOrEmpty(device) ? (ObjectId?)null : ObjectId.Parse(device);
			ticket.BranchName = !string.IsNullOrEmpty(branch) ? branchName : null;
			ticket.BranchId = string.IsNullOrEmpty(branch) ? (ObjectId?)null : ObjectId.Parse(branch);
			ticket.SubjectComplement = !string.IsNullOrEmpty(subjectComplement) ? subjectComplement : null;
			// New tickets start with UserReplied true, 60 for MaxTimeToClose and 15 for
			// MaxTimeToAnswer. The update overloads overwrite both time limits with the values
			// they are given.
			ticket.UserReplied = true;
			ticket.MaxTimeToClose = 60;
			ticket.MaxTimeToAnswer = 15;
			ticket.DeviceDiagnostic = deviceDiagnostic;
			ticket.Comments = new List<TicketCommentData>
				{
					new TicketCommentData
					{
						Comment = message,
						DateTime = DateTimeUtil.UtcNow,
						IsOpenned = isOpen,
						UserId = creatorId
					}
				};

			// The same instance is returned after insertion, so callers see whatever MongoAdd sets
			// on it.
			MongoAdd(ticket);

			return ticket;
		}

		public Ticket Update(string ticketId, string updaterId, string updatorName, HashSet<string> watchersId, string message, DateTime? reminderTime, bool isOpen)
		{
			// Short form of the full Update: userReplied is false, no responsible is set, and both
			// time limits are set to 0, replacing the 60 and 15 given by Add.
			return Update(ticketId, updaterId, updatorName, watchersId, message, reminderTime, isOpen, false, null, null, 0, 0);
		}

		public void Remove(List<string> tickestId)
		{
			// Deletes by matching ID against the parsed list of ids, all in one call. An empty
			// list builds an $in with no values.
			MongoDelete(Query.And(Query.In(PropertyName(x => x.ID), tickestId.Select(x => BsonValue.Create(ObjectId.Parse(x))))));
		}

		/// <summary>
		/// Read-modify-write: loads the whole ticket, changes it in memory, appends a comment and
		/// saves the full document back.
		/// </summary>
		public Ticket Update(string ticketId, string updaterId, string updatorName, HashSet<string> watchersId, string message, DateTime? reminderTime, bool isOpen, bool userReplied, string responsibleId, string responsibleName, int maxTimeToAnswer, int maxTimeToClose)
		{
			var ticket = Get(ticketId);
			if (watchersId == null)
			{
				watchersId = new HashSet<string>();
			}

			// The same two fixed watchers as in Add are added again, because the incoming set
			// replaces Watchers entirely.
			watchersId.Add("4f6e36571bef410b20e4095d");
			watchersId.Add("4f3e67131bef41075c8b9703");

			ticket.ID_Updater = ObjectId.Parse(updaterId);
			ticket.UpdaterName = updatorName;
			// Watchers is a dictionary whose keys equal its values. This lets the queries below
			// test membership with Exists on "Watchers.<id>".
			ticket.Watchers = watchersId.ToDictionary(x => x);
			ticket.IsOpen = isOpen;
			ticket.ReminderTime = reminderTime;
			ticket.UpdateTime = DateTimeUtil.UtcNow;
			ticket.UserReplied = userReplied;
			ticket.MaxTimeToClose = maxTimeToClose;
			ticket.MaxTimeToAnswer = maxTimeToAnswer;
			// Clearing the flag makes GetAllReminderExpired pick the ticket up again once the new
			// ReminderTime passes.
			ticket.IsReminderAlertSent = false;

			// The responsible person is assigned only once. When ID_Responsible is already set, a
			// later responsibleId is ignored.
			if (!ticket.ID_Responsible.HasValue && !string.IsNullOrEmpty(responsibleId))
			{
				ticket.ID_Responsible = ObjectId.Parse(responsibleId);
				ticket.ResponsibleName = responsibleName;
			}

			// A document without a Comments list gets a new one holding this comment instead of an
			// Add on null.
			if (ticket.Comments == null)
			{
				ticket.Comments = new List<TicketCommentData>
				{
					new TicketCommentData
					{
						Comment = message,
						DateTime = DateTimeUtil.UtcNow,
						IsOpenned = isOpen,
						UserId = updaterId
					}
				};
			}
			else
			{
				ticket.Comments.Add(new TicketCommentData
				{
					Comment = message,
					DateTime = DateTimeUtil.UtcNow,
					IsOpenned = isOpen,
					UserId = updaterId
				});
			}

			// Saves the whole document, so changes written to the same ticket between Get and this
			// save are overwritten.
			MongoSave(ticket);

			return ticket;
		}

		public void UpdateReminderAsSent(string ticketId)
		{
			// Sets only the IsReminderAlertSent flag, without loading the ticket.
			// GetAllReminderExpired then skips it until Update clears the flag.
			MongoUpdate(Query.EQ(PropertyName(x => x.ID), ObjectId.Parse(ticketId)), MongoDB.Driver.Builders.Update.Set(PropertyName(x => x.IsReminderAlertSent), true));
		}

		public void Rating(string ticketId, int rating)
		{
			// Writes only the Rating field. The list queries below use Rating as their second sort
			// key.
			MongoUpdate(Query.EQ(PropertyName(x => x.ID), ObjectId.Parse(ticketId)), MongoDB.Driver.Builders.Update.Set(PropertyName(x => x.Rating), rating));
		}

		public Ticket Get(string userId, string protocolNumber)
		{
			// Protocol numbers are looked up within one user's tickets, so the same number under
			// another user does not match.
			return MongoSingle(Query.And(Query.EQ(PropertyName(x => x.ID_User), ObjectId.Parse(userId)), Query.EQ(PropertyName(x => x.ProtocolNumber), protocolNumber)), true);
		}

		public Ticket Get(string ticketId)
		{
			return MongoSingle(Query.EQ(PropertyName(x => x.ID), ObjectId.Parse(ticketId)), true);
		}

		public Ticket GetOpened(string deviceId, string typeId, string subjectId)
		{
			// Finds an open ticket for the same device, type and subject combination.
			return MongoSingle(Query.And(Query.EQ(PropertyName(x => x.DeviceId), ObjectId.Parse(deviceId)), Query.EQ(PropertyName(x => x.ID_Type), ObjectId.Parse(typeId)), Query.EQ(PropertyName(x => x.ID_Subject), ObjectId.Parse(subjectId)), Query.EQ(PropertyName(x => x.IsOpen), true)), true);
		}

		public List<Ticket> GetAll(string userId)
		{
			// Sorted newest first in memory after MongoSelect returns.
			return MongoSelect(x => x.ID_User == ObjectId.Parse(userId)).OrderByDescending(x => x.CreationTime).ToList();
		}

		public List<Ticket> GetAll(string userId, bool opened)
		{
			var query = new List<IMongoQuery>();
			query.Add(Query.EQ(PropertyName(x => x.ID_User), ObjectId.Parse(userId)));
			query.Add(Query.EQ(PropertyName(x => x.IsOpen), opened));

			// Comments are left out of the projection, so the returned tickets lack their comment
			// history. Order: expired first (true sorts above false when descending), then higher
			// Rating, then earliest ReminderTime, with null reminders before dated ones.
			return MongoSelect(Query.And(query), Fields.Exclude(PropertyName(x => x.Comments))).OrderByDescending(x => x.HasExpired).ThenByDescending(x => x.Rating).ThenBy(x => x.ReminderTime).ToList();
		}

		public List<Ticket> GetAll(string userId, string typeId)
		{
			return MongoSelect(x => x.ID_User == ObjectId.Parse(userId) && x.ID_Type == ObjectId.Parse(typeId)).OrderByDescending(x => x.CreationTime).ToList();
		}

		public List<Ticket> GetAllByDevice(string deviceId)
		{
			return MongoSelect(x => x.DeviceId == ObjectId.Parse(deviceId)).OrderByDescending(x => x.CreationTime).ToList();
		}

		/// <summary>
		/// Returns open tickets the user takes part in: as creator, last updater, watcher or
		/// commenter.
		/// </summary>
		public List<Ticket> GetAllOpened(string userId, bool excludeComments = false)
		{
			// Returns early for an empty id, which ObjectId.Parse would otherwise reject.
			if (string.IsNullOrEmpty(userId))
			{
				return new List<Ticket>();
			}

			var query = new List<IMongoQuery>();
			// Comments.UserId matches when any comment has the user's id, compared as a string
			// because comments store UserId as a string.
			query.Add(Query.Or(Query.EQ(PropertyName(x => x.ID_Creator), ObjectId.Parse(userId)), Query.EQ(PropertyName(x => x.ID_Updater), ObjectId.Parse(userId)), Query.Exists(PropertyName(x => x.Watchers) + "." + userId), Query.EQ(PropertyName(x => x.Comments) + ".UserId", userId)));
			// Keeps reminders already due and those due within two days. For example, at day 1
			// 10:00 the cutoff is day 3 10:00.
			query.Add(Query.LTE(PropertyName(x => x.ReminderTime), DateTimeUtil.UtcNow.AddDays(2)));
			query.Add(Query.EQ(PropertyName(x => x.IsOpen), true));

			// An empty FieldsBuilder applies no projection, so full documents come back unless
			// excludeComments is set.
			var fields = new FieldsBuilder();
			if (excludeComments)
			{
                fields = Fields.Exclude(PropertyName(x => x.Comments));
			}



			return MongoSelect(Query.And(query), fields).OrderByDescending(x => x.HasExpired).ThenByDescending(x => x.Rating).ThenBy(x => x.ReminderTime).ToList();
		}

		public List<Ticket> GetAllOpenedByDevices(List<string> devicesId, bool excludeDeviceDiagnostic = true, bool includeDeviceDiagnostic = false)
		{
			var query = new List<IMongoQuery>();
			// Matches open tickets on any of the listed devices.
			query.Add(Query.In(PropertyName(x => x.DeviceId), devicesId.Select(x => BsonValue.Create(ObjectId.Parse(x)))));
			query.Add(Query.LTE(PropertyName(x => x.ReminderTime), DateTimeUtil.UtcNow.AddDays(2)));
			query.Add(Query.EQ(PropertyName(x => x.IsOpen), true));

			// The database sort by ReminderTime is replaced by the in-memory expired, rating and
			// reminder order.
			return MongoSelect(Query.And(query), SortBy.Ascending(PropertyName(x => x.ReminderTime))).OrderByDescending(x => x.HasExpired).ThenByDescending(x => x.Rating).ThenBy(x => x.ReminderTime).ToList();
		}

		public long GetTotalExpired(string userId)
		{
			var query = new List<IMongoQuery>();
			// Uses the same participation test as GetAllOpened, but counts only non-public tickets
			// whose reminder is strictly past now.
			query.Add(Query.Or(Query.EQ(PropertyName(x => x.ID_Creator), ObjectId.Parse(userId)), Query.EQ(PropertyName(x => x.ID_Updater), ObjectId.Parse(userId)), Query.Exists(PropertyName(x => x.Watchers) + "." + userId), Query.EQ(PropertyName(x => x.Comments) + ".UserId", userId)));
			query.Add(Query.LT(PropertyName(x => x.ReminderTime), DateTimeUtil.UtcNow));
			query.Add(Query.EQ(PropertyName(x => x.IsOpen), true));
            query.Add(Query.EQ(PropertyName(x => x.IsPublic), false));

			return MongoCount(Query.And(query));
		}

		public List<Ticket> GetAllReminderExpired()
		{
			// Requires a non-null reminder at or before now on an open ticket, where the alert
			// flag is null or not true. This covers a flag never written as well as one set to
			// false.
			var query = Query.And(Query.NE(PropertyName(x => x.ReminderTime), BsonNull.Value), Query.LTE(PropertyName(x => x.ReminderTime), DateTimeUtil.UtcNow), Query.EQ(PropertyName(x => x.IsOpen), true), Query.Or(Query.EQ(PropertyName(x => x.IsReminderAlertSent), BsonNull.Value), Query.NE(PropertyName(x => x.IsReminderAlertSent), true)));

			var result = MongoSelect(query).ToList();

			return result;
		}

		public List<Ticket> GetAllPublic(bool isOpen)
		{
            // Public tickets in the given open state, oldest first. Exists together with EQ true
            // requires the IsPublic field to be present and set.
            return MongoSelect(Query.And(Query.EQ(PropertyName(x => x.IsOpen), isOpen), Query.Exists(PropertyName(x => x.IsPublic)), Query.EQ(PropertyName(x => x.IsPublic), true)), SortBy.Ascending(PropertyName(x => x.CreationTime))).ToList();
		}

        public List<Ticket> GetAllPublic(string userId, bool isOpen)
        {
            return MongoSelect(Query.And(Query.EQ(PropertyName(x => x.ID_User), ObjectId.Parse(userId)), Query.EQ(PropertyName(x => x.IsOpen), isOpen), Query.Exists(PropertyName(x => x.IsPublic)), Query.EQ(PropertyName(x => x.IsPublic), true)), SortBy.Ascending(PropertyName(x => x.CreationTime))).ToList();
        }

        public long GetTotalPublic(bool isOpen)
		{
			return MongoCount(Query.And(Query.EQ(PropertyName(x => x.IsOpen), isOpen), Query.Exists(PropertyName(x => x.IsPublic)), Query.EQ(PropertyName(x => x.IsPublic), true), Query.EQ(PropertyName(x => x.IsPublic), true)));
		}

        public long GetTotalPublic(string userId, bool isOpen)
        {
            // Counts one user's public tickets in the given open state.
            return MongoCount(Query.And(Query.EQ(PropertyName(x => x.ID_User), ObjectId.Parse(userId)), Query.EQ(PropertyName(x => x.IsOpen), isOpen), Query.EQ(PropertyName(x => x.IsPublic), true)));
        }
        
        public List<Ticket> GetAll(bool opened)
		{
			// All tickets in the given open state, oldest first, with no user filter.
			return MongoSelect(Query.And(Query.EQ(PropertyName(x => x.IsOpen), opened)), SortBy.Ascending(PropertyName(x => x.CreationTime))).ToList();
		}

		/// <summary>
		/// Uses map-reduce to gather, for each ticket, the user's comments whose DateTime falls
		/// within the interval, emitting the ticket owner's id with those comments.
		/// </summary>
		public IEnumerable<MapReduceTicketActivity> GetActivity(string userId, Interval interval)
		{
			var map = new StringBuilder();
			map.Append("function() { ");

			#region Efeito de map-reduce para verificar data
			map.Append("if (this.Comments != null && this.Comments.length > 0) { ");
			// JavaScript Date months start at zero, so Month - 1 is used. For example, March (3)
			// becomes 2.
			map.AppendFormat("var start = new Date({0}, {1}, {2}, {3}, {4}, {5}, 0); ", interval.Start.Year, interval.Start.Month - 1, interval.Start.Day, interval.Start.Hour, interval.Start.Minute, interval.Start.Second);
			map.AppendFormat("var end = new Date({0}, {1}, {2}, {3}, {4}, {5}, 0); ", interval.End.Year, interval.End.Month - 1, interval.End.Day, interval.End.Hour, interval.End.Minute, interval.End.Second);

			map.Append("var activity = []; ");
			// The id is escaped with JavaScriptStringEncode before it is placed inside the
			// single-quoted script literal.
			map.Append("var userId = '" + System.Web.HttpUtility.JavaScriptStringEncode(userId) + "'; ");
			map.Append("for (var i = 0; i < this.Comments.length; i++) { ");
			map.Append("var history =  this.Comments[i]; ");
			// Rechecks each comment, because the pre-filter query can match a user condition and
			// the two date bounds on different array elements.
			map.Append("if (history.UserId == userId && history.DateTime >= start && history.DateTime <= end) { ");
			map.Append("activity.push(history); ");
			map.Append("} ");
			map.Append("} ");

			map.Append("if (activity.length > 0) { ");
			// Emits only tickets with at least one matching comment, keyed by the ticket's _id.
			map.Append("emit(this._id, { UserId: this.ID_User, Activity: activity }); ");
			map.Append("} ");
			map.Append("} ");
			#endregion
			map.Append("} ");

			var reduce = new StringBuilder();
			// Reduce copies the Activity entries into a new array and keeps UserId, returning the
			// same shape that map emits.
			reduce.Append("function(key, values) { ");

			reduce.Append("var activity = []; ");

			reduce.Append("for (var i = 0; i < values.Activity.length; i++) { ");
			reduce.Append("activity.push(values.Activity[i]); ");
			reduce.Append("} ");

			reduce.Append("return { UserId: values.UserId, Activity: activity }; ");
			reduce.Append("}");

			// The query limits map-reduce to documents with a comment by the user within the date
			// range, before the script filters per comment.
			var result = MongoMapReduce(new BsonJavaScript(map.ToString()), new BsonJavaScript(reduce.ToString()), Query.And(Query.EQ(PropertyName(x => x.Comments) + ".UserId", userId), Query.And(Query.GTE(PropertyName(x => x.Comments) + ".DateTime", interval.Start), Query.LTE(PropertyName(x => x.Comments) + ".DateTime", interval.End)))).GetResultsAs<MapReduceTicketActivity>();

			return result;
		}

		internal void CreateIndexes()
		{

		}

		/// <summary>
		/// The base class is given four flags whose meaning is set in MongoBase.
		/// </summary>
		public TicketProxy()
			: base(true, true, true, false)
		{

		}
	}
}
