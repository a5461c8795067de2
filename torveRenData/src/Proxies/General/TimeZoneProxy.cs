/*
 * Inserts, updates, deletes and looks up time zone documents through the newer Mongo base class.
 * Documents are matched by their ObjectId Id or by Name. Update writes a fixed set of fields taken
 * from the given object.
 */
using System.Collections.Generic;

using _torveRen.Common.Domain;
using TimeZone = _torveRen.Common.Domain.TimeZone;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.General
{
    public class TimeZoneProxy : MongoBaseNew<TimeZone>, ITimeZone
    {
        public TimeZoneProxy() : base(true, true, true, true) { }

        public void Insert(TimeZone timeZone)
        {
            MongoInsert(timeZone);
        }

        public void Update(TimeZone timeZone)
        {
            // Every listed field is overwritten from timeZone, including Id with its own value, so
            // a property left null on the argument is written as null rather than kept.
            UpdateDefinition<TimeZone> update = mongoUpdate.Combine(
                mongoUpdate.Set(x => x.Id, timeZone.Id),
                mongoUpdate.Set(x => x.Abbreviation, timeZone.Abbreviation),
                mongoUpdate.Set(x => x.Name, timeZone.Name),
                mongoUpdate.Set(x => x.Location, timeZone.Location),
                mongoUpdate.Set(x => x.Correction, timeZone.Correction),
                mongoUpdate.Set(x => x.Hour, timeZone.Hour)
            );

            MongoUpdate(mongoFilter.Eq(x => x.Id, timeZone.Id), update);
        }

        public void Delete(string id)
        {
            // A null id is ignored without error. A non-null id that is not a valid 24-hex-digit
            // ObjectId makes ObjectId.Parse throw.
            if (id != null)
            {
                MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
            }
        }

        public List<TimeZone> GetAll()
        {
            // The empty filter returns every stored time zone.
            return MongoList(mongoFilter.Empty);
        }

        public TimeZone Get(string id)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }

        public TimeZone GetByName(string name)
        {
            // Matching is a plain equality on Name, with no trimming or pattern.
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Name, name));
        }
    }
}
