/*
 * Builds MongoDB filters over the device collection and runs them through the shared MongoList,
 * MongoListAsync and MongoCount helpers, each method returning one particular slice of devices.
 * Most queries combine a status match with flags or manufacturer exclusions, and a filter list is
 * combined with And only when it has more than one entry. GetAllWithRpm alone goes beyond a single
 * query, merging devices reached through replication records that are loaded one by one through
 * Get. GetDevicesCount and GetDevices use the same filter set, so a change to one should be
 * mirrored in the other for the count to match the list.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceProxy : MongoBaseNew<Common.Domain.Device>, IDevice
    {
        public List<Common.Domain.Device> GetAllWithRpm(string userId, bool doIncludeReplication)
        {
            // Kept in a local because the replication loop compares the status of each loaded
            // device against it in memory.
            var statusAvaliable = EnumDeviceStatus.ACTIVE.ToInt();

            // A device matches if it is owned by userId, or has a SubUserdId entry keyed by
            // userId, or has an enabled risk management program listing userId as a responsible.
            // It must also be active and have RPM enabled. Responsibles is matched as a string,
            // while ID_User is matched as an ObjectId, so userId must be a valid ObjectId string.
            var devices = MongoList(mongoFilter.And(mongoFilter.Or(mongoFilter.Eq(x => x.ID_User, new ObjectId(userId)),
                            mongoFilter.Exists("SubUserdId." + userId),
                            mongoFilter.And(mongoFilter.Eq(x => x.RiskManagementProgram.Enabled, true),
                                            mongoFilter.In("RiskManagementProgram.Responsibles", new List<string>() { userId }.ToArray()))),
                        mongoFilter.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt()),
                        mongoFilter.Eq(x => x.RpmEnabled, true)));

            if (doIncludeReplication)
            {
                // Replicated devices cannot be filtered in the query, so each one is loaded and
                // checked against the same active and RpmEnabled rules before it is added.
                var devicesReplicated = deviceReplicationProxy.GetAllByUser(userId);
                foreach (DeviceReplication deviceReplication in devicesReplicated)
                {
                    var deviceReplicated = Get(deviceReplication.ID_Device.ToString());
                    if (deviceReplicated.Status == statusAvaliable && deviceReplicated.RpmEnabled)
                    {
                        devices.Add(deviceReplicated);
                    }
                }
            }

            // Sorting happens after the merge, so replicated devices are placed by name among the
            // owned ones.
            return devices.OrderBy(x => x.Name).ToList();
        }
        public List<Common.Domain.Device> GetAllWithCanBus()
        {
            var devices = MongoList(mongoFilter.And(
                mongoFilter.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt()),
                mongoFilter.Eq(x => x.CanEnabled, true)));
            return devices;
        }

        public List<Common.Domain.Device> GetAllMaxtrackFirmware(EnumProductIdMaxtrack productId, double currentAppVersion, double currentModemVersion)
        {
            // A device qualifies when either version is behind. For example, with
            // currentAppVersion 2.1 and currentModemVersion 1.5, a device at app 2.1 and modem 1.4
            // matches through the modem version alone.
            var devices = MongoList(mongoFilter.And(
                 mongoFilter.Eq(x => x.Manufacturer, EnumManufacturer.MAXTRACK.ToInt()),
                 mongoFilter.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt()),
                 mongoFilter.Eq(x => x.ID_Product, productId.ToInt()),
                 mongoFilter.Or(
                     mongoFilter.Lt(x => x.AppVersion, currentAppVersion),
                     mongoFilter.Lt(x => x.ModemVersion, currentModemVersion))));
            return devices;
        }
        public List<Common.Domain.Device> GetAll(EnumManufacturer manufacturer, EnumDeviceStatus status)
        {
            var devices = MongoList(mongoFilter.And(
                            mongoFilter.Eq(x => x.Manufacturer, manufacturer.ToInt()),
                            mongoFilter.Eq(x => x.Status, status.ToInt())));
            return devices;
        }
        public List<Common.Domain.Device> GetAll(EnumManufacturer manufacturer)
        {
            // No status filter is applied here, so deleted and inactive devices of the
            // manufacturer are returned too.
            var devices = MongoList(mongoFilter.Eq(x => x.Manufacturer, manufacturer.ToInt()));
            return devices;
        }

        public List<Common.Domain.Device> GetAllWithAutomaticBlock()
        {
            // VHO devices are left out even when automatic blocking is switched on.
            var devices = MongoList(mongoFilter.And(
                                    mongoFilter.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt()),
                                    mongoFilter.Exists(x => x.DoBlockAutomatically),
                                    mongoFilter.Ne(x => x.Manufacturer, EnumManufacturer.VHO.ToInt()),
                                    mongoFilter.Eq(x => x.DoBlockAutomatically, true)));
            return devices;
        }

        public List<Common.Domain.Device> GetAll()
        {
            var devices = MongoList(mongoFilter.Empty);

            return devices;
        }

        public async Task<List<Common.Domain.Device>> GetAllForManagementListAsync(string companyId = null)
        {
            var filters = new List<FilterDefinition<Common.Domain.Device>>();

            // A null or blank companyId adds no filter, so the list then covers every device in
            // the collection.
            if (!string.IsNullOrWhiteSpace(companyId))
            {
                if (!ObjectId.TryParse(companyId, out var companyObjectId))
                {
                    throw new ArgumentException("Invalid companyId for management device list.", nameof(companyId));
                }

                filters.Add(mongoFilter.Eq(x => x.CompanyId, companyObjectId));
            }

            // 0 filters gives Empty, 1 is used directly, and more are combined with And.
            var filter = filters.Count == 0
                ? mongoFilter.Empty
                : filters.Count == 1
                    ? filters[0]
                    : mongoFilter.And(filters);

            // Only these fields are read from the database. Any other property on the returned
            // devices keeps its default value and must not be relied on by callers.
            var projection = mongoProjection
                .Include(device => device.ID)
                .Include(device => device.ID_Product)
                .Include(device => device.ID_User)
                .Include(device => device.CompanyId)
                .Include(device => device.Manufacturer)
                .Include(device => device.Name)
                .Include(device => device.Plate)
                .Include(device => device.Model)
                .Include(device => device.SerialNumber)
                .Include(device => device.VehicleInfoId)
                .Include(device => device.VehicleType)
                .Include(device => device.SubType)
                .Include(device => device.DeviceGroupName)
                .Include(device => device.Status)
                .Include(device => device.LastUpdatedTime)
                .Include(device => device.OnTest)
                .Include(device => device.ReadOnly);

            var devices = await MongoListAsync(filter, projection);

            return devices.OrderBy(device => device.Name).ToList();
        }

        public List<Common.Domain.Device> GetAllWithNoException()
        {
            // Devices in either of these two statuses are returned. Every other status is left out.
            var devices = MongoList(mongoFilter.Or(
                                    mongoFilter.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt()),
                                    mongoFilter.Eq(x => x.Status, EnumDeviceStatus.DELETED.ToInt())));

            return devices;
        }

        public List<Common.Domain.Device> GetAll(EnumDeviceStatus deviceStatus = EnumDeviceStatus.ACTIVE)
        {
            // With Ne, documents that lack ReadOnly or have it set to false both pass. Only
            // devices explicitly marked read-only are dropped.
            var devices = MongoList(mongoFilter.And(
                            mongoFilter.Eq(x => x.Status, deviceStatus.ToInt()),
                            mongoFilter.Ne(x => x.ReadOnly, true)));

            return devices;
        }
        public List<Common.Domain.Device> GetAllFirst(int number)
        {
            // ObjectIds begin with a creation timestamp, so sorting by ID in descending order puts
            // the most recently inserted devices first.
            var devices = MongoList(mongoFilter.Empty, new Paging(1, number), mongoSort.Descending(x => x.ID));

            return devices;
        }
        public List<Common.Domain.Device> GetDevices(List<string> usersId)
        {
            // Each id is parsed with ObjectId.Parse, so a malformed string throws before any query
            // runs. Only active devices are returned.
            var devices = MongoList(mongoFilter.And(
                                    mongoFilter.In("ID_User", usersId.Select(ObjectId.Parse)),
                                    mongoFilter.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt())));
            return devices;
        }
        public long GetDevicesCount(EnumDeviceStatus deviceStatus, bool withSimcard, bool onTest)
        {
            // Devices must belong to a user, not be read-only, and have a CompanyId equal to
            // either ObjectId.Empty or the fixed id. The four manufacturers listed are excluded,
            // each through its own Ne clause.
            var filters = new List<FilterDefinition<Common.Domain.Device>>()
            {
                mongoFilter.Eq(x => x.Status, deviceStatus.ToInt()),
                mongoFilter.Exists(x => x.ID_User),
                mongoFilter.Ne(x => x.ReadOnly, true),
                //Teste para ver se existe dispositivo com user id vazio
                mongoFilter.Ne(x => x.ID_User, ObjectId.Empty),
                mongoFilter.Or(
                              mongoFilter.Eq(x => x.CompanyId, ObjectId.Empty),
                              mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse("588f2e77ba57d02cc837589d"))
                          ),
                mongoFilter.Ne(x => x.Manufacturer, EnumManufacturer.Sascar.ToInt()),
                mongoFilter.Ne(x => x.Manufacturer, EnumManufacturer.VHO.ToInt()),
                mongoFilter.Ne(x => x.Manufacturer, EnumManufacturer.MAXTRACK.ToInt()),
                mongoFilter.Ne(x => x.Manufacturer, EnumManufacturer.CorPower.ToInt()),

            };

            // A SIM card counts only when ICCID is present and is not an empty string.
            if (withSimcard)
            {
                filters.Add(mongoFilter.Exists(x => x.ICCID));
                filters.Add(mongoFilter.Ne(x => x.ICCID, ""));
            }

            // When onTest is false, Ne keeps devices whose OnTest field is missing as well as
            // those set to false.
            if (onTest)
                filters.Add(mongoFilter.Eq(x => x.OnTest, true));
            else
                filters.Add(mongoFilter.Ne(x => x.OnTest, true));

            return MongoCount(mongoFilter.And(filters));
        }

        public List<Common.Domain.Device> GetDevices(EnumDeviceStatus deviceStatus, bool withSimcard, bool onTest)
        {
            var filters = new List<FilterDefinition<Common.Domain.Device>>()
            {
                mongoFilter.Eq(x => x.Status, deviceStatus.ToInt()),
                //Teste para ver se existe dispositivo sem user id 
                mongoFilter.Exists(x => x.ID_User),
                mongoFilter.Or(
                              mongoFilter.Eq(x => x.CompanyId, ObjectId.Empty),
                              mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse("588f2e77ba57d02cc837589d"))
                          ),
                mongoFilter.Ne(x => x.ReadOnly, true),
                mongoFilter.Ne(x => x.ID_User, ObjectId.Empty),
                mongoFilter.Ne(x => x.Manufacturer, EnumManufacturer.Sascar.ToInt()),
                mongoFilter.Ne(x => x.Manufacturer, EnumManufacturer.VHO.ToInt()),
                mongoFilter.Ne(x => x.Manufacturer, EnumManufacturer.MAXTRACK.ToInt()),
                mongoFilter.Ne(x => x.Manufacturer, EnumManufacturer.CorPower.ToInt()),
            };

            if (withSimcard)
            {
                filters.Add(mongoFilter.Exists(x => x.ICCID));
                filters.Add(mongoFilter.Ne(x => x.ICCID, ""));
            }

            if (onTest)
                filters.Add(mongoFilter.Eq(x => x.OnTest, true));
            else
                filters.Add(mongoFilter.Ne(x => x.OnTest, true));

            // The filters are the same as in GetDevicesCount, so this list has as many entries as
            // that count returns for the same arguments.
            var devices = MongoList(mongoFilter.And(filters));

            return devices;
        }
        public List<Common.Domain.Device> GetAll(List<string> usersId)
        {
            // Unlike GetDevices with a user list, no status filter is applied, so devices in every
            // status are included.
            var devices = MongoList(mongoFilter.In("ID_User", usersId.Select(ObjectId.Parse)));

            return devices;
        }
        public List<Common.Domain.Device> GetAllByIds(List<ObjectId> devicesIds)
        {
            // Ids with no matching device are simply absent from the result, and an empty list
            // matches nothing.
            var devices = MongoList(mongoFilter.In(x => x.ID, devicesIds));

            return devices;
        }
    }
}
