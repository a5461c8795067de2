/*
 * Sends Firebase push notifications to one user's stored token through the `Fcm.Notify` helper.
 * For machine fault alerts, each device error code is sent as its own push, oldest first, and
 * every attempt is written to the push-notification history. For maintenance starts, a single
 * Portuguese message lists the maintenance entries and no history is recorded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Interfaces.Notification;
using _torveRen.Data.Interfaces.User;
using FirebaseAdmin.Messaging;
using Google.Apis.Auth.OAuth2;

namespace _torveRen.Data.Framework.Notification;

public class FcmSender : IFcmSender
{
    /// <summary>
    /// Store for recording each fault-alert push attempt.
    /// </summary>
    private readonly IUserPushNotificationHistory historyProxy;

    public FcmSender(IUserPushNotificationHistory historyProxy)
    {
        this.historyProxy = historyProxy;
    }
    
    public async Task<bool> NotifyAboutMachineCanAlert(Company company, User user, IDictionary<Device, DeviceErrorCode[]> errorsByDevice)
    {
        // Flattens the dictionary into (device, error) pairs and sorts them by insertion time. A
        // device with three errors therefore yields three separate pushes.
        var sorted = errorsByDevice
            .SelectMany(kv => kv.Value.Select(error => new { Device = kv.Key, ErrorCode = error }))
            .OrderBy(item => item.ErrorCode.InsertionDateTime)
            .ToArray();

        foreach (var info in sorted)
        {
            // Each send is awaited before the next one, so the pushes go out in sorted order.
            var resp = await Fcm.Notify(
                new List<string> { user.FcmToken },
                "Falha detectado",
                $"{info.Device.NameFormatted} - {info.ErrorCode.Dm1.SpnDescription} - ver detalhes",
                $"can-alert/{info.ErrorCode.IdAsStr}",
                company);

            // The attempt is recorded whether or not it succeeded. It counts as a success only
            // when the response reports zero failures.
            historyProxy.Add(new UserPushNotificationHistory
            {
                UserId = user.ID,
                DeviceId = info.Device.ID,
                CorrelationId = info.ErrorCode.Id,
                When = DateTimeUtil.UtcNow,
                Type = "can-alert",
                Success = resp.FailureCount == 0
            });
        }

        // Returns true regardless of the individual send results.
        return true;
    }
    
    public async Task<bool> NotifyAboutMaintenanceStarted(Company company, User user, Device device, Maintenance maintenance)
    {
        var body = new StringBuilder();
        var maintenances = maintenance.Maintenances.ToArray();
        // One entry is named directly, and more than three are only counted. Two or three entries
        // are joined, so [A, B, C] becomes "A, B e C": at i=1 a comma is used, and at i=2 the last
        // one gets " e".
        if (maintenances.Length == 1)
        {
            body.Append($"A máquina {device.NameFormatted} tem uma nova manutenção '{maintenances[0]}' iniciada");
        }
        else if (maintenances.Length > 3)
        {
            body.Append($"A máquina {device.NameFormatted} tem {maintenances.Length} novas manutenções iniciadas");
        }
        else
        {
            body.Append($"A máquina {device.NameFormatted} tem as manutenções {maintenances[0]}"); 
            for (var i = 1; i < maintenances.Length; i++)
            {
                var comma = i + 1 < maintenances.Length ? "," : " e";
                body.Append($"{comma} {maintenances[i]}");
            }
            body.Append($" iniciadas");
        }
        var resp = await Fcm.Notify(
            new List<string> { user.FcmToken },
            "Manutenção Preventiva",
            $"{body}",
            $"{Guid.NewGuid()}",
            company);

        // If the response is null, the comparison is false.
        return resp?.SuccessCount > 0;
    }
}
