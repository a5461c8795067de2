/*
 * Declares reads and writes of device license records: single and batch insert, full update, and a
 * targeted pay-day update keyed by ObjectId rather than by string id.
 */
using MongoDB.Bson;
using _torveRen.Common.Domain;
using System;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IDeviceLicenses
    {
        List<DeviceLicenses> GetAll();
        DeviceLicenses Get(string deviceId);
        DeviceLicenses GetByDeviceId(string id);
        void Insert(DeviceLicenses license);
        void InsertLicenses(List<DeviceLicenses> licenses);
        void Update(DeviceLicenses license);
        void UpdatePayDay(ObjectId id, DateTime payDay);
    }
}
