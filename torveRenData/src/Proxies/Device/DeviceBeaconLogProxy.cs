/*
 * Inserts batches of device beacon log entries and reads back recent entries for one device.
 */
namespace _torveRen.Data.Proxies.Device;

using System.Collections.Generic;
using Common.Domain;
using Common.Utilities;
using Framework.Context;
using Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;

public class DeviceBeaconLogProxy : MongoBaseNew<DeviceBeaconLog>, IDeviceBeaconLog
{
    public DeviceBeaconLogProxy() : base(true, true, true, true, false)
    {
    }

    public void Add(List<DeviceBeaconLog> logs)
    {
        MongoInsert(logs);
    }
    /// <summary>
    /// Sorting by Start descending puts the newest entry first, and at most limit entries are
    /// returned (50 by default).
    /// </summary>
    public List<DeviceBeaconLog> GetAll(string deviceId, int limit = 50)
    {
        return
            MongoList(
                mongoFilter.Eq(x => x.DeviceId, deviceId),
                mongoSort.Descending(x => x.Start),
                limit: limit);
    }
}
