/*
 * Stores per-device copies of DeviceCommandSerial entries in their own MongoDB collection, each
 * wrapping the full entry under the device id; records are added whole, removed by id string and
 * looked up by device.
 */
using System.Collections.Generic;
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device;

public class DeviceCommandSerialTempProxy : MongoBaseNew<DeviceCommandSerialTemp>, IDeviceCommandSerialTemp
{
    public void Add(string deviceId, DeviceCommandSerial deviceCommandSerial)
    {
        var commandSerialTemp = new DeviceCommandSerialTemp()
        {
            DeviceId = deviceId,
            DeviceCommandSerial = deviceCommandSerial
        };
        MongoInsert(commandSerialTemp);
    }

    public void Remove(string commandSerialId)
    {
        MongoDelete(mongoFilter.Eq(x => x.ID, ObjectId.Parse(commandSerialId)));
    }


    /// <summary>
    /// Reachable only through IDeviceCommandSerialTemp; returns up to limit records, oldest
    /// ObjectId first.
    /// </summary>
    List<DeviceCommandSerialTemp> IDeviceCommandSerialTemp.GetAll(int limit)
    {
        return MongoList(mongoFilter.Empty, mongoSort.Ascending(x => x.ID), limit: limit);
    }

    /// <summary>
    /// Matches on DeviceId only, with no sort, and yields one stored copy for that device.
    /// </summary>
    public DeviceCommandSerialTemp GetFirstTempCommandSerial(string deviceId)
    {
        return MongoFirstOrDefault(
            mongoFilter.Eq(x => x.DeviceId, deviceId));
    }
}
