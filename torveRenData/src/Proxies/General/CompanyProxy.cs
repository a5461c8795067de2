using _torveRen.Common.Domain;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace _torveRen.Data.Proxies.General
{
    /// <summary>
    /// Company (tenant) records. Every write clears the cached company list of CompanyCache.
    /// </summary>
    public class CompanyProxy : MongoBaseNew<Company>, ICompany
    {
        public CompanyProxy() : base(true, true, true, true, false)
        {
        }

        public void Add(string name, string socialName, long document, long stateRegistration, long municipalRegistration, string address, string city, string state, long postcode, string email, List<CompanyTelephone> telephones, string domain, string mainColor)
        {
            var company = new Company
            {
                Name = name,
                SocialName = socialName,
                Document = document,
                StateRegistration = stateRegistration,
                MunicipalRegistration = municipalRegistration,
                Address = address,
                City = city,
                State = state,
                Postcode = postcode,
                Email = email,
                Telephones = telephones,
                Domain = domain,
                MainColor = mainColor,
                BankAccount = string.Empty
            };

            MongoInsert(company);
            RemoveCache();
        }

        public void UpdateLastId(string companyId, string id)
        {
            Update(companyId, mongoUpdate.Set(x => x.LastId, ObjectId.Parse(id)));
        }

        public Company GetById(string id)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }

        public List<Company> GetAll()
        {
            return MongoList(mongoFilter.Empty);
        }

        public List<Company> GetAllFromAgriculturalMarket()
        {
            return MongoList(mongoFilter.Eq(x => x.AgriculturalMarket, true));
        }

        public List<string> AddTypeAndModels(string companyId, Types newType)
        {
            // The models join those already kept for the same type; a new type is appended.
            var typeAndModels = GetById(companyId).TypeAndModels ?? new List<Types>();
            var current = typeAndModels.FirstOrDefault(x => x.Type == newType.Type);
            if (current == null)
            {
                current = new Types { Type = newType.Type, Models = new List<string>() };
                typeAndModels.Add(current);
            }
            current.Models ??= new List<string>();
            current.Models.AddRange((newType.Models ?? new List<string>()).Where(x => !current.Models.Contains(x)).ToList());

            Update(companyId, mongoUpdate.Set(x => x.TypeAndModels, typeAndModels));
            return current.Models;
        }

        public void AddBrand(string companyId, string brand)
        {
            Update(companyId, mongoUpdate.AddToSet(x => x.Brands, brand));
        }

        public void AddLicenseCodes(string companyId, Dictionary<string, string> codes)
        {
            Update(companyId, mongoUpdate.Combine(codes.Select(x => mongoUpdate.Set($"{nameof(Company.LicenseCodes)}.{x.Key}", x.Value))));
        }

        public void AddLicenseCode(string companyId, string key, string value)
        {
            Update(companyId, mongoUpdate.Set($"{nameof(Company.LicenseCodes)}.{key}", value));
        }

        public void UpdateParams(string companyId, Dictionary<string, string> @params)
        {
            Update(companyId, mongoUpdate.Set(x => x.Params, @params));
        }

        public void UpdateHideExpiredLicenceMachine(string companyId, bool hide)
        {
            Update(companyId, mongoUpdate.Set(x => x.HideExpiredLicenceMachine, hide));
        }

        public bool DeleteDefaultAlertSetting(string companyId, string model)
        {
            return Update(companyId, mongoUpdate.Unset($"{nameof(Company.DefaultAlerts)}.{model}"));
        }

        public DefaultAlertSetting CreateDefaultAlertSetting(int maxValue, int? minValue, int? timer, bool isCabinAlertEnabled)
        {
            return new DefaultAlertSetting
            {
                MaxValue = maxValue,
                MinValue = minValue,
                Timer = timer,
                IsCabinAlertEnabled = isCabinAlertEnabled
            };
        }

        public bool UpdateDefaultAlerts(string companyId, string model, int type, int maxValue, int? minValue, int? timer, bool isCabinAlertEnabled)
        {
            return Update(companyId, mongoUpdate.Set($"{nameof(Company.DefaultAlerts)}.{model}.{nameof(DefaultAlert.Alerts)}.{type}",
                CreateDefaultAlertSetting(maxValue, minValue, timer, isCabinAlertEnabled)));
        }

        public bool ResetDefaultAlertSettings(string companyid)
        {
            return Update(companyid, mongoUpdate.Unset(x => x.DefaultAlerts));
        }

        public void UpdateRenovationDuration(string companyId, int duration)
        {
            Update(companyId, mongoUpdate.Set(x => x.RenovationDuration, duration));
        }

        public void DeleteRenovationDuration(string companyId)
        {
            Update(companyId, mongoUpdate.Unset(x => x.RenovationDuration));
        }

        public Dictionary<string, DefaultAlert> GetDefaultAlerts(string companyId)
        {
            return GetById(companyId)?.DefaultAlerts;
        }

        public bool UpdateAlertsValue(string companyId, int type, int maxValue, int? minValue, int? timer, bool isCabinAlertEnabled)
        {
            return Update(companyId, mongoUpdate.Set($"{nameof(Company.AlertsValue)}.{type}", new MaxAndMinAlertsValue
            {
                MaxValue = maxValue,
                MinValue = minValue,
                Timer = timer,
                IsCabinAlertEnabled = isCabinAlertEnabled
            }));
        }

        public Dictionary<string, MaxAndMinAlertsValue> GetAlertsValue(string companyId)
        {
            return GetById(companyId)?.AlertsValue;
        }

        /// <summary>
        /// False when no company has this id.
        /// </summary>
        private bool Update(string companyId, UpdateDefinition<Company> update)
        {
            var updated = MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(companyId)), update);
            RemoveCache();
            return updated;
        }

        private static void RemoveCache()
        {
            Task.Run(async () => await CompanyCache.RemoveCompaniesCache()).Wait();
        }
    }
}
