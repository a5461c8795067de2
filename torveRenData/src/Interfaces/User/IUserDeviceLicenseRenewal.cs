/*
 * Declares a single insert operation for UserDeviceLicenseRenewal records.
 */
namespace _torveRen.Data.Interfaces.User
{
    public interface IUserDeviceLicenseRenewal
    {
        void Insert(_torveRen.Common.Domain.UserDeviceLicenseRenewal upm);
    }
}
