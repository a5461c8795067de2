/*
 * Stores server log records in MongoDB and reads them back for one serial number or one
 * manufacturer within a time interval, newest first.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Collections.Generic;

namespace _torveRen.Data.Proxies.Device
{
    public class LogServerProxy : MongoBaseNew<LogServer>, ILogServer
    {
        public LogServerProxy() : base(true, true, true, true, false)
        {
        }

        public void Add(LogServer log)
        {
            MongoInsert(log);
        }

        public LogServer GteById(string id)
        {
            // new ObjectId throws on a string that is not 24 hex characters.
            return MongoFirstOrDefault(mongoFilter.Eq(server => server.Id, new ObjectId(id)));
        }

        public List<LogServer> GetAllLogServer(string serialNumber, Interval interval)
        {
            // ObjectIds begin with their creation time in seconds, so sorting by Id descending
            // lists the most recently created records first.
            var sort = mongoSort.Descending(x => x.Id);

            // Both interval ends are inclusive: a record inserted exactly at interval.End is
            // returned.
            return MongoList(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.SerialNumber, serialNumber),
                    mongoFilter.Gte(x => x.InsertionDateTime, interval.Start),
                    mongoFilter.Lte(x => x.InsertionDateTime, interval.End)
                    ),
                sort,
                0,
                100_000
            );
        }

        public List<LogServer> GetAllLogServerByManufacturer(int manufacturer, Interval interval)
        {
            var sort = mongoSort.Descending(x => x.Id);

            // Same inclusive interval and newest-first order as GetAllLogServer, keyed by
            // manufacturer number instead of serial number.
            return MongoList(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.Manufacturer, manufacturer),
                    mongoFilter.Gte(x => x.InsertionDateTime, interval.Start),
                    mongoFilter.Lte(x => x.InsertionDateTime, interval.End)
                    ),
                sort,
                0,
                1_000_000
            );
        }
    }
}
