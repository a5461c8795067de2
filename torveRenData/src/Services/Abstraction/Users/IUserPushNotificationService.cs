/*
 * Declares lookups that take a list of device ids and return a dictionary keyed by User, each user
 * mapped to a list of devices.
 */
using _torveRen.Common.Domain;
using System.Collections.Generic;

namespace _torveRen.Data.Services.Abstraction.Users
{
    public interface IUserPushNotificationService
    {
        IDictionary<User, List<Device>> GetUsersWithDevicesVisibility(List<string> devicesIds);
        IDictionary<User, List<Device>> ForcesAllDevicesVisibilityForAnUser(string userId, List<string> devicesIds);
    }
}
