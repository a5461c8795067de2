/*
 * Declares the data-access contract for tyres held under a user id. It covers adding tyres,
 * updating brand, mounting and wear data, adjusting a history entry, bulk inserting, deleting with
 * a discard reason, checking a tyre number per user, and listing or filtering tyres for reports.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.Device
{
    public interface ITyre
    {
        Tyre Add(string userId, string brandId, string brandName, string model, string number, int? numberOfReclain, string marking, EnumTyreType type);
        /// <summary>
        /// Carries identity fields and usage-cycle data in one call. Value, km, groove and dates
        /// are all nullable, so a cycle can be sent partly filled. The updater's id and name travel
        /// with every update.
        /// </summary>
        Tyre Update(string tyreId, string deviceId, string deviceName, string brandId, string brandName, string model, string number, EnumTyrePosition tyrePosition, EnumTyreAxle axle, int? value, double? startKm, double? endKm, double? startGroove, double? endGroove, System.DateTime? startDate, System.DateTime? endDate, bool doFinishCicle, string observation, int? numberOfReclain, string marking, EnumTyreType type, string updateUserID, string updateUserName);
        /// <summary>
        /// Addresses one history entry by historyId and tyreId; only the nullable end km and end
        /// groove are passed.
        /// </summary>
        void UpdateTyreHistory(string historyId, string tyreId, double? endKm, double? endGroove);
        void Insert(List<Tyre> tyres);
        /// <summary>
        /// Takes the discard reason as both id and name.
        /// </summary>
        void Delete(string tyreId, string discardReasonId, string discardReasonName);
        bool Exists(string userId, string number);
        Tyre Get(string tyreId);
        List<Tyre> GetAll(string userId);
        /// <summary>
        /// The position and status filters are nullable enums; the id and model filters are
        /// strings.
        /// </summary>
        List<Tyre> GetAllReport(string userId, string brandId, string model, string deviceId, EnumTyrePosition? position, EnumTyreStatus? status);

    }
}
