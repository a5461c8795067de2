/*
 * Each method changes one device document, matched by parsing deviceId as a MongoDB ObjectId,
 * through a single combined MongoUpdate call. It then reads the document back with Get and passes
 * it to DeviceCache.Update, so cached reads see the values just written. The database write always
 * runs before the read-back, so the cache never receives the old state. Every method except
 * UpdateShortId also stamps LastUpdatedTime with the current UTC time. Methods taking doReset
 * store its negation in an up-to-date flag, so a reset marks that part of the configuration as
 * stale.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;

namespace _torveRen.Data.Proxies.Device;

public partial class DeviceProxy : MongoBaseNew<Common.Domain.Device>, IDevice
{
    public void UpdateImsi(string deviceId, string imsi)
    {
        // ObjectId.Parse throws on a string that is not a valid ObjectId, and that happens before
        // any write or cache refresh, so nothing changes.
        MongoUpdate(
            mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId)),
            mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.IMSI, imsi)
            )
        );
        
        // Wait blocks the caller until the reload and cache update finish. Running the call on a
        // pool thread means the await does not resume on the caller's synchronization context. A
        // failure in Get or in the cache update reaches the caller wrapped in an
        // AggregateException, after the database write has already been applied.
        Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
    }
    
    public void UpdateProductId(string deviceId, int productId)
    {
        // The other fields of the document, including Manufacturer, keep their stored values.
        MongoUpdate(
            mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId)),
            mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.ID_Product, productId)
            )
        );
        
        Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
    }
    
    public void UpdateProductIdAndManufacturer(string deviceId, int productId, int manufacturer)
    {
        // Setting product and manufacturer in one combined update means both change in the same
        // write, so the document never holds a new product with an old manufacturer.
        MongoUpdate(
            mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId)),
            mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.ID_Product, productId),
                mongoUpdate.Set(x => x.Manufacturer, manufacturer)
            )
        );
        
        Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
    }
    
    public void UpdateShortId(string deviceId)
    {
        // The new value comes from a separate read: if GetLastShortId returns 41, this device gets
        // 42. The read happens before the update is sent, and LastUpdatedTime is left unchanged
        // here.
        MongoUpdate(
            mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId)),
            mongoUpdate.Combine(
                mongoUpdate.Set(x => x.ShortId, GetLastShortId() + 1)
            )
        );
        
        Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
    }

    public void UpdateTabletVersion(string deviceId, double version)
    {
        // The version is stored as the double it arrives as. For example, 2.1 is written exactly
        // as passed.
        MongoUpdate(
            mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId)),
            mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.TabletAppVersion, version)
            )
        );
        
        Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
    }
    
    public void UpdateFirmwareAppProgress(string deviceId, double percentage)
    {
        // The percentage is written as given, with no clamping to 0–100. A second call replaces
        // the earlier progress instead of adding to it.
        MongoUpdate(
            mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId)),
            mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.AppUpdateProgress, percentage)
            )
        );
        
        Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
    }
    
    public void UpdateFirmwareModemProgress(string deviceId, double percentage)
    {
        MongoUpdate(
            mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId)),
            mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.ModemUpdateProgress, percentage)
            )
        );
        
        Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
    }

    public void UpdateCprAccount(string deviceId, string cprId1, string cprId2, int account)
    {
        // The arguments cprId1 and cprId2 land in the CprIP1 and CprIP2 fields. Account is written
        // in the same update.
        MongoUpdate(
            mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId)),
            mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.CprIP1, cprId1),
                mongoUpdate.Set(x => x.CprIP2, cprId2),
                mongoUpdate.Set(x => x.Account, account)
            )
        );
        
        Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
    }
    
    public void UpdateCpr(string deviceId, bool doReset, string cprIp1 = "", string cprIp2 = "")
    {
        // A reset clears both the configuration and CPR up-to-date flags and stores the given
        // addresses. Because they default to empty strings, a reset without addresses blanks both
        // IP fields. Without a reset, only LastCprTime and IsCprUpToDate change, and the stored
        // addresses stay as they were.
        if (doReset)
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.IsConfigurationUpToDate, false),
                    mongoUpdate.Set(x => x.IsCprUpToDate, false),
                    mongoUpdate.Set(x => x.CprIP1, cprIp1),
                    mongoUpdate.Set(x => x.CprIP2, cprIp2)
                )
            );
        else
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.LastCprTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.IsCprUpToDate, true)
                )
            );

        Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
    }

    public void UpdateAlterGenericTable(string deviceId, bool doReset)
    {
        // With doReset true the flag becomes false, and with doReset false it becomes true.
        // LastAlterGenericTableTime is stamped in both cases.
        MongoUpdate(
            mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId)),
            mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.IsAlterGenericTableUpToDate, !doReset),
                mongoUpdate.Set(x => x.LastAlterGenericTableTime, DateTimeUtil.UtcNow)
            )
        );
        
        Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
    }
    
    public void UpdateTelemetryConfiguration(string deviceId, bool doReset)
    {
        // As with the generic table, doReset false marks the telemetry fields up to date, and the
        // configuration time is stamped either way.
        MongoUpdate(
            mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId)),
            mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.IsTelemetryFieldsUpToDate, !doReset),
                mongoUpdate.Set(x => x.LastTelemetryConfigurationTime, DateTimeUtil.UtcNow)
            )
        );
        
        Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
    }
    
    public void UpdateTelemetryParameters(string deviceId, bool doSendAutomatically)
    {
        // Only the automatic-send switch and LastUpdatedTime change. The telemetry up-to-date flag
        // and its timestamp are left untouched.
        MongoUpdate(
            mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId)),
            mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.IsTelemetrySentAutomatically, doSendAutomatically)
            )
        );
        
        Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
    }

    public void UpdateOutput1Type(string deviceId, bool direct)
    {
        // The flag direct is stored unchanged in BlockerNotProgressive, so true means not
        // progressive.
        MongoUpdate(
            mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId)),
            mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.BlockerNotProgressive, direct)
            )
        );
        
        Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
    }
    
    public void RemoveTracerValue(string deviceId)
    {
        // Set with null writes an explicit null into Tracer rather than removing the field from
        // the document.
        MongoUpdate(
            mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId)),
            mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.Tracer, null)
            )
        );
        
        Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
    }

    public void UpdateWakeup(string deviceId, bool doReset)
    {
        // doReset true marks the wakeup settings out of date. Either way, LastWakeupTime records
        // when this call ran.
        MongoUpdate(
            mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId)),
            mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.IsWakeupUpToDate, !doReset),
                mongoUpdate.Set(x => x.LastWakeupTime, DateTimeUtil.UtcNow)
            )
        );
        
        Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
    }
}
