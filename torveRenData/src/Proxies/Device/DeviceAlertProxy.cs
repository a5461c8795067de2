/*
 * Stores and queries device alert documents in MongoDB; each alert belongs to a user, lists device
 * ids, recipients, periods and event types, and carries an Enabled flag. Writes go through the
 * base class's insert, update and delete helpers. Reads filter on device ids, event types, owner
 * and Enabled, then sort by CreationTime in memory. CleanDevice reuses the GetAll queries to find
 * the alerts holding a device, removes that id from each, and writes the shortened list back.
 */
namespace _torveRen.Data.Proxies.Device;

using System.Collections.Generic;
using System.Linq;
using Common.Domain;
using Common.Enumerator;
using Common.Utilities;
using Framework.Criteria;
using Framework.Context;
using Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;

public class DeviceAlertProxy : MongoBaseNew<DeviceAlert>, IDeviceAlert
{
    public DeviceAlertProxy() : base(true, true, true, true, false)
    {
    }
    /// <summary>
    /// An empty change filter means the cursor reports every change to the collection.
    /// </summary>
    public IAsyncCursor<ChangeStreamDocument<DeviceAlert>> Watch(ChangeStreamOptions options = null)
    {
        return MongoWatch(mongoChangeFilterFilter.Empty, options);
    }
    /// <summary>
    /// New alerts always start enabled and stamped with the current UTC time. A malformed userId
    /// throws in ObjectId.Parse before anything is inserted.
    /// </summary>
    public void Add(string userId,
    string name,
    string description,
    List<string> devices,
    List<Recipient> recipients,
    List<Period> periods,
    List<EnumEventLogType> events)
    {
        // Both checks run before the document is built, so a failing name or description stops the
        // write.
        Asserter.Check(name, 1, 100);
        Asserter.CheckIfNotNullOrEmpty(description, 1, 1000);

        DeviceAlert Item = new DeviceAlert { //NOSONAR
            UserId = ObjectId.Parse(userId),
            Name = name,
            Description = description,
            Devices = devices,
            Recipients = recipients,
            Periods = periods,
            Enabled = true,
            CreationTime = DateTimeUtil.UtcNow,
            Events = events
        };

        MongoInsert(Item);
    }
    public void Update(
        string alertId,
        string name,
        string description,
        List<string> devices,
        List<Recipient> recipients,
        List<Period> periods,
        List<EnumEventLogType> events)
    {
        Asserter.Check(name, 1, 100);
        Asserter.CheckIfNotNullOrEmpty(description, 1, 1000);

        // Each list is replaced whole rather than merged. UserId, Enabled and CreationTime keep
        // their stored values.
        MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(alertId)),
            mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.Name, name),
                    mongoUpdate.Set(x => x.Description, description),
                    mongoUpdate.Set(x => x.Devices, devices),
                    mongoUpdate.Set(x => x.Recipients, recipients),
                    mongoUpdate.Set(x => x.Periods, periods),
                    mongoUpdate.Set(x => x.Events, events)
                        )
        );
    }
    public void Delete(string alertId)
    {
        MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(alertId)));
    }
    /// <summary>
    /// GetAll returns only enabled alerts, so a disabled alert keeps the device id. List.Remove
    /// drops only the first matching entry.
    /// </summary>
    public void CleanDevice(string deviceId)
    {
        List<DeviceAlert> alerts = GetAll(deviceId);

        foreach (DeviceAlert c in alerts)
        {
            c.Devices.Remove(deviceId);

            MongoUpdate(mongoFilter.Eq(x => x.Id, c.Id),
               mongoUpdate.Set(x => x.Devices, c.Devices)
            );
        }
    }
    public void CleanDevice(string deviceId, string userId)
    {
        List<DeviceAlert> alerts = GetAll(deviceId, userId);

        foreach (DeviceAlert c in alerts)
        {
            c.Devices.Remove(deviceId);

            MongoUpdate(mongoFilter.Eq(x => x.Id, c.Id),
               mongoUpdate.Set(x => x.Devices, c.Devices)
            );
        }
    }
    public DeviceAlert Get(string alertId)
    {
        return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(alertId)));
    }
    public List<DeviceAlert> GetAllByUser(string userId)
    {
        return MongoList(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)))
            .OrderBy(x => x.CreationTime)
            .ToList();
    }

    public List<DeviceAlert> GetAll(string deviceId)
    {
        return GetAll(new string[] { deviceId });
    }

    /// <summary>
    /// In on the Devices array matches an alert holding any of the given ids; for example, devices
    /// ["a","b"] is found by ["b","c"].
    /// </summary>
    public List<DeviceAlert> GetAll(string[] devicesId)
    {
        return MongoList(mongoFilter.And(
                  mongoFilter.Exists(x => x.Devices, true),
                    mongoFilter.In("Devices", devicesId),
                    mongoFilter.Eq(x => x.Enabled, true))
        )
            .OrderBy(x => x.CreationTime)
            .ToList();
    }

    /// <summary>
    /// An alert must share at least one device and at least one event type with the arguments.
    /// </summary>
    public List<DeviceAlert> GetAllWithSelectedEvents(string[] devicesId, EnumEventLogType[] queryEvents)
    {
        return MongoList(mongoFilter.And(
                  mongoFilter.Exists(x => x.Devices, true),
                    mongoFilter.In("Devices", devicesId),
                    mongoFilter.Exists(x => x.Events, true),
                    mongoFilter.In("Events", queryEvents),
                    mongoFilter.Eq(x => x.Enabled, true))
        )
            .OrderBy(x => x.CreationTime)
            .ToList();
    }

    public List<DeviceAlert> GetAllWithSelectedEvents(EnumEventLogType[] queryEvents)
    {
        return MongoList(mongoFilter.And(
                  mongoFilter.Exists(x => x.Events, true),
                    mongoFilter.In("Events", queryEvents),
                    mongoFilter.Eq(x => x.Enabled, true))
        )
            .OrderBy(x => x.CreationTime)
            .ToList();
    }

    /// <summary>
    /// Unlike the array overload, this has no Exists check. An alert must belong to the user,
    /// contain the device and be enabled.
    /// </summary>
    public List<DeviceAlert> GetAll(string deviceId, string userId)
    {
        return MongoList(mongoFilter.And(
                mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
                    mongoFilter.In("Devices", new string[] { deviceId }),
                    mongoFilter.Eq(x => x.Enabled, true))
        )
            .OrderBy(x => x.CreationTime)
            .ToList();
    }
    internal void CreateIndexes()
    {
    }
}
