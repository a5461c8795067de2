/*
 * Checks geofence id lists for notations. TryNormalize turns caller strings into ObjectIds and
 * rejects bad input. HasConflict reports whether any notation in a group already uses one of those
 * ids.
 */
using _torveRen.Common.Domain;
using MongoDB.Bson;

namespace _torveRen.Data.Proxies.Device;

public static class NotationGroupGeoFenceIdsValidator
{
	public const int MaxGeoFenceIds = 10;

	/// <summary>
	/// Null or empty input succeeds with an empty list. The call fails on more than 10 entries, a
	/// blank or unparsable id, ObjectId.Empty, or a duplicate.
	/// </summary>
	public static bool TryNormalize(List<string> geoFenceIds, out List<ObjectId> normalizedGeoFenceIds)
	{
		normalizedGeoFenceIds = new List<ObjectId>();

		if (geoFenceIds == null || geoFenceIds.Count == 0)
			return true;

		if (geoFenceIds.Count > MaxGeoFenceIds)
			return false;

		foreach (var geoFenceId in geoFenceIds)
		{
			if (string.IsNullOrWhiteSpace(geoFenceId) || !ObjectId.TryParse(geoFenceId.Trim(), out var parsed) || parsed == ObjectId.Empty)
				return false;

			normalizedGeoFenceIds.Add(parsed);
		}

		// Duplicates are compared after trimming and parsing, so two entries that differ only in
		// surrounding spaces count as the same id.
		if (normalizedGeoFenceIds.Distinct().Count() != normalizedGeoFenceIds.Count)
			return false;

		return true;
	}

	public static bool HasConflict(NotationGroup notationGroup, List<ObjectId> geoFenceIds, int? ignoredNotationCode = null)
	{
		if (notationGroup?.Notations == null || geoFenceIds == null || geoFenceIds.Count == 0)
			return false;

		var normalizedGeoFenceIdSet = new HashSet<ObjectId>(geoFenceIds);

		foreach (var notation in notationGroup.Notations)
		{
			if (notation == null)
				continue;

			// Skips the notation whose code equals ignoredNotationCode, so a notation can be
			// checked against the rest of its group without matching itself.
			if (ignoredNotationCode.HasValue && notation.Code == ignoredNotationCode.Value)
				continue;

			if (notation.GeoFenceId.HasValue && normalizedGeoFenceIdSet.Contains(notation.GeoFenceId.Value))
				return true;

			if (notation.GeoFenceIds != null && notation.GeoFenceIds.Any(normalizedGeoFenceIdSet.Contains))
				return true;
		}

		return false;
	}
}
