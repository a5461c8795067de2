/*
 * Declares device management calls; assigning a device to a user also hands back, through an out
 * list, the ids of the users changed.
 */
using System.Collections.Generic;
using _torveRen.Common.Domain;

namespace _torveRen.Data.Services
{
    public interface IDeviceManagerService
    {
        bool SupportAutoReplication(string companyId);
        void AssignToUserAndSetAutoReplication(string userId, string deviceId, string updateUserId, string updateUserName, out List<string> usersChanged);

        void CreateRendavioSignalPrivilege(string ownerId, Device device);
    }
}
