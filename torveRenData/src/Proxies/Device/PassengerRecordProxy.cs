/*
 * Inserts passenger records and returns those of one user within a time window, optionally
 * narrowed to given devices and passengers.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.Device
{
    public class PassengerRecordProxy : MongoBaseNew<PassengerRecord>, IPassengerRecord
    {
        public PassengerRecordProxy() : base() { }

        public void Add(PassengerRecord passengerRecord)
        {
            MongoInsert(passengerRecord);
        }

        public List<PassengerRecord> GetAll(string userId, List<string> devicesId, List<string> passengersId,
            Interval interval)
        {
            // The owner and time range are always applied, with both bounds inclusive on
            // PositionDateTime.
            var filters = new List<MongoDB.Driver.FilterDefinition<PassengerRecord>>
            {
                mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
                mongoFilter.Gte(x => x.PositionDateTime, interval.Start),
                mongoFilter.Lte(x => x.PositionDateTime, interval.End)
            };

            // A null or empty list leaves that field unfiltered rather than matching nothing. For
            // example, an empty devicesId with passengersId [p] returns all of p's records from
            // any device.
            if (devicesId != null && devicesId.Any())
            {
                filters.Add(mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)));
            }

            if (passengersId != null && passengersId.Any())
            {
                filters.Add(mongoFilter.In(x => x.PassengerId, passengersId.Select(ObjectId.Parse)));
            }

            return MongoList(mongoFilter.And(filters));
        }

    }
}
