/*
 * Manages user-owned device groups stored in MongoDB and keeps each device's own group tag in step
 * with them. Each method that changes a group updates the group document first. It then calls
 * DeviceProxy.UpdateGroup to set or clear the group id and name on the affected devices. Finally
 * it blocks until both the device-group and driver-group caches are cleared, so later reads
 * refetch. Membership is held as a list of device id strings in Devices, so lookups by device use
 * an In filter on that array, while groups are keyed by the ObjectId ID and owned through ID_User.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device
{
    /// <summary>Device Group</summary>
    public class DeviceGroupProxy : MongoBaseNew<DeviceGroup>, IDeviceGroup
    {
        public DeviceGroupProxy() : base(true, true, true, true, false) { }

        /// <summary>
        /// Watch Changes
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public IAsyncCursor<ChangeStreamDocument<DeviceGroup>> Watch(ChangeStreamOptions options = null)
        {
            // Watches the group collection with an empty change filter, so every change reaches
            // the cursor. options may be null.
            return MongoWatch(mongoChangeFilterFilter.Empty, options);
        }


        /// <summary>
        /// Add new group with devices.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="name"></param>
        /// <param name="color"></param>
        /// <param name="devicesId"></param>
        /// <returns></returns>
        public DeviceGroup Add(string userId, string name, string color, List<string> devicesId, string updateUserID, string updateUserName)
        {
            // A null list becomes empty so the stored Devices is never null and the Count check
            // below is safe.
            if (devicesId == null)
                devicesId = new List<string>();

            // userId must parse as an ObjectId, and name is trimmed before it is stored and passed
            // on to the devices.
            DeviceGroup item = new DeviceGroup
            {
                ID_User = ObjectId.Parse(userId),
                Name = name.Trim(),
                Devices = devicesId,
                Color = color
            };
            MongoInsert(item);

            // The insert comes first because the devices are then tagged with item.ID_String and
            // item.Name of the stored group.
            if (devicesId.Count > 0)
                new DeviceProxy().UpdateGroup(devicesId, item.ID_String, item.Name, updateUserID, updateUserName);

            // Both caches are cleared after every group change. Wait blocks until each removal
            // finishes, and any failure surfaces here wrapped in an AggregateException.
            Task.Run(async () => await DeviceCache.RemoveAllDeviceGroups()).Wait();
            Task.Run(async () => await DriverCache.RemoveAllDriverGroups()).Wait();

            return item;
        }

        /// <summary>
        /// Add device to group.
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="deviceId"></param>
        public void AddDevice(string groupId, string deviceId, string groupName, string updateUserID, string updateUserName)
        {
            // AddToSet leaves Devices unchanged if deviceId is already present, so adding twice
            // does not duplicate it. A groupId that matches no group changes nothing in the
            // collection, yet the device is still tagged with groupId and groupName below.
            MongoUpdate(
                        mongoFilter.Eq(x => x.ID, ObjectId.Parse(groupId)),
                        mongoUpdate.AddToSet(x => x.Devices, deviceId)
                       );

            new DeviceProxy().UpdateGroup(new List<string> { deviceId }, groupId, groupName, updateUserID, updateUserName);

            Task.Run(async () => await DeviceCache.RemoveAllDeviceGroups()).Wait();
            Task.Run(async () => await DriverCache.RemoveAllDriverGroups()).Wait();
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="name"></param>
        /// <param name="color"></param>
        public void Update(string groupId, string name, string color)
        {
            // Only name and color change here. Membership and device tags are not touched, so the
            // devices keep the group name they were tagged with earlier.
            MongoUpdate(
                        mongoFilter.Eq(x => x.ID, ObjectId.Parse(groupId)),
                        mongoUpdate.Combine
                        (
                            mongoUpdate.Set(x => x.Name, name),
                            mongoUpdate.Set(x => x.Color, color)
                        )
                       );

            Task.Run(async () => await DeviceCache.RemoveAllDeviceGroups()).Wait();
            Task.Run(async () => await DriverCache.RemoveAllDriverGroups()).Wait();
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="name"></param>
        /// <param name="color"></param>
        /// <param name="devicesId"></param>
        public void Update(string groupId, string name, string color, List<string> devicesId, string updateUserID, string updateUserName)
        {
            if (devicesId == null)
                devicesId = new List<string>();

            // The previous state is read before the overwrite so the dropped devices can be worked
            // out afterwards.
            DeviceGroup previous = Get(groupId);

            // Set replaces the whole Devices list with devicesId, so this call defines membership
            // rather than adding to it.
            MongoUpdate(
                        mongoFilter.Eq(x => x.ID, ObjectId.Parse(groupId)),
                        mongoUpdate.Combine
                        (
                            mongoUpdate.Set(x => x.Name, name),
                            mongoUpdate.Set(x => x.Color, color),
                            mongoUpdate.Set(x => x.Devices, devicesId)
                        )
                       );

            // The devices in the new list are tagged with the group. Devices dropped from the
            // list are left with no group.
            if (previous != null && previous.Devices != null)
            {
                // Except is a set difference. Previous [A, B, C] and new [B, D] give removed [A,
                // C]; those two lose their group, then B and D are tagged with this group.
                var removed = previous.Devices.Except(devicesId).ToList();
                if (removed.Count > 0)
                    new DeviceProxy().UpdateGroup(removed, null, null, updateUserID, updateUserName);
            }
            if (devicesId.Count > 0)
                new DeviceProxy().UpdateGroup(devicesId, groupId, name, updateUserID, updateUserName);

            Task.Run(async () => await DeviceCache.RemoveAllDeviceGroups()).Wait();
            Task.Run(async () => await DriverCache.RemoveAllDriverGroups()).Wait();
        }

        /// <summary>
        /// Delete device from group.
        /// </summary>
        /// <param name="updateUserName"></param>
        /// <param name="groupId"></param>
        /// <param name="deviceId"></param>
        public void DeleteDevice(string groupId, string deviceId, string updateUserID, string updateUserName)
        {
            // Pull removes every occurrence of deviceId from Devices. The device's group tag is
            // cleared below even if it was not in this group.
            MongoUpdate(
                        mongoFilter.Eq(x => x.ID, ObjectId.Parse(groupId)),
                        mongoUpdate.Pull(x => x.Devices, deviceId)
                       );

            new DeviceProxy().UpdateGroup(new List<string> { deviceId }, null, null, updateUserID, updateUserName);

            Task.Run(async () => await DeviceCache.RemoveAllDeviceGroups()).Wait();
            Task.Run(async () => await DriverCache.RemoveAllDriverGroups()).Wait();
        }

        /// <summary>
        /// Delete device from any group.
        /// </summary>
        /// <param name="deviceId"></param>
        public void DeleteFromAnyGroup(string deviceId, string updateUserID, string updateUserName)
        {
            List<string> devices = new List<string>() { deviceId };
            // The In filter on the Devices array matches each group whose list contains deviceId,
            // whoever owns it.
            var groups = MongoList(
                                   mongoFilter.In("Devices", devices)
                                  ).ToList();


            // Each DeleteDevice call pulls the id, clears the device's group and clears both
            // caches, once per matching group.
            foreach (var group in groups)
                DeleteDevice(group.ID_String, deviceId, updateUserID, updateUserName);

            // Runs even when no group matched, so the device ends up with no group either way.
            new DeviceProxy().UpdateGroup(new List<string> { deviceId }, null, null, updateUserID, updateUserName);

            Task.Run(async () => await DeviceCache.RemoveAllDeviceGroups()).Wait();
            Task.Run(async () => await DriverCache.RemoveAllDriverGroups()).Wait();
        }

        /// <summary>
        /// Delete device from any group by user id.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="deviceId"></param>
        public void DeleteFromAnyGroup(string deviceId, string userId, string updateUserID, string updateUserName)
        {
            List<string> devices = new List<string>() { deviceId };

            // Like the overload above, but only groups owned by userId are searched. The two
            // overloads differ only by argument count, so here the second string is the owner, not
            // updateUserID.
            var groups = MongoList(
                                   mongoFilter.And(
                                                    mongoFilter.In("Devices", devices),
                                                    mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId))
                                                  )
                                  ).ToList();

            if (groups.Count > 0)
            {
                foreach (var group in groups)
                {
                    DeleteDevice(group.ID_String, deviceId, updateUserID, updateUserName);
                }
            }

            // Clears the device's group tag even if the device still sits in another owner's group
            // that was left untouched.
            new DeviceProxy().UpdateGroup(new List<string> { deviceId }, null, null, updateUserID, updateUserName);

            Task.Run(async () => await DeviceCache.RemoveAllDeviceGroups()).Wait();
            Task.Run(async () => await DriverCache.RemoveAllDriverGroups()).Wait();
        }

        /// <summary>
        /// Delete group.
        /// </summary>
        /// <param name="groupId"></param>
        public void Delete(string groupId, string updateUserID, string updateUserName)
        {
            DeviceGroup item = Get(groupId);
            // The group is read before it is deleted so that its device list is still at hand
            // afterwards.
            MongoDelete(mongoFilter.Eq(x => x.ID, ObjectId.Parse(groupId)));

            var devices = item.Devices;
            // A group with a null or empty Devices list needs no device updates, but the caches
            // are still cleared.
            if (devices != null && devices.Count > 0)
                new DeviceProxy().UpdateGroup(item.Devices, null, null, updateUserID, updateUserName);

            Task.Run(async () => await DeviceCache.RemoveAllDeviceGroups()).Wait();
            Task.Run(async () => await DriverCache.RemoveAllDriverGroups()).Wait();
        }

        /// <summary>    
        ///     Do the device belongs to any other group
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public bool DoesDeviceBelongToAnyGroup(string userId, string deviceId)
        {
            // True when at least one group of userId lists deviceId, which is matched as a string
            // in Devices.
            return this.MongoSingle(
                                        mongoFilter.And(
                                                           mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                                                           mongoFilter.In("Devices", new List<BsonValue> { deviceId })
                                                       ),
                                        false) != null;
        }

        /// <summary>
        /// Is Group
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsGroup(string userId, string name)
        {
            // Regex.Escape makes the name a literal, and the anchors make this a
            // case-insensitive exact match.
            return MongoSingle(mongoFilter.And(
                                                    mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                                                    mongoFilter.Regex(x => x.Name, new BsonRegularExpression(new System.Text.RegularExpressions.Regex("^" + System.Text.RegularExpressions.Regex.Escape(name) + "$", System.Text.RegularExpressions.RegexOptions.IgnoreCase)))
                                                    ),
                               false) != null;
        }

        /// <summary>
        /// Get by ID.
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public DeviceGroup Get(string groupId)
        {
            return MongoSingle(
                                mongoFilter.Eq(x => x.ID, ObjectId.Parse(groupId)),
                                false
                              );
        }

        /// <summary>
        /// Get by user.
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public DeviceGroup GetUserWithRiskManagement(string userId, string userRiskManagementId)
        {
            // RiskManagementUserId is compared as a plain string and is not parsed like userId.
            return MongoSingle(
                                mongoFilter.And(
                                                    mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                                                    mongoFilter.Eq(x => x.RiskManagementUserId, userRiskManagementId)
                                                ),
                                false
                              );
        }

        /// <summary>
        /// Get by device.
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public DeviceGroup GetDeviceGroup(string deviceId)
        {
            // Searches the groups of all owners for one that lists deviceId.
            return MongoSingle(mongoFilter.In("Devices", new List<BsonValue> { deviceId }),
                                false);
        }

        /// <summary>
        /// Get All.
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public List<DeviceGroup> GetAll(string userId)
        {
            // A null, empty or ObjectId.Empty user id returns an empty list without querying.
            if (string.IsNullOrEmpty(userId) || ObjectId.Empty.ToString() == userId)
            {
                return new List<DeviceGroup>();
            }
            // Sorting by Name happens in memory after the query, using the default string
            // comparison.
            return MongoList(
                            mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)))
                            .OrderBy(x => x.Name).ToList();
        }

        /// <summary> Get all </summary>
        public List<DeviceGroup> GetAll()
        {
            // Returns every group of every user, with no filter and no ordering.
            return MongoList(mongoFilter.Empty).ToList();
        }

        public List<DeviceGroup> GetAll(List<string> groupsId)
        {
            // Every id is parsed before the query, so one malformed id throws and nothing is read.
            // An empty list gives an In filter with no values, which matches no group.
            var groups = groupsId.Select(id => ObjectId.Parse(id)).ToList();

            var filter = mongoFilter.In(x => x.ID, groups);

            return MongoList(filter);
        }
    }
}
