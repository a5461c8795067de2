/*
 * Defines storage for PointOfInterest records, which are areas with a radius, type, color,
 * priority, and speed and RPM controls. Records can be added, updated field by field, renamed,
 * readdressed and deleted. Queries go by user, code, name, area type, id list, or distance from a
 * point. MongoDB change streams on the collection can be watched, either synchronously or as a
 * Task.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using MongoDB.Driver;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IPointOfInterest
    {
        /// <summary>
        /// Uses the MongoDB driver's change stream types. The int client argument comes before the
        /// options, which default to null.
        /// </summary>
        IAsyncCursor<ChangeStreamDocument<PointOfInterest>> Watch(int client, ChangeStreamOptions options = null);

        Task<IChangeStreamCursor<ChangeStreamDocument<PointOfInterest>>> WatchAsync(int client,
            ChangeStreamOptions options = null);

        void Insert(List<PointOfInterest> points);
        void Save(PointOfInterest point);
        /// <summary>
        /// Position is passed as a PointData. Defaults are alertArea false, typeArea CERCA_VIRTUAL,
        /// a hex color string, no address hash code, priority 0 and no address. The call returns
        /// the created PointOfInterest.
        /// </summary>
        PointOfInterest Add(string userId, string code, string name,
            string description, int radius, PointData point, string typeId,
            int maxTimeIn, List<PointOfInterestSpeedControl> speedControl,
            List<PointOfInterestRpmControl> rpmControl,
            bool alertArea = false, EnumTypeArea typeArea = EnumTypeArea.CERCA_VIRTUAL, string color = "#e74c3c",
            int? fullAddressHashCode = null, int priority = 0, string address = null);

        /// <summary>
        /// Takes the point id instead of a user id, and plain latitude and longitude doubles
        /// instead of a PointData. Its defaults match Add.
        /// </summary>
        void Update(string pointId, string code, string name,
            string description, int radius, string typeId,
            int maxTimeIn, double latitude, double longitude,
            List<PointOfInterestSpeedControl> speedControl,
            List<PointOfInterestRpmControl> rpmControl,
            bool alertArea = false, EnumTypeArea typeArea = EnumTypeArea.CERCA_VIRTUAL, string color = "#e74c3c",
            int? fullAddressHashCode = null, int priority = 0, string address = null);

        void UpdateAddress(string pointId, string address);
        void UpdateName(string pointId, string code, string name);

        void Delete(string pointId);
        /// <summary>
        /// A separate delete path from Delete. Both take a single id string.
        /// </summary>
        void DeleteFromBase(string id);
        void DeleteAll(string userId);
        void DeleteAllWithType(string userId, string typeId);

        bool Any(string userId);

        /// <summary>
        /// This overload narrows the check to one code for the user.
        /// </summary>
        bool Any(string userId, string code);

        /// <summary>
        /// Changes the color for every point of the given area type belonging to that user.
        /// </summary>
        void UpdateByAreaType(string userId, string areaTypeId, string color);

        void UpdateAreaTypeBulk(string userId, string areaTypeId, List<string> poiIds);

        List<PointOfInterest> GetAllByName(string userId, string name);
        PointOfInterest GetByCode(string userId, string code);

        PointOfInterest Get(string pointId);

        List<PointOfInterest> GetAll(string userId);
        List<PointOfInterest> GetAllByAreaIds(string userId, List<string> areaIds);
        /// <summary>
        /// Same as the call above but without a user id, so the lookup is not limited to one user.
        /// </summary>
        List<PointOfInterest> GetAllByAreaIdsWithoutUser(List<string> areaIds);

        List<PointOfInterest> GetAll();

        List<PointOfInterest> GetAll(string userId, string areaTypeId);

        /// <summary>
        /// The range is given in kilometers as a double, measured around the PointData coordinates.
        /// </summary>
        List<PointOfInterest> GetAllInRange(string userID, PointData coordinates, double distanceInKm);
        List<PointOfInterestData> GetAllData(string userId);
        List<PointOfInterestApi> GetAllApi(string userId);
    }
}
