/*
 * Defines storage for Revenue records. Add returns the stored object, and Update replaces a record
 * by id with a Revenue object. Records are listed per user with optional filters, and attached
 * files are removed by id and url.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IRevenue
    {
        Revenue Add(Revenue revenue);
        void Update(string revenueId, Revenue revenue);
        void Delete(string revenueId);
        Revenue Get(string id);
        List<Revenue> GetAll(string userId);
        /// <summary>
        /// onlyWithTrafficFine defaults to false. drivers defaults to null. The device and provider
        /// lists and the Interval are required.
        /// </summary>
        List<Revenue> GetAll(string userId, List<string> devices, List<string> providers, Interval interval, bool onlyWithTrafficFine = false, List<string> drivers = null);
        void DeleteFile(string id, string url);
    }
}
