using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.Device;
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Data.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Linq;

namespace _torveRen.Data.Proxies.Device
{
    /// <summary>
    /// Licenças por  Device.
    /// </summary>
    public class DeviceLicensesProxy : MongoBaseNew<_torveRen.Common.Domain.DeviceLicenses>, IDeviceLicenses
    {
        public DeviceLicensesProxy() : base(true, true, true, true, false)
        {
        }

        /// <summary>
        /// Recuperar dados da DeviceLicenses por id.
        /// </summary>
        /// <param name="id">ID do registro de notificação por dispositivo </param>
        /// <returns>Retorna o Object Deviceicense preenchido.</returns>
        public _torveRen.Common.Domain.DeviceLicenses Get(string id)
        {
            // ObjectId.Parse throws on a string that is not a valid 24-digit hex id, so a
            // malformed id fails here rather than returning null.
            return MongoFirstOrDefault(mongoFilter.And(
                mongoFilter.Eq(x => x._id, ObjectId.Parse(id))));
        }

        /// <summary>
        /// Recupera dados do objeto DeviceLicenses por deviceId.
        /// </summary>
        /// <param name="id">ID do dispositivo </param>
        /// <returns>Retorna Object DeviceLicenses, limitado a um registro</returns>
        public _torveRen.Common.Domain.DeviceLicenses GetByDeviceId(string id)
        {
            // Only the first matching licence is returned; if a device has several licence
            // documents, which one comes back is not fixed by this filter.
            return MongoFirstOrDefault(
            mongoFilter.And(
                mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(id))));
        }

        /// <summary>
        /// Recupera lista de DeviceLicenses.
        /// </summary>
        /// <returns>Retorna uma lista de DeviceLicenses</returns>
        public List<_torveRen.Common.Domain.DeviceLicenses> GetAll()
        {
            return MongoList(mongoFilter.Empty).ToList();
        }

        /// <summary>
        /// Inclui uma  DeviceLicenses.
        /// </summary>
        /// <param name="license">Uma DeviceLicenses</param>
        /// <returns>Sem retorno de dados</returns>
        public void Insert(_torveRen.Common.Domain.DeviceLicenses license)
        {
            MongoInsert(license);
        }

        /// <summary>
        /// Inclui uma lista de DevicesLicenses.
        /// </summary>
        /// <param name="licenses">Lista de DeviceLicensess</param>
        /// <returns>Sem retorno de dados</returns>
        public void InsertLicenses(List<_torveRen.Common.Domain.DeviceLicenses> licenses)
        {
            MongoInsert(licenses);
        }

        /// <summary>
        /// Atualizar um registro de DevicesLicenses.
        /// </summary>
        /// <param name="license">Objeto tipo DeviceLicense</param>
        /// <returns>Sem retorno de dados</returns>
        public void Update(_torveRen.Common.Domain.DeviceLicenses license)
        {
            // The filter matches on the licence's own _id, so a license whose _id is unset matches
            // no document and nothing is updated.
            MongoReplace(mongoFilter.Eq(x => x._id, license._id), license);
        }

        /// <summary>
        /// Atualizar data de pagamento.
        /// </summary>
        /// <param name="id">ID da licença</param>
        /// <param name="payDay">Uma data de pagamento</param>
        /// <returns>Sem retorno de dados</returns>
        public void UpdatePayDay(ObjectId id, DateTime payDay)
        {
            // Setting _id to the same value it is filtered by leaves the document's identity
            // unchanged; only PayDay actually changes.
            var updateConfig = new List<UpdateDefinition<_torveRen.Common.Domain.DeviceLicenses>>
            {
                mongoUpdate.Set(x => x._id, id),
                mongoUpdate.Set(x => x.PayDay, payDay)
            };

            // Both definitions are applied in one update against the single document with this id.
            MongoUpdate(mongoFilter.Eq(x => x._id, id),
                mongoUpdate.Combine(updateConfig));
        }
    }
}
