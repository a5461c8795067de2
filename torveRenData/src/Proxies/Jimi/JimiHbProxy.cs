/*
 * Reads heartbeat history from the Jimi database, which the constructor switches to, either by Id
 * or by device IMEI within a GateTime window.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Jimi;
using MongoDB.Bson;

namespace _torveRen.Data.Proxies.Jimi
{
    public class JimiHbProxy : MongoBaseNew<hb_his>, IJimiHb
    {
        public JimiHbProxy() : base(true, true, true, true)
        {
            //trabalhar com os valores da instância da jimi
            UseJimiDatabase();
        }

        public hb_his Get(string id) =>
            MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));

        /// <summary>
        /// start is inclusive; end is inclusive when given, and a null end leaves the window open.
        /// </summary>
        public List<hb_his> GetByDeviceImei(string imei, DateTime start, DateTime? end = null)
        {
            var filters = new List<MongoDB.Driver.FilterDefinition<hb_his>>
        {
            mongoFilter.Eq(x=> x.DeviceImei, imei),
            mongoFilter.Gte(x=> x.GateTime, start),
        };

            if (end != null)
                filters.Add(mongoFilter.Lte(x => x.GateTime, end));

            return MongoList(mongoFilter.And(filters));
        }
    }
}
