/*
 * Two checks that tie device access to an owner id.
 */
using _torveRen.Common.Domain;
using MongoDB.Bson;

namespace _torveRen.Data.Helpers
{
    internal static class DeviceOwnerScopeHelper
    {
        internal static bool IsOwnerOnlyAccess(string? ownerId, string? actorId, bool hasPermissionForAllDevices)
        {
            // True only when the actor has the all-devices permission and is not the owner; the
            // ids are compared ignoring case, and two nulls count as equal.
            return hasPermissionForAllDevices && !string.Equals(ownerId, actorId, StringComparison.OrdinalIgnoreCase);
        }

        internal static bool IsOwnedBy(Device? device, string? ownerId)
        {
            // False for a null device or for an owner id that is unparsable or ObjectId.Empty.
            return device is not null
                && ObjectId.TryParse(ownerId, out ObjectId owner)
                && owner != ObjectId.Empty
                && device.ID_User == owner;
        }
    }
}
