/*
 * Defines create, read, update and delete for RevenueType entries. Add and Update return the
 * resulting object, and Update is scoped by user id.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IRevenueType
    {
        RevenueType Add(RevenueType revenueType);
        RevenueType Update(string userId, RevenueType revenueType);
        void Delete(string id);
        RevenueType Get(string id);
        List<RevenueType> GetAll(string userId);
    }
}
