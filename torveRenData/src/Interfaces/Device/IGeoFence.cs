/*
 * Declares storage for user-owned geofences. It covers watching a change stream per client, reads
 * by user, area ids, code, id list, user lists or distance from a point, and writes that add,
 * reshape, restyle, bulk-update and delete fences. A fence carries a point list, speed and rpm
 * controls, a colour, an area type, a priority, an optional address and optional role flags. Reads
 * come in several shapes: full GeoFence, simple DTO, GeoFenceData, GeoFenceApi and a point of
 * interest.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Interfaces.Device;

public interface IGeoFence
{
	/// <summary>
	/// Watch is the blocking form and WatchAsync the awaitable form of a MongoDB change stream over
	/// geofences. Both take an int client and optional options defaulting to null.
	/// </summary>
	IAsyncCursor<ChangeStreamDocument<GeoFence>> Watch(int client, ChangeStreamOptions options = null);
	Task<IChangeStreamCursor<ChangeStreamDocument<GeoFence>>> WatchAsync(int client, ChangeStreamOptions options = null);
	List<GeoFence> GetAll(string userId);
	List<GeoFenceSimpleDto> GetAllSimple(string userId);
	List<GeoFence> GetAllByAreaIds(string userId, List<string> areaIds);
	/// <summary>
	/// Unlike GetAllByAreaIds, this variant takes no userId.
	/// </summary>
	List<GeoFence> GetAllByAreaIdsWithoutUser(List<string> areaIds);
    List<GeoFence> GetAll();
	List<GeoFence> GetAll(List<string> users);
	List<GeoFence> GetAllDistributionsOfUsers(List<string> users);
	List<GeoFenceData> GetAllData(string userId);
	List<GeoFenceApi> GetAllApi(string userId);
	/// <summary>
	/// GetAllInRange takes a centre PointData and a float radius whose parameter name gives
	/// kilometres as the unit.
	/// </summary>
	List<GeoFence> GetAllInRange(string userID, PointData coordinates, float distanceInKm);
	GeoFence Get(string fenceId);
	/// <summary>
	/// This Update overload takes only the fence id and a new point list. The longer overload below
	/// carries the full field set.
	/// </summary>
	void Update(string fenceId, List<PointData> points);
    void UpdateByAreaType(string userId, string areaTypeId, string color);
	/// <summary>
	/// BulkUpdate acts on a list of fence ids. Both color and areaTypeId default to null, so a
	/// caller may pass either one alone.
	/// </summary>
	void BulkUpdate(string userId, List<string> fenceIds, string color = null, string areaTypeId = null);
    PointOfInterest GetGeoPoi(string fenceId);
    /// <summary>
    /// Get with an IEnumerable of ObjectId returns a list, unlike Get with a string id, which
    /// returns one fence.
    /// </summary>
    List<GeoFence> Get(IEnumerable<ObjectId> ids);
    GeoFence GetByCode(string userId, string code);
    bool Any(string userId, string code);
    void Insert(List<GeoFence> fences);

    /// <summary>
    /// Add defaults color to "#e74c3c", typeArea to CIRCLE, priority to 0, address to null and the
    /// four role flags to null. The optional id is an ObjectId, so a caller may pass the identifier
    /// in.
    /// </summary>
    GeoFence Add(string userId, string code, string name, string typeId, int maxTimeIn, List<PointData> points,
                 List<GeoFenceSpeedControl> speedControl, List<GeoFenceRpmControl> rpmControl, string color = "#e74c3c",
                 bool alertArea = false, EnumTypeArea typeArea = EnumTypeArea.CIRCLE,
                 bool? isControlArea = null,
                 bool? isWorkedArea = null,
                 bool? isDistributionArea = null,
                 bool? isLineString = null,
                 int priority = 0,
                 string address = null,
				 ObjectId? id = null);
    /// <summary>
    /// Update repeats Add's defaults but has no isLineString or id parameter, so neither is passed
    /// through this call.
    /// </summary>
    void Update(string fenceId, string code, string name, string typeId, int maxTimeIn, List<PointData> points,
                List<GeoFenceSpeedControl> speedControl, List<GeoFenceRpmControl> rpmControl,
                string color = "#e74c3c", bool alertArea = false,
                EnumTypeArea typeArea = EnumTypeArea.CIRCLE,
                bool? isControlArea = null,
                bool? isWorkedArea = null,
                bool? isDistributionArea = null,
                int priority = 0,
                string address = null);
    void Delete(string fenceId);
    /// <summary>
    /// NewBulkDelete takes the owner and a list of fence ids; Delete and DeleteGeoFence each take
    /// one string id.
    /// </summary>
    void NewBulkDelete(string userId, List<string> fenceIds);
    void DeleteGeoFence(string id);
    void DeleteAll(string userId);
}
