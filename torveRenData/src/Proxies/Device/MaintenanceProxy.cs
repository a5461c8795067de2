/*
 * Reads and writes maintenance records in a MongoDB collection through helpers inherited from
 * MongoBaseNew<Maintenance>: MongoInsert, MongoUpdate, MongoDelete, MongoList, MongoCount,
 * MongoFirstOrDefault and MongoAggregate, plus the mongoFilter and mongoUpdate builders. Ids
 * mostly arrive as strings and are turned into ObjectId inside each method, so a malformed id
 * throws before anything reaches the database. Writes either insert a whole document or set a
 * chosen group of fields through a combined update keyed on the record's Id, and some methods move
 * the record between statuses. Reads collect filter clauses in a list, adding each optional clause
 * only when its argument is present, and join them with And. Two reads run an aggregation that
 * groups pending records by device.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.Device
{
    /// <summary>
    /// Holds no state of its own; every method builds its filter or update and passes it to the
    /// inherited helpers.
    /// </summary>
    public class MaintenanceProxy : MongoBaseNew<Maintenance>, IMaintenance
    {
        #region Methods

        /// <summary>
        /// Builds a complete document from loose arguments. userId and deviceId are required and
        /// parsed directly. The optional ids deviceGroupId, branches (a single branch id) and
        /// driverId become ObjectId.Empty when null or empty, not null. dateFinished goes through
        /// DateTime.Parse with the current culture, and an empty value leaves FinishedTime null.
        /// WhatsAppNotified starts false, so the new record shows up in GetAllWhatsAppNotNotified
        /// until UpdateWhatsAppNotified runs.
        /// </summary>
        public void Add(string userId, EnumMaintenanceType maintenanceType, string deviceId, uint deviceShortId, string deviceGroupId, string deviceGroupName, string branches, string provider, string dateFinished, List<string> recipients, List<string> maintenances, EnumMaintenancePreventiveType type, long startValue, long endValue, long actualValue, int repeat, List<MaintenanceCommentData> comments, DateTime updateDate, string updateUser, List<string> attachments, EnumMaintenanceStatus maintenanceStatus = EnumMaintenanceStatus.OPENED, bool isFactory = false, string deviceCostCenter = "", string serviceOrderNumber = "", string driverId = null)
        {
            var maintenance = new Maintenance
            {
                Type = type,
                DeviceId = ObjectId.Parse(deviceId),
                DeviceShortId = deviceShortId,
                DeviceGroupId = !string.IsNullOrEmpty(deviceGroupId) ? ObjectId.Parse(deviceGroupId) : ObjectId.Empty,
                DeviceGroupName = deviceGroupName,
                UserId = ObjectId.Parse(userId),
                Maintenances = maintenances,
                CreationTime = DateTimeUtil.UtcNow,
                Status = maintenanceStatus,
                StartValue = startValue,
                EndValue = endValue,
                ActualValue = actualValue,
                Recipients = recipients,
                Repeat = repeat,
                UpdateDate = updateDate,
                UpdateUser = updateUser,
                IsFactory = isFactory,
                MaintenanceType = maintenanceType,
                BranchId = !string.IsNullOrEmpty(branches) ? ObjectId.Parse(branches) : ObjectId.Empty,
                DeviceCostCenter = deviceCostCenter,
                Provider = provider,
                FinishedTime = !string.IsNullOrEmpty(dateFinished) ? DateTime.Parse(dateFinished) : (DateTime?)null,
                Comments = comments,
                Attachments = attachments,
                WhatsAppNotified = false,
                ServiceOrderNumber = serviceOrderNumber,
                DriverId = !string.IsNullOrEmpty(driverId) ? ObjectId.Parse(driverId) : ObjectId.Empty
            };

            // A record created directly as IN_PROGRESS gets its StartedTime here, the field Start
            // would otherwise set. Records created with any other status leave StartedTime unset.
            if(maintenanceStatus == EnumMaintenanceStatus.IN_PROGRESS)
            {
                maintenance.StartedTime = DateTimeUtil.UtcNow; 
            }

            // The insert runs only after every parse above has succeeded, so a bad id or date
            // leaves nothing written.
            this.MongoInsert(maintenance);
        }

        /// <summary>
        /// Stores the caller's entity as given. None of the defaults the long overload applies,
        /// such as CreationTime or WhatsAppNotified, are filled in here.
        /// </summary>
        public void Add(Maintenance maintenance)
        {
            this.MongoInsert(maintenance);
        }

        /// <summary>
        /// Inserts the whole list through the collection overload of MongoInsert. The entities are
        /// stored as given, with no defaults added.
        /// </summary>
        public void AddMany(List<Maintenance> manyMaintenance)
        {
            this.MongoInsert(manyMaintenance);
        }

        /// <summary>
        /// Matches on the primary key, so at most one record is removed. An unparsable id throws
        /// before the delete is attempted.
        /// </summary>
        public void Delete(string maintenanceId)
        {
            this.MongoDelete(this.mongoFilter.Eq(x => x.Id, ObjectId.Parse(maintenanceId)));
        }

        /// <summary>
        /// Overwrites the listed fields and leaves ActualValue, Comments, IsFactory, CreationTime,
        /// StartedTime and WhatsAppNotified as stored. An empty deviceGroupId, branches or driverId
        /// writes ObjectId.Empty and replaces any earlier id. An empty dateFinished clears
        /// FinishedTime to null. Unlike Add, setting IN_PROGRESS here does not stamp StartedTime.
        /// </summary>
        public void Update(string maintenanceId, EnumMaintenanceType maintenanceType, string userId, string deviceId, uint deviceShortId, string deviceGroupId, string deviceGroupName, string branches, string provider, string dateFinished, List<string> recipients, List<string> maintenances, EnumMaintenancePreventiveType type, long startValue, long endValue, int repeat, DateTime updateDate, string updateUser, List<string> attachments, EnumMaintenanceStatus maintenanceStatus = EnumMaintenanceStatus.OPENED, string deviceCostCenter = "", string serviceOrderNumber = "", string driverId = null)
        {
            var mFilter = this.mongoFilter.Eq(x => x.Id, ObjectId.Parse(maintenanceId));

            var mUpdate = this.mongoUpdate.Combine(
                this.mongoUpdate.Set(x => x.Repeat, repeat),
                this.mongoUpdate.Set(x => x.Recipients, recipients),
                this.mongoUpdate.Set(x => x.Maintenances, maintenances),
                this.mongoUpdate.Set(x => x.EndValue, endValue),
                this.mongoUpdate.Set(x => x.StartValue, startValue),
                this.mongoUpdate.Set(x => x.Type, type),
                this.mongoUpdate.Set(x => x.Status, maintenanceStatus),
                this.mongoUpdate.Set(x => x.UserId, ObjectId.Parse(userId)),
                this.mongoUpdate.Set(x => x.DeviceId, ObjectId.Parse(deviceId)),
                this.mongoUpdate.Set(x => x.DeviceShortId, deviceShortId),
                this.mongoUpdate.Set(x => x.DeviceGroupId, !string.IsNullOrEmpty(deviceGroupId) ? ObjectId.Parse(deviceGroupId) : ObjectId.Empty),
                this.mongoUpdate.Set(x => x.DeviceGroupName, deviceGroupName),
                this.mongoUpdate.Set(x => x.UpdateDate, updateDate),
                this.mongoUpdate.Set(x => x.UpdateUser, updateUser),
                this.mongoUpdate.Set(x => x.MaintenanceType, maintenanceType),
                this.mongoUpdate.Set(x => x.BranchId, !string.IsNullOrEmpty(branches) ? ObjectId.Parse(branches) : ObjectId.Empty),
                this.mongoUpdate.Set(x => x.DeviceCostCenter, deviceCostCenter),
                this.mongoUpdate.Set(x => x.Provider, provider),
                this.mongoUpdate.Set(x => x.FinishedTime, !string.IsNullOrEmpty(dateFinished) ? DateTime.Parse(dateFinished) : (DateTime?)null),
                this.mongoUpdate.Set(x => x.Attachments, attachments),
                this.mongoUpdate.Set(x => x.ServiceOrderNumber, serviceOrderNumber),
                this.mongoUpdate.Set(x => x.DriverId, !string.IsNullOrEmpty(driverId) ? ObjectId.Parse(driverId) : ObjectId.Empty)
            );

            this.MongoUpdate(mFilter, mUpdate);
        }

        /// <summary>
        /// Copies most fields from the entity onto the stored record that has the same Id.
        /// ActualValue, MaintenanceType, DriverId, WhatsAppNotified, StartPending and the three
        /// notification fields are not written. Every field that is listed is overwritten,
        /// CreationTime included. The entity should therefore be loaded first, for example with
        /// Get, or those fields take whatever defaults the caller's object holds.
        /// </summary>
        public void Update(Maintenance maintenance)
        {

            var mFilter = this.mongoFilter.Eq(x => x.Id, maintenance.Id);

            var mUpdate = this.mongoUpdate.Combine(
                this.mongoUpdate.Set(x => x.UserId, maintenance.UserId),
                this.mongoUpdate.Set(x => x.Recipients, maintenance.Recipients),
                this.mongoUpdate.Set(x => x.DeviceId, maintenance.DeviceId),
                this.mongoUpdate.Set(x => x.DeviceShortId, maintenance.DeviceShortId),
                this.mongoUpdate.Set(x => x.DeviceGroupId, maintenance.DeviceGroupId),
                this.mongoUpdate.Set(x => x.DeviceGroupName, maintenance.DeviceGroupName),
                this.mongoUpdate.Set(x => x.BranchId, maintenance.BranchId),
                this.mongoUpdate.Set(x => x.Status, maintenance.Status),
                this.mongoUpdate.Set(x => x.Type, maintenance.Type),
                this.mongoUpdate.Set(x => x.StartValue, maintenance.StartValue),
                this.mongoUpdate.Set(x => x.EndValue, maintenance.EndValue),
                this.mongoUpdate.Set(x => x.ExecutedValue, maintenance.ExecutedValue),
                this.mongoUpdate.Set(x => x.Repeat, maintenance.Repeat),
                this.mongoUpdate.Set(x => x.Maintenances, maintenance.Maintenances),
                this.mongoUpdate.Set(x => x.MaintenanceItems, maintenance.MaintenanceItems),
                this.mongoUpdate.Set(x => x.Provider, maintenance.Provider),
                this.mongoUpdate.Set(x => x.IsFactory, maintenance.IsFactory),
                this.mongoUpdate.Set(x => x.MaintenancePlanId, maintenance.MaintenancePlanId),
                this.mongoUpdate.Set(x => x.CreationTime, maintenance.CreationTime),
                this.mongoUpdate.Set(x => x.FinishedTime, maintenance.FinishedTime),
                this.mongoUpdate.Set(x => x.UpdateDate, maintenance.UpdateDate),
                this.mongoUpdate.Set(x => x.UpdateUser, maintenance.UpdateUser),
                this.mongoUpdate.Set(x => x.DeviceCostCenter, maintenance.DeviceCostCenter),
                this.mongoUpdate.Set(x => x.ApprovalDate, maintenance.ApprovalDate),
                this.mongoUpdate.Set(x => x.RejectionDate, maintenance.RejectionDate),
                this.mongoUpdate.Set(x => x.Comments, maintenance.Comments),
                this.mongoUpdate.Set(x => x.StartedTime, maintenance.StartedTime),
                this.mongoUpdate.Set(x => x.Attachments, maintenance.Attachments),
                this.mongoUpdate.Set(x => x.ServiceOrderNumber, maintenance.ServiceOrderNumber)
            );

            this.MongoUpdate(mFilter, mUpdate);
        }

        /// <summary>
        /// Moves the record to PENDING and stamps the StartPending time. The current status is not
        /// checked, so any record can be moved. UpdateUser and UpdateDate stay unchanged.
        /// </summary>
        public void StartPending(string maintenanceId)
        {
            var mFilter = this.mongoFilter.Eq(x => x.Id, ObjectId.Parse(maintenanceId));

            var mUpdate = this.mongoUpdate.Combine(
                this.mongoUpdate.Set(x => x.Status, EnumMaintenanceStatus.PENDING),
                this.mongoUpdate.Set(x => x.StartPending, DateTimeUtil.UtcNow)
            );

            this.MongoUpdate(mFilter, mUpdate);
        }

        /// <summary>
        /// Moves the record to IN_PROGRESS, stamps StartedTime and records who made the change.
        /// UpdateDate is not touched. Calling it again overwrites the earlier StartedTime.
        /// </summary>
        public void Start(string maintenanceId, string updateUser)
        {
            var mFilter = this.mongoFilter.Eq(x => x.Id, ObjectId.Parse(maintenanceId));

            var mUpdate = this.mongoUpdate.Combine(
                this.mongoUpdate.Set(x => x.Status, EnumMaintenanceStatus.IN_PROGRESS),
                this.mongoUpdate.Set(x => x.StartedTime, DateTime.UtcNow),
                this.mongoUpdate.Set(x => x.UpdateUser, updateUser)
            );

            this.MongoUpdate(mFilter, mUpdate);
        }

        /// <summary>
        /// Filters on DeviceId rather than Id, so the filter matches every maintenance record of
        /// that device, not a single record.
        /// </summary>
        public void UpdateShortId(string deviceId, uint deviceShortId)
        {
            var mFilter = this.mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId));

            this.MongoUpdate(mFilter, this.mongoUpdate.Set(x => x.DeviceShortId, deviceShortId));
        }

        /// <summary>
        /// Always writes status, UpdateDate and UpdateUser. FinishedTime and StartedTime are
        /// written only when a value is supplied, so passing null keeps the stored value; the long
        /// Update clears FinishedTime instead. For example, Update(id, FINISHED, now, user, finish)
        /// sets four fields and leaves StartedTime as it was.
        /// </summary>
        public void Update(string maintenanceId, EnumMaintenanceStatus status, DateTime updateDate, string updateUser, DateTime? dateFinish = null, DateTime? startedTime = null)
        {
            var updates = new List<MongoDB.Driver.UpdateDefinition<Maintenance>>
            {
                this.mongoUpdate.Set(x => x.Status, status),
                this.mongoUpdate.Set(x => x.UpdateDate, updateDate),
                this.mongoUpdate.Set(x => x.UpdateUser, updateUser)
            };

            if (dateFinish.HasValue)
            {
                updates.Add(this.mongoUpdate.Set(x => x.FinishedTime, dateFinish.Value));
            }

            if (startedTime.HasValue)
            {
                updates.Add(this.mongoUpdate.Set(x => x.StartedTime, startedTime));
            }

            // Combine merges the three to five setters into one update, so all of them are applied
            // by the same call.
            this.MongoUpdate(this.mongoFilter.Eq(x => x.Id, ObjectId.Parse(maintenanceId)), this.mongoUpdate.Combine(updates));
        }

        /// <summary>
        /// Writes all three notification fields, even when they are null, so passing null clears
        /// the stored value. For example, (id, now, 12000, null) records the odometer mark and
        /// erases any hourmeter mark.
        /// </summary>
        public void Update(string maintenanceId, DateTime? notificationTime, long? odometerNotification, long? hourmeterNotification)
        {
            var mFilter = this.mongoFilter.Eq(x => x.Id, ObjectId.Parse(maintenanceId));

            var mUpdate = this.mongoUpdate.Combine(
                this.mongoUpdate.Set(x => x.NotificationSentTime, notificationTime),
                this.mongoUpdate.Set(x => x.NotificationOdometer, odometerNotification),
                this.mongoUpdate.Set(x => x.NotificationHourmeter, hourmeterNotification)
            );
            this.MongoUpdate(mFilter, mUpdate);
        }

        /// <summary>
        /// Changes only ActualValue and leaves status and dates alone.
        /// </summary>
        public void Update(string maintenanceId, long actualValue)
        {
            this.MongoUpdate(this.mongoFilter.Eq(x => x.Id, ObjectId.Parse(maintenanceId)), this.mongoUpdate.Set(x => x.ActualValue, actualValue));
        }

        /// <summary>
        /// Replaces the whole comment list. To add a comment, the caller passes the existing
        /// comments plus the new one, or the older ones are lost.
        /// </summary>
        public void UpdateComments(string maintenanceId, List<MaintenanceCommentData> comments)
        {
            var mFilter = this.mongoFilter.Eq(x => x.Id, ObjectId.Parse(maintenanceId));

            this.MongoUpdate(mFilter, this.mongoUpdate.Set(x => x.Comments, comments));
        }

        /// <summary>
        /// Only sets the flag to true. Apart from the false that Add writes on insert, nothing in
        /// this class sets it back.
        /// </summary>
        public void UpdateWhatsAppNotified(string maintenanceId)
        {
            var mFilter = this.mongoFilter.Eq(x => x.Id, ObjectId.Parse(maintenanceId));

            this.MongoUpdate(mFilter, this.mongoUpdate.Set(x => x.WhatsAppNotified, true));
        }

        /// <summary>
        /// Looks the record up by primary key and returns whatever MongoFirstOrDefault yields for
        /// that filter.
        /// </summary>
        public Maintenance Get(string maintenanceId)
        {
            return MongoFirstOrDefault(this.mongoFilter.Eq(x => x.Id, ObjectId.Parse(maintenanceId)));
        }

        /// <summary>
        /// Returns only FINISHED records of the given user. An empty device list skips the device
        /// clause, so all of the user's devices count, while a null list throws at Count. With an
        /// interval, a record matches if it was created or finished inside the bounds, both
        /// inclusive. A record created before the interval but finished inside it matches through
        /// the second branch.
        /// </summary>
        public List<Maintenance> GetByDeviceAndPeriod(string userId, List<string> devicesId, Interval interval)
        {
            var filters = new List<MongoDB.Driver.FilterDefinition<Maintenance>>
            {
                this.mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
                this.mongoFilter.Eq(x => x.Status, EnumMaintenanceStatus.FINISHED)
            };

            if (devicesId.Count > 0)
            {
                filters.Add(this.mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)));
            }

            if(interval != null)
            {
                filters.Add(this.mongoFilter.Or(
                    this.mongoFilter.And(
                        this.mongoFilter.Gte(x => x.CreationTime, interval.Start),
                        this.mongoFilter.Lte(x => x.CreationTime, interval.End)
                    ),
                    this.mongoFilter.And(
                        this.mongoFilter.Gte(x => x.FinishedTime, interval.Start),
                        this.mongoFilter.Lte(x => x.FinishedTime, interval.End)
                    )
                ));
            }

            return MongoList(this.mongoFilter.And(filters));
        }

        /// <summary>
        /// Records in OPENED, PENDING or IN_PROGRESS are returned whatever their dates. Those in
        /// statusOpen, which holds FINISHED and CANCELED, are returned only if created within the
        /// interval. Any other status, such as OVERDUE, fits neither branch and is excluded.
        /// interval must not be null. An empty device list gives an empty $in, which matches no
        /// record.
        /// </summary>
        public List<Maintenance> GetAllRestrictedByInterval(List<string> devicesId, Interval interval)
        {
            var statusOpen = new[] { EnumMaintenanceStatus.FINISHED, EnumMaintenanceStatus.CANCELED };
            var status = new[] { EnumMaintenanceStatus.OPENED, EnumMaintenanceStatus.PENDING, EnumMaintenanceStatus.IN_PROGRESS };
            var closedByPeriod = mongoFilter.Or(
                mongoFilter.In(x => x.Status, status),
                    mongoFilter.And(
                    mongoFilter.In(x => x.Status, statusOpen),
                    mongoFilter.Gte(x => x.CreationTime, interval.Start),
                    mongoFilter.Lte(x => x.CreationTime, interval.End)
                )
            );

            var devices = mongoFilter.And(
                       mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)),
                       closedByPeriod
                   );

            return MongoList(this.mongoFilter.And(devices));
        }

        /// <summary>
        /// Applies no status or user clause, so cancelled and finished records come back too. Both
        /// clauses are optional, and the interval uses the same created-or-finished test as
        /// GetByDeviceAndPeriod.
        /// </summary>
        public List<Maintenance> GetAll(List<string> devicesId, Interval interval)
        {
            var filters = new List<MongoDB.Driver.FilterDefinition<Maintenance>>();

            if (devicesId.Count > 0)
            {
                filters.Add(this.mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)));
            }

            if (interval != null)
            {
                filters.Add(this.mongoFilter.Or(
                    this.mongoFilter.And(
                        this.mongoFilter.Gte(x => x.CreationTime, interval.Start),
                        this.mongoFilter.Lte(x => x.CreationTime, interval.End)
                    ),
                    this.mongoFilter.And(
                        this.mongoFilter.Gte(x => x.FinishedTime, interval.Start),
                        this.mongoFilter.Lte(x => x.FinishedTime, interval.End)
                    )
                ));
            }

            return MongoList(this.mongoFilter.And(filters));
        }

        /// <summary>
        /// The user clause is always applied. A null status skips the status clause, so records of
        /// every status are returned.
        /// </summary>
        public List<Maintenance> GetAll(string userId, EnumMaintenanceStatus? status)
        {
            var filters = new List<MongoDB.Driver.FilterDefinition<Maintenance>>
            {
                this.mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId))
            };

            if (status.HasValue)
            {
                filters.Add(this.mongoFilter.Eq(x => x.Status, status.Value));
            }

            return this.MongoList(this.mongoFilter.And(filters));
        }

        /// <summary>
        /// deviceId and driverId are both required and parsed. Records saved without a driver hold
        /// ObjectId.Empty, so they never match a real driver id. The interval here tests only
        /// CreationTime, inclusively.
        /// </summary>
        public List<Maintenance> GetAll(string deviceId, string driverId, Interval interval = null, EnumMaintenanceStatus? status = null)
        {
            var filters = new List<MongoDB.Driver.FilterDefinition<Maintenance>>
            {
                this.mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                this.mongoFilter.Eq(x => x.DriverId, ObjectId.Parse(driverId))
            };

            if (status.HasValue)
            {
                filters.Add(this.mongoFilter.Eq(x => x.Status, status.Value));
            }

            if (interval != null)
            {
                filters.Add(this.mongoFilter.Gte(x => x.CreationTime, interval.Start));
                filters.Add(this.mongoFilter.Lte(x => x.CreationTime, interval.End));
            }

            return this.MongoList(this.mongoFilter.And(filters));
        }

        /// <summary>
        /// An empty or null status or type list adds no clause. An empty deviceIds list matches
        /// nothing. With an interval, dateFilter equal to exactly "creation" (case-sensitive)
        /// filters on CreationTime. Any other value, null included, filters on FinishedTime, which
        /// drops every record whose FinishedTime is null.
        /// </summary>
        public List<Maintenance> GetAll(List<string> deviceIds, List<EnumMaintenanceStatus> status, List<EnumMaintenanceType> types, string dateFilter, Interval interval = null)
        {
            var filters = new List<MongoDB.Driver.FilterDefinition<Maintenance>>
            {
                this.mongoFilter.In(x => x.DeviceId, deviceIds.Select(ObjectId.Parse))
            };

            if (status != null && status.Count > 0)
            {
                filters.Add(this.mongoFilter.In(x => x.Status, status));
            }

            if (types != null && types.Count > 0)
            {
                filters.Add(this.mongoFilter.In(x => x.MaintenanceType, types));
            }

            if (interval != null)
            {
                if(dateFilter == "creation"){
                    filters.Add(this.mongoFilter.Gte(x => x.CreationTime, interval.Start));
                    filters.Add(this.mongoFilter.Lte(x => x.CreationTime, interval.End));
                }else {
                    filters.Add(this.mongoFilter.Gte(x => x.FinishedTime, interval.Start));
                    filters.Add(this.mongoFilter.Lte(x => x.FinishedTime, interval.End));
                }
            }

            return MongoList(mongoFilter.And(filters));
        }

        /// <summary>
        /// Searches across all users and devices, with status as the only clause.
        /// </summary>
        public List<Maintenance> GetAll(EnumMaintenanceStatus status)
        {
            return MongoList(this.mongoFilter.Eq(x => x.Status, status));
        }

        /// <summary>
        /// Returns the number of PENDING records for one device, not the records themselves.
        /// </summary>
        public long GetPending(string deviceId)
        {
            return MongoCount(
                this.mongoFilter.And(
                    this.mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                    this.mongoFilter.Eq(x => x.Status, EnumMaintenanceStatus.PENDING)
                )
            );
        }

        /// <summary>
        /// Groups PENDING records by DeviceId and adds 1 per record. The result goes through JSON
        /// and is deserialized into MaintenanceCount, so that type must map the "_id" and "Pending"
        /// names. Devices with no pending record are left out, not listed with zero. For example,
        /// two pending records on device A and one on B give two entries, with counts 2 and 1.
        /// </summary>
        public List<MaintenanceCount> GetPending(List<string> devicesId)
        {
            var filter = this.mongoFilter.And(
                this.mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)),
                this.mongoFilter.Eq(x => x.Status, EnumMaintenanceStatus.PENDING)
            );

            return BsonSerializer.Deserialize<List<MaintenanceCount>>(MongoAggregate(filter)
                .Group(new BsonDocument
                {
                    { "_id", "$DeviceId" },
                    { "Pending", new BsonDocument { { "$sum", 1 } } }
                }).ToList().ToJson());
        }

        /// <summary>
        /// Excludes CANCELED, FINISHED, OVERDUE and IN_PROGRESS, so OPENED, PENDING and any other
        /// status remain. An empty userId skips the user clause. Records are grouped by device,
        /// preventive Type and user, and each group keeps the smallest EndValue. For example, two
        /// OPENED records of one type on one device with EndValue 15000 and 10000 give a single
        /// entry with 10000.
        /// </summary>
        public List<DeviceMaintenancePending> GetAllPending(List<string> deviceIds, string userId = "")
        {
            var filters = new List<MongoDB.Driver.FilterDefinition<Maintenance>>
                {
                    this.mongoFilter.In(x => x.DeviceId, deviceIds.Select(ObjectId.Parse)),
                    this.mongoFilter.Ne(x => x.Status, EnumMaintenanceStatus.CANCELED),
                    this.mongoFilter.Ne(x => x.Status, EnumMaintenanceStatus.FINISHED),
                    this.mongoFilter.Ne(x => x.Status, EnumMaintenanceStatus.OVERDUE),
                    this.mongoFilter.Ne(x => x.Status, EnumMaintenanceStatus.IN_PROGRESS)
                };

            if (!string.IsNullOrEmpty(userId))
            {
                filters.Add(this.mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));
            }

            var group = new BsonDocument
            {
                {   "_id", new BsonDocument
                    {
                        { "DeviceId", "$DeviceId" },
                        { "Type", "$Type" },
                        { "UserId", "$UserId" }
                    }
                },
                { "EndValue", new BsonDocument
                    {
                        { "$min", "$EndValue" }
                    }
                }
            };

            return BsonSerializer.Deserialize<List<DeviceMaintenancePending>>(this.MongoAggregate(this.mongoFilter.And(filters)).Group(group).ToList().ToJson());
        }

        /// <summary>
        /// Counts the records of the listed devices that have the given status. An empty list
        /// matches nothing.
        /// </summary>
        public long GetTotal(List<string> devicesId, EnumMaintenanceStatus status)
        {
            var filter = this.mongoFilter.And(
                this.mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)),
                this.mongoFilter.Eq(x => x.Status, status)
            );

            return MongoCount(filter);
        }

        /// <summary>
        /// Status and MaintenanceType are always applied. An empty userId skips the user clause,
        /// but a null one throws at Length. A null or empty device list skips the device clause.
        /// Only null skips the branch clause; an empty string reaches ObjectId.Parse. The interval
        /// tests CreationTime only.
        /// </summary>
        public List<Maintenance> GetAllByUser(string userId, List<string> devicesId, EnumMaintenanceStatus status, EnumMaintenanceType type, Interval interval = null, string branchId = null)
        {
            var filters = new List<MongoDB.Driver.FilterDefinition<Maintenance>>
            {
                this.mongoFilter.Eq(x => x.Status, status),
                this.mongoFilter.Eq(x => x.MaintenanceType, type),
            };

            if (userId.Length > 0)
            {
                filters.Add(this.mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));
            }

            if (devicesId != null && devicesId.Any())
            {
                filters.Add(this.mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)));
            }

            if(branchId != null)  
            {
                filters.Add(this.mongoFilter.Eq(x => x.BranchId, ObjectId.Parse(branchId)));
            }

            if (interval != null)
            {
                filters.Add(this.mongoFilter.And(
                    this.mongoFilter.Gte(x => x.CreationTime, interval.Start),
                    this.mongoFilter.Lte(x => x.CreationTime, interval.End)
                ));
            }
            return MongoList(this.mongoFilter.And(filters));
        }

        /// <summary>
        /// An empty device list skips the device clause, so unnotified records of every device are
        /// returned. There is no status clause, so cancelled and finished records are included.
        /// </summary>
        public List<Maintenance> GetAllWhatsAppNotNotified(List<string> devicesId)
        {
            var filters = new List<MongoDB.Driver.FilterDefinition<Maintenance>>();

            if (devicesId.Count > 0)
            {
                filters.Add(this.mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)));
            }

            filters.Add(this.mongoFilter.Eq(x => x.WhatsAppNotified, false));

            return MongoList(this.mongoFilter.And(filters));
        }

        /// <summary>
        /// Returns records of the given preventive Type in any status other than FINISHED or
        /// CANCELED. OVERDUE and IN_PROGRESS are kept, unlike in GetAllPending.
        /// </summary>
        public List<Maintenance> GetAllWithoutEndStatusAndOfPreventiveType(List<string> deviceIds, EnumMaintenancePreventiveType type)
        {
            // The end statuses are the two GetAllRestrictedByInterval treats as closed.
            return MongoList(this.mongoFilter.And(
                this.mongoFilter.In(x => x.DeviceId, deviceIds.Select(ObjectId.Parse)),
                this.mongoFilter.Nin(x => x.Status, new[] { EnumMaintenanceStatus.FINISHED, EnumMaintenanceStatus.CANCELED }),
                this.mongoFilter.Eq(x => x.Type, type)
            ));
        }

        /// <summary>
        /// Uses $pull, which removes every Attachments entry equal to url, not just the first. Only
        /// the reference stored in the document is removed here.
        /// </summary>
        public void DeleteFile(string id, string url)
        {
            MongoUpdate(this.mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)), mongoUpdate.Pull(x => x.Attachments, url));
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Every instance is built with the same fixed base arguments. No constructor takes a
        /// connection or collection name.
        /// </summary>
        public MaintenanceProxy()
            : base(true, true, true, true, false)
        {
        }

        #endregion
    }
}
