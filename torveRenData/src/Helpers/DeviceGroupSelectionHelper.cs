/*
 * Builds a MongoDB filter over one owner's devices from selected group ids. It matches devices
 * listed in the owner's selected groups, plus, when ObjectId.Empty's string is among the
 * selection, the owner's devices found in none of the owner's groups. Null means the owner id is
 * invalid or empty, or nothing in the selection resolved to devices.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using _torveRen.Common.Domain;

namespace _torveRen.Data.Helpers
{
    public static class DeviceGroupSelectionHelper
    {
        public static FilterDefinition<Device>? BuildFilter(
            string ownerId, IEnumerable<string> selectedIds, IEnumerable<DeviceGroup> groups)
        {
            if (!ObjectId.TryParse(ownerId, out ObjectId owner) || owner == ObjectId.Empty)
            {
                return null;
            }
            // The comparison ignores case, so a group id given in upper-case hex still matches.
            HashSet<string> selected = new HashSet<string>(
                selectedIds ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);
            // Groups of other users are ignored even if their ids were selected.
            List<DeviceGroup> ownerGroups = (groups ?? Enumerable.Empty<DeviceGroup>())
                .Where(group => group.ID_User == owner)
                .ToList();
            List<ObjectId> selectedDeviceIds = DeviceIds(ownerGroups.Where(group =>
                selected.Contains(group.ID_String)));
            FilterDefinitionBuilder<Device> builder = Builders<Device>.Filter;
            List<FilterDefinition<Device>> deviceFilters = new List<FilterDefinition<Device>>();
            if (selectedDeviceIds.Count > 0)
            {
                deviceFilters.Add(builder.In(device => device.ID, selectedDeviceIds));
            }
            if (selected.Contains(ObjectId.Empty.ToString()))
            {
                // If the owner has no groups or the groups list no devices, this Nin list is empty
                // and matches every device of the owner.
                deviceFilters.Add(builder.Nin(device => device.ID, DeviceIds(ownerGroups)));
            }
            if (deviceFilters.Count == 0)
            {
                return null;
            }
            FilterDefinition<Device> deviceFilter = deviceFilters.Count == 1
                ? deviceFilters[0]
                : builder.Or(deviceFilters);
            // The owner condition wraps both branches, so a group listing another user's device
            // still cannot return it.
            return builder.And(builder.Eq(device => device.ID_User, owner), deviceFilter);
        }

        private static List<ObjectId> DeviceIds(IEnumerable<DeviceGroup> groups)
        {
            // Null device lists are skipped, and unparsable or empty ids are dropped before
            // de-duplication.
            return groups.SelectMany(group => group.Devices ?? new List<string>())
                .Where(id => ObjectId.TryParse(id, out ObjectId parsed) && parsed != ObjectId.Empty)
                .Select(ObjectId.Parse)
                .Distinct()
                .ToList();
        }
    }
}
