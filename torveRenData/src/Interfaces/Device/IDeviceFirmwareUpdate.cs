/*
 * Inserts firmware-update records, updates their status, and reads a device's last one by MongoDB
 * ObjectId.
 */
using _torveRen.Common.Domain;
using MongoDB.Bson;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IDeviceFirmwareUpdate
    {
        void Insert(DeviceFirmwareUpdate fu);

        void UpdateStatus(DeviceFirmwareUpdate fu);

        DeviceFirmwareUpdate GetLast(ObjectId deviceId);
    }
}
