/*
 * Holds a user's cached device access: whether it is restricted to the owner, and the user's
 * device groups, starting as an empty list.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Helpers
{
    public sealed class UserMachineAccessCacheHelper
    {
        public bool RestrictToOwner { get; set; }

        public List<DeviceGroup> Groups { get; set; } = new();
    }
}
