/*
 * Reads and updates a device's ip, port and last update time, keyed by a long serial number.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IDeviceEndpoint
    {
        DeviceEndpoint GetEndpointBySerialNumber(long serialNumber);
        void UpdateEndpoint(long serialNumber, DateTime lastUpdate, string ip, int port);
    }
}
