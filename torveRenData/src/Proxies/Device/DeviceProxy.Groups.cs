/*
 * Loads device documents from MongoDB for a user or company, adds devices shared with the user
 * through replication records, and arranges the result into device groups. The flat list methods
 * combine ownership, sub-user key and status filters, append replicated devices fetched one at a
 * time, and sort by name. The grouped methods build a filter list, query devices ordered by
 * creation time, and add active replicated devices that are not already present. They then give
 * each device to the first group that lists its id, removing it from the pool so it lands in at
 * most one group, and collect the leftovers in a trailing group. The newer grouped path splits
 * these steps into private helpers and fetches replicated devices in one batched Get.
 */
#region

using MongoDB.Bson;
using MongoDB.Driver;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Resources.Tracking.Live;
using Index = _torveRen.Resources.Tracking.Live.Index;

#endregion

namespace _torveRen.Data.Proxies.Device;

public partial class DeviceProxy : MongoBaseNew<_torveRen.Common.Domain.Device>, IDevice
{
    /// <summary>
    /// ObjectId.Parse throws a FormatException if userId is not a valid ObjectId string, so callers
    /// must pass a well-formed id.
    /// </summary>
    public List<_torveRen.Common.Domain.Device> GetAllForUser(string userId)
    {
        var wasRemovedDeviceStatus = EnumDeviceStatus.DELETED.ToInt();

        // A device matches if it is owned by the user, has the user's id as a key under
        // SubUserdId, or has risk management enabled with the user among its responsibles; deleted
        // devices are excluded in every case.
        var devices = MongoList(mongoFilter.And(
            mongoFilter.Or(
                mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                mongoFilter.Exists("SubUserdId." + (string)userId, true),
                mongoFilter.And(
                    mongoFilter.Eq(x => x.RiskManagementProgram.Enabled, true),
                    mongoFilter.In(
                        field: "RiskManagementProgram.Responsibles",
                        values:
                        [
                            userId
                        ]))),
            mongoFilter.Ne(x => x.Status, wasRemovedDeviceStatus))
        );

        var deviceReplications = deviceReplicationProxy.GetAllByUser(userId);

        // Replicated devices are added as Get returns them, with no status check; replication
        // records whose device no longer loads are skipped.
        foreach (var deviceReplication in deviceReplications)
        {
            var device = Get(deviceReplication.ID_Device.ToString());

            if (device == null)
            {
                continue;
            }

            devices.Add(device);
        }

        // OrderBy returns a new sequence, so the returned list is a fresh sorted copy rather than
        // the queried list.
        return devices.OrderBy(x => x.Name).ToList();
    }

    /// <summary>
    /// Unlike GetAllForUser, this requires Status to equal 0 exactly and ignores the risk
    /// management responsibles.
    /// </summary>
    public List<_torveRen.Common.Domain.Device> GetAllByUserId(string userId, bool doIncludeReplication)
    {
        var devices = MongoList(
            filter: mongoFilter.And(
                mongoFilter.Or(
                    mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                    mongoFilter.Exists("SubUserdId." + (string)userId, true)),
                mongoFilter.Eq(x => x.Status, 0))
        );

        if (doIncludeReplication)
        {
            var deviceReplications = deviceReplicationProxy.GetAllByUser(userId);

            foreach (var deviceReplication in deviceReplications)
            {
                var device = Get(deviceReplication.ID_Device.ToString());

                if (device == null)
                {
                    continue;
                }

                devices.Add(device);
            }
        }

        return devices.OrderBy(x => x.Name).ToList();
    }

    /// <summary>
    /// Matches only devices directly owned by the user, with no status filter; sorting by Name is
    /// part of the database query.
    /// </summary>
    public List<_torveRen.Common.Domain.Device> GetAllForOrderService(string userId)
    {
        return MongoList(
            mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
            mongoSort.Ascending(x => x.Name));
    }

    public List<DeviceGroup> GetAllWithGroups(string companyId, string masterId, string userId,
        bool doIncludeDeleted = false, bool doIncludeNoDevice = false,
        bool getAllWithCompany = false, bool isGroupSelectionModeActive = false, List<string> groupsIds = null,
        bool canCrossCompanyReplication = false)
    {
        var filters = new List<FilterDefinition<_torveRen.Common.Domain.Device>>();
        var companyObjectId = ObjectId.Parse(companyId);
        var userObjectId = ObjectId.Parse(userId);

        // The base filter admits any device of the company or any device owned by the user; the
        // later filters are ANDed onto it.
        filters.Add(mongoFilter.Or(
            mongoFilter.Eq(x => x.CompanyId, companyObjectId),
            mongoFilter.Eq(x => x.ID_User, userObjectId)));

        // When getAllWithCompany is true, no further scoping is added, so every company device
        // passing the status filter is returned.
        if (!getAllWithCompany)
        {
            // In group selection mode, devices are limited to the union of ids listed in the
            // chosen groups; for example, groups [d1,d2] and [d2,d3] give d1, d2, d3 after
            // Distinct.
            if (isGroupSelectionModeActive && groupsIds != null && groupsIds.Any())
            {
                var deviceGroupProxy = new DeviceGroupProxy();

                var groups = deviceGroupProxy.GetAll(groupsIds);

                List<string> devicesIds = null;
                if (groups != null)
                {
                    devicesIds = groups
                        .Where(g => g.Devices != null)
                        .SelectMany(g => g.Devices)
                        .Distinct()
                        .ToList();
                }

                if (devicesIds != null && devicesIds.Any())
                {
                    // Each stored group id is parsed here, so a malformed id in a group's Devices
                    // list throws.
                    var objectDevicesIds = devicesIds.Select(id => ObjectId.Parse(id)).ToList();
                    filters.Add(mongoFilter.In(x => x.ID, objectDevicesIds));
                }
                else
                {
                    // Selected groups that list no devices end the call early with an empty
                    // result, before any query or replication lookup.
                    return new List<DeviceGroup>();
                }
            }
            else
            {
                filters.Add(mongoFilter.Or(
                    mongoFilter.Eq(x => x.ID_User, userObjectId),
                    mongoFilter.Exists("SubUserdId." + (string)userId, true)));
            }
        }

        // Status conditions are ORed together and always include ACTIVE; the flags widen the set
        // to DELETED and NO_DEVICE.
        List<FilterDefinition<_torveRen.Common.Domain.Device>> statusFilters =
        [
            mongoFilter.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt())
        ];
        if (doIncludeDeleted)
        {
            statusFilters.Add(mongoFilter.Eq(x => x.Status, EnumDeviceStatus.DELETED.ToInt()));
        }

        if (doIncludeNoDevice)
        {
            statusFilters.Add(mongoFilter.Eq(x => x.Status, EnumDeviceStatus.NO_DEVICE.ToInt()));
        }

        filters.Add(mongoFilter.Or(statusFilters));

        var devices = MongoList(
            filter: mongoFilter.And(filters)).OrderBy(x => x.CreationTime).ToList();

        var deviceReplications = deviceReplicationProxy.GetAllByUser(userId);

        foreach (var deviceReplication in deviceReplications)
        {
            var deviceId = deviceReplication.ID_Device;
            var device = Get(deviceId.ToString());

            if (device == null)
            {
                continue;
            }

            // Replicated devices are kept only when ACTIVE, whatever doIncludeDeleted and
            // doIncludeNoDevice say.
            if (device.Status != EnumDeviceStatus.ACTIVE.ToInt())
            {
                continue;
            }

            // A replicated device from another company is kept only when
            // canCrossCompanyReplication is true.
            if (device.CompanyId != companyObjectId && !canCrossCompanyReplication)
            {
                continue;
            }

            device.IsReplication = true;

            if (devices.Any(d => d.ID == device.ID))
            {
                continue;
            }

            devices.Add(device);
        }

        List<DeviceGroup> result;

        // The group source depends only on groupsIds being non-null, so an empty list still goes
        // to GetAll(groupsIds) even though the filter at the start used the ownership branch.
        if (isGroupSelectionModeActive && groupsIds != null)
        {
            result = new DeviceGroupProxy().GetAll(groupsIds);
        }
        else
        {
            result = new DeviceGroupProxy().GetAll(masterId);
        }

        foreach (var deviceGroup in result)
        {
            deviceGroup.DevicesList = new List<_torveRen.Common.Domain.Device>();
            // Assigned devices are removed from the pool, so a device listed by several groups
            // appears only in the first of them.
            foreach (var deviceId in deviceGroup.Devices ?? new List<string>())
            {
                var device = devices.FirstOrDefault(x => x.ID_String == deviceId);

                if (device is not null)
                {
                    device.GroupName = deviceGroup.Name;
                    device.GroupId = deviceGroup.ID_String;
                    deviceGroup.DevicesList.Add(device);
                    devices.Remove(device);
                }
            }

            deviceGroup.DevicesList = deviceGroup.DevicesList.OrderBy(x => x.NameFormatted).ToList();
        }

        // Devices left in no group form one extra group, named Index.Other if some group has
        // devices and left unnamed otherwise; with no group members, all devices end up in one
        // unnamed group.
        if (devices.Count > 0)
        {
            result.Add(new DeviceGroup
            {
                DevicesList = devices.OrderBy(x => x.NameFormatted).ToList(),
                Name = result.Any(x => x.DevicesList.Count > 0) ? Index.Other : string.Empty
            });
        }

        return result;
    }

    /// <summary>
    /// This path always includes deleted and no-device statuses and delegates filtering,
    /// replication and grouping to the helpers below.
    /// </summary>
    public List<DeviceGroup> NewGetAllWithGroup(string companyId, string masterId, string userId, bool isGroupSelectionModeActive,
        List<string> groupsIds, bool canCrossCompanyReplication, bool hasPermissionForAllDevices)
    {
        var companyObjectId = ObjectId.Parse(companyId);
        var userObjectId = ObjectId.Parse(userId);
        // The master's groups are loaded once and used both to build the group selection filter
        // and as the returned groups.
        var ownerGroups = new DeviceGroupProxy().GetAll(masterId) ?? new List<DeviceGroup>();
        var filters = NewBuildDeviceGroupFilters(companyObjectId, userObjectId, userId, masterId,
            isGroupSelectionModeActive, groupsIds, hasPermissionForAllDevices, ownerGroups);
        // A null filter list means the caller has nothing to see, and an empty list is returned
        // without querying.
        if (filters == null)
        {
            return new List<DeviceGroup>();
        }

        filters.Add(BuildDeviceGroupStatusFilter(true, true));

        var devices = MongoList(filter: mongoFilter.And(filters)).OrderBy(x => x.CreationTime).ToList();

        // Replicated devices are merged only for users who are not limited to the owner's devices
        // and who are not in group selection mode.
        if (!_torveRen.Data.Helpers.DeviceOwnerScopeHelper.IsOwnerOnlyAccess(masterId, userId,
                hasPermissionForAllDevices) &&
            !isGroupSelectionModeActive)
        {
            AddReplicatedDevices(devices, userId, companyObjectId, canCrossCompanyReplication);
        }

        // Without full-device permission in selection mode, only the master's groups whose id is
        // in groupsIds are returned; groupsIds being null leaves no groups.
        var groupsResult = hasPermissionForAllDevices == false && isGroupSelectionModeActive
            ? ownerGroups.Where(group => groupsIds != null && groupsIds.Contains(group.ID_String)).ToList()
            : ownerGroups;

        return BuildDeviceGroupsResult(groupsResult, devices);
    }

    /// <summary>
    /// Returns the filters to AND together, or null when no devices should match.
    /// </summary>
    private List<FilterDefinition<_torveRen.Common.Domain.Device>> NewBuildDeviceGroupFilters(
        ObjectId companyObjectId,
        ObjectId userObjectId,
        string userId,
        string masterId,
        bool isGroupSelectionModeActive,
        List<string> groupsIds,
        bool hasPermissionForAllDevices,
        List<DeviceGroup> ownerGroups)
    {
        if (_torveRen.Data.Helpers.DeviceOwnerScopeHelper.IsOwnerOnlyAccess(masterId, userId, hasPermissionForAllDevices))
        {
            // Owner-only access needs a parseable master id that is not ObjectId.Empty; otherwise
            // no devices are returned.
            if (!ObjectId.TryParse(masterId, out var ownerMasterId) || ownerMasterId == ObjectId.Empty)
            {
                return null;
            }

            // Owner-only access returns the owner's devices in the company and ignores sub-user
            // keys and group selection.
            return
            [
                mongoFilter.Eq(x => x.CompanyId, companyObjectId),
                mongoFilter.Eq(x => x.ID_User, ownerMasterId)
            ];
        }

        var filters = new List<FilterDefinition<_torveRen.Common.Domain.Device>>
        {
            mongoFilter.Or(
                mongoFilter.Eq(x => x.CompanyId, companyObjectId),
                mongoFilter.Eq(x => x.ID_User, userObjectId))
        };

        if (hasPermissionForAllDevices == false && isGroupSelectionModeActive)
        {
            var groupFilter = _torveRen.Data.Helpers.DeviceGroupSelectionHelper.BuildFilter(
                masterId,
                groupsIds,
                ownerGroups);

            // In group selection mode the helper's filter replaces the company/user filter built
            // above rather than being added to it.
            return groupFilter == null ? null : [groupFilter];
        }

        // Outside those cases, devices must also be owned by the user or carry the user's id under
        // SubUserdId.
        filters.Add(mongoFilter.Or(
            mongoFilter.Eq(x => x.ID_User, userObjectId),
            mongoFilter.Exists("SubUserdId." + userId, true)));

        return filters;
    }

    /// <summary>
    /// Builds the same ORed status condition as GetAllWithGroups, with ACTIVE always included.
    /// </summary>
    private FilterDefinition<_torveRen.Common.Domain.Device> BuildDeviceGroupStatusFilter(bool doIncludeDeleted,
        bool doIncludeNoDevice)
    {
        List<FilterDefinition<_torveRen.Common.Domain.Device>> statusFilters =
        [
            mongoFilter.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt())
        ];

        if (doIncludeDeleted)
        {
            statusFilters.Add(mongoFilter.Eq(x => x.Status, EnumDeviceStatus.DELETED.ToInt()));
        }

        if (doIncludeNoDevice)
        {
            statusFilters.Add(mongoFilter.Eq(x => x.Status, EnumDeviceStatus.NO_DEVICE.ToInt()));
        }

        return mongoFilter.Or(statusFilters);
    }

    /// <summary>
    /// Adds replicated devices to the given list in place, so the caller's list grows.
    /// </summary>
    private void AddReplicatedDevices(
        List<_torveRen.Common.Domain.Device> devices,
        string userId,
        ObjectId companyObjectId,
        bool canCrossCompanyReplication)
    {
        var deviceReplications = deviceReplicationProxy.GetAllByUser(userId) ?? new List<DeviceReplication>();
        // Distinct ids keep the batched Get from loading the same device twice when the user has
        // several replication records for it.
        var deviceIds = deviceReplications
            .Select(replication => replication.ID_Device.ToString())
            .Distinct()
            .ToList();

        if (deviceIds.Count == 0)
        {
            return;
        }

        // The hash set starts with the queried devices' ids and gains each added device's id, so
        // later duplicates in the batch are skipped as well.
        var existingDeviceIds = devices.Select(device => device.ID).ToHashSet();
        var replicatedDevices = Get(deviceIds) ?? Enumerable.Empty<_torveRen.Common.Domain.Device>();

        foreach (var device in replicatedDevices)
        {
            if (device == null || device.Status != EnumDeviceStatus.ACTIVE.ToInt())
            {
                continue;
            }

            if (device.CompanyId != companyObjectId && !canCrossCompanyReplication)
            {
                continue;
            }

            if (existingDeviceIds.Contains(device.ID))
            {
                continue;
            }

            // IsReplication is set only on devices that are actually added.
            device.IsReplication = true;
            devices.Add(device);
            existingDeviceIds.Add(device.ID);
        }
    }

    /// <summary>
    /// Changes both arguments: each group's DevicesList is replaced, and matched devices are
    /// removed from devices, so the caller's list holds only ungrouped devices afterwards.
    /// </summary>
    private List<DeviceGroup> BuildDeviceGroupsResult(
        List<DeviceGroup> groups,
        List<_torveRen.Common.Domain.Device> devices)
    {
        foreach (var deviceGroup in groups)
        {
            deviceGroup.DevicesList = new List<_torveRen.Common.Domain.Device>();

            foreach (var deviceId in deviceGroup.Devices ?? new List<string>())
            {
                var device = devices.FirstOrDefault(x => x.ID_String == deviceId);

                if (device == null)
                {
                    continue;
                }

                device.GroupName = deviceGroup.Name;
                device.GroupId = deviceGroup.ID_String;
                deviceGroup.DevicesList.Add(device);
                devices.Remove(device);
            }

            deviceGroup.DevicesList = deviceGroup.DevicesList.OrderBy(x => x.NameFormatted).ToList();
        }

        // The leftover group is named like the one in GetAllWithGroups: Index.Other when some
        // group got devices, otherwise an empty name.
        if (devices.Count > 0)
        {
            groups.Add(new DeviceGroup
            {
                DevicesList = devices.OrderBy(x => x.NameFormatted).ToList(),
                Name = groups.Any(x => x.DevicesList.Count > 0) ? Index.Other : string.Empty
            });
        }

        return groups;
    }
}
