/*
 * Declares storage of Management groups that hold device ids and driver ids, each list passed with
 * the name through its own update call.
 */
using _torveRen.Common.Domain;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface IManagement
    {
        void Insert(Management managementEntity);
        void Update(string id, string name, List<string> devices);
        void UpdateDrivers(string id, string name, List<string> drivers);
        /// <summary>
        /// Both bulk removals take device or driver ids instead of a Management id.
        /// </summary>
        void DeleteFromAnyManagement(List<string> deviceIds);
        void DeleteDriversFromAnyManagement(List<string> driverIds);
        void Delete(string id);
        Management Get(string id);
        List<Management> GetAll(string userId);
    }
}
