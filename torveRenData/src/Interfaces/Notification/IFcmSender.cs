/*
 * Sends two kinds of push notification asynchronously, each returning Task<bool>. The machine
 * alert form takes a map from each Device to its DeviceErrorCode array, and the other form takes
 * one device and its Maintenance.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Notification;

public interface IFcmSender
{
    Task<bool> NotifyAboutMachineCanAlert(Company company, Common.Domain.User user, IDictionary<Common.Domain.Device, DeviceErrorCode[]> errorsByDevice);
    Task<bool> NotifyAboutMaintenanceStarted(Company company, Common.Domain.User user, Common.Domain.Device device, Maintenance maintenance);
}
