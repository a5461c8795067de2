/*
 * Reads GPS position history from the Jimi database, which the constructor switches to. Positions
 * are found by Id, by device IMEI within a GpsTime window, or as every position whose Id comes
 * after a known one, returned in ascending Id order.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Jimi;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Jimi
{
    public class JimiGpsProxy : MongoBaseNew<gps_his>, IJimiGps
    {

        public JimiGpsProxy() : base(true, true, true, true)
        {
            //trabalhar com os valores da instância da jimi
            UseJimiDatabase();
        }

        public gps_his Get(string id) =>
            MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));

        /// <summary>
        /// The empty filter matches every document, so this loads the whole collection into memory.
        /// </summary>
        public List<gps_his> GetAll() =>
            MongoList(mongoFilter.Empty);

        /// <summary>
        /// start is inclusive, and so is end when it is given; a null end leaves the window open.
        /// </summary>
        public List<gps_his> GetByDeviceImei(string imei, DateTime start, DateTime? end = null)
        {
            var filters = new List<FilterDefinition<gps_his>>
            {
                mongoFilter.Eq(x=> x.DeviceImei, imei),
                mongoFilter.Gte(x=> x.GpsTime, start),
            };

            if (end != null)
                filters.Add(mongoFilter.Lte(x => x.GpsTime, end));

            return MongoList(mongoFilter.And(filters));
        }

        public List<gps_his> GetNewPositions(ObjectId objectId)
        {
            // The comparison is strictly greater, so the last Id of one result can be passed to
            // the next call without getting that position again.
            var filter = mongoFilter.Gt(x => x.Id, objectId);
            return MongoList(filter, mongoSort.Ascending(x => x.Id));
        }
    }
}
