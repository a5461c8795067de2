/*
 * Builds bulk-write updates that soft-delete an owner's geofences: each matching fence is marked
 * history-only and its name is tagged.
 */
using _torveRen.Common.Domain;
using MongoDB.Driver;

namespace _torveRen.Data.Helpers
{
    public static class GeoFenceDeletionHelper
    {
        public static List<WriteModel<GeoFence>> NewBuildUpdates(MongoDB.Bson.ObjectId ownerId, IEnumerable<GeoFence> fences)
        {
            var filter = Builders<GeoFence>.Filter;
            var update = Builders<GeoFence>.Update;
            // Fences of other owners are skipped, and each filter checks the owner again when the
            // write runs.
            return fences.Where(fence => fence.ID_User == ownerId).Select(fence =>
            {
                string name = fence.Name ?? "";
                // The suffix is added once. "Route" becomes "Route (Deletada)", a name already
                // containing "Deletada" is left alone, and a null name becomes " (Deletada)".
                if (!name.Contains("Deletada")) name += " (Deletada)";
                return (WriteModel<GeoFence>)new UpdateOneModel<GeoFence>(
                    filter.And(filter.Eq(item => item.ID, fence.ID), filter.Eq(item => item.ID_User, ownerId)),
                    update.Combine(
                        update.Set(item => item.IsHistoryOnly, true),
                        update.Set(item => item.Name, name)));
            }).ToList();
        }
    }
}
