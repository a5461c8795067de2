/*
 * Creates and lists ticket types through the Mongo base class. Add checks both labels and then
 * inserts. GetAll returns every type not marked hidden, sorted by the Portuguese label.
 */
using System.Linq;
using System.Collections.Generic;

using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;

using MongoDB.Bson;
using MongoDB.Driver.Builders;

namespace _torveRen.Data.Proxies.General
{
    public class TicketTypeProxy : MongoBase<TicketType, MongoSecondary>, ITicketType
    {
        public TicketTypeProxy() : base(true, true, true) { }

        public TicketType Add(string valuePt, string valueEn)
        {
            Asserter.Check(valuePt, 1, 500);
            Asserter.Check(valueEn, 1, 500);

            var data = new TicketType()
            {
                ValueEN = valueEn,
                ValuePT = valuePt
            };

            MongoAdd(data);

            return data;
        }

        public List<TicketType> GetAll()
        {
            // The Or lets documents that have no Hidden field through, as well as those where it
            // is false.
            return MongoSelect(Query.Or(Query.NotExists(PropertyName(x => x.Hidden)), Query.EQ(PropertyName(x => x.Hidden), false)))
                .OrderBy(x => x.ValuePT)
                .ToList();
        }
    }
}
