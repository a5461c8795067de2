/*
 * Declares the data-access contract for companies. Companies are created with registration,
 * address and contact data, then read by id, all, or by market. Per-company settings are edited:
 * types and models, brands, license codes, params, the hide-expired flag, renovation duration, and
 * default and per-model alert values. Several alert calls return a bool and take nullable minValue
 * and timer.
 */
using _torveRen.Common.Domain;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface ICompany
    {
        /// <summary>
        /// document, stateRegistration, municipalRegistration and postcode are long values, so any
        /// leading zeros are not kept.
        /// </summary>
        void Add(string name, string socialName, long document, long stateRegistration, long municipalRegistration, string address, string city, string state, long postcode, string email, List<CompanyTelephone> telephones, string domain, string mainColor);
        void UpdateLastId(string companyId, string id);
        Company GetById(string id);
        List<Company> GetAll();
        List<Company> GetAllFromAgriculturalMarket();
        /// <summary>
        /// Takes a Types value and returns a list of strings.
        /// </summary>
        List<string> AddTypeAndModels(string companyId, Types newType);
        void AddBrand(string companyId, string brand);
        /// <summary>
        /// Takes a whole dictionary of codes, while AddLicenseCode takes a single key and value.
        /// </summary>
        void AddLicenseCodes(string companyId, Dictionary<string, string> codes);
        void AddLicenseCode(string companyId, string key, string value);
        void UpdateParams(string companyId, Dictionary<string, string> @params);
        void UpdateHideExpiredLicenceMachine(string companyId, bool hide);
        bool DeleteDefaultAlertSetting(string companyId, string model);
        /// <summary>
        /// Takes no company id, unlike the other alert calls here, and returns a
        /// DefaultAlertSetting object.
        /// </summary>
        DefaultAlertSetting CreateDefaultAlertSetting(int maxValue, int? minValue, int? timer, bool isCabinAlertEnabled);
        /// <summary>
        /// The type is a plain int here rather than an alert enum; the model string selects which
        /// default is changed.
        /// </summary>
        bool UpdateDefaultAlerts(string companyId, string model, int type, int maxValue, int? minValue, int? timer, bool isCabinAlertEnabled);
        bool ResetDefaultAlertSettings(string companyid);
        void UpdateRenovationDuration(string companyId, int duration);
        void DeleteRenovationDuration(string companyId);
        Dictionary<string, DefaultAlert> GetDefaultAlerts(string companyId);
        /// <summary>
        /// Has the same value parameters as UpdateDefaultAlerts but no model.
        /// </summary>
        bool UpdateAlertsValue(string companyId, int type, int maxValue, int? minValue, int? timer, bool isCabinAlertEnabled);
        Dictionary<string, MaxAndMinAlertsValue> GetAlertsValue(string companyId);
    }
}
