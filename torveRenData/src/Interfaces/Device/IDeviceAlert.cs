/*
 * Declares storage for alert rules that tie devices to recipients, periods and event types. It
 * covers add, update, delete, cleanup by device, and lookups by user, device or event. Watch
 * returns a MongoDB change-stream cursor, so callers can follow alert changes as they happen.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using MongoDB.Driver;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IDeviceAlert
    {
        /// <summary>
        /// Options default to null. The returned IAsyncCursor is IDisposable, so the caller
        /// iterates it and then disposes it.
        /// </summary>
        IAsyncCursor<ChangeStreamDocument<DeviceAlert>> Watch(ChangeStreamOptions options = null);
        void Add(string userId, string name, string description, List<string> devices, List<Recipient> recipients, List<Period> periods, List<EnumEventLogType> events);
        void Update(string alertId, string name, string description, List<string> devices, List<Recipient> recipients, List<Period> periods, List<EnumEventLogType> events);
        void Delete(string alertId);
        void CleanDevice(string deviceId);
        /// <summary>
        /// The two-argument form limits the cleanup to one user's alerts.
        /// </summary>
        void CleanDevice(string deviceId, string userId);
        DeviceAlert Get(string alertId);
        List<DeviceAlert> GetAllByUser(string userId);
        List<DeviceAlert> GetAll(string deviceId, string useId);
        List<DeviceAlert> GetAll(string deviceId);
        List<DeviceAlert> GetAll(string[] devicesId);
        List<DeviceAlert> GetAllWithSelectedEvents(EnumEventLogType[] queryEvents);
        List<DeviceAlert> GetAllWithSelectedEvents(string[] devicesId, EnumEventLogType[] queryEvents);
    }
}
