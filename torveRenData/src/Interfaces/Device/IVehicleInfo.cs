/*
 * Declares the data-access contract for vehicle info records. It covers inserting one or many,
 * reading by id, and checking existence by key, brand and model. It also covers listing all, by
 * company, or shared plus company, deleting, and assigning a record to a company.
 */
using _torveRen.Common.Domain;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IVehicleInfo
    {
        void Insert(VehicleInfo vehicleInfo);
        void InsertMany(List<VehicleInfo> manyVehicleInfo);
        VehicleInfo Get(string vehicleInfoId);
        bool Exists(string key, string brand, string model);
        /// <summary>
        /// The listing methods return HashSet rather than List, so no ordering is part of the
        /// result.
        /// </summary>
        HashSet<VehicleInfo> GetAll();
        HashSet<VehicleInfo> GetAllByCompany(string companyId);
        HashSet<VehicleInfo> GetAllSharedAndByCompany(string companyId);
        void Delete(string vehicleInfoId);
        void UpdateCompanyId(string vehicleInfoId, string companyId);
    }
}
