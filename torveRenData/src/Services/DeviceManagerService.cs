/*
 * Handles device reassignment against the device, user and device-replication stores, with special
 * handling for one fixed signal user id and one fixed company id. When a device owned by the
 * signal user goes to another owner, the signal user is removed as a sub-user. A replication
 * privilege is created for the new owner if the device's IsRendavioCompany flag is set. The signal
 * user's sub-users who had direct access before the change and have all devices enabled are then
 * re-added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Data.Interfaces.User;

namespace _torveRen.Data.Services
{
    public class DeviceManagerService : IDeviceManagerService
    {
        private const string rendavioUserId = "5b040d92151d810d70d6181d";
        private const string rendavioCompanyId = "5e6bc2b87fbbec3c117687a7";

        private readonly IDevice _deviceProxy;
        private readonly IUser _userProxy;
        private readonly IDeviceReplication _deviceReplicationProxy;

        public DeviceManagerService(IDevice deviceProxy, IUser userProxy, IDeviceReplication deviceReplicationProxy)
        {
            _deviceProxy = deviceProxy;
            _userProxy = userProxy;
            _deviceReplicationProxy = deviceReplicationProxy;
        }

        /// <summary>
        /// Returns true only when the id equals the fixed company constant; null or any other id
        /// gives false.
        /// </summary>
        public bool SupportAutoReplication(string companyId)
        {
            return companyId == rendavioCompanyId;
        }

        /// For some Rendavio Company devices, the Rendavio Signal user is replaced by a private user of the client
        public void AssignToUserAndSetAutoReplication(string userId, string deviceId, string updateUserId, string updateUserName,  out List<string> usersChanged)
        {
            var device = this._deviceProxy.Get(deviceId);
            
            usersChanged = new List<string>();
            //we are keeping the list of all users that has direct permissions to the device, getting it prior the update here
            var usersOldIds = device.SubUserdId?.Keys.ToArray() ?? new string[0];

            // Read before the reassignment, because afterwards ID_User holds the new owner; a null
            // owner gives false.
            var isRendavioSignal = device.ID_User?.ToString() == rendavioUserId;

            this._deviceProxy.AssignToUser(userId, deviceId, updateUserId, updateUserName);

            // Reassigning the device to the signal user itself skips this cleanup, and
            // usersChanged stays empty.
            if (isRendavioSignal && userId != rendavioUserId)
            {
                this._deviceProxy.RemoveSubUser(deviceId, rendavioUserId);
                CreateRendavioSignalPrivilege(userId, device);
                
                // Reloaded so the check below sees the sub-users left after the assignment and
                // removal; a null map is replaced with an empty one so ContainsKey does not throw.
                device = this._deviceProxy.Get(deviceId);
                device.SubUserdId ??= new Dictionary<string, string>();

                var allSubUsers = this._userProxy.GetAllSubUsers(rendavioUserId).ToList();
                
                foreach (var item in allSubUsers)
                {
                    var itemId = item.ID_String;
                    // Re-adds only users who are missing now, are enabled for all devices, and
                    // were direct sub-users before the change; each re-added id is reported
                    // through usersChanged.
                    if (!device.SubUserdId.ContainsKey(itemId) && item.IsAllDevicesEnabled && usersOldIds.Contains(itemId))
                    {
                        this._deviceProxy.AddSubUser(deviceId, itemId);
                        usersChanged.Add(itemId);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless the device's IsRendavioCompany flag is set; otherwise it adds the
        /// signal user to the device's replication under ownerId.
        /// </summary>
        public void CreateRendavioSignalPrivilege(string ownerId, _torveRen.Common.Domain.Device device)
        {
            if(!device.IsRendavioCompany)
                return;

            this._deviceReplicationProxy.Add(device.ID_String, ownerId, rendavioUserId, false);
        }

        /// <summary>
        /// Counterpart of CreateRendavioSignalPrivilege: removes the signal user from the device's
        /// replication, again only when IsRendavioCompany is set.
        /// </summary>
        public void DropRendavioSignalPrivilege(_torveRen.Common.Domain.Device device)
        {
            if(!device.IsRendavioCompany)
                return;
            this._deviceReplicationProxy.DeleteUser(device.ID_String, rendavioUserId, false);
        }
    }
}
