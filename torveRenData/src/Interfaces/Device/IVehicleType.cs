/*
 * Declares the data-access contract for vehicle types, which are read by id or by key. It covers
 * single and bulk insert, whole-record update, custom-field replacement, existence by key, delete,
 * and an InitializeCollection call that takes no arguments.
 */
using _torveRen.Common.Domain;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IVehicleType
    {
        void Insert(VehicleType vehicleType);
        void InsertMany(List<VehicleType> vehicleTypes);
        void Update(VehicleType vehicleType);
        /// <summary>
        /// Takes the complete list of custom fields for the type rather than a single field.
        /// </summary>
        void UpdateCustomFields(string vehicleTypeId, List<VehicleCustomField> customFields);
        void InitializeCollection();
        VehicleType Get(string vehicleTypeId);
        VehicleType GetByKey(string key);
        List<VehicleType> GetAll();
        bool Exists(string key);
        void Delete(string vehicleTypeId);
    }
}
