/*
 * Declares storage of Prescription records per user. They can be filtered by EnumPrescriptionType
 * and, in the widest GetAll overload, also by Interval, area ids and device ids.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface IPrescription
    {
        void Insert(Prescription data);
        void Update(Prescription data);
        void Delete(string id);
        List<Prescription> GetAll(string userId);
        List<Prescription> GetAll(string userId, EnumPrescriptionType prescriptionType);
        List<Prescription> GetAll(string userId, EnumPrescriptionType prescriptionType, Interval interval, List<string> areas, List<string> devices);
        Prescription Get(string id);
    }
}
