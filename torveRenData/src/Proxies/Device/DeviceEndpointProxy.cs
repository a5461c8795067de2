/*
 * Records the last known IP address and port of each device, keyed by a numeric serial number.
 */
using System;
using System.Collections.Generic;
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device;

public class DeviceEndpointProxy : MongoBaseNew<DeviceEndpoint>, IDeviceEndpoint
{
    public DeviceEndpoint GetEndpointBySerialNumber(long serialNumber)
    {
        var queries = new List<FilterDefinition<DeviceEndpoint>>();
        
        queries.Add(mongoFilter.Eq(x=>x.SerialNumber,serialNumber));
        
        // With a single condition the And matches the same records as a plain equality on
        // SerialNumber.
        return MongoFirstOrDefault(mongoFilter.And(queries));
    }

    public void UpdateEndpoint(long serialNumber, DateTime lastUpdate, string ip, int port)
    {
        // With IsUpsert, an unknown serial number gets a new record, which MongoDB seeds with the
        // serial from the equality filter.
        MongoUpdate(mongoFilter.Eq(x => x.SerialNumber, serialNumber),
        mongoUpdate.Combine(
            mongoUpdate.Set(m => m.LastUpdate, lastUpdate),
            mongoUpdate.Set(m => m.Ip, ip),
            mongoUpdate.Set(m => m.Port, port)), new UpdateOptions() { IsUpsert = true });
    }
}
