/*
 * Defines how to replace and read the list of maintenance e-mail addresses kept under a user id.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Device
{
    /// <summary>
    /// Update takes the whole email list in one call for a user.
    /// </summary>
    public interface IMaintenanceEmail
    {
        void Update(string userId, List<string> emails);

        List<MaintenanceEmail> GetAll(string userId);
    }
}
