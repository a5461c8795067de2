/*
 * Declares firmware update steps for a device; only the begin step is asynchronous and it needs
 * company, user, vehicle and model-year inputs.
 */
using System.Threading.Tasks;
using _torveRen.Common.Domain;

namespace _torveRen.Data.Services.Abstraction.Devices
{
    public interface IDeviceFirmwareUpdateService
    {
        Task BeginIfRequiredAsync(Company company, Device device, string userId, string vehicleInfoId, int yearModel);
        void RedirectToBc(Device device);
        void CheckIfFirmwareUpdated(Device device);
    }
}
