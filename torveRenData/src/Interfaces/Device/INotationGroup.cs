/*
 * Defines storage for NotationGroup records, each holding NotationData entries keyed by an int
 * code. Groups are created, renamed and deleted by id. Their entries are added, updated and
 * removed by group id and code, with existence checks for codes and geofence ids. Most writers
 * return a bool.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Device
{
    public interface INotationGroup
    {
        void Insert(NotationGroup notationGroup);

        bool Delete(string id);

        bool Update(string id, string name);

        NotationGroup Get(string id);

        List<NotationGroup> GetAll();

        List<NotationGroup> GetAllByUserId(string userId);

        /// <summary>
        /// This lookup is by group id and code. The next one takes a user id instead of a group id.
        /// </summary>
        NotationData GetNotationDataByIdGroup(string groupId, int code);

        NotationData GetNotationDataByIdUser(string userId, int code);

        /// <summary>
        /// Unlike Insert, this builds the group from a user id and name and returns it.
        /// </summary>
        NotationGroup CreateNotationGroup(string userId, string nameGroup);

        bool AddNotationData(string notationGroupId, NotationData notationData);
        /// <summary>
        /// The geoFenceIds list is optional and defaults to null.
        /// </summary>
        bool AddNotationDataWithGeoFenceIds(string notationGroupId, NotationData notationData, List<string> geoFenceIds = null);

        /// <summary>
        /// This overload changes only the machine keys of one entry.
        /// </summary>
        bool UpdateNotationData(string notationGroupId, int code,List<string> machinesKeys);

        /// <summary>
        /// Takes one geoFenceName and an optional geoFenceId. The overload below takes a list of
        /// geofence ids and no geofence name.
        /// </summary>
        bool UpdateNotationData(string notationGroupId, int code, string name, bool? ignitionOn, int? timer, List<string> machinesKeys, bool workTrigger, string geoFenceName, string color, string geoFenceId = null);
        bool UpdateNotationDataWithGeoFenceIds(string notationGroupId, int code, string name, bool? ignitionOn, int? timer, List<string> machinesKeys, bool workTrigger, string color, List<string> geoFenceIds = null);


        bool ExistsCode(string userId, int code);
        bool ExistsGeoFenceInGroup(string groupId, string geofenceId);
        /// <summary>
        /// Takes an optional ignoredNotationCode that defaults to null, so one entry's code can be
        /// left out of the check.
        /// </summary>
        bool ExistsAnyGeoFenceInGroup(string groupId, List<string> geoFenceIds, int? ignoredNotationCode = null);

        bool DeleteNotationData(string notationGroupId, int code);

    }
}
