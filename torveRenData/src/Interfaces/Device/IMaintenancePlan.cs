/*
 * Defines create, read, update and delete for MaintenancePlan objects, with listing by user id.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IMaintenancePlan
    {
        void Add(MaintenancePlan item);
        void Update(MaintenancePlan value);
        void Delete(string id);
        MaintenancePlan Get(string id);
        List<MaintenancePlan> GetAll(string userId);
    }
}
