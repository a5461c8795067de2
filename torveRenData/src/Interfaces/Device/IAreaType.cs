/*
 * Declares the data-access contract for area types: creating, reading, updating and deleting them,
 * and following their changes through a MongoDB change stream.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Interfaces.Device;

public interface IAreaType
{
    /// <summary>
    /// Returns a MongoDB change-stream cursor of AreaType change events; options defaults to null,
    /// so callers may omit it.
    /// </summary>
    IAsyncCursor<ChangeStreamDocument<AreaType>> Watch(ChangeStreamOptions options = null);
    /// <summary>
    /// Color, additionalInformation and segment have defaults, so the shortest call passes only the
    /// five id and name strings; the created AreaType is returned.
    /// </summary>
    AreaType Add(string userId, string creatorId, string name, string updateUserId, string updateUserName, string color = "#e74c3c", string additionalInformation = "", EnumAreaTypeSegment enumAreaType = EnumAreaTypeSegment.NORMAL);
    List<AreaType> GetAll(string userId);
    AreaType Get(string areaTypeId);
    /// <summary>
    /// Unlike the overload above, this GetAll takes no userId argument.
    /// </summary>
    List<AreaType> GetAll();
    void UpdateListStatus(string areaTypeId, List<AreaStatusTypeInOut> statusIn, string updateUserId, string updateUserName, int top = 0, int left = 0);
    void Update(string areatypeId, string name, string color, string additionalInformation, string updateUserId, string updateUserName, EnumAreaTypeSegment enumAreaType = EnumAreaTypeSegment.NORMAL);
    AreaType GetByName(string userId, string name);
    void Delete(string areaTypeId, string updateUserId, string updateUserName);
}
