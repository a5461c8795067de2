using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Notification;

/// <summary>
/// Push notifications; each task yields true or false as the send result.
/// </summary>
public interface IFcmSender
{
    /// <summary>
    /// Sends the CAN errors found on each of the user's devices.
    /// </summary>
    Task<bool> NotifyAboutMachineCanAlert(Company company, User user, IDictionary<Device, DeviceErrorCode[]> errorsByDevice);
    Task<bool> NotifyAboutMaintenanceStarted(Company company, User user, Device device, Maintenance maintenance);
}
