/*
 * Contract for AreaAlert records: change-stream watching, reads by id, user or area, adding,
 * updating and deleting alerts.
 */
using _torveRen.Common.Domain;
using MongoDB.Driver;

namespace _torveRen.Data.Interfaces.Device;

public interface IAreaAlert
{
    /// <summary>
    /// Returns a MongoDB change stream cursor over AreaAlert changes; options default to null.
    /// </summary>
    IAsyncCursor<ChangeStreamDocument<AreaAlert>> Watch(int client, ChangeStreamOptions options = null);
    Task<IChangeStreamCursor<ChangeStreamDocument<AreaAlert>>> WatchAsync(int client, ChangeStreamOptions options = null);

    AreaAlert Get(string alertId);

    List<AreaAlert> GetAllByUser(string userId);

    List<AreaAlert> GetAll();

    List<AreaAlert> GetAllByArea(string areaId);

    void Delete(string alertId);

    void Update(string alertId, string name, string description, List<AreaAlertType> areas, List<string> devices, bool doVerifyDevicesToSendEmail, bool doSendAlertWithOutsideAnyArea, List<string> emails);

    /// <summary>
    /// Add returns the created AreaAlert.
    /// </summary>
    AreaAlert Add(string userId, string name, string description, List<AreaAlertType> areas, List<string> devices, bool doVerifyDevicesToSendEmail, bool doSendAlertWithOutsideAnyArea, List<string> email);
}
