/*
 * Data-access contract for per-device serial commands. Records are added with an explicit status,
 * have their status updated or are removed by record id, and are read in batches up to limit or
 * looked up by serial number; the two single-record lookups return nullable results.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IDeviceCommandSerial
    {
        void Add(string deviceId, string command, string serialNumber, EnumCommandStatus status);
        void Remove(string commandSerialId);
        void UpdateStatus(string commandSerialId, EnumCommandStatus status);
        List<DeviceCommandSerial> GetAll(int limit);
        List<DeviceCommandSerial> GetAllWaitingForIgnitionAndReadyToBeSentAndSent(int limit);

        bool IsThereACommandSerialSentOrReadyToBeSentOrWaitingForIgnition(string serialNumber);
        DeviceCommandSerial? GetCommandSerialAndDoTheLogic(string serialNumber);
        DeviceCommandSerial? GetFirstCommandSerial(string serialNumber);
    }
}
