/*
 * Declares license renewal registration for a user and company; the user's devices arrive as a
 * delegate, not as a list.
 */
using _torveRen.Common.Domain;
using System.Collections.Generic;

namespace _torveRen.Data.Services.Abstraction.Users
{
    public interface IUserDeviceLicenseService
    {
        void RegistreRenew(User user, Company company, LicenseRenewalInfo info, System.Func<List<Device>> getUserDevices);
    }
}
