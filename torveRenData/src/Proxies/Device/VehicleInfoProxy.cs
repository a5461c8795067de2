using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Text.RegularExpressions;

namespace _torveRen.Data.Proxies.Device
{
    /// <summary>
    /// Stores vehicle makes and models. A CompanyId of ObjectId.Empty marks a record shared by
    /// every company, and a set CompanyId marks one owned by that company. Every write refreshes
    /// VehicleInfoCache and then drops all of its groups.
    /// </summary>
    public class VehicleInfoProxy : MongoBaseNew<VehicleInfo>, IVehicleInfo
    {
        public VehicleInfoProxy() : base(true, true, true, true, false)
        {
        }

        /// <summary>
        /// Insere novas informações sobre um veículo
        /// </summary>
        /// <param name="vehicleInfo">Informações do veículo</param>
        public void Insert(VehicleInfo vehicleInfo)
        {
            // Brand and model are stored in upper case so that listings sort and compare the same
            // way. A null Brand or Model throws here, before anything is written.
            vehicleInfo.Brand = vehicleInfo.Brand.ToUpper();
            vehicleInfo.Model = vehicleInfo.Model.ToUpper();

            //Criando o dado no mongodb
            MongoInsert(vehicleInfo);

            // The cache is fed only when the insert gave the record an Id. An empty Id means there
            // is no key to cache it under.
            if (vehicleInfo.Id != ObjectId.Empty)
            {
                // Atualiza os Caches de VehicleInfo
                Task.Run(async () =>
                {
                    // The entry goes in first, then all groups are cleared, because grouped lists
                    // built before this point would lack the new record. Wait() blocks the caller
                    // until both calls finish and rethrows their failures.
                    await Caching.VehicleInfoCache.Input(vehicleInfo);
                    await Caching.VehicleInfoCache.RemoveAllGroups();
                    // Cache de VehicleInfo  atualizado.
                }).Wait();
            }
        }
        /// <summary>
        /// Insere informações de diversos veículos
        /// </summary>
        /// <param name="manyVehicleInfo">Lista de informações de veículos</param>
        public void InsertMany(List<VehicleInfo> manyVehicleInfo)
        {
            // Every item is upper-cased before the single batch insert, so the stored casing
            // matches Insert.
            foreach (var vehicleInfo in manyVehicleInfo)
            {
                vehicleInfo.Brand = vehicleInfo.Brand.ToUpper();
                vehicleInfo.Model = vehicleInfo.Model.ToUpper();
            }

            // Single entries are not pushed into the cache here. Only the groups are cleared, so
            // the new records reach the cache on a later read.
            MongoInsert(manyVehicleInfo);

            // Atualiza os Caches de VehicleInfo
            Task.Run(async () =>
            {
                await Caching.VehicleInfoCache.RemoveAllGroups();
                // Cache de VehicleInfo atualizado.
            }).Wait();

        }


        /// <summary>
        /// Atualiza Informações de um veículo baseado no Id
        /// </summary>
        /// <param name="vehicleInfo">Informações do veículo</param>
        public void Replace(VehicleInfo vehicleInfo)
        {
            // The replace runs before the null check below. A null vehicleInfo therefore throws
            // here and never reaches that check.
            MongoReplace(mongoFilter.Eq(x => x.Id, vehicleInfo.Id), vehicleInfo);

            // An empty Id matches no document, so no cache entry is updated for it.
            if (vehicleInfo != null && vehicleInfo.Id != ObjectId.Empty)
            {
                // Atualiza os Caches de VehicleInfo
                Task.Run(async () =>
                {
                    await Caching.VehicleInfoCache.Update(vehicleInfo);
                    await Caching.VehicleInfoCache.RemoveAllGroups();
                    //  Cache de VehicleInfo atualizado.
                }).Wait();
            }
        }
        /// <summary>
        /// Atualiza única informação para um único veículo
        /// </summary>
        /// <param name="vehicleInfoId">Id das Informação do veículo</param>
        /// <param name="companyId">Id da Empresa</param>
        public void UpdateCompanyId(string vehicleInfoId, string companyId)
        {
            // This is a targeted Set of CompanyId, so other fields are left alone. Both ids must
            // be valid 24-digit hex strings, or ObjectId.Parse throws before any write.
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(vehicleInfoId)), mongoUpdate.Set(x => x.CompanyId, ObjectId.Parse(companyId)));
            // The document is read back after the write so that the cache gets the stored copy
            // with the new CompanyId. If the id matched nothing, Get returns null and the cache is
            // left untouched.
            var vehicleInfo = Get(vehicleInfoId);
            if (vehicleInfo != null)
            {
                // Atualiza os Caches de VehicleInfo
                Task.Run(async () =>
                {
                    await Caching.VehicleInfoCache.Update(vehicleInfo);
                    await Caching.VehicleInfoCache.RemoveAllGroups();
                    //  Cache de VehicleInfo atualizado.
                }).Wait();
            }
        }
        /// <summary>
        /// Recupera informações do veículo 
        /// </summary>
        /// <param name="vehicleInfoId">Id das Informação do veículo</param>
        /// <returns>Informações do veículo</returns>
        public VehicleInfo Get(string vehicleInfoId)
        {
            // Throws FormatException on a malformed id. It returns null, not an exception, when no
            // document matches.
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(vehicleInfoId)));
        }
        /// <summary>
        /// Metodo que verifica se existe um informação relacionada com o determinado veículo
        /// </summary>
        /// <param name="key"></param>
        /// <param name="brand"></param>
        /// <param name="model"></param>
        /// <returns>Retorna true se existir</returns>
        public bool Exists(string key, string brand, string model)
        {
            // Each value is escaped and matched case-insensitively. Because the pattern is
            // anchored, it matches only the whole stored value, so "AB" is not found inside
            // "CABO". A null key, brand or model throws in Regex.Escape.
            return MongoFirstOrDefault(
                mongoFilter.And(
                    mongoFilter.Regex(x => x.Type.Key, BsonRegularExpression.Create(new Regex("^" + Regex.Escape(key) + "$", RegexOptions.IgnoreCase))),
                    mongoFilter.Regex(x => x.Brand, BsonRegularExpression.Create(new Regex("^" + Regex.Escape(brand) + "$", RegexOptions.IgnoreCase))),
                    mongoFilter.Regex(x => x.Model, BsonRegularExpression.Create(new Regex("^" + Regex.Escape(model) + "$", RegexOptions.IgnoreCase))))) != null;
        }
        /// <summary>
        /// Recupera todas as informações de veículo
        /// </summary>
        public HashSet<VehicleInfo> GetAll()
        {
            // The result is sorted and then copied into a HashSet, so the brand/model order is not
            // guaranteed to survive.
            return [.. MongoList(mongoFilter.Empty).OrderBy(x => x.Brand).ThenBy(x => x.Model)];
        }
        /// <summary>
        /// Recupera todas informações de um determinado veículo por empresa
        /// </summary>
        /// <param name="companyId">Id da Empresa</param>
        /// <returns>Todas as informações de um determinado veículo por empresa</returns>
        public HashSet<VehicleInfo> GetAllByCompany(string companyId)
        {
            var companyIdObj = ObjectId.Parse(companyId);
            var filter = mongoFilter.Eq(x => x.CompanyId, companyIdObj);
            return [.. MongoList(filter).OrderBy(x => x.Brand).ThenBy(x => x.Model)];
        }
        /// <summary>
        /// Recupera todas informações de um determinado veículo compartilhados ou privados pela empresa
        /// </summary>
        /// <param name="companyId">Id da Empresa</param>
        /// <returns>Todas as informações de um determinado veículo compartilhados ou privados pela empresa</returns>
        public HashSet<VehicleInfo> GetAllSharedAndByCompany(string companyId)
        {
            var companyIdObj = ObjectId.Parse(companyId);
            // Returns the company's own records plus the shared ones, which carry an empty
            // CompanyId.
            var filter = mongoFilter.Or(
                    mongoFilter.Eq(x => x.CompanyId, companyIdObj),
                    mongoFilter.Eq(x => x.CompanyId, ObjectId.Empty));
            return [.. MongoList(filter).OrderBy(x => x.Brand).ThenBy(x => x.Model)];
        }
        /// <summary>
        /// Remove as Informações do veículo
        /// </summary>
        /// <param name="vehicleInfoId">Id das Informação do veículo</param>
        public void Delete(string vehicleInfoId)
        {
            // The cache entry is removed and the groups are cleared even when no document matched
            // the id.
            MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(vehicleInfoId)));

            // Atualiza os Caches de VehicleInfo
            Task.Run(async () =>
            {
                await Caching.VehicleInfoCache.Remove(vehicleInfoId);
                await Caching.VehicleInfoCache.RemoveAllGroups();
                //  Cache de VehicleInfo atualizado.
            }).Wait();
        }
    }
}
