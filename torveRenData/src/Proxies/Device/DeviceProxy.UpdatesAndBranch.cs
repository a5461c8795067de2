/*
 * Writes changes to stored device documents and then keeps the device cache in step with them.
 * Each method builds MongoDB update definitions, combines them when there are several, and applies
 * them through MongoUpdate with a filter on the device ID. Most methods then re-read the device
 * with Get and pass that copy to DeviceCache.Update. Both full Update overloads also call
 * RemoveAllDeviceGroups, and the bulk UpdateBranch removes the devices from the cache instead of
 * reloading them. Every cache call runs inside Task.Run(...).Wait(), so the caller blocks until
 * the cache work finishes.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device;

/// <summary>
/// Database proxy class for Device
/// </summary>
public partial class DeviceProxy : MongoBaseNew<_torveRen.Common.Domain.Device>, IDevice
{
    /// <summary>
    /// Replaces the device's editable fields in one combined write and returns the device as it is
    /// read back after the cache refresh. deviceId goes through ObjectId.Parse, so a malformed id
    /// throws before anything is written.
    /// </summary>
    public _torveRen.Common.Domain.Device Update(string deviceId, string name, string branchId,
        List<_torveRen.Common.Domain.DeviceDriver> drivers, string description, string color, int year,
        int fuelCapacity, double expectedFuelConsumption, EnumFuelType fuelType, List<string> convoyLubricants,
        Dictionary<string, string> subUsers, string renavam, bool antiTheftByDriver, bool driverAppMode, string plate,
        string chassi, string costCenter, string numberSensor, List<string> implementsId, bool isCarsharing,
        bool isCarRental, DateTime? startRentalContract, DateTime? endRentalContract, double? valueRentalContract,
        double? maximumKmRentalContract, double? additionalKmCostCarRental, string providerIdRental,
        string providerNameRental, List<string> attachments, string updateUserID, string updateUserName, string managementId,
        string managementName, string uf, int? weightMax, int? valueFuelPricePerLiter, int? valueMaintenanceCostPerKM, int? valueUnloadingCost, int? valueAnnualIPVACost, int? valueAnnualInsuranceCost, int? valueAnnualTrackingCost, int? seatCapacity = null)
    {
        // Every field in this list is overwritten on each call, so a null argument stores null. An
        // empty or null branchId or managementId is stored as ObjectId.Empty instead of being
        // parsed.
        var updates = new List<UpdateDefinition<_torveRen.Common.Domain.Device>>()
        {
            mongoUpdate.Set(x => x.Name, name),
            mongoUpdate.Set(x => x.Drivers, drivers),
            mongoUpdate.Set(x => x.Description, description),
            mongoUpdate.Set(x => x.Renavam, renavam),
            mongoUpdate.Set(x => x.SubUserdId, subUsers),
            mongoUpdate.Set(x => x.AntiTheftByDriver, antiTheftByDriver),
            mongoUpdate.Set(x => x.DriverAppEnabled, driverAppMode),
            mongoUpdate.Set(x => x.ID_Branch,
                !String.IsNullOrEmpty(branchId) ? ObjectId.Parse(branchId) : ObjectId.Empty),
            mongoUpdate.Set(x => x.ImplementsId, implementsId),
            mongoUpdate.Set(x => x.Color, color),
            mongoUpdate.Set(x => x.YearModel, year),
            mongoUpdate.Set(x => x.ExpectedFuelConsumption, expectedFuelConsumption),
            mongoUpdate.Set(x => x.FuelCapacity, fuelCapacity),
            mongoUpdate.Set(x => x.FuelType, (int)fuelType),
            mongoUpdate.Set(x => x.ConvoyLubricants, convoyLubricants),
            mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
            mongoUpdate.Set(x => x.CostCenter, costCenter),
            mongoUpdate.Set(x => x.SerialNumberSensor, numberSensor),
            mongoUpdate.Set(x => x.IsCarRental, isCarRental),
            mongoUpdate.Set(x => x.IsCarsharing, isCarsharing),
            mongoUpdate.Set(x => x.Attachments, attachments),
            mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
            mongoUpdate.Set(x => x.UpdateUserName, updateUserName),
            mongoUpdate.Set(x => x.ManagementId, !String.IsNullOrEmpty(managementId) ? ObjectId.Parse(managementId) : ObjectId.Empty),
            mongoUpdate.Set(x => x.ManagementName, managementName),
            mongoUpdate.Set(x => x.WeightMax, weightMax),
            mongoUpdate.Set(x => x.ValueFuelPricePerLiter, valueFuelPricePerLiter),
            mongoUpdate.Set(x => x.ValueMaintenanceCostPerKM, valueMaintenanceCostPerKM),
            mongoUpdate.Set(x => x.ValueUnloadingCost, valueUnloadingCost),
            mongoUpdate.Set(x => x.ValueAnnualIPVACost, valueAnnualIPVACost),
            mongoUpdate.Set(x => x.ValueAnnualInsuranceCost, valueAnnualInsuranceCost),
            mongoUpdate.Set(x => x.ValueAnnualTrackingCost, valueAnnualTrackingCost)
        };
        
        // Unlike weightMax and the cost values, a null seatCapacity leaves the stored value
        // unchanged.
        if (seatCapacity != null)
        {
            updates.Add(mongoUpdate.Set(x => x.SeatCapacity, seatCapacity));
        }

        if (!String.IsNullOrEmpty(plate))
        {
            // An empty or null plate leaves the stored plate unchanged. Otherwise the value is
            // uppercased and passed through OnlyNumbersAnLetters before it is stored.
            updates.Add(mongoUpdate.Set(x => x.Plate, _torveRen.Common.Text.Text.OnlyNumbersAnLetters(plate.ToUpper())));
        }

        if (!String.IsNullOrEmpty(chassi))
        {
            // Chassi follows the same rule as plate: it is only written when non-empty, and it is
            // stored without changes.
            updates.Add(mongoUpdate.Set(x => x.Chassi, chassi));
        }
        
        if (!String.IsNullOrEmpty(uf))
        {
            // UF is uppercased when given; for example "sp" is stored as "SP".
            updates.Add(mongoUpdate.Set(x => x.UF, uf.ToUpper()));
        }
        
        // CO2Emission is derived from the consumption figure. For example, 12.5 with a diesel fuel
        // type stores {FuelType = diesel, KilometersPerLiter = 12.5}, while 0 or a negative value
        // clears the field to null.
        if (expectedFuelConsumption > 0)
            updates.Add(mongoUpdate.Set(x => x.CO2Emission, new CO2Emission() {FuelType = fuelType, KilometersPerLiter = expectedFuelConsumption}));
        else
            updates.Add(mongoUpdate.Set(x => x.CO2Emission, null));
        
        // When isCarRental is true, startRentalContract, endRentalContract,
        // additionalKmCostCarRental, maximumKmRentalContract and valueRentalContract must all be
        // non-null, because .Value on a null Nullable throws InvalidOperationException. When it is
        // false, any stored rental data is cleared.
        if (isCarRental)
            updates.Add(mongoUpdate.Set(x => x.CarRental,
                new _torveRen.Common.Domain.Device.CarRentalData()
                {
                    Start = _torveRen.Common.Utilities.DateTimeUtil
                        .ToUtc(startRentalContract.Value),
                    End = _torveRen.Common.Utilities.DateTimeUtil
                        .ToUtc(endRentalContract.Value),
                    AdditionalKmCost = additionalKmCostCarRental.Value,
                    MaximumKm = maximumKmRentalContract.Value,
                    Value = valueRentalContract.Value,
                    ProviderId = providerIdRental,
                    ProviderName = providerNameRental
                }));
        else
            updates.Add(mongoUpdate.Set(x => x.CarRental, null));

        // All of the definitions above are combined into a single update on the one document whose
        // ID matches.
        MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
            mongoUpdate.Combine(updates));

        // The device is re-read after the write so that the cache receives the stored document,
        // including fields this method did not touch.
        var result = this.Get(deviceId);
        Task.Run(async () => { await DeviceCache.Update(result); }).Wait();
        // Cached device groups are dropped after the device entry is refreshed, so that groups are
        // rebuilt with the new device data.
        Task.Run(async () => { await DeviceCache.RemoveAllDeviceGroups(); }).Wait();

        return result;
    }

    /// <summary>
    /// Narrower overload that sets vehicle and implement data. vehicleInfo is parsed with
    /// ObjectId.Parse without an empty check, so it must be a valid id. The nullable implement
    /// measurements are written even when they are null.
    /// </summary>
    public _torveRen.Common.Domain.Device Update(string deviceId, string name, string vehicleInfo, string description, string color,
        int year, int fuelCapacity, EnumFuelType fuelType, string renavam, string plate, string chassi, double? implementLength, double? numberOfLines,
        double? numberOfSprayNozzles, double? lineSpacing,
        string updateUserID, string updateUserName)
    {
        var updates = new List<UpdateDefinition<_torveRen.Common.Domain.Device>>()
        {
            mongoUpdate.Set(x => x.Name, name),
            mongoUpdate.Set(x => x.VehicleInfoId, ObjectId.Parse(vehicleInfo)),
            mongoUpdate.Set(x => x.Description, description),
            mongoUpdate.Set(x => x.Renavam, renavam),
            mongoUpdate.Set(x => x.Color, color),
            mongoUpdate.Set(x => x.YearModel, year),
            mongoUpdate.Set(x => x.FuelCapacity, fuelCapacity),
            mongoUpdate.Set(x => x.FuelType, (int)fuelType),
            mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
            mongoUpdate.Set(x => x.ImplementLength, implementLength),
            mongoUpdate.Set(x => x.NumberOfLines, numberOfLines),
            mongoUpdate.Set(x => x.NumberOfSprayNozzles, numberOfSprayNozzles),
            mongoUpdate.Set(x => x.LineSpacing, lineSpacing),
            mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
            mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
        };

        // As in the larger overload, plate and chassi are only written when they are non-empty.
        if (!String.IsNullOrEmpty(plate))
        {
            updates.Add(mongoUpdate.Set(x => x.Plate, _torveRen.Common.Text.Text.OnlyNumbersAnLetters(plate.ToUpper())));
        }

        if (!String.IsNullOrEmpty(chassi))
        {
            updates.Add(mongoUpdate.Set(x => x.Chassi, chassi));
        }

        MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
            mongoUpdate.Combine(updates));

        // Refreshes the cache and clears device groups in the same order as the larger overload.
        var result = this.Get(deviceId);
        Task.Run(async () => { await DeviceCache.Update(result); }).Wait();
        Task.Run(async () => { await DeviceCache.RemoveAllDeviceGroups(); }).Wait();

        return result;
    }

    /// <summary>
    /// Stores the status as its integer value and updates LastUpdatedTime, then refreshes only this
    /// device's cache entry. Device groups are left alone.
    /// </summary>
    public void Update(string deviceId, EnumDeviceStatus status)
    {
        MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
            mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.Status, status.ToInt())));

        Task.Run(async () => { await DeviceCache.Update(this.Get(deviceId)); }).Wait();
    }

    /// <summary>
    /// Replaces the whole driver list with the given list and records who made the change.
    /// </summary>
    public void UpdateDeviceDrivers(string deviceId, List<_torveRen.Common.Domain.DeviceDriver> drivers, string updateUserID, string updateUserName)
    {
        MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
            mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.Drivers, drivers),
                    mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName)));
        
        Task.Run(async () => { await DeviceCache.Update(this.Get(deviceId)); }).Wait();
    }

    /// <summary>
    /// Unlike most setters in this class, this one writes a single field and leaves LastUpdatedTime
    /// unchanged. A null value clears the stored number.
    /// </summary>
    public void UpdateNumberOfLines(string deviceId, double? numberOfLines)
    {
        MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
            mongoUpdate.Set(x => x.NumberOfLines, numberOfLines));
        
        Task.Run(async () => { await DeviceCache.Update(this.Get(deviceId)); }).Wait();
    }

    /// <summary>
    /// Also leaves LastUpdatedTime unchanged. A null lastSendReset clears the stored time.
    /// </summary>
    public void UpdateLastSendReset(string deviceId, DateTime? lastSendReset)
    {
        MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
            mongoUpdate.Set(x => x.LastSendReset, lastSendReset));

        Task.Run(async () => { await DeviceCache.Update(this.Get(deviceId)); }).Wait();
    }

    /// <summary>
    /// Always records the no-signal alert time. The stored GPS readings are only touched when that
    /// time is non-null and the company flag is set.
    /// </summary>
    public void UpdateLastSendAlertWhithoutSignal(string deviceId, DateTime? lastSendAlertWhithoutSignal, bool deviceIsRendavioCompany)
    {
        MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
            mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.LastSendAlertWhithoutSignal, lastSendAlertWhithoutSignal)));

        
        //Check if the device is from the client Rendavio to remove all speed and fuel level readings
        // that were collected because the device lost signal from satellite
        if (lastSendAlertWhithoutSignal != null & deviceIsRendavioCompany)
        {
            // Removal is attempted only when a last location record exists for the device.
            var lastLocation = deviceGpsSingleProxy.Get(deviceId);
            
            if (lastLocation != null)
            {
                // Any exception from the removal is discarded, so the alert time stays written and
                // the cache refresh below still runs.
                try
                {
                    deviceGpsSingleProxy.UpdateRemovingValuesWhenLostSignal(deviceId);
                }
                catch (Exception e)
                {
                    //ignored
                }
            }
        }
        

        Task.Run(async () => { await DeviceCache.Update(this.Get(deviceId)); }).Wait();
    }

    /// <summary>
    /// Applies one branch to many devices in a single write. Each id is parsed first, so one
    /// malformed id throws before anything is written. An empty list matches no documents.
    /// </summary>
    public void UpdateBranch(List<string> devicesId, string branchId, string updateUserID, string updateUserName)
    {
        MongoUpdate(mongoFilter.In(x => x.ID, devicesId.Select(ObjectId.Parse)),
            mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.ID_Branch,
                        !String.IsNullOrEmpty(branchId) ? ObjectId.Parse(branchId) : ObjectId.Empty),
                    mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName)));

        // The affected devices are removed from the cache rather than re-read one by one, so later
        // reads load them again.
        Task.Run(async () => { await DeviceCache.RemoveMultipleDevices(devicesId); }).Wait();
    }

    /// <summary>
    /// Unlike the list overload, branchId is parsed directly with no ObjectId.Empty fallback, so a
    /// null or empty branchId throws.
    /// </summary>
    public void UpdateBranch(string deviceId, string branchId, string updateUserID, string updateUserName)
    {
        MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
            mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.ID_Branch, ObjectId.Parse(branchId)),
                    mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName)));

        Task.Run(async () => { await DeviceCache.Update(this.Get(deviceId)); }).Wait();
    }

    /// <summary>
    /// The limit is stored in minutes as given, with no range check; 0 or negative values are
    /// stored too.
    /// </summary>
    public void UpdateMaxTimeUninterruptedDriving(string deviceId, int timeInMinutes)
    {
        MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
            mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.MaxTimeInUninterruptedDriving, timeInMinutes)));

        Task.Run(async () => { await DeviceCache.Update(this.Get(deviceId)); }).Wait();
    }
}
