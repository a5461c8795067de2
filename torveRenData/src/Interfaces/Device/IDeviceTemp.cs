/*
 * Declares the device store contract for DeviceTemp records keyed by string ids. It covers lookups
 * by company, status, user and manufacturer, insert and delete, full and single-field updates, and
 * sub-user membership changes for either one device or a list of devices.
 */
using System.Collections.Generic;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Domain;
using MongoDB.Bson;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IDeviceTemp
    {
        DeviceTemp Get(string deviceId);
        List<DeviceTemp> GetAllByCompany(string companyId);
        List<DeviceTemp> GetAllByStatus(EnumDeviceStatus status);
        List<DeviceTemp> GetAllFromGalileoSky(EnumDeviceStatus status);
        /// <summary>
        /// Status defaults to None, and the implementation still filters on it, so leaving it out
        /// returns only devices whose stored status is None, not devices of any status.
        /// </summary>
        List<DeviceTemp> GetAllByUser(string userId, EnumDeviceStatus status = EnumDeviceStatus.None);
        void Delete(string deviceId);
        DeviceTemp Save(string deviceId, int manufacturer, int idProduct, 
            string name, EnumDeviceStatus status, string serialNumber,
            ObjectId? vehicleInfoId, int yearModel, string userId, 
            Dictionary<string, string> subUserIds, string companyId, uint shortId,
            List<DeviceDriver> drivers);
        /// <summary>
        /// The overloads differ in how they write: one device is read and its dictionary rewritten
        /// whole, while a list is changed by a single keyed update.
        /// </summary>
        void AddSubUser(string deviceId, string subUserId);
        void AddSubUser(List<string> deviceIds, string subUserId);
        void RemoveSubUser(string deviceId, string subUserId);
        void RemoveSubUser(List<string> deviceIds, string subUserId);
        void Update(string deviceId, int manufacturer, int idProduct, string Name, EnumDeviceStatus status, 
            string serialNumber, ObjectId? vehicleInfoId, int yearModel, 
            string userId, Dictionary<string, string> subUserIds, string companyId, uint shortId,
            List<DeviceDriver> drivers);
        void UpdateSerialNumer(string deviceId, EnumManufacturer manufacturer, string serialNumber);
        void UpdateBrand(string deviceId, string brand);
        void UpdateName(string deviceId, string name);
        void UpdateUser(string deviceId, string userId);
        void UpdateManufacturer(string deviceId, int manufacturer);
        void UnAssignUser(string deviceId);
        void UpdateBulkStatus(List<string> devicesId, EnumDeviceStatus deviceStatus);
        void UpdateDrivers(string deviceId, List<DeviceDriver> drivers);
    }
}
