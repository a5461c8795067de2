/*
 * Stores Dm1 event descriptions in bulk and looks one up by the pair of its event type and numeric
 * code, through the shared Mongo base class.
 */
using System.Collections.Generic;
using _torveRen.Data.Interfaces.General;
using MongoDB.Bson;
using MongoDB.Driver;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Framework.Context;

namespace _torveRen.Data.Proxies.General
{
    public class Dm1EventDescriptionProxy : MongoBaseNew<Dm1EventDescription>, IDm1EventDescription
    {
        public Dm1EventDescriptionProxy() : base(true, true, true, true, false)
        {
        }

        public void Insert(List<Dm1EventDescription> events)
        {
            MongoInsert(events);
        }

        public Dm1EventDescription Get(EnumDm1EventType type, int code)
        {
            // Both Type and Code must match, so the same code can exist under different types. If
            // several documents share one pair, only the first found is returned.
            FilterDefinition<Dm1EventDescription> filter = mongoFilter.And(mongoFilter.Eq(x => x.Type, type), mongoFilter.Eq(x => x.Code, code));
            return MongoFirstOrDefault(filter: filter);
        }

        public List<Dm1EventDescription> GetAll()
        {
            // The empty filter matches every stored description.
            return MongoList(filter: mongoFilter.Empty);
        }
    }
}
