/*
 * Records a device-license renewal request. It marks the requested machines as in activation in
 * the device store and inserts a renewal history entry for the user. It then notifies the client
 * and the administrators through Sender about the caller's devices whose ids are in
 * info.MachinesIds, after setting the same flag on those objects in memory.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Email;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Data.Interfaces.User;
using _torveRen.Data.Services.Abstraction.Users;
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Services.Users
{
    public class UserDeviceLicenseService : IUserDeviceLicenseService
    {
        private readonly IUser _userPrx;
        private readonly IDevice _devicePrx;
        private readonly IUserDeviceLicenseRenewal _proxy;
        public UserDeviceLicenseService(IUserDeviceLicenseRenewal proxy, IUser userPrx, IDevice devicePrx)
        {
            _proxy = proxy;
            _userPrx = userPrx;
            _devicePrx = devicePrx;
        }

        public void RegistreRenew(User user, Company company, LicenseRenewalInfo info, Func<List<Device>> getUserDevices)
        {
            _devicePrx.MarkLicenseInActivationProcess(info.MachinesIds.ToList());
            var history = new UserDeviceLicenseRenewal
            {
                UserId = user.ID,
                WhenUtc = DateTimeUtil.ToUtc(DateTimeUtil.Now, default(EnumTimeZone)),
                Input = info
            };
            _proxy.Insert(history);
            // Requested ids missing from the callback's list are still marked in the store but are
            // left out of both notifications.
            var userDevices = getUserDevices()
                               .Where(d => info.MachinesIds.Contains(d.ID_String))
                               .ToList();
            userDevices.ForEach(d => d.LicenseInActivationProcess = true);


            Sender.SendUserDeviceLicenseRequireRenewToClient(user, company, userDevices);
            Sender.SendUserDeviceLicenseRequireRenewToAdm(user, company, userDevices, history.Input.Requester);
        }
    }
}
