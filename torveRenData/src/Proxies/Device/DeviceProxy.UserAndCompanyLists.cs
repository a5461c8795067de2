/*
 * Reads device documents from MongoDB for users, companies, branches, drivers and risk management
 * responsibles. Most methods build filters with mongoFilter and pass them to the inherited
 * MongoList, MongoCount or MongoAggregate helpers. String ids are parsed into ObjectId, except for
 * fields matched as plain strings such as Drivers.DriverId and RiskManagementProgram.Responsibles.
 * Two user lookups can also merge devices reached through deviceReplicationProxy, loading each
 * with Get and checking its status. Results are sorted by Name either with mongoSort in the query
 * or with OrderBy in memory.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceProxy: MongoBaseNew<Common.Domain.Device>, IDevice
    {
        /// <summary>
        /// Returns active devices whose ID_User is any of the given ids. An empty list gives an $in
        /// with no values, which matches nothing, and an id that is not a valid ObjectId makes
        /// ObjectId.Parse throw.
        /// </summary>
        public List<Common.Domain.Device> GetAllActiveByUsers(List<string> usersId)
        {
            return MongoList(mongoFilter.And(
               mongoFilter.In("ID_User", usersId.Select(ObjectId.Parse)),
               mongoFilter.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt())));
        }

        /// <summary>
        /// Projects each found device to its ID and Status, casting the stored integer back to
        /// EnumDeviceStatus. Ids with no document are simply absent, so the result can be shorter
        /// than the input.
        /// </summary>
        public List<DeviceStatus> GetStatus(List<string> devicesId)
        {
            return MongoList(mongoFilter.In(x => x.ID, devicesId.Select(ObjectId.Parse)))
                .Select(x => new DeviceStatus
                {
                    DeviceId = x.ID,
                    Status = (EnumDeviceStatus)x.Status
                })
                .ToList();
        }

        public List<Common.Domain.Device> GetAllByCompany(string companyId)
            => MongoList(mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId)));

        /// <summary>
        /// DriverId is compared as a string, not an ObjectId; the string converts implicitly to
        /// BsonValue, and the filter matches when any entry in Drivers holds that id.
        /// </summary>
        public List<Common.Domain.Device> GetAllByDriver(string driverId)
           => MongoList(mongoFilter.In("Drivers.DriverId", new List<BsonValue>() { driverId }));

        /// <summary>
        /// This overload adds an exact status match to the company filter.
        /// </summary>
        public List<Common.Domain.Device> GetAllByCompany(string companyId, EnumDeviceStatus status)
            => MongoList(mongoFilter.And(
                    mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId)),
                    mongoFilter.Eq(x => x.Status, status.ToInt())));

        /// <summary>
        /// Keeps only the ACTIVE devices among the given ids; no sort is applied.
        /// </summary>
        public List<Common.Domain.Device> GetMultiplesActives(List<string> devicesId)
            => MongoList(mongoFilter.And(
                    mongoFilter.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt()),
                    mongoFilter.In(x => x.ID, devicesId.Select(ObjectId.Parse))));

        /// <summary>
        /// Counts the devices a user reaches in one of three ways: as owner through ID_User, as a
        /// key under SubUserdId, or as a listed responsible of an enabled risk management program.
        /// The second Or has a single branch, so only ACTIVE devices are counted.
        /// </summary>
        public long GetTotal(string userId, EnumDeviceStatus status = EnumDeviceStatus.ACTIVE)
        {
            return MongoCount(mongoFilter.And(
                 mongoFilter.Or(
                     mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                     mongoFilter.Exists($"SubUserdId.{userId}"),
                     mongoFilter.And(
                        mongoFilter.Eq(x => x.RiskManagementProgram.Enabled, true),
                        mongoFilter.In("RiskManagementProgram.Responsibles", new List<BsonValue>() { userId }.ToArray()))),
                 mongoFilter.Or(
                     mongoFilter.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt()))));
        }

        /// <summary>
        /// The $group stage is keyed by ID_User and counts every device. Through $cond returning 1
        /// or 0 it also counts devices with OnTest or ReadOnly set to true. For example, three
        /// active devices of one user, one of them on test, give NumberOfDevices 3 and
        /// NumberOfDevicesInTest 1.
        /// </summary>
        public List<DeviceTotalData> GetTotal(List<string> usersId)
        {
            var group = new BsonDocument {
            { "_id", "$ID_User" },
            { "NumberOfDevices", new BsonDocument { { "$sum", 1 } } },
            { "NumberOfDevicesInTest", new BsonDocument {{ "$sum", new BsonDocument { { "$cond", BsonSerializer.Deserialize<BsonArray>("[{ $eq: [\"$OnTest\", true]}, 1, 0]") } } } }},
            { "NumberOfDevicesReadOnly", new BsonDocument {{ "$sum", new BsonDocument { { "$cond", BsonSerializer.Deserialize<BsonArray>("[{ $eq: [\"$ReadOnly\", true]}, 1, 0]") } } } }},
        };

            // Only ACTIVE devices of the listed users are grouped, so a user without such devices
            // gets no entry in the result.
            var devices = MongoAggregate(mongoFilter.And(
                mongoFilter.In("ID_User", usersId.Select(ObjectId.Parse)),
                mongoFilter.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt())))
                .Group(group).ToList();

            // The grouped documents go through JSON into DeviceTotalData, so _id and the three
            // count names must match how that type is mapped.
            return BsonSerializer.Deserialize<List<DeviceTotalData>>(devices.ToJson());
        }

        public List<Common.Domain.Device> GetAllTracer(EnumDeviceStatus status = EnumDeviceStatus.ACTIVE)
            => MongoList(mongoFilter.And(
                mongoFilter.Eq(x => x.Manufacturer, EnumManufacturer.BELBEVIK.ToInt()),
                mongoFilter.Eq(x => x.Status, status.ToInt())));

        /// <summary>
        /// Returns BELBEVIK devices in any status other than SWAPPED.
        /// </summary>
        public List<Common.Domain.Device> GetAllTracerWithoutSwap()
            => MongoList(mongoFilter.And(
                mongoFilter.Eq(x => x.Manufacturer, EnumManufacturer.BELBEVIK.ToInt()),
                mongoFilter.Ne(x => x.Status, EnumDeviceStatus.SWAPPED.ToInt())));

        public List<Common.Domain.Device> GetAll(string userId, 
            EnumDeviceStatus status = EnumDeviceStatus.ACTIVE,
            bool doIncludeReplication = false,
            bool doIncludeNoDevice = false)
        {
            // When doIncludeNoDevice is false, the second status branch compares against -1
            // instead of NO_DEVICE.
            var statusNoDevice = doIncludeNoDevice ? EnumDeviceStatus.NO_DEVICE.ToInt() : -1; 
            
            // Uses the same three access paths as the count, except that the risk management path
            // excludes BELBEVIK devices. Results are keyed by ID so that replicated devices merge
            // without duplicates.
            var devices = MongoList(mongoFilter.And(
                mongoFilter.Or(
                    mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                    mongoFilter.Exists($"SubUserdId.{userId}"),
                    mongoFilter.And(
                        mongoFilter.Eq(x => x.RiskManagementProgram.Enabled, true),
                        mongoFilter.Ne(x => x.Manufacturer, EnumManufacturer.BELBEVIK.ToInt()),
                        mongoFilter.In("RiskManagementProgram.Responsibles", new List<BsonValue>() { userId }))),
                mongoFilter.Or(
                    mongoFilter.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt()),
                    mongoFilter.Eq(x => x.Status, statusNoDevice)))).ToDictionary(d => d.ID);

            // A replicated device missing from the dictionary is loaded with Get and kept only if
            // its Status equals the status argument. The query above uses ACTIVE and, optionally,
            // NO_DEVICE instead.
            if (doIncludeReplication)
            {
                var replications = deviceReplicationProxy.GetAllByUser(userId);

                foreach (var replication in replications)
                {
                    if (!devices.ContainsKey(replication.ID_Device))
                    {
                        var device = Get(replication.ID_Device.ToString());

                        if (device != null && device.Status == status.ToInt())
                        {
                            devices.Add(device.ID, device);
                        }
                    }
                }
            }

            // Sorting happens in memory after the merge, because replicated devices are added
            // outside the query.
            return devices.Values
                .OrderBy(x => x.Name)
                .ToList();
        }

        /// <summary>
        /// Returns only devices the user owns directly; sub-users and responsibles are not
        /// considered here.
        /// </summary>
        public List<Common.Domain.Device> GetAllWithRiskManagementProgram(string userId)
            => MongoList(mongoFilter.And(
                mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                mongoFilter.Eq(x => x.RiskManagementProgram.Enabled, true),
                mongoFilter.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt())),
                mongoSort.Ascending(x => x.Name));

        /// <summary>
        /// Only Enabled is filtered in the database. The responsible check runs in memory over
        /// every enabled device, and Where keeps the database order by Name.
        /// </summary>
        public List<Common.Domain.Device> GetAllForResponsible(string responsibleId)
            => MongoList(mongoFilter.Eq(x => x.RiskManagementProgram.Enabled, true),mongoSort.Ascending(x => x.Name)).Where(x=> x.RiskManagementProgram.Responsibles.Contains(responsibleId)).ToList();

        public List<Common.Domain.Device> GetAllByBranchId(string brachId, EnumDeviceStatus status = EnumDeviceStatus.ACTIVE)
            => MongoList(mongoFilter.And(
                mongoFilter.Eq(x => x.Status, status.ToInt()),
                mongoFilter.Eq(x => x.ID_Branch, ObjectId.Parse(brachId))));

        /// <summary>
        /// A null or empty userId returns an empty list before ObjectId.Parse can throw. The status
        /// array becomes an $in over its integer values, so an empty array matches no owned
        /// devices.
        /// </summary>
        public List<Common.Domain.Device> GetAllByUser(string userId, EnumDeviceStatus[] status, bool doIncludeReplication = false)
        {
            if (string.IsNullOrEmpty(userId))
                return new List<Common.Domain.Device>();

            var devices = MongoList(mongoFilter.And(
                    mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                    mongoFilter.In(x => x.Status,status.Select(s => s.ToInt()).ToList())));

            // Each replication's device is fetched with Get and appended if its Status is among
            // the requested ones, before the in-memory sort by Name.
            if (doIncludeReplication)
            {
                var replications = deviceReplicationProxy.GetAllByUser(userId);

                foreach (var replication in replications)
                {
                    var device = Get(replication.ID_Device.ToString());

                    if (device != null && status.Select(s => s.ToInt()).ToList().Contains(device.Status))
                    {
                        devices.Add(device);
                    }
                }
            }

            return devices
                .OrderBy(x => x.Name)
                .ToList();
        }

        /// <summary>
        /// Returns owned devices flagged IsWithAnActiveLicense, in any status, sorted by Name in
        /// memory.
        /// </summary>
        public List<Common.Domain.Device> GetAllWithActiveLicenseByUser(string userId)
        {
            if (string.IsNullOrEmpty(userId))
                return new List<Common.Domain.Device>();

            return MongoList(mongoFilter.And(
                    mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                    mongoFilter.Eq(x => x.IsWithAnActiveLicense, true)))
                .OrderBy(x => x.Name)
                .ToList();
        }

        /// <summary>
        /// Returns active owned devices that have a RiskManagementProgram field at all, whether it
        /// is enabled or not, sorted by Name in the query.
        /// </summary>
        public List<Common.Domain.Device> GetAllByUserWithMonitoring(string userId)
        {
            if (string.IsNullOrEmpty(userId))
                return new List<Common.Domain.Device>();

            return MongoList(mongoFilter.And(
                    mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                    mongoFilter.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt()),
                    mongoFilter.Exists(x => x.RiskManagementProgram, true)),
                mongoSort.Ascending(x => x.Name));
        }

    }
}
