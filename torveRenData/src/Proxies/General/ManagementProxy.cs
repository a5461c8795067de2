/*
 * Keeps management groups, which are named lists of device ids and driver ids owned by a user.
 * Each group's id and name are copied onto its devices and drivers through DeviceProxy and
 * DriverProxy. Each write updates the group document first, then clears the listed members'
 * current assignment and sets the new one, in that order. The removal methods pull the given ids
 * out of every group that lists them.
 */
namespace _torveRen.Data.Proxies.General;

using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;

using MongoDB.Bson;
using MongoDB.Driver;

public class ManagementProxy : MongoBaseNew<Management>, IManagement
{
    /// <summary>
    /// Devices and Drivers must not be null here, because their Count is read directly. Delete, by
    /// contrast, tolerates a null Devices list.
    /// </summary>
    public void Insert(Management managementEntity)
    {
        MongoInsert(managementEntity);

        if (managementEntity.Devices.Count > 0)
        {
            new Proxies.Device.DeviceProxy().UnsetManagement(managementEntity.Devices);
            new Proxies.Device.DeviceProxy().UpdateManagement(managementEntity.Devices, managementEntity.Id.ToString(), managementEntity.Name);
        }

        if (managementEntity.Drivers.Count > 0)
        {
            new Proxies.Device.DriverProxy().UnsetManagement(managementEntity.Drivers);
            new Proxies.Device.DriverProxy().UpdateManagement(managementEntity.Drivers, managementEntity.Id.ToString(), managementEntity.Name);
        }
    }

    public void Update(string id, string name, List<string> devices)
    {
        // Replaces the whole Devices list. Only devices in the new list are unset and reassigned,
        // so devices dropped from the group keep their old management on the device side.
        MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)), mongoUpdate.Combine(mongoUpdate.Set(x => x.Name, name), mongoUpdate.Set(x => x.Devices, devices)));

        new Proxies.Device.DeviceProxy().UnsetManagement(devices);
        new Proxies.Device.DeviceProxy().UpdateManagement(devices, id, name);
    }

    public void UpdateDrivers(string id, string name, List<string> drivers)
    {
        // Works like Update, but for drivers.
        MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)), mongoUpdate.Combine(mongoUpdate.Set(x => x.Name, name), mongoUpdate.Set(x => x.Drivers, drivers)));

        new Proxies.Device.DriverProxy().UnsetManagement(drivers);
        new Proxies.Device.DriverProxy().UpdateManagement(drivers, id, name);
    }

    public void DeleteFromAnyManagement(List<string> deviceIds)
    {
        // ToList fixes the set of matching groups before any pulls run. Every id is pulled from
        // every matching group, and a pull of an absent id changes nothing. For example, ids [a,
        // b] matching two groups produce four updates.
        foreach (var management in MongoList(mongoFilter.In("Devices", deviceIds)).ToList())
        {
            foreach (var deviceId in deviceIds)
            {
                PullDevice(management.Id.ToString(), deviceId);
            }
        }
    }

    public void PullDevice(string id, string deviceId)
    {
        MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)), mongoUpdate.Pull(x => x.Devices, deviceId));
    }

    public void DeleteDriversFromAnyManagement(List<string> driverIds)
    {
        foreach (var management in MongoList(mongoFilter.In("Drivers", driverIds)).ToList())
        {
            foreach (var driverId in driverIds)
            {
                PullDriver(management.Id.ToString(), driverId);
            }
        }
    }

    public void PullDriver(string id, string driverId)
    {
        MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)), mongoUpdate.Pull(x => x.Drivers, driverId));
    }

    public void Delete(string id)
    {
        // The group is read before deletion so its device list is still available to unset
        // afterwards. Only devices are unset here, not drivers.
        var model = Get(id);
        var devices = model.Devices ?? [];

        MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        new Proxies.Device.DeviceProxy().UnsetManagement(devices);
    }

    public Management Get(string id)
    {
        return MongoSingle(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
    }

    public List<Management> GetAll(string userId)
    {
        // The userId string must parse as an ObjectId, because the owner is stored and matched as
        // an ObjectId here.
        return MongoList(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));
    }
}
