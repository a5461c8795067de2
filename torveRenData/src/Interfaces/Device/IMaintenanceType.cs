/*
 * Defines storage for MaintenanceType entries kept per user. They can be looked up by id or by a
 * user and name pair, and deleted in bulk by a list of ids.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IMaintenanceType
    {
        /// <summary>
        /// This overload takes a list of plain names for a user. The next one takes a single
        /// MaintenanceType object.
        /// </summary>
        void Update(string userId, List<string> names);
        void Add(MaintenanceType item);
        void Update(MaintenanceType item);
        MaintenanceType Get(string id);
        MaintenanceType Get(string userId, string name);
        List<MaintenanceType> GetAll(string userId);
        void DeleteBulk(List<string> ids);
    }
}
