/*
 * Stores and queries DeviceEventLog documents in MongoDB. Callers pass string ids, which are
 * parsed into ObjectId values. Most methods build a filter, plus an update or sort, with the
 * inherited mongoFilter, mongoUpdate and mongoSort builders, and pass it to an inherited Mongo*
 * helper; the class holds no state of its own beyond two base fields set in the constructor. The
 * two management-history methods read documents first, change History in memory and then write the
 * whole History back. LinkDriver looks up a driver through DriverProxy before it writes.
 * ObjectId.Parse throws on any id string that is not a valid ObjectId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Text.RegularExpressions;

namespace _torveRen.Data.Proxies.Device
{
	/// <summary>
	/// Collection access and the filter, update, sort and index builders all come from
	/// MongoBaseNew; the methods here only compose these definitions.
	/// </summary>
	public class DeviceEventLogProxy : MongoBaseNew<DeviceEventLog>, IDeviceEventLog
	{
		public DeviceEventLogProxy() : base(true, false, false, false, false)
		{
			// Sets inherited state for the base class; ToUtc keeps this start time in UTC, like
			// the CreationTime bounds used in the queries below.
			doUseTempCollection = true;
			tempCollectionStarTimeUtc = new DateTime(2017, 3, 21, 12, 0, 0).ToUtc();
		}

		public void Insert(List<DeviceEventLog> documents)
		{
			MongoInsert(documents);
		}

		public void Update(string deviceEventLogId, string justification)
		{
			MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(deviceEventLogId)), mongoUpdate.Set(x => x.Justification, justification));
		}
		
		/// <summary>
		/// This overload differs from the one above only in the type of its second argument: a
		/// string sets Justification, while an int sets DeviceMaxSpeed.
		/// </summary>
		public void Update(string deviceEventLogId, int maxSpeed)
		{
			MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(deviceEventLogId)), mongoUpdate.Set(x => x.DeviceMaxSpeed, maxSpeed));
		}

		public void UpdateTrip(string deviceEventLogId, string driverName, string origin, string destiny,
			string status, string monitoringNumber)
		{
			// Combine joins all five Set operations into one update, so the trip fields change in
			// a single write; a null argument is stored as null.
			MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(deviceEventLogId)),
				mongoUpdate.Combine(mongoUpdate.Set(x => x.DriverName, driverName), mongoUpdate.Set(x => x.Origin, origin),
					mongoUpdate.Set(x => x.Destiny, destiny), mongoUpdate.Set(x => x.Status, status),
					mongoUpdate.Set(x => x.MonitoringNumber, monitoringNumber))
			);
		}

		public void Remove(string deviceEventLogId)
		{
			MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(deviceEventLogId)));
		}

		public void RemoveAll(List<string> deviceEventLogIds)
		{
			// Select is lazy, so each id is parsed when the filter is rendered; one malformed id
			// makes the whole call throw.
			MongoDelete(mongoFilter.In(x => x.Id, deviceEventLogIds.Select(ObjectId.Parse)));
		}

		public void UpdateTotalTime(string deviceEventLogId, int? totalTime, LocationNew location)
		{
			MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(deviceEventLogId)),
				mongoUpdate.Combine(mongoUpdate.Set(x => x.TotalTime, totalTime), mongoUpdate.Set(x => x.Location, location)));
		}

		/// <summary>
		/// Queries only for the Positron manufacturer; any other manufacturer returns null without
		/// querying. For the Nano product the file name is matched as a case-insensitive substring,
		/// and otherwise it must match exactly. Files.FileName and Files.Uploaded are dotted paths
		/// into an array with no ElemMatch, so each condition may be met by a different element of
		/// Files.
		/// </summary>
		public DeviceEventLog GetByFile(string deviceId, int manufacturer, int productId, string fileName,
			bool uploadStatus)
		{
			if (manufacturer == ((int)EnumManufacturer.Positron))
			{
				if (productId == (int)EnumProductIdJimi.Nano)
				{
					// Regex.Escape makes the name's characters literal: "cam1.mp4" becomes
					// ".*cam1\.mp4.*", which also matches "x_cam1.mp4_old".
					var pattern = $".*{Regex.Escape(fileName)}.*";
					return MongoSingle(mongoFilter.And(
						mongoFilter.Regex("Files.FileName",
							new BsonRegularExpression(pattern, "i")),
						mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
						mongoFilter.Eq("Files.Uploaded", uploadStatus)
					));
				}

				return MongoSingle(mongoFilter.And(
					mongoFilter.Eq("Files.FileName", fileName),
					mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
					mongoFilter.Eq("Files.Uploaded", uploadStatus)
				));
			}

			return null;
		}

		public void UpdateFile(string deviceEventLogId, string fileName, string newFileName)
		{
			// The ElemMatch is what makes the positional "Files.$" in the update work: $ refers to
			// the first Files element matched by this filter. Without it the update has no matched
			// element to address.
			var filter = new List<FilterDefinition<DeviceEventLog>>
			{
				mongoFilter.Eq(x => x.Id, ObjectId.Parse(deviceEventLogId)),
				mongoFilter.ElemMatch(x => x.Files, f => f.FileName == fileName)
			};

			MongoUpdate(mongoFilter.And(filter),
				mongoUpdate.Set("Files.$.FileName", newFileName));
		}

		public void UpdateFileUploadStatus(string deviceEventLogId, string fileName, bool uploadStatus)
		{
			var filter = new List<FilterDefinition<DeviceEventLog>>
			{
				mongoFilter.Eq(x => x.Id, ObjectId.Parse(deviceEventLogId)),
				mongoFilter.ElemMatch(x => x.Files, f => f.FileName == fileName)
			};

			// Only the first element whose FileName matches is changed; any later duplicates keep
			// their Uploaded value.
			MongoUpdate(mongoFilter.And(filter),
				mongoUpdate.Set("Files.$.Uploaded", uploadStatus));
		}

		public void Replace(string deviceEventLogId, DeviceEventLog deviceEventLog)
		{
			MongoReplace(mongoFilter.Eq(x => x.Id, ObjectId.Parse(deviceEventLogId)), deviceEventLog);
		}

		/// <summary>
		/// Goes through Get, so the fallback lookup there applies, and returns silently if nothing
		/// is found. A missing History is created with IsOpen true, and an empty comment adds no
		/// entry. History is still written when the comment is empty and isOpen is null, so a log
		/// without History gains one. The paged GetAll below then lists it under justification
		/// true.
		/// </summary>
		public void UpdateManagementHistory(string deviceEventLogId, string comment, string userId = null, string driverId = null, bool? isOpen = null)
		{
			var deviceEventLog = this.Get(deviceEventLogId);

			if (deviceEventLog == null)
			{
				return;
			}

			if (deviceEventLog.History == null)			
				deviceEventLog.History = new DeviceEventLog.RiskManagementHistory() { IsOpen = true };

			if (deviceEventLog.History.Comments == null)
				deviceEventLog.History.Comments = new List<DeviceEventLog.RiskManagementComment>();

			if (isOpen.HasValue)
			{
				deviceEventLog.History.IsOpen = isOpen.Value;
			}

			if (!string.IsNullOrEmpty(comment))
			{
				// Each comment gets its own generated Id, creation time from DateTimeUtil.UtcNow,
				// and the optional user and driver ids.
				var riskManagementComment = new DeviceEventLog.RiskManagementComment()
				{
					Id = ObjectId.GenerateNewId(),
					Comment = comment,
					CreationTime = DateTimeUtil.UtcNow,
					DriverId = driverId,
					UserId = userId
				};
				deviceEventLog.History.Comments.Add(riskManagementComment);
			}

			// The whole History object is replaced, not just the new comment, so the write carries
			// everything read by Get plus these changes.
			MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(deviceEventLogId)),
				mongoUpdate.Set(x => x.History, deviceEventLog.History));
		}
		
		public void UpdateShortId(string id, uint deviceShortId)
		{
			MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
				mongoUpdate.Set(x => x.DeviceShortId, deviceShortId));
		}

		/// <summary>
		/// Ids that match no document are skipped, because GetAll(ids) returns only the documents
		/// it finds. Each found document gets the same defaults as the single-event method and then
		/// one write of its own.
		/// </summary>
		public void UpdateManagementHistoryAll(List<string> deviceEventLogIds, string comment, string userId = null, string driverId = null, bool? isOpen = null)
		{
			var deviceEventLog = this.GetAll(deviceEventLogIds);

			if (deviceEventLog.Count == 0)
			{
				return;
			}

			foreach (var eventLog in deviceEventLog)
			{
				if (eventLog.History == null)
					eventLog.History = new DeviceEventLog.RiskManagementHistory() { IsOpen = true };

				if (eventLog.History.Comments == null)
					eventLog.History.Comments = new List<DeviceEventLog.RiskManagementComment>();

				if (isOpen.HasValue)
				{
					eventLog.History.IsOpen = isOpen.Value;
				}

				if (!string.IsNullOrEmpty(comment))
				{
					// Unlike the single-event update, these comments get no generated Id.
					var riskManagementComment = new DeviceEventLog.RiskManagementComment()
					{
						Comment = comment,
						CreationTime = DateTimeUtil.UtcNow,
						UserId = userId,
						DriverId = driverId
					};

					eventLog.History.Comments.Add(riskManagementComment);
				}

				// Filters on the loaded document's Id, so the ids list is parsed once, inside
				// GetAll.
				MongoUpdate(mongoFilter.Eq(x => x.Id, eventLog.Id),
					mongoUpdate.Set(x => x.History, eventLog.History));
			}
		}

		public void MarkEmailAsSent(List<string> ids)
		{
			// Setting DoSendEmail to false drops these logs from GetAllForEmail and
			// GetTotalForEmail; MarkEmailAsUnread sets it back to true.
			MongoUpdate(mongoFilter.In(x => x.Id, ids.Select(ObjectId.Parse)),
				mongoUpdate.Set(x => x.DoSendEmail, false));
		}

		public void MarkEmailAsUnread(List<string> ids)
		{
			MongoUpdate(mongoFilter.In(x => x.Id, ids.Select(ObjectId.Parse)),
				mongoUpdate.Set(x => x.DoSendEmail, true));
		}

		public List<DeviceEventLog> GetAllForEmail(int limit = 500)
		{
			// Oldest first, starting at offset 0, returning at most limit documents (500 by
			// default).
			return MongoList(
				mongoFilter.And(mongoFilter.Exists(x => x.DoSendEmail, true), mongoFilter.Eq(x => x.DoSendEmail, true)),
				mongoSort.Ascending(x => x.CreationTime),
				0,
				limit,
				true
			);
		}

		public long GetTotalForEmail()
		{
			return MongoCount(
				mongoFilter.And(mongoFilter.Exists(x => x.DoSendEmail, true), mongoFilter.Eq(x => x.DoSendEmail, true)),
				true
			);
		}

		/// <summary>
		/// At least one device id or driver id is required; null lists count as empty. The date
		/// bounds are inclusive. When both lists are given, a log must match both. minimumTime is
		/// applied in memory after the fetch: with 60, a log with TotalTimeByTypeValue 45 is
		/// dropped and one with 60 is kept.
		/// </summary>
		public List<DeviceEventLog> GetAll(List<string> devicesId, List<string> driversId,
			List<EnumEventLogType> types, Interval interval, int minimumTime = 0)
		{
			if (devicesId == null)
				devicesId = new List<string>();
			if (driversId == null)
				driversId = new List<string>();

			if (!devicesId.Any() && !driversId.Any())
				throw new ArgumentException("Pelo menos um valor do devicesId ou driversId deve ser passado!");

			var filters = new List<FilterDefinition<DeviceEventLog>>
			{
				mongoFilter.Gte<DateTime>(x => x.CreationTime, interval.Start),
				mongoFilter.Lte<DateTime>(x => x.CreationTime, interval.End)
			};

			if (devicesId.Count > 0)
			{
				filters.Add(mongoFilter.In("DeviceId", devicesId.Select(ObjectId.Parse)));
			}

			if (driversId.Count > 0)
			{
				filters.Add(mongoFilter.In("DriverId", driversId.Select(ObjectId.Parse)));
			}

			if (types?.Count > 0)
			{
				filters.Add(mongoFilter.In(x => x.Type, types.Select(x => x)));
			}

			var result = MongoList(mongoFilter.And(filters));

			if (minimumTime > 0)
			{
				result = result.Where(x => x.TotalTimeByTypeValue >= minimumTime).ToList();
			}

			return result;
		}
		
		public List<DeviceEventLog> GetAll(List<string> devicesId, List<EnumEventLogType> types, Interval interval)
		{
			if (devicesId == null)
				devicesId = new List<string>();

			// Only device ids are accepted here, so an empty or null list throws ArgumentException
			// before any query runs.
			if (!devicesId.Any())
				throw new ArgumentException("Pelo menos um valor do devicesId ou driversId deve ser passado!");

			var filters = new List<FilterDefinition<DeviceEventLog>>
			{
				mongoFilter.Gte<DateTime>(x => x.CreationTime, interval.Start),
				mongoFilter.Lte<DateTime>(x => x.CreationTime, interval.End)
			};

			if (devicesId.Count > 0)
			{
				filters.Add(mongoFilter.In("DeviceId", devicesId.Select(ObjectId.Parse)));
			}

			if (types?.Count > 0)
			{
				filters.Add(mongoFilter.In(x => x.Type, types.Select(x => x)));
			}

			var result = MongoList(mongoFilter.And(filters));

			return result;
		}

		public List<DeviceEventLog> GetAllByDriver(string driverId, List<EnumEventLogType> types, Interval interval)
		{
			// driverId is required and must parse; the types filter is added only when the list
			// has at least one entry.
			var filters = new List<FilterDefinition<DeviceEventLog>>
			{
				mongoFilter.Eq(x => x.DriverId, ObjectId.Parse(driverId)),
				mongoFilter.Gte<DateTime>(x => x.CreationTime, interval.Start),
				mongoFilter.Lte<DateTime>(x => x.CreationTime, interval.End)
			};

			if (types?.Count > 0)
			{
				filters.Add(mongoFilter.In(x => x.Type, types.Select(x => x)));
			}

			return MongoList(mongoFilter.And(filters));
		}

		/// <summary>
		/// Applies no device or driver condition: every log created inside the interval is
		/// returned.
		/// </summary>
		public List<DeviceEventLog> GetAllDevice(Interval interval)
		{
			var filters = new List<FilterDefinition<DeviceEventLog>>
			{
				mongoFilter.Gte<DateTime>(x => x.CreationTime, interval.Start),
				mongoFilter.Lte<DateTime>(x => x.CreationTime, interval.End)
			};
			
			return MongoList(mongoFilter.And(filters));
		}
		
		public List<DeviceEventLog> GetAllDriver(Interval interval)
		{
			var filters = new List<FilterDefinition<DeviceEventLog>>
			{
				mongoFilter.Exists(x => x.DriverId, true),
				mongoFilter.Gte<DateTime>(x => x.CreationTime, interval.Start),
				mongoFilter.Lte<DateTime>(x => x.CreationTime, interval.End)
			};
			
			return MongoList(mongoFilter.And(filters));
		}

		public bool VerifyIfExists(string deviceId, EnumEventLogType type, Interval interval)
		{
			var filters = new List<FilterDefinition<DeviceEventLog>>
			{
				mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
				mongoFilter.Eq(x => x.Type, type),
				mongoFilter.Gte<DateTime>(x => x.CreationTime, interval.Start),
				mongoFilter.Lte<DateTime>(x => x.CreationTime, interval.End)
			};

			// Only the first match is fetched, which is enough to answer whether any log exists.
			var result = MongoFirstOrDefault(mongoFilter.And(filters));
			return result != null;
		}

		/// <summary>
		/// justification chooses between logs that have a History and logs that do not. A null
		/// devicesId throws from Select. Count and list use the same filters, so TotalCount covers
		/// every page while Result holds only the requested page, newest first.
		/// </summary>
		public PaginationResult<DeviceEventLog> GetAll(List<string> devicesId, List<EnumEventLogType> types,
			Interval interval, bool justification, Paging paging = null, string driverId = null)
		{
			var filters = new List<FilterDefinition<DeviceEventLog>>
			{
				mongoFilter.In("DeviceId", devicesId.Select(ObjectId.Parse)),
				mongoFilter.Gte<DateTime>(x => x.CreationTime, interval.Start),
				mongoFilter.Lte<DateTime>(x => x.CreationTime, interval.End),
				justification
					? mongoFilter.Where(x => x.History != null)
					: mongoFilter.Where(x => x.History == null)
			};

			if (driverId != null)
			{
				filters.Add(mongoFilter.Eq(x => x.DriverId, ObjectId.Parse(driverId)));
			}

			if (types?.Count > 0)
			{
				filters.Add(mongoFilter.In(x => x.Type, types.Select(x => x)));
			}

			var total = MongoCount(mongoFilter.And(filters));
			var result = MongoList(mongoFilter.And(filters), paging, mongoSort.Descending(x => x.CreationTime));

			return new PaginationResult<DeviceEventLog>
			{
				TotalCount = total,
				Result = result
			};
		}

		public DeviceEventLog Get(string id)
		{
			var timeNowUtc = DateTimeUtil.Now.ToUtc();
			// The first lookup is by Id alone.
			var deviceEventLog = this.MongoFirstOrDefault(this.mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)), null, null);

			if (deviceEventLog == null)
			{
				// If that lookup finds nothing, it is retried through MongoList with the same Id,
				// limited to logs created in the 30 hours up to now. For example, at 12:00 UTC the
				// window starts at 06:00 UTC on the day before.
				deviceEventLog = this
					.MongoList(this.mongoFilter.And(this.mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
						this.mongoFilter.Gte(x => x.CreationTime, timeNowUtc.AddHours(-30)),
						this.mongoFilter.Lte(x => x.CreationTime, timeNowUtc)), null, null)
					.FirstOrDefault();
			}
			
			return deviceEventLog;
		}

		public List<DeviceEventLog> GetAll(List<string> ids)
		{
			return this.MongoList(
				this.mongoFilter.In(x => x.Id, ids.Select(ObjectId.Parse))
			);
		}

		public void CreateIndexes()
		{
			// The compound key, DoSendEmail then CreationTime, follows GetAllForEmail's filter
			// field and its ascending sort.
			MongoIndex(mongoIndexKeys.Ascending(x => x.DoSendEmail).Ascending(x => x.CreationTime));
		}
		
		public void UpdateByHistory(string eventId, DeviceEventLog.RiskManagementHistory history)
		{
			this.MongoUpdate(this.mongoFilter.Eq(x => x.Id, ObjectId.Parse(eventId)),
				this.mongoUpdate.Set(x => x.History, history));
		}
		
		public void LinkDriver(string eventId, string driverId)
		{
			// If the driver is not found, nothing is written and the call returns without error.
			var driver = new DriverProxy().Get(driverId);
			if (driver != null)
			{
				// Copies the driver's ID, Name and iButton into DriverId, DriverName and
				// DriverCode in a single combined update.
				MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(eventId)),
					mongoUpdate.Combine(
						mongoUpdate.Set(x => x.DriverId, driver.ID),
						mongoUpdate.Set(x => x.DriverName, driver.Name),
						mongoUpdate.Set(x => x.DriverCode, driver.iButton)));
			}
		}
	}
}
