/*
 * Defines storage for Simcard records keyed by iccid. Calls cover status, provider company, stock
 * and suspension state, device and user links, and charging values. Lists of iccids can be moved,
 * cancelled, suspended, or shifted to stock or active. Counts and filtered lists go by status,
 * provider and situation. Two async members send text to a destination and poll a status by
 * message id.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Interfaces.Device
{
    public interface ISimcard
    {
        void Insert(List<Simcard> bulk);
        void Update(string iccid, EnumSimcardStatus status, EnumSimcardCompany company);
        /// <summary>
        /// This overload takes a nullable suspensionTime instead of a company.
        /// </summary>
        void Update(string iccid, EnumSimcardStatus status, DateTime? suspensionTime);
        void RemoveStockTime(string iccid);     
        void ClearChargingValue();
        void Move(List<string> simcards);
        void Cancel(List<string> simcards, DateTime cancelledTime);
        /// <summary>
        /// The first of three Save overloads. This one writes provider-side fields such as imsi,
        /// msisdn, access times and usage for an iccid.
        /// </summary>
        void Save(EnumSimcardStatus status, EnumSimcardCompany company, string iccid, string imsi, string msisdn, DateTime? activationTime, DateTime? lastAccessTime, DateTime? cancelledTime, DateTime? updateTime, string usage);
        /// <summary>
        /// This overload is keyed by msisdn, not iccid. It takes a nullable charging amount and
        /// times, and returns a bool.
        /// </summary>
        bool Save(string msisdn, int? lastChargingAmount, DateTime? lastChargingTime, DateTime? cancelledTime);
        /// <summary>
        /// Keyed by iccid. It writes device and user link fields plus nullable inStock and
        /// lastPosition, and returns a bool.
        /// </summary>
        bool Save(string iccid, EnumSimcardStatus status, string deviceId, string deviceName, bool deviceHasRestriction, bool canEnabled, string userId, string userName, string userCompanyId, bool userHasRestriction, bool? inStock, string deviceSerialNumber, DateTime? lastPosition);
        /// <summary>
        /// Asynchronous. It takes a list of text strings, a destination and a messageId, and
        /// returns Task&lt;bool&gt;. GetStatusEseye below takes the same messageId.
        /// </summary>
        Task<bool> SendToEseye(List<string> text, string destination, string messageId);
        Task<string> GetStatusEseye(string messageId);
        /// <summary>
        /// status is optional and defaults to null.
        /// </summary>
        void RemoveDevices(List<string> iccids, EnumSimcardStatus? status = null);
        void MoveToStock(List<string> iccids);
        void MoveToActive(List<string> iccids);
        void Update(string iccid, Simcard simcard);
        /// <summary>
        /// Takes a list of iccids. The overload further down takes a single iccid string and also
        /// returns a list.
        /// </summary>
        List<Simcard> GetAll(List<string> iccid);
        List<SimcardTotalData> GetTotal(List<string> usersId);
        Simcard GetByNumber(string number);
        void Suspension(List<string> simcards, DateTime suspensionTime);
        Simcard Get(string iccid);
        List<Simcard> GetAll(string iccid);
        List<Simcard> GetAll();

        /// <summary>
        /// All filters after status are nullable and default to null.
        /// </summary>
        long GetSimcardCount(EnumSimcardStatus status, EnumSimcardCompany? provider = null, bool? inStock = null, bool? hasDevice = null);

        /// <summary>
        /// Filters by nullable status, provider and situation, plus company id, user id and an
        /// Interval. Count below takes the same filters except the Interval.
        /// </summary>
        List<Simcard> GetAll(EnumSimcardStatus? status, EnumSimcardCompany? provider,
            EnumFilterSimcardSituation? filterSimcardSituation,
            string companyId, string userId, Interval interval);

        long Count(EnumSimcardStatus status, EnumSimcardCompany? provider,
            EnumFilterSimcardSituation? filterSimcardSituation,
            string userCompanyId, string userId);
    }
}
