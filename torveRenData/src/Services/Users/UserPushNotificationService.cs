/*
 * Works out which users should get push notifications about a set of devices and returns each user
 * with the devices they can see. Visibility is gathered per device and then inverted into a
 * user-to-devices map. That map is limited to the users the user store returns from its FCM token
 * lookup.
 */
using _torveRen.Data.Interfaces.User;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Data.Services.Abstraction.Users;
using _torveRen.Common.Extension;
using _torveRen.Common.Domain;
using MongoDB.Bson;
using _torveRen.Common.Enumerator;

namespace _torveRen.Data.Services.Users;

public class UserPushNotificationService : IUserPushNotificationService
{
    private readonly IUser _userProxy;
    private readonly IDevice _deviceProxy;
    private readonly IDeviceReplication _deviceReplicationProxy;

    public UserPushNotificationService(IUser userProxy, IDevice deviceProxy, IDeviceReplication deviceReplicationProxy)
    {
        _userProxy = userProxy;
        _deviceProxy = deviceProxy;
        _deviceReplicationProxy = deviceReplicationProxy;
    }

    public IDictionary<User, List<Device>> GetUsersWithDevicesVisibility(List<string> devicesIds)
    {
        var devices = _deviceProxy.Get(devicesIds);
        var masters = _userProxy.GetMastersWithPrivilege(EnumPrivilege.AI_MAP_VIEW);

        var mappers = new Dictionary<Device, HashSet<ObjectId>>();
        devices.ForEach(device =>
        {
            // A device's audience is its owner, masters of the same company holding the AI map
            // view privilege, its sub-users and the users it was replicated to. A missing owner or
            // an unparsable sub-user key becomes ObjectId.Empty, which is removed afterwards.
            var usersIds = new HashSet<ObjectId>{ device.ID_User ?? ObjectId.Empty };
            masters
            .Where(m => m.CompanyId == device.CompanyId)
            .ForEach(m => {
                usersIds.Add(m.ID);
            });
            device.SubUserdId?.Keys.ForEach(s => {
                usersIds.Add(ObjectId.TryParse(s, out var sid) ? sid : ObjectId.Empty);
            });
            // A device that nobody shared has no replication record and adds no users.
            _deviceReplicationProxy.GetByDevice(device.ID_String)?.Users.ForEach(dur => {
                usersIds.Add(dur.ID_User); 
            });
            usersIds.Remove(ObjectId.Empty);
            mappers.Add(device, usersIds);
        });

        var usersIdsTotal = mappers.Values
            .SelectMany(ids => ids)
            .Distinct()
            .ToList();
        // Only users returned by this lookup appear in the result, so any ID it does not return is
        // dropped.
        var users = _userProxy.GetAllByIdWithFcmToken(usersIdsTotal);

        var result = new Dictionary<User, List<Device>>();

        users.ForEach(user =>
        {
            // For example, if device A lists u1 and m1 and device B lists u1, the result is u1 →
            // [A, B] and m1 → [A].
            var devices = mappers
            .Where(kv => kv.Value.Contains(user.ID))
            .Select(kv => kv.Key)
            .ToList();
            if(devices.Count == 0) return;
            result.Add(user, devices);
        });

        return result;
    }

    public IDictionary<User, List<Device>> ForcesAllDevicesVisibilityForAnUser(string userId, List<string> devicesIds)
    {
        // Maps the given user to every requested device without checking visibility.
        var user = _userProxy.Get(userId);
        var dev = _deviceProxy.Get(devicesIds).ToList();
        return new Dictionary<User, List<Device>>
        {
            {user, dev}
        };
    }
}
