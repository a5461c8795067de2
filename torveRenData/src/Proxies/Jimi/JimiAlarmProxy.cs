/*
 * Reads alarm history records from the Jimi database, which the constructor switches to. Records
 * are found by Id, by device IMEI within an AlarmTime window, or as every record whose Id comes
 * after a known one, sorted ascending by Id.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Jimi;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Jimi
{
    public class JimiAlarmProxy : MongoBaseNew<alarm_his_c450>, IJimiAlarm
    {
        public JimiAlarmProxy() : base(true, true, true, true)
        {
            //trabalhar com os valores da instância da jimi
            UseJimiDatabase();
        }

        /// <summary>
        /// id must be a valid ObjectId string, otherwise ObjectId.Parse throws.
        /// </summary>
        public alarm_his_c450 Get(string id) =>
            MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));

        /// <summary>
        /// start is inclusive; end is also inclusive when given, and a null end leaves the window
        /// open.
        /// </summary>
        public List<alarm_his_c450> GetByDeviceImei(string imei, DateTime start, DateTime? end = null)
        {
            var filters = new List<FilterDefinition<alarm_his_c450>>
            {
                mongoFilter.Eq(x=> x.DeviceImei, imei),
                mongoFilter.Gte(x=> x.AlarmTime, start),
            };

            if (end != null)
                filters.Add(mongoFilter.Lte(x => x.AlarmTime, end));

            return MongoList(mongoFilter.And(filters));
        }

        public List<alarm_his_c450> GetNewAlarms(ObjectId objectId)
        {
            // The comparison is strictly greater, so the record holding objectId is left out.
            // Because the sort is ascending, the last element's Id can be passed to the next call
            // to fetch only later records.
            var filter = mongoFilter.Gt(x => x.Id, objectId);
            return MongoList(filter, mongoSort.Ascending(x => x.Id));
        }
    }
}
